/*
 * Turns the DOMAIN_NAME_TYPE choice into the domain properties. NewDomain or an empty choice gets
 * a fresh GUID as NGP_DOMAIN_NAME with the friendly name "Default". WithoutDomain clears the name,
 * and TheSameDomain marks both values "__KEEP__". For silent installs the choice comes from
 * whether a previous shared database was found, so SilentSetDomainNameType must run before
 * GenerateDomainId.
 */
using System;
using System.Management;
using Microsoft.Deployment.WindowsInstaller;

namespace ZenteTix
{
    public class DomainCustomActions
    {
        [CustomAction]
        public static ActionResult GenerateDomainId(Session session)
        {
            // Unrecognised values fall through to the final return and leave all three properties
            // untouched.
            if (session["DOMAIN_NAME_TYPE"] == "NewDomain" || String.IsNullOrEmpty(session["DOMAIN_NAME_TYPE"]))
            {
                session["VALIDATE_DOMAIN_NAME"] = "1";
                session["NGP_DOMAIN_FRIENDLY_NAME"] = "Default";
                session["NGP_DOMAIN_NAME"] = Guid.NewGuid().ToString();
                return ActionResult.Success;
            }


            if (session["DOMAIN_NAME_TYPE"] == "WithoutDomain")
            {
                session["VALIDATE_DOMAIN_NAME"] = "1";
                session["NGP_DOMAIN_FRIENDLY_NAME"] = "__KEEP__";
                session["NGP_DOMAIN_NAME"] = "";
                return ActionResult.Success;
            }

            if (session["DOMAIN_NAME_TYPE"] == "TheSameDomain")
            {
                session["VALIDATE_DOMAIN_NAME"] = "1";
                session["NGP_DOMAIN_FRIENDLY_NAME"] = "__KEEP__";
                session["NGP_DOMAIN_NAME"] = "__KEEP__";
                return ActionResult.Success;
            }

            return ActionResult.Success;
        }


        [CustomAction]
        public static ActionResult SilentSetDomainNameType(Session session)
        {
            try
            {
                // When RAFT_FEATURE is "1", DOMAIN_NAME_TYPE keeps whatever value it already
                // holds.
                if (session["RAFT_FEATURE"] == "1")
                    return ActionResult.Success;

                if (session["IS_PREVIOUS_SHARED_DATABASE_EXIST"] == "yes")
                {
                    session["DOMAIN_NAME_TYPE"] = "TheSameDomain";
                }
                else
                {
                    session["DOMAIN_NAME_TYPE"] = "NewDomain";
                }
            }
            catch (Exception e)
            {
                CommonHelper.Log(session, "Exception: " + e.Message);
            }

            return ActionResult.Success;
        }

    }
}
