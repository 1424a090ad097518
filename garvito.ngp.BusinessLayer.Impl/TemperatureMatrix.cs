/*
 * Temperature matrix detector component that adds no behaviour to Detector2BaseEvent; its
 * constructor only passes the name to the base.
 */
using System.ComponentModel;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.ObjectModel;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.Equipment;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class TemperatureMatrix : Detector2BaseEvent, ITemperatureMatrix, INamedComponent, IComponent
	{
		public TemperatureMatrix(string name)
			: base(name)
		{
		}
	}
}
