/*
 * Wraps an event consumer that listens to an execution manager's event supplier, either on a named
 * host or at the root. Each constructor stores the receive delegate first, because Init attaches
 * it before starting the consumer. Dispose detaches the same delegate and disposes the consumer.
 */
using garvito.ngp.Common.Logging;
using System;
using CommonNotification;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// The consumer creation helper
    /// </summary>
    internal class ConsumerHelper : IDisposable
    {
        private ReceiveDelegate _receiveDelegate;
        private ActiveConsumer _consumer;

        public ConsumerHelper(ActiveConsumerFactory factory, string sponsorNode,
                              ReceiveDelegate receiveDelegate)
        {
            _receiveDelegate = receiveDelegate;
            Init(factory, sponsorNode);
        }

        public ConsumerHelper(ActiveConsumerFactory factory, IHost host, ReceiveDelegate receiveDelegate)
        {
            _receiveDelegate = receiveDelegate;
            // A null host is treated like an empty name, so the supplier path has no host prefix.
            Init(factory, host != null ? host.Name : string.Empty);
        }

        private void Init(ActiveConsumerFactory factory, string host)
        {
            try
            {
                // For host "srv1" the path becomes "hosts/srv1/ExecutionManager/EventSupplier";
                // for an empty host it is just "ExecutionManager/EventSupplier".
                string hostPath = string.IsNullOrEmpty(host) ? "" : string.Format("hosts/{0}/", host);
                string eventSupplierName = $"{hostPath}ExecutionManager/EventSupplier";
                _consumer = factory.Create();
                _consumer.Receive += _receiveDelegate;
                _consumer.Run(eventSupplierName);
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so construction never throws; if Create
                // failed, _consumer stays null and Dispose does nothing.
                Log.Error(e);
            }
        }

        public void Dispose()
        {
            if (_consumer == null)
                return;
            _consumer.Receive -= _receiveDelegate;
            _consumer.Dispose();
        }
    }
}
