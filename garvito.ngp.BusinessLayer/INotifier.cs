/*
 * A service component with a NotifierType. Test returns a disposable controller, and its Poll
 * method reports a NotifierTestResult.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
    public interface INotifier : IServiceComponent
    {
        NotifierType Type { get; }

        INotifierTestControler Test(params object[] parameters);
    }

    public interface INotifierTestControler : System.IDisposable
    {
        NotifierTestResult Poll();
    }
}
