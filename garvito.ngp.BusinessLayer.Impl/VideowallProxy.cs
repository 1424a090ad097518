/*
 * Client-side handle for one registered wall that pushes control data through the coordinator.
 * Each push sends the last known sequence number and stores the one the coordinator returns.
 * Coordinator errors are translated into wall-disconnected, control-conflict or
 * coordinator-unavailable exceptions. VideowallCoordinator raises ControlDataAcknowledged through
 * GetControlDataAcknowledgedHandler.
 */
using garvito.ngp.Common;
using garvito.ru.Videowall;
using System;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class VideowallProxy : IVideowall
    {
        Robust<Coordinator> _coordinator;
        Guid _guidNative;
        garvito.ru.Notification.Guid _guid;
        /// <summary>
        /// Sent with each push and replaced only when the remote call returns, so a failed push
        /// keeps the previous value.
        /// </summary>
        int _seqNumber;

        public VideowallProxy(Robust<Coordinator> c, garvito.ru.Notification.Guid g, int n)
        {
            _coordinator = c;
            _guid = g;
            _seqNumber = n;
            _guidNative = new Guid(_guid.value);
        }

        private delegate void ct();

        private void setData(ct d)
        {
            try
            {
                d();
            }
            catch (XNotRegistered)
            {
                throw new WallDisconnectedException();
            }
            catch (XInvalidSeqNumber)
            {
                throw new ControlConflictException();
            }
            catch
            {
                throw new CoordinatorUnavailableException();
            }
        }

        #region IVideowall Members

        public Guid Id { get { return _guidNative; } }

        /// <summary>
        /// Replaces the wall's data and returns the new sequence number. AppendControlData below
        /// does the same but appends instead of replacing.
        /// </summary>
        public int SetControlData(byte[] data)
        {
            _coordinator.ExecuteMethod(
                (coordinator) => _seqNumber = coordinator.SetControlData(_guid, _seqNumber, data),
                (exception) => failureSetData(exception)
                );
            return _seqNumber;
        }

        public int AppendControlData(byte[] data)
        {
            _coordinator.ExecuteMethod(
                (coordinator) => _seqNumber = coordinator.AppendControlData(_guid, _seqNumber, data),
                (exception) => failureSetData(exception)
                );
            return _seqNumber;
        }

        private void failureSetData(Exception exception)
        {
            // An unregistered wall maps to WallDisconnectedException and a stale sequence number
            // to ControlConflictException. Anything else maps to CoordinatorUnavailableException.
            if (exception is XNotRegistered)
            {
                throw new WallDisconnectedException();
            }
            if (exception is XInvalidSeqNumber)
            {
                throw new ControlConflictException();
            }
            throw new CoordinatorUnavailableException();
        }

        public event EventHandler<VideowallControlDataAckEventArgs> ControlDataAcknowledged;
        /// <summary>
        /// A C# event can only be invoked inside its declaring class, so the delegate is handed out
        /// for the coordinator to call.
        /// </summary>
        internal EventHandler<VideowallControlDataAckEventArgs> GetControlDataAcknowledgedHandler()
        {
            return ControlDataAcknowledged;
        }
        #endregion
    }
}
