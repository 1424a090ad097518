/*
 * IVideowall sends control data and receives acknowledgements through an event. IVideowallImpl is
 * the side that receives the data and a disconnect notice.
 */
using System;
using garvito.ngp.Common;
using garvito.ngp.Common.Structures;

namespace garvito.ngp.BusinessLayer
{
    public interface IVideowall
    {
        Guid Id { get;  }
        /// <summary>
        /// Returns an int, whereas IVideowallImpl's matching methods return void.
        /// </summary>
        int SetControlData(byte[] data);
        int AppendControlData( byte[] data );
        event EventHandler<VideowallControlDataAckEventArgs> ControlDataAcknowledged;
    }

    public interface IVideowallImpl
    {
        /// <summary>
        /// Called by coordinator to send control data.
        /// </summary>
        void SetControlData(byte[] data);
        void AppendControlData(byte[] data);
        void Disconnected();
    }   
}
