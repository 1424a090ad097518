/*
 * Lets tests push events straight into a receive delegate with a null first argument, with no real
 * consumer involved.
 */
using garvito.ru.Notification;
using CommonNotification;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class ConsumerTester
    {
        private ReceiveDelegate _receive;

        public ConsumerTester()
        {
        }

        public ReceiveDelegate ReceiveDelegate { set { _receive = value; } }

        public void OnReceive(_Event[] events)
        {
            // ReceiveDelegate must be set before this is called.
            _receive(null, events);
        }
    }
}
