/*
 * Holds permissions for one unit id, mapping each role Guid to parallel arrays of operation Guids
 * and restriction strings. Load rebuilds the whole map from SPermission records whose facility
 * equals the unit id, grouped by role. Dump flattens the map back into one SPermission per
 * operation. GetForRole and SetForRole read and replace a single role's arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ru.InfraServer._New;

namespace garvito.ngp.Common
{
	public struct PermissionData
	{
		/// <summary>
		/// operations[i] pairs with restrictions[i]; Dump depends on both arrays having the same
		/// length.
		/// </summary>
		public Guid[]	operations;
		public string[]	restrictions;
		
		public PermissionData(Guid[] op, string[] restr) 
		{ 
			operations	= op; 
			restrictions= restr;
		}
	}

	public class PermissionsHolder
	{
		private readonly string _unitId;
		
		private Dictionary<Guid, PermissionData> _securityPermissions = 
            new Dictionary<Guid, PermissionData>();
		
		public PermissionsHolder(string unitId)
		{
			_unitId =  unitId;
		}

        public Tuple<Guid[], string[]> GetForRole(Guid roleId)
		{
		    PermissionData tmp;

            if(_securityPermissions.TryGetValue(roleId, out tmp))
            {
                return new Tuple<Guid[], string[]>(tmp.operations, tmp.restrictions);
            }

            // An unknown role yields empty arrays rather than null.
            return new Tuple<Guid[], string[]>(new Guid[0], new string[0]);
		}

		public bool SetForRole(Guid roleId, Guid[] permissionsList, string[] restrictions)
		{
		    var item = GetForRole(roleId);

			// Comparison is element by element and in order, so [a, b] against [b, a] counts as a
			// change. Setting empty arrays for an unknown role matches the empty default and
			// stores nothing.
			if(item.Item1.SequenceEqual(permissionsList) &&
               item.Item2.SequenceEqual(restrictions))
				return false;

			// The caller's arrays are stored as given, not copied.
			_securityPermissions[roleId] = new PermissionData(permissionsList, restrictions);
			return true;
		}

		public void Load(SPermission[] appPermissions)
		{
			// pull out required facility
			var confPermission = from p in appPermissions
								 where p.facility == _unitId
								 select p;
			
			// group by role
			var confPermissionByRole = from k in confPermission
									   group k by new Guid(k.roleId);
			
			// The queries are deferred, so a malformed roleId or operationId throws
			// FormatException inside the loop below, after the map has already been cleared.
			_securityPermissions.Clear();

			// fill _securityPermissions
			foreach (var role in confPermissionByRole)
			{
			    // Both projections enumerate the same group in the same order, so the two arrays
			    // line up by index.
			    var operations = from p in role
			                     select new Guid(p.operationId);
				
			    var restrictions = from p in role
			                       select p.restrictions;

				_securityPermissions.Add(role.Key, 
                    new PermissionData( operations.ToArray(), restrictions.ToArray()));
			}
		}

		public SPermission[] Dump()
		{
		    var appl_list = new List<SPermission>();
            
            foreach (var pair in _securityPermissions)
            {
                // The restriction is read at the operation's index, relying on the pairing kept by
                // Load.
                for (int i = 0; i != pair.Value.operations.Length; i++)
                {
                    var p = new SPermission(pair.Key.ToString(), 
                        pair.Value.operations[i].ToString(), _unitId, pair.Value.restrictions[i]);
                    appl_list.Add(p);
                }
            }

			return appl_list.ToArray();
		}
	}
}
