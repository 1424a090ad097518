/*
 * The garvito.ru.Discovery IDL module, which no part declares: the device discovery service that
 * 006's SerialPortConfigurator starts, and what 044's DiscoveryBase polls and probes: the progress of a search,
 * the probe of one device, and the service's error; and the serial port discovery (PortDiscovery.0/Discovery)
 * that 044's Host asks for the node's serial ports and GSM modems, each list a JSON object {"data": [...]}.
 */
using System;

using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.Discovery
{
    [RepositoryID("IDL:garvito.ru/Discovery/DeviceDiscovery:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface DeviceDiscovery : IIdlEntity
    {
        [FromIdlName("Discover")]
        void Discover([StringValue, WideChar(false)] string offerType);

        [FromIdlName("GetDiscoveryProgress")]
        Progress GetDiscoveryProgress([StringValue, WideChar(false)] string offerType);

        [FromIdlName("Probe")]
        [ThrowsIdlException(typeof(GeneralDiscoveryException))]
        [return: IdlSequence(0)]
        omg.org.CosTrading.Offer[] Probe([StringValue, WideChar(false)] string offerType,
            [StringValue, WideChar(false)] string connectInfo);
    }

    [RepositoryID("IDL:garvito.ru/Discovery/SerialPortDiscovery:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface SerialPortDiscovery : IIdlEntity
    {
        [FromIdlName("GetPorts")]
        [return: StringValue, WideChar(false)]
        string GetPorts();

        [FromIdlName("GetGSMPorts")]
        [return: StringValue, WideChar(false)]
        string GetGSMPorts();
    }

    [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/Discovery/ProgressState:1.0")]
    public enum ProgressState
    {
        NotStarted,
        InProgress,
        Complete,
        Terminated
    }

    [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct]
    [RepositoryID("IDL:garvito.ru/Discovery/Progress:1.0")]
    public struct Progress : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public ProgressState State;

        /// <summary>Done so far, in thousandths.</summary>
        [ExplicitSerializationOrderNr(1)]
        public int Promille;

        [ExplicitSerializationOrderNr(2)]
        public bool HasNewData;

        [ExplicitSerializationOrderNr(3)]
        public long FinishedTime;

        public Progress(ProgressState State, int Promille, bool HasNewData, long FinishedTime)
        {
            this.State = State;
            this.Promille = Promille;
            this.HasNewData = HasNewData;
            this.FinishedTime = FinishedTime;
        }
    }

    [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/Discovery/EDiscoveryError:1.0")]
    public enum EDiscoveryError
    {
        EGeneralError,
        EAuthorizationFailed,
        EConnectionError
    }

    [Serializable, ExplicitSerializationOrdered, RepositoryID("IDL:garvito.ru/Discovery/GeneralDiscoveryException:1.0")]
    public class GeneralDiscoveryException : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)]
        public EDiscoveryError ErrorCode;

        public GeneralDiscoveryException() { }
        public GeneralDiscoveryException(EDiscoveryError ErrorCode) { this.ErrorCode = ErrorCode; }
        protected GeneralDiscoveryException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ErrorCode = (EDiscoveryError)info.GetValue("ErrorCode", typeof(EDiscoveryError));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", ErrorCode);
        }
    }
}
