using System;
using garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Возможность работы с событиями 
	/// изменение состояния оборудования
	/// </summary>
	public interface IEquipmentState
	{
		EEquipmentState CurrentEquipmentState { get; }
		event EventHandler<EquipmentStateChangeEventArgs> EquipmentStateChanged;
	}
}
