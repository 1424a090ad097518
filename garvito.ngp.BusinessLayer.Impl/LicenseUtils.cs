/*
 * Bridges the native license functions and the remote license service. BuildAuthInfo and
 * IsValidAuthInfo share one pattern: create a native handle, throw LicenseFailed if the handle is
 * zero, add each argument with its length, then finish. The client side returns the built text,
 * and the server side returns whether the verifier accepted it. ConvertLicenseError maps the
 * service's failure reason to a local exception subtype.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    #region

    using global::System;
    using global::System.Text;
    using global::garvito.ngp.Application;
    using LicenseService_package = global::garvito.ru.InfraServer.LicenseService_package;

    #endregion

    internal class LicenseUtils
    {
        public static string BuildAuthInfo(string[] args)
        {
            IntPtr sts = LicenseFunctional.LS_ClientAuthBuilderCreate();
            if (IntPtr.Zero == sts)
            {
                throw new LicenseFailed("Could not create an authentication builder");
            }
            foreach (string arg in args)
            {
                // The length passed is the string's character count.
                LicenseFunctional.LS_ClientAuthBuilderAdd(sts, arg, (uint) arg.Length);
            }
            // The result holds at most 1024 characters; that capacity is passed as the limit the
            // finish call may write.
            StringBuilder result = new StringBuilder(1024);
            LicenseFunctional.LS_ClientAuthBuilderFinish(sts, result, (uint) result.Capacity);
            return result.ToString();
        }

        public static bool IsValidAuthInfo(string authInfo, string[] args)
        {
            IntPtr sts = LicenseFunctional.LS_ServerAuthVerifierCreate(authInfo);
            if (IntPtr.Zero == sts)
            {
                throw new LicenseFailed("Could not create an authentication verifier");
            }
            foreach (string arg in args)
            {
                LicenseFunctional.LS_ServerAuthVerifierAdd(sts, arg, (uint) arg.Length);
            }
            // A nonzero result from the verifier means valid, and zero means false.
            return 0 != LicenseFunctional.LS_ServerAuthVerifierFinish(sts);
        }

        public static LicenseFailed ConvertLicenseError(LicenseService_package.LicenseFailed e)
        {
            switch (e.reason)
            {
                case LicenseService_package.LF_Reason.LF_INVALID:
                    return new LicenseInvalid();
                case LicenseService_package.LF_Reason.LF_EXPIRED:
                    return new LicenseExpired();
                case LicenseService_package.LF_Reason.LF_LIMIT_EXCEEDED:
                    return new LicenseLimitExceeded();
                case LicenseService_package.LF_Reason.LF_MISMATCH:
                    return new LicenseMismatch();
                case LicenseService_package.LF_Reason.LF_NOT_FOUND:
                    return new LicenseNotFound();
                case LicenseService_package.LF_Reason.LF_OTHER:
                    return new LicenseOther();
                case LicenseService_package.LF_Reason.LF_OUT_OF_RANGE:
                    return new LicenseOutOfRange();
                // Unlisted reasons fall back to the base LicenseFailed, keeping the remote
                // message.
                default:
                    return new LicenseFailed(e.Message);
            }
        }
    }
}
