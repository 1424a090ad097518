/*
 * Builds LS-tool command lines and runs each one through Ls_tool.Action, returning that call's
 * output string. The create calls pass no console input. The restriction calls pass the existing
 * license document as console input, together with a batch of " hosts.{name}.restr+=Feature=value"
 * arguments. Product type and version attributes are added only when the static
 * ChooseLicenseUtilityModeState.SystemType is not Undefined, so that mode must be chosen before a
 * document is created. Every create and apply method wraps any failure in an ApplicationException
 * that keeps the original exception as its inner exception.
 */
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.States;
using DRAREREX.BusinessLayer.Contracts;
using DRAREREX.Framework.BaseUtils.Config;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.BaseUtils.Xml;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DRAREREX.Application.LicenseTool.BusinessLayer
{
    public static class LSToolFacade
    {
        /// <summary>
        /// Plain dictionary lookup; when the feature is absent it returns false and cameraCount is
        /// 0, the default for uint.
        /// </summary>
        public static bool TryGetNumberOfFromHostRestrictionString(LicensedFeatureType param, IDictionary<LicensedFeatureType, uint> hostRestrictions, out uint cameraCount)
        {            
            return hostRestrictions.TryGetValue(param, out cameraCount);
        }

        public static string CreateLicenseDocumentForAllDomainHosts(string addresses, string restrictions, string productId)
        {
            try
            {
                // With id "P1" and a defined system type S, this gives " keys+=ProductId=P1", and
                // then ",goodsSystemType=S " and ",NGPVersion=4.1.0 " join the same list; an empty
                // id starts from a single space, so the later attributes open their own " keys+="
                // list.
                string productIdAttribute = string.IsNullOrEmpty(productId) ? " " : addAttribute("", "ProductId", productId);
                productIdAttribute = addProductType(productIdAttribute);
                productIdAttribute = addProductVersion(productIdAttribute);
                // The attribute text and restrictions are concatenated with no separator added
                // here, so any space before restrictions must come from one of those two strings.
                return launchLsToolAndGetOutput(" --create --add-domain " + addresses + productIdAttribute + restrictions, null);
            }
            catch (Exception e)
            {
                throw new ApplicationException("[LSToolFacade]: Error occurred while creating a license document.", e);
            }
        }

        public static string CreateLicenseDocumentForSpecificHosts(string[] hostNames, string addresses, string restrictions, string productId)
        {
            try
            {
                // No hosts means no tool run and an empty string; a null array throws, and the
                // catch below rewraps that exception.
                if (hostNames.Length == 0)
                {
                    return string.Empty;
                }

                var queryBuilder = new StringBuilder();

                queryBuilder.Append(" --create ");

                // Here the id is written as " keys=" rather than " keys+=", so addAttribute does
                // not find "keys+=" and puts the type and version into a separate " keys+=" list.
                var productIdAttribute = string.IsNullOrEmpty(productId) ? "" : string.Format(" keys={0}={1} ", "ProductId", productId);
                productIdAttribute = addProductType(productIdAttribute);
                productIdAttribute = addProductVersion(productIdAttribute);
                queryBuilder.Append(productIdAttribute);
         
                queryBuilder.Append(" --add-ngp ");
                // Joined with commas and no spaces, e.g. {"a","b"} gives "a,b".
                queryBuilder.Append(getSeparatedHostList(hostNames));

                queryBuilder.Append(" --sponsor-node ");
                queryBuilder.Append(addresses);
                queryBuilder.Append(" " + restrictions);
                return launchLsToolAndGetOutput(queryBuilder.ToString(), null);
            }
            catch (Exception e)
            {
                throw new ApplicationException("[LSToolFacade]: Error occurred while creating a license document for specific hosts.", e);
            }
        }

        public static string ApplyCameraCountRestrictionsToLicenseDocument(string oldLicenseDocument, IEnumerable<KeyValuePair<IHost, int>> cameraCountRestrictions)
        {
            try
            {
                // Appends one argument per host, then runs the tool once in the result selector;
                // hosts A=8 and B=4 give " hosts.A.restr+=Cameras=8 hosts.B.restr+=Cameras=4". An
                // empty sequence still runs the tool with empty arguments and the old document.
                return cameraCountRestrictions.Aggregate(new StringBuilder(),
                        (sb, pair) => sb.Append(string.Format(" hosts.{0}.restr+={1}={2}",
                                                              pair.Key.Name,
                                                              LicensedFeatureType.Cameras,
                                                              pair.Value)),
                        sb => launchLsToolAndGetOutput(sb.ToString(), oldLicenseDocument));
            }
            catch (Exception e)
            {
                throw new ApplicationException("[LSToolFacade]: Error occurred while applying camera count restrictions to license document.", e);
            }
        }

        public static string ApplyMomentQuestRestrictionsToLicenseDocument(string oldLicenseDocument, IEnumerable<KeyValuePair<IHost, MomentQuestAvailability>> momentQuestRestrictions)
        {
            try
            {
                // Only Allowed and ForceAllowed hosts receive MomentQuest=1; every other
                // availability value adds no argument for that host.
                return momentQuestRestrictions
                    .Where(pair => (pair.Value == MomentQuestAvailability.Allowed || pair.Value == MomentQuestAvailability.ForceAllowed))
                    .Aggregate(new StringBuilder(),
                        (sb, pair) => sb.Append(string.Format(" hosts.{0}.restr+={1}={2}",
                                                              pair.Key.Name,
                                                              LicensedFeatureType.MomentQuest,
                                                              1)),
                        sb => launchLsToolAndGetOutput(sb.ToString(), oldLicenseDocument));
            }
            catch (Exception e)
            {
                throw new ApplicationException("[LSToolFacade]: Error occurred while applying moment quest restrictions to license document.", e);
            }
        }

        public static string ApplyArchiveSizeRestrictionToLicenseDocument(string oldLicenseDocument, string hostName, int countOfGigabytes)
        {
            try
            {
                var queryBuilder = new StringBuilder();
                queryBuilder.Append(" ");
                // The enum is formatted by name, so host h with 500 gives "
                // hosts.h.restr+=ArchiveLimitGB=500" after the extra leading space.
                queryBuilder.Append(string.Format(" hosts.{0}.restr+={1}={2}",
                    hostName,
                    LicensedFeatureType.ArchiveLimitGB, countOfGigabytes));

                return launchLsToolAndGetOutput(queryBuilder.ToString(), oldLicenseDocument);
            }
            catch (Exception e)
            {
                throw new ApplicationException("[LSToolFacade]: Error occurred while applying archive size restrictions to license document.", e);

            }
        }

        private static string launchLsToolAndGetOutput(string commandLineArgs, string consoleInputText)
        {
            // The console input, which for restriction calls is the whole license document, is
            // logged at info level along with the arguments.
            Log.Info("[LSToolFacade]: LS-tool is starting with args: {0}, input text: {1}", commandLineArgs, consoleInputText);
            return Ls_tool.Action(commandLineArgs, consoleInputText);
        }

        private static string getSeparatedHostList(string[] hostNames)
        {
            return string.Join(",", hostNames);
        }

        private static string addProductVersion(string queryAddition)
        {
            if (ChooseLicenseUtilityModeState.SystemType != NGPSystemType.Undefined)
            {
                return addAttribute(queryAddition, "NGPVersion", "4.1.0");
            }
            return queryAddition;
        }

        private static string addProductType(string queryAddition)
        {
            if (ChooseLicenseUtilityModeState.SystemType != NGPSystemType.Undefined)
            {
                return addAttribute(queryAddition, "goodsSystemType", ChooseLicenseUtilityModeState.SystemType.ToString());
            }
            return queryAddition;
        }

        private static string addAttribute(string queryAddition, string attributeName, string attributeValue)
        {
            // When a keys+= list is already open, later attributes join it with a comma instead of
            // starting another list.
            if (queryAddition.Contains("keys+="))
            {
                return queryAddition + string.Format(",{0}={1} ", attributeName, attributeValue);
            }
            else
            {
                return queryAddition + string.Format(" keys+={0}={1}", attributeName, attributeValue);
            }
        }
    }
}
