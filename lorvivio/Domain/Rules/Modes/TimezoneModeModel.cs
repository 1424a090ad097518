/*
 * Mirrors a TimezoneMacroMode as an editable model of its Enable flag, exposed as Enabled, and its
 * timezone Guid, copied in from a mode and out again by Build.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Modes
{
    [ModelObjectType(typeof(TimezoneMacroMode))]
    internal class TimezoneModeModel : BaseModelObject
    {
        /// <summary>
        /// Leaves Enabled false and Timezone as Guid.Empty.
        /// </summary>
        public TimezoneModeModel()
        {
        }

        public TimezoneModeModel(TimezoneMacroMode mode)
        {
            Enabled = mode.Enable;
            Timezone = mode.Timezone;
        }
        
        public Boolean Enabled { get; set; }
        public Guid Timezone { get; set; }    
        
        public override object Build()
        {
            return new TimezoneMacroMode() { Enable = Enabled, Timezone = Timezone };
        }
    }
}
