/*
 * Declares an event visitor with one method per event argument type. It also declares an adapter
 * that serializes, deserializes and compares values through XML, a notifier exposing three access
 * points for audio notification to a sink endpoint, and the sink endpoint priorities.
 */
using System.Runtime.CompilerServices;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Types;
using System.Xml;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using garvito.ru.MMSS;
using omg.org.CosTrading;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;
using Drarerex.Localization;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using Drarerex.BaseTypes;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ru.Notification;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Every method except EndpointsStatisticsEvent also receives a string id. Adding an event kind
    /// means adding a method here and to every implementer.
    /// </summary>
    internal interface EventVisitor
    {
        void GrpcRetranslatedEvent(string id, GrpcEventReceivedEventArgs ge);
        void MaskedEvent(string id, MaskedEventArgs me);
        void DetectorEvent(string id, DetectorEventArgs de);
        void StateChanged(string id, StateControlChangeEventArgs se);
        void IpDeviceState(string id, EquipmentStateControlChangeEventArgs ee);
        void AlertEvent(string id, AlertFullEventArgs a);
        void ZoneStateEvent(string id, ZoneStateEventArgs args);
        void VolumeHealthEvent(string id, VolumeHealthEventArgs fe);
        void ArchiveRecordStateEvent(string id, ArchiveRecordStateEventArgs re);
        void TrackChangedEvent(string id, TrackChangedEventArgs tc);
        void DiscardedSamplesEvent(string id, DiscardedSamplesEventArgs ds);
        void InfraItemStatusEvent(string id, InfraItemStatusArgs ii);
        void ReplicationStateChangedEvent(string id, ReplicationStateEventArgs rs);
        void ReplicationProgressChangedEvent(string id, ReplicationProgressChangeEventArgs rs);
        void SystemEvent(string id, SystemEventArgs args);
        void EndpointsStatisticsEvent(EndpointsStatisticsEventArgs args);
        void JoystickEvent(string id, JoystickStateEventArgs args);
        void DeviceNodeOperationEvent(string id, DeviceNodeOperationEventArgs args);
        void CounterEvent(string id, CounterEventArgs args);
    }

    internal interface IValueXmlAdapter
    {
        void Serialize(XmlWriter writer, object value);
        object Deserialize(XmlReader reader);
        /// <summary>
        /// Takes both sides as object, so implementers must handle their own type checks and nulls.
        /// </summary>
        bool IsEquals(object lhs, object rhs);
    }

    public interface ISinkEndpointAudioNotifier
    {
        string StateControlAP { get; }
        string AudioSourceAP { get; }
        string SinkEndpointAP { get; }
    }

    /// <summary>
    /// Values start at 1, so neither priority equals the enum's default zero value.
    /// </summary>
    public enum SinkEndpointPriorities
    {
        PRIORITY_AUDIONOTIFICATION = 1,
        PRIORITY_LIVESTREAMING = 2
    }
}
