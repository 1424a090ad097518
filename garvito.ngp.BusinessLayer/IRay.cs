/*
 * An equipment event component that has a state and triggers automatic rules. It raises
 * DetectorEvent with DetectorEventArgs.
 */
using System;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

	public interface IRay : IEquipmentEventComponent, IState, IAutomaticRulesTrigger
    {
		event EventHandler<DetectorEventArgs> DetectorEvent;
	} 

	////////////////////////////////////////////////////////////////////////////////
}
