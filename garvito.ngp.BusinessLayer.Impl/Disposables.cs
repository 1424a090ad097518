/*
 * EmptyDisposable does nothing on Dispose. StateControlDisposable sets an access point's state to
 * ALLOW on request and back to NONE on Dispose, each time at the host's priority. A using block
 * around it therefore scopes the permission. The StateControl object is looked up by access point
 * name through the host's AdminHelper.
 */
using System;

using garvito.ngp.Common;
using garvito.ru.Notification;
using garvito.ru.Notification.StateControl_package;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal sealed class EmptyDisposable : IDisposable
	{
		public void Dispose()
		{
		}
	}

	internal class StateControlDisposable : IDisposable
	{
		private readonly Host _host;
		private readonly string _accessPoint;
		private readonly Robust<garvito.ru.Notification.StateControl> _stateControl;

		public StateControlDisposable(Host host, string accessPoint)
		{
			_host = host;
			_accessPoint = accessPoint;
			// The lookup goes through the host's AdminHelper, and any resolved object that is not
			// a StateControl becomes null.
			_stateControl = new Robust<garvito.ru.Notification.StateControl>(
				delegate() { return _host.AdminHelper.ResolveObject(_accessPoint) as garvito.ru.Notification.StateControl; });
		}

		public bool Allow()
		{
			return Set(EDirective.DIRECTIVE_ALLOW);
		}

		public void Dispose()
		{
			Set(EDirective.DIRECTIVE_NONE);
		}

		private bool Set(EDirective desired)
		{
			// Returns false unless the callback ran and SetState reported success.
			bool res = false;
			_stateControl.ExecuteMethod(
				delegate(garvito.ru.Notification.StateControl ctrl) { res = ctrl.SetState(_accessPoint, _host.Priority, desired); });
			return res;
		}
	}
}
