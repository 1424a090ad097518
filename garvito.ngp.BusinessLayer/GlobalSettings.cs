/*
 * Data carriers for security and device settings. IPFilter and SecurityConfig are mutable structs
 * that store the arrays and values passed to them. AuthenticationException tags login failures
 * with an error code. The remaining types hold role permissions, joystick input and device search
 * progress for event handlers.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
	public struct IPFilter
	{
		public Guid Id;
		public String ipAddress;
		public Int32 prefix;

		public IPFilter(Guid _id, String _ipAddress, Int32 _prefix)
		{
			Id = _id;
			ipAddress = _ipAddress;
			prefix = _prefix;
		}
	}

	public struct SecurityConfig
	{
		public OperationInfo[] Operations;
		public RoleInfo[] Roles;
		public UserInfo[] Users;
		public UserAssignment[] UserAssignments;
		public LDAPServer[] LDAPServers;
		public PasswordPolicy[] PwdPolicy;
		public IPFilter[] IPFilters;
		public IPFilter[] TrustedIPList;
		public Int32 SystemIntegrityReactionMode;

		/// <summary>
		/// Stores each array reference as passed; nothing is copied or checked for null.
		/// </summary>
		public SecurityConfig(OperationInfo[] _operations, RoleInfo[] _roles, UserInfo[] _users, UserAssignment[] _userAssignments, LDAPServer[] _LDAPServers, PasswordPolicy[] _PwdPolicy, IPFilter[] _IPFilters, IPFilter[] _TrustedIPList, Int32 _SystemIntegrityReactionMode)
		{
			Operations = _operations;
			Roles = _roles;
			Users = _users;
			UserAssignments = _userAssignments;
			LDAPServers = _LDAPServers;
			PwdPolicy = _PwdPolicy;
			IPFilters = _IPFilters;
			TrustedIPList = _TrustedIPList;
			SystemIntegrityReactionMode = _SystemIntegrityReactionMode;
		}
	}

	public class AuthenticationException : Exception
	{
		/// <summary>
		/// The later names are aliases with the same numeric values as earlier members, so either
		/// name compares equal and casting an integer yields both alike.
		/// </summary>
		public enum ErrorCode
		{
			GeneralError = 0,
			WrongCredentials = 1,
			TimezoneDenied = 3,
			UserLocked = 4,
			IPBlocked = 5,
			AlreadyLogged = 6,
			PasswordExpired = 7,
			// Names 044's SecurityInfoProvider uses
			ESecurityViolation = GeneralError, EWrongUserOrPassword = WrongCredentials, EUserOutOfAllowedTimeZone = TimezoneDenied,
			EUserLocked = UserLocked, EIPBlocked = IPBlocked, EUserAlreadyLogged = AlreadyLogged, EPasswordExpired = PasswordExpired
		}

		public ErrorCode Code { get; private set; }

		/// <summary>
		/// The message is the enum name from ToString; for values that have aliases, .NET does not
		/// guarantee which of the names it returns.
		/// </summary>
		public AuthenticationException(ErrorCode code)
			: base(code.ToString())
		{
			Code = code;
		}

		/// <summary>
		/// Both text-based constructors set Code to GeneralError, so only the ErrorCode overload
		/// records a specific reason.
		/// </summary>
		public AuthenticationException(String message)
			: base(message)
		{
			Code = ErrorCode.GeneralError;
		}

		public AuthenticationException(String message, Exception inner)
			: base(message, inner)
		{
			Code = ErrorCode.GeneralError;
		}
	}

	public struct GlobalRolePermissions
	{
		public Guid RoleId;
		public Guid[] OperationsId;
		public String[] Restrictions;

		public GlobalRolePermissions(Guid roleId, Guid[] operationsId, String[] restrictions)
		{
			RoleId = roleId;
			OperationsId = operationsId;
			Restrictions = restrictions;
		}
	}

	public class JoystickAxis
	{
		public String Name { get; set; }
		public float Value { get; set; }
		public EAxisTypes Type { get; set; }
	}

	public class JoystickEventArgs : EventArgs
	{
		public List<JoystickAxis> Axes { get; set; }
		public List<Int32> PressedButtons { get; set; }

		/// <summary>
		/// Both lists start empty rather than null, so handlers can read or add to them without
		/// null checks.
		/// </summary>
		public JoystickEventArgs()
		{
			Axes = new List<JoystickAxis>();
			PressedButtons = new List<Int32>();
		}
	}

	public class SearchProgressChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The properties have private setters and are assigned only here, so the arguments stay
		/// fixed once raised.
		/// </summary>
		public SearchProgressChangedEventArgs(DiscoveryState state, Int32 progressPromille, Boolean newDevicesFound, Int64 finishedTime)
		{
			State = state;
			ProgressPromille = progressPromille;
			NewDevicesFound = newDevicesFound;
			FinishedTime = finishedTime;
		}

		public DiscoveryState State { get; private set; }
		public Int32 ProgressPromille { get; private set; }
		public Boolean NewDevicesFound { get; private set; }
		public Int64 FinishedTime { get; private set; }
	}
}
