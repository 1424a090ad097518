/*
 * Creates a GSM or e-mail notifier unit, depending on the type fixed at construction. Reading
 * CreateParameters builds the matching unit with a host-made uid, marks it dirty, and returns its
 * settings reset to defaults. Create saves that unit, and the callback overload first reports it
 * as an INotifier. CreateParameters must be read before either Create, since _unit is assigned
 * nowhere else.
 */
using System;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl {
	internal class NotifierFactory : IConfigurableFactoryMethod
    {
        private readonly Host _host;
        private readonly NotifierType _type;
        private NgpApplicationUnit _unit;

        public string Name { get; set; }
        public string Id { get; set; }
        public string ServerId { get; set; }
        public NotifierFactory(Host host, NotifierType type)
        {
            _host = host;
            _type = type;
        }

        public ISettings CreateParameters
        {
            get
            {
                // Only GSM and EMail are handled; any other type throws when CreateParameters is
                // read, before any unit exists.
                switch (_type)
                {
                    case NotifierType.GSM:
                        _unit = new GsmNotifierUnit(_host.GsmModemPorts, _host.SerialPorts, _host.AdminHelper, _host.CreateUid("GSMModule"), true);
                        break;
                    case NotifierType.EMail:
                        _unit = new MailNotifierUnit(_host.AdminHelper, _host.CreateUid("EMailModule"), true);
                        break;
                    default:
                        throw new Exception("Unsupported notifier type");
                }
                _unit.SetDirty();
                Settings settings = new Settings(_unit);
                // The settings are reset to defaults before the caller sees them, so a new
                // notifier never starts from the unit constructor's values.
                settings.ResetToDefault();
                return settings;
            }
        }
        public void Create() { _unit.Save(); }

        public void Create(ComponentCreationParameters callback)
        {
            if (callback != null)
                callback(new ComponentCreationParametersImpl(_unit, typeof(INotifier)));
            Create();
        }
        public UnitCreationFlags CreationFlags { get { return UnitCreationFlags.PersistAfterCreation; } }
    }
}
