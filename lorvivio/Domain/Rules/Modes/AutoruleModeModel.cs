/*
 * Mirrors an AutoruleMacroMode as an editable model of its enable flag, zone, armed-only flag and
 * timezone Guid, copied in from a mode and out again by Build.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Modes
{
    [ModelObjectType(typeof(AutoruleMacroMode))]
    internal class AutoruleModeModel : BaseModelObject
    {
        public AutoruleModeModel()
        {
        }

        public AutoruleModeModel(AutoruleMacroMode mode)
        {
            Enabled = mode.Enable;
            Zone = mode.Zone;
            OnlyIfArmed = mode.OnlyIfArmed;
            Timezone = mode.Timezone;
        }
        
        /// <summary>
        /// Maps to the mode's Enable property under a different name in both directions.
        /// </summary>
        public Boolean Enabled { get; set; }
        public String Zone { get; set; }
        public Boolean OnlyIfArmed { get; set; }
        public Guid Timezone { get; set; }    
        
        public override object Build()
        {
            return new AutoruleMacroMode() { Enable = Enabled, Zone = Zone,OnlyIfArmed = OnlyIfArmed, Timezone = Timezone };
        }
    }
}
