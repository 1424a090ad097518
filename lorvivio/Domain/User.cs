/*
 * Converts between the business layer's UserInfo and an editable user model. The UserInfo
 * constructor copies the fields and turns LockedTill seconds into a DateTime, and BuildUserInfo
 * creates a UserInfo for a new user. ApplyChanges merges the fields that are set onto an existing
 * UserInfo, and the Check methods compare the model with users and with a SecurityConfig. Null or
 * empty strings and Guid.Empty mean "not set" throughout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;

namespace lorvivio.Domain
{	
	public class UserModel
	{
		private static readonly DateTime EPOCH = new DateTime(1970, 1, 1);
		private DateTime? _lockedTill;

		public UserModel(UserInfo userInfo)
		{
			Id = userInfo.Id;
			Name = userInfo.Name;
			Email = userInfo.Email;
			Comment = userInfo.Comment;
			DateCreated = userInfo.DateCreated;
			LdapServerId = userInfo.LDAPServerId;
			LdapLogin = userInfo.LDAPLogin;
			LdapDomainName = userInfo.LDAPDomainName;

			// Zero seconds means not locked. Any other value counts seconds after EPOCH, so 86400
			// gives one day after EPOCH.
			if (userInfo.LockedTill == 0)
			{
				Unlock = true;
				return;
			}

			Unlock = false;
			_lockedTill = EPOCH.AddSeconds(userInfo.LockedTill);
		}

		public UserModel()
		{
			LdapServerId = Guid.Empty;
			Id = Guid.Empty;
			Unlock = true;
		}

		public Guid Id { get; set; }

		public string Name { get; set; }

		public string Email { get; set; }

		public string Comment { get; set; }

		public string DateCreated { get; set; }

		public Guid LdapServerId { get; set; }

		public string LdapLogin { get; set; }

		public string LdapDomainName { get; set; }

		public Guid Role { get; set; }

		/// <summary>
		/// Setting a lock time also clears Unlock, so ApplyChanges keeps the lock unless Unlock is
		/// set to true afterwards.
		/// </summary>
		public DateTime? LockedTill
		{
			get { return _lockedTill; }
			set
			{
				Unlock = false;
				_lockedTill = value;
			}
		}

		/// <summary>
		/// Null leaves the lock decision to LockedTill or to the existing user, and true forces the
		/// stored lock time to 0.
		/// </summary>
		public bool? Unlock { get; set; }

		public UserInfo BuildUserInfo()
		{
			return new UserInfo
			{
				Id = Id == Guid.Empty ? Guid.NewGuid() : Id,
				Comment = Comment ?? string.Empty,
				DateCreated = string.IsNullOrEmpty(DateCreated) ? convertDateTime(DateTime.UtcNow) : DateCreated,
				Email = Email ?? string.Empty,
				LDAPDomainName = LdapDomainName ?? string.Empty,
				LDAPLogin = LdapLogin ?? string.Empty,
				LDAPServerId = LdapServerId,
				Name = Name,
				CompanyId = string.Empty,
				SocialId = string.Empty,
				IpAddress = string.Empty
			};
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1"),
		 SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public bool CheckLdapServer(SecurityConfig securityConfig)
		{
			// Guid.Empty means no LDAP server and always passes. Otherwise the id must be one of
			// the configured servers.
			return LdapServerId == Guid.Empty || securityConfig.LDAPServers.Any(server => server.id == LdapServerId);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		public bool CheckRole(SecurityConfig securityConfig)
		{
			return Role == Guid.Empty || securityConfig.Roles.Any(role => role.Id == Role);
		}

		public bool CheckNameOrIdMatch(UserInfo user)
		{
			// A match on a set Id or on a non-empty Name is enough, and with both unset nothing
			// matches.
			return (Id != System.Guid.Empty && user.Id.Equals(Id)) || (!string.IsNullOrEmpty(Name) && user.Name.Equals(Name));
		}

		public bool CheckMatch(UserInfo user)
		{
			// Works as a filter: each field set on this model must equal the user's value
			// ordinally, while unset fields match anything, so a default model matches every user.
			if (!string.IsNullOrEmpty(LdapDomainName) && !user.LDAPDomainName.Equals(LdapDomainName, StringComparison.Ordinal))
				return false;

			if (!string.IsNullOrEmpty(Name) && !user.Name.Equals(Name, StringComparison.Ordinal))
				return false;

			if (!string.IsNullOrEmpty(Comment) && !user.Comment.Equals(Comment, StringComparison.Ordinal))
				return false;

			if (!string.IsNullOrEmpty(DateCreated) && !user.DateCreated.Equals(DateCreated, StringComparison.Ordinal))
				return false;

			if (!string.IsNullOrEmpty(Email) && !user.Email.Equals(Email, StringComparison.Ordinal))
				return false;

			if (!string.IsNullOrEmpty(LdapLogin) && !user.LDAPLogin.Equals(LdapLogin, StringComparison.Ordinal))
				return false;

			if (LdapServerId != Guid.Empty && !user.LDAPServerId.Equals(LdapServerId))
				return false;

			if (Id != Guid.Empty && !user.Id.Equals(Id))
				return false;

			return true;
		}

		public UserInfo ApplyChanges(UserInfo user)
		{
			// A lock time on the model is converted back to seconds after EPOCH, so EPOCH plus one
			// hour gives 3600. Without one, the user's value is kept, and Unlock set to true then
			// overrides either value with 0.
			var lockedTill = LockedTill.HasValue ? (long)(LockedTill - EPOCH).Value.TotalSeconds : user.LockedTill;
			if (Unlock.HasValue)
			{
				if (Unlock.Value)
					lockedTill = 0;
			}
			// Null strings and Guid.Empty fall back to the user's current values, and the Id
			// always comes from the user.
			return new UserInfo(user.Id, Name ?? user.Name, Email ?? user.Email, Comment ?? user.Comment,
							DateCreated ?? user.DateCreated, LdapServerId == Guid.Empty ? user.LDAPServerId : LdapServerId, LdapLogin ?? user.LDAPLogin, LdapDomainName ?? user.LDAPDomainName,
							lockedTill, string.Empty, string.Empty, string.Empty, default(ConnectionPolicy));
		}

		private string convertDateTime(DateTime dateTime)
		{
			// Produces a compact UTC stamp with six fractional-second digits, used when no
			// creation date was given.
			return dateTime.ToUniversalTime().ToString("yyyyMMddTHHmmss.ffffff");
		}
	}

	public class FullUserModel : UserModel
	{
		public string Password { get; set; }
	}
}
