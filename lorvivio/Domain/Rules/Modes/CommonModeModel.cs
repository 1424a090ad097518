/*
 * Mirrors a MacroMode as an editable model holding only its Enable flag, exposed as Enabled.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Modes
{
    [ModelObjectType(typeof(MacroMode))]
    internal class CommonModeModel : BaseModelObject
    {
        public CommonModeModel()
        {
        }

        public CommonModeModel(MacroMode mode)
        {
            Enabled = mode.Enable;
        }
        
        public Boolean Enabled { get; set; }
        
        /// <summary>
        /// Returns a new MacroMode on each call, carrying nothing but that flag.
        /// </summary>
        public override object Build()
        {
            return new MacroMode() { Enable = Enabled };
        }
    }
}
