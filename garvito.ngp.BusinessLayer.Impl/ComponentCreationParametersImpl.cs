/*
 * Exposes a component unit and its type as creation parameters. Uid, DisplayName and Enabled read
 * from and write straight to the unit, so any change lands on the unit itself.
 */
using System;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer.Impl
{
	class ComponentCreationParametersImpl : IComponentCreationParameters
	{
		readonly IUnit _componentUnit;
		readonly Type _type;


		/// <summary>
		/// Both arguments are checked by GuardBl before they are stored.
		/// </summary>
		internal ComponentCreationParametersImpl(IUnit componentUnit, Type type)
		{
			_type = GuardBl.ArgumentNotNull(type, "type");
			_componentUnit = GuardBl.ArgumentNotNull(componentUnit, "componentUnit");
		}

		public string Uid
		{
			get { return _componentUnit.GetUid(); }
		}

		public Type Type
		{
			get { return _type; }
		}

		public string DisplayName
		{
			get { return _componentUnit.DisplayName; }
			set { _componentUnit.DisplayName = value; }
		}

		public bool Enabled
		{
			get { return _componentUnit.Enabled; }
			set { _componentUnit.Enabled = value; }
		}
	}
}
