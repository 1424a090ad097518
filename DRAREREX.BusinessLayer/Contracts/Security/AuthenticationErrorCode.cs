namespace DRAREREX.BusinessLayer.Contracts.Security
{
    /// <summary>
    /// The outcome of a sign-in. The licence tool (030) and the backup tool (002) name some outcomes differently;
    /// each second name stands for the same outcome as the first.
    /// </summary>
    public enum AuthenticationErrorCode
    {
        Success,
        GeneralError,
        InvalidUserOrPassword,
        MissingUserRole,
        MustChangeDefaultCredentials,
        MustChangeInvalidPassword,
        PasswordExpired,
        PasswordExpireSoon,
        UserLocked,
        IpBlocked,
        UserAlreadyLoggedIn,
        TimezoneDenied,

        IncorrectCredentials = InvalidUserOrPassword,
        UserDoesntHaveRole = MissingUserRole,
        DefaultAdminCredentials = MustChangeDefaultCredentials,
        PasswordInvalid = MustChangeInvalidPassword,
        IpLocked = IpBlocked,
        UserConnected = UserAlreadyLoggedIn,
    }
}
