/*
 * The rule-action interfaces that 044's actions implement (Action.cs converts any of them into its own
 * class by their copy constructors) and the enums they carry; members as the copy constructors read them.
 */
using System;
using System.Collections.Generic;
using CommonNotification;
using garvito.ru.Equipment.Telemetry_package;

namespace garvito.ngp.BusinessLayer.RuleAction
{
    public enum MMExportMode { Video, Frame }
    public enum EReplicationMode { Off, On }
    public enum EQueryMethod { GET, POST, PUT, DELETE }
    public enum EQueryProto { HTTP, HTTPS }
    public enum EAuthMethod { None, Basic, Digest }
    public enum ERaiseAlertMode { RAM_Always, RAM_AlwaysIfArmed, RAM_AlwaysIfNoActiveAlert, RAM_IfArmedAndNoActiveAlert }
    public enum ECloseAlertResolution { ManuallyClosed, Confirmed, Rejected }

    public interface IProperty
    {
        string Name { get; set; }
        object Value { get; set; }
    }

    public interface ISendEmailAction
    {
        string Notifier { get; set; }
        string[] Recipients { get; set; }
        string Subject { get; set; }
        string MessageText { get; set; }
        bool AttachVideo { get; set; }
        string ExportAgent { get; set; }
        TimeSpan Span { get; set; }
        TimeSpan Offset { get; set; }
        string Camera { get; set; }
        string Archive { get; set; }
    }

    public interface ISendSMSAction
    {
        string Notifier { get; set; }
        string Recipient { get; set; }
        string MessageText { get; set; }
    }

    public interface IGuiAction
    {
        Guid Id { get; set; }
        string Data { get; set; }
        string CancelData { get; set; }
    }

    public interface IArmStateAction
    {
        string Zone { get; set; }
        bool NewState { get; set; }
    }

    public interface IMMExportAction
    {
        string ExportAgent { get; set; }
        MMExportMode ExportMode { get; set; }
        TimeSpan Offset { get; set; }
        TimeSpan Span { get; set; }
        Guid Timezone { get; set; }
        string Camera { get; set; }
        string Archive { get; set; }
        string FilenameFormat { get; set; }
        string CommentFormat { get; set; }
        bool BurnSubtitle { get; set; }
    }

    public interface IGroupAction
    {
        Guid Group { get; set; }
        bool Random { get; set; }
        object Action { get; set; }
    }

    public interface IServerAction
    {
        string Script { get; set; }
        string Arguments { get; set; }
        string Server { get; set; }
    }

    public interface IReplicationAction
    {
        EReplicationMode Mode { get; set; }
        TimeSpan Offset { get; set; }
        TimeSpan Span { get; set; }
        Guid Timezone { get; set; }
        string Camera { get; set; }
        string Archive { get; set; }
    }

    public interface IServiceStateAction
    {
        string Service { get; set; }
        bool Enable { get; set; }
    }

    public interface IConfigureAction
    {
        string Configurable { get; set; }
        IProperty[] Properties { get; set; }
    }

    public interface IInvokeMacroAction
    {
        Guid Macro { get; set; }
    }

    public interface IWebQueryAction
    {
        EQueryMethod Method { get; set; }
        EQueryProto Proto { get; set; }
        string Host { get; set; }
        UInt16 Port { get; set; }
        string Path { get; set; }
        string Body { get; set; }
        string Login { get; set; }
        string Password { get; set; }
        EAuthMethod Auth { get; set; }
    }

    public interface ICloseAlertAction
    {
        String Zone { get; set; }
        ECloseAlertResolution Resolution { get; set; }
        Boolean CloseLocked { get; set; }
    }

    public interface IPushEventAction
    {
        string Title { get; set; }
        string Subtitle { get; set; }
        string Body { get; set; }
        string[] Recipients { get; set; }
        bool AttachVideo { get; set; }
        string ExportAgent { get; set; }
        TimeSpan Span { get; set; }
        TimeSpan Offset { get; set; }
        string Camera { get; set; }
        string Archive { get; set; }
    }

    public interface IRecordMultimediaAction
    {
        String Camera { get; set; }
        String Archive { get; set; }
        TimeSpan PostEventTimeout { get; set; }
        TimeSpan MinPrerecord { get; set; }
        float Fps { get; set; }
    }

    public interface IGenerateAlertAction
    {
        String Zone { get; set; }
        String Archive { get; set; }
        TimeSpan Offset { get; set; }
        ERaiseAlertMode Mode { get; set; }
        IDictionary<AlertCase, Guid> Reactions { get; set; }
    }

    public interface ISwitchRelayAction
    {
        String Relay { get; set; }
        StateControlSwitch Effect { get; set; }
    }

    public interface IGotoPTZPresetAction
    {
        String Telemetry { get; set; }
        int PresetNumber { get; set; }
        double Speed { get; set; }
        int Pan { get; set; }
        int Tilt { get; set; }
        int Zoom { get; set; }
        int Focus { get; set; }
        int Iris { get; set; }
        EValueFlag Treat { get; set; }
        int Priority { get; set; }
        TimeSpan KeepTime { get; set; }
    }

    public interface IAudioNotificationAction
    {
        String Notifier { get; set; }
        TimeSpan Timeout { get; set; }
    }

    public interface ISinkAudioNotificationAction
    {
        String StateControl { get; set; }
        String SourceEndpoint { get; set; }
        String SinkEndpoint { get; set; }
        TimeSpan Timeout { get; set; }
    }

    public interface IRecordSafetyCheck : IRecordCheck { }
}
