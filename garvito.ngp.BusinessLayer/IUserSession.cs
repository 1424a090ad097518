/*
 * A disposable user session that exposes the login, user id and role. It checks object, global and
 * macro access as AuthAccessCode values and reports restriction flags and the time left on the
 * password. Events report permission changes and timezone denials.
 */
using System;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////
	public interface IUserSession : IDisposable
	{
		string Login { get; }
		Guid UserId { get; }
		RoleInfo Role { get; }
		
		AuthAccessCode CheckAccess(string objectName, Guid operationId);
		/// <summary>
		/// Each result tuple repeats the requested object name and operation Guid next to its code,
		/// so results can be matched to requests.
		/// </summary>
		Tuple<string, Guid, AuthAccessCode>[] CheckManyAccess(KeyValuePair<string, Guid>[] request);
		AuthAccessCode CheckGlobalAccess(Guid operationId);
		AuthAccessCode CheckMacroAccess(Guid operationId, Guid macroId);

		/// <summary>
		/// Read alongside Flags and PasswordTimeLeft, which describe further limits on the session.
		/// </summary>
		bool IsUnrestricted { get; }
		AdditionalAuthFlags Flags { get; }
		long PasswordTimeLeft { get; }

		event PermissionsChangedEventHandler PermissionsChanged;
		event TimezoneDeniedEventHandler TimezoneDenied;
	}

	////////////////////////////////////////////////////////////////////////////////
}
