/*
 * Mirrors a MacroActionRule as an editable model whose cancel conditions and action are child
 * models from ModelObjectHelper.CreateModel; Build rebuilds each child into a new rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;
using lorvivio.Utility;

namespace lorvivio.Domain.Rules
{
    [ModelObjectType(typeof(MacroActionRule))]
    internal class MacroActionRuleModel : BaseModelObject
    {
        /// <summary>
        /// Action stays null here and must be set before Build.
        /// </summary>
        public MacroActionRuleModel()
        {
            CancelConditions = new List<lorvivio.Interfaces.IModelObject>();
        }

        public MacroActionRuleModel(MacroActionRule rule)
        {
            MaxLifeTime = rule.MaxLifeTime;
            CancelConditions = rule.CancelConditions.Values.Select(ModelObjectHelper.CreateModel).ToList();
            Action = ModelObjectHelper.CreateModel(rule.Action);
        }
        
        public TimeSpan MaxLifeTime { get; set; }
        public List<Interfaces.IModelObject> CancelConditions { get; set; }
        public Interfaces.IModelObject Action { get; set; }     
        
        public override object Build()
        {
            var rule = new MacroActionRule();
            rule.MaxLifeTime = MaxLifeTime;
            // The index is a UInt16, so keys run from 0 up to 65535.
            UInt16 index = 0;
            // Stores each built condition under keys 0, 1, 2 in list order, renumbering whatever
            // keys the source rule used.
            CancelConditions.ForEach(condition => rule.CancelConditions[index++] = condition.Build());
            rule.Action = Action.Build();
            return rule;
        }
    }
}
