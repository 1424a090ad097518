/*
 * Reads and writes, per role Guid, a permission id array and a restriction string array.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
    public interface IPermissionsHolder
    {
        /// <summary>
        /// The tuple pairs the permission ids with the restriction strings, matching the two arrays
        /// taken by SetRolePermissions.
        /// </summary>
        Tuple<Guid[], string[]> GetRolePermissions(Guid roleId);
        void SetRolePermissions(Guid roleId, Guid[] permissionsList, string[] restrictionList);
        void SetRolesPermissions(IEnumerable<GlobalRolePermissions> permissions);
    }
}
