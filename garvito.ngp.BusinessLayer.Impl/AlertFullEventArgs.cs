/*
 * Carries one AlertFull as event data, set once by the constructor.
 */
using garvito.ru.ORM;

namespace garvito.ngp.BusinessLayer.Impl
{
    
    internal class AlertFullEventArgs : System.EventArgs
    {
        public AlertFull Alert;
        
        public AlertFullEventArgs(AlertFull alert)
        {
            Alert = alert;
        }
    }
}
