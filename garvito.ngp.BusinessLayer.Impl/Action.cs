/*
 * Defines the common base for rule actions: every subclass must supply value equality, a Clone
 * that returns a new copy, and an ActionType tag. The static Convert turns any object that
 * implements one of the known action interfaces into a new instance of the matching concrete class
 * by calling that class's copy constructor. Callers therefore get a concrete class carrying the
 * XML serialization attributes and field-by-field Equals, whatever implementation of the interface
 * they started with.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;

using System;
using System.Xml.Serialization;


namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// When XML serialization starts from this base type, the root element is named ActionAbstract.
    /// </summary>
    [XmlRoot("ActionAbstract")]
    public abstract class Action
    {
        /// <summary>
        /// Redeclared abstract so that every concrete action must compare its own fields instead of
        /// inheriting reference equality from object.
        /// </summary>
        public abstract override bool Equals(object other);

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns object, so callers cast the result back to the concrete action type.
        /// </summary>
        public abstract object Clone();

        public abstract RuleActionType ActionType();

        /// <summary>
        /// Convert an  object into an proper instance with its {@code IAction} interface (DotNet only)
        /// </summary>
        public static Action Convert(object obj)
        {
            // Interfaces are tested in this fixed order and the first match wins, so an object
            // implementing several action interfaces becomes the earliest one listed. The result
            // is always a fresh copy, never obj itself. A null obj matches no test and, like any
            // unknown type, ends in ArgumentException.
            if (obj is IRecordMultimediaAction)
                return new RecordMultimediaAction((IRecordMultimediaAction)obj);
            else if (obj is IGenerateAlertAction)
                return new GenerateAlertAction((IGenerateAlertAction)obj);
            else if (obj is ISwitchRelayAction)
                return new SwitchRelayAction((ISwitchRelayAction)obj);
            else if (obj is IGotoPTZPresetAction)
                return new GotoPTZPresetAction((IGotoPTZPresetAction)obj);
            else if (obj is IAudioNotificationAction)
                return new AudioNotificationAction((IAudioNotificationAction)obj);
            else if (obj is ISinkAudioNotificationAction)
                return new SinkAudioNotificationAction((ISinkAudioNotificationAction)obj);
            else if (obj is IAcfaPerformAction)
                return new AcfaPerformAction((IAcfaPerformAction)obj);
            else if (obj is ISendEmailAction)
                return new SendEmailAction((ISendEmailAction)obj);
            else if (obj is ISendSMSAction)
                return new SendSMSAction((ISendSMSAction)obj);
            else if (obj is IGuiAction)
                return new GuiAction((IGuiAction)obj);
            else if (obj is IArmStateAction)
                return new ArmStateAction((IArmStateAction)obj);
            else if (obj is IMMExportAction)
                return new MMExportAction((IMMExportAction)obj);
            else if (obj is IGroupAction)
                return new GroupAction((IGroupAction)obj);
            else if (obj is IServerAction)
                return new ServerAction((IServerAction)obj);
            else if (obj is IReplicationAction)
                return new ReplicationAction((IReplicationAction)obj);
            else if (obj is IServiceStateAction)
                return new ServiceStateAction((IServiceStateAction)obj);
            else if (obj is IConfigureAction)
                return new ConfigureAction((IConfigureAction)obj);
            else if (obj is IInvokeMacroAction)
                return new InvokeMacroAction((IInvokeMacroAction)obj);
            else if (obj is IWebQueryAction)
                return new WebQueryAction((IWebQueryAction)obj);
            else if (obj is ICloseAlertAction)
                return new CloseAlertAction((ICloseAlertAction)obj);
            else if (obj is IPushEventAction)
                return new PushEventAction((IPushEventAction)obj);
            else if (obj is ICounterAction)
                return new CounterAction((ICounterAction)obj);
            else
                throw new ArgumentException("Invalid 'action' argument.");
        }
    }
}
