/*
 * Declares handler signatures for connection events and for events carrying any event object.
 */
using garvito.ngp.Component;

namespace garvito.ngp.Component {
	public delegate void ConnectionEventHandler(object sender);
	public delegate void NgpEventHandler(object sender, object theEvent);
}
