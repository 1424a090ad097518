/*
 * A relay with equipment events and state, exposing SwitchState as its switching property.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ru.Notification;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Represents a relay component.
	/// </summary>
	public interface IRelay : IEquipmentEventComponent, IState
	{
		/// <summary>
		/// The property is write-only, so callers can set it but cannot read the switch value back.
		/// </summary>
		CommonNotification.StateControlSwitch SwitchState
		{
			set;
		}
	}
}
