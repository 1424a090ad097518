/*
 * Binds the generic settings wrapper to IConfigurable objects, passing the object, update flag and
 * optional saver unchanged to its base.
 */
namespace lorvivio.Utility
{
    using System;
    using Drarerex.Ngp.BusinessLayer.Configuration;

   
    internal class ConfigurableSettingsWrapper : SettingsWrapper<IConfigurable>
    {
        public ConfigurableSettingsWrapper(IConfigurable obj, bool update, Action saver = null)
            : base(obj, update, saver)
        {
        }
    }

}
