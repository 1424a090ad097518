/*
 * Maps Timezone to IMacro: get or set the rules for one timezone, list all pairs, or remove every
 * rule.
 */
using System.Collections.Generic;
using garvito.ngp.BusinessLayer.Global;
using garvito.ru.NVRBL;

namespace garvito.ngp.BusinessLayer
{
    public interface ITimezonesAutoRules
    {
        IMacro GetRulesForTimezone(Timezone timezone);
        void SetRulesForTimezone(Timezone timezone, IMacro macro);
        void RemoveAllRules(); 
        IEnumerable<KeyValuePair<Timezone, IMacro>> GetAllRules();
    }
}
