/*
 * Event arguments that carry one alert to handlers, fixed at construction.
 */
using System;


namespace garvito.ngp.BusinessLayer
{
	public class AlertEventArgs : EventArgs
	{
		public readonly IAlert Alert;

		public AlertEventArgs(IAlert alert)
		{
			Alert = alert;
		}
	}
}
