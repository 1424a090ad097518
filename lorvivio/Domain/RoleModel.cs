/*
 * Holds a role's id, name, timezone and permissions, built either empty or from a RoleInfo with
 * entity permissions loaded from a domain. CheckMatch and ApplyChanges treat an empty id, name or
 * timezone as unset.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Utility;

namespace lorvivio.Domain
{	
	public class RoleModel
	{
		public RoleModel()
		{
			Id = System.Guid.Empty;
			Name = string.Empty;
			Timezone = System.Guid.Empty;
			Permissions = new PermissionsModel();
			EntityPermissions = new EntityPermissionsModel(this);
		}

		public RoleModel(IDomain domain, RoleInfo role)
		{
			Id = role.Id;
			Name = role.Name;
			Timezone = role.Timezone;
			Permissions = new PermissionsModel();
			EntityPermissions = new EntityPermissionsModel(this);
			EntityPermissions.LoadPermissions(domain);
		}

		public System.Guid Id { get; set; }

		public string Name { get; set; }

		public System.Guid Timezone { get; set; }

		public PermissionsModel Permissions { get; set; }

		public EntityPermissionsModel EntityPermissions { get; set; }

		public bool CheckMatch(RoleInfo role)
		{
			// Either a set id or a set name that matches is enough, so a model with both empty
			// matches no role.
			return (Id != Guid.Empty && role.Id.Equals(Id)) || (!string.IsNullOrEmpty(Name) && role.Name.Equals(Name));
		}

		public RoleInfo ApplyChanges(RoleInfo role)
		{
			// An empty name or timezone keeps the role's own value, and the restrictions are
			// carried over from the role.
			return new RoleInfo(role.Id, string.IsNullOrEmpty(Name) ? role.Name : Name, Timezone == Guid.Empty ? role.Timezone : Timezone, "", "", role.Restrictions);
		}

		public RoleModel GetView()
		{
			// The shallow copy still shares EntityPermissions with this model; only Permissions is
			// replaced by its own view.
			var role = (RoleModel)MemberwiseClone();
			role.Permissions = Permissions.GetView();
			return role;
		}
	}
}
