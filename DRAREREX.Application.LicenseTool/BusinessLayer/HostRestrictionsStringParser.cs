using DRAREREX.Framework.BaseUtils;
using System.Text.RegularExpressions;

namespace DRAREREX.Application.LicenseTool.BusinessLayer
{    
    /// <summary>
    /// Provides readwrite access to the Restrictions param of the Host object.
    /// </summary>
    public static class HostRestrictionsStringParser
    {
        private const string VALUE_GROUP = "ValueGroup"; 
        private const string KEY_VALUE_GROUP = "KeyValueGroup"; 

        ///<summary>
        /// Tries to read the restriction value.
        ///</summary>
        ///<param name="hostRestrictionsString">The Restrictions string, e.g. hosts.{hostName}.restr+={restrTag}=xx,{restrTag}=xx,.. .</param>
        ///<param name="restrictionTag">The restriction tag to read.</param>
        ///<param name="restrictionValue">The value read.</param>
        ///<returns>True if the value was read, false otherwise.</returns>
        public static bool TryGetRestriction(string hostRestrictionsString, string restrictionTag, out int restrictionValue)
        {            
            var matchedGroup = findMatchedGroup(hostRestrictionsString, restrictionTag, VALUE_GROUP);

            restrictionValue = 0;

            return matchedGroup != null && int.TryParse(matchedGroup.Value, out restrictionValue);
        }

        ///<summary>
        /// Inserts a pair of restrictionTag=restrictionValue into the Host.Restriction attribute if such a pair doesn't exists.
        /// If the pair exists and toOverwriteValueIfExists is set to true, the restrictionValue in the pair is overridden with a new one.
        ///</summary>
        ///<param name="hostRestrictionsString">The Restrictions string, e.g. hosts.{hostName}.restr+={restrTag}=xx,{restrTag}=xx,.. .</param>
        ///<param name="restrictionTag">The restriction tag to set.</param>
        ///<param name="restrictionValue">The new restiction value.</param>
        ///<param name="toOverwriteValueIfExists">The flag to overwire the value.</param>
        ///<returns>The new Restrictions string.</returns>
        public static string SetRestriction(string hostRestrictionsString, string restrictionTag, int restrictionValue, bool toOverwriteValueIfExists)
        {            
            var matchedGroup = findMatchedGroup(hostRestrictionsString, restrictionTag, VALUE_GROUP);
            
            int monitorStartingCapacity;
            if (matchedGroup != null && int.TryParse(matchedGroup.Value, out monitorStartingCapacity))
            {
                // the restriction tag exists
                if (toOverwriteValueIfExists)
                {
                    // overriding the value
                    monitorStartingCapacity = restrictionValue; 
                }

                // building restrictions string
                return hostRestrictionsString.Substring(0, matchedGroup.Index) 
                    + monitorStartingCapacity 
                    + hostRestrictionsString.Substring(matchedGroup.Index + matchedGroup.Length);
            }

            var endingFiller = hostRestrictionsString.EndsWith("=") ? "" : ",";

            // restriction tag wasn't found, mearly adding it
            return hostRestrictionsString + endingFiller + string.Format("{0}={1}", restrictionTag, restrictionValue);
        }

        ///<summary>
        /// Removes a pair of restrictionTag={value} from the Host.Restriction attribute if found.
        ///</summary>
        ///<param name="hostRestrictionsString">The Restrictions string, e.g. hosts.{hostName}.restr+={restrTag}=xx,{restrTag}=xx,.. .</param>
        ///<returns>The new Host.Restriction attribute if restrictionTag was found, otherwise - original.</returns>
        public static string RemoveRestriction(string hostRestrictionsString, string restrictionTag)
        {
            var matchedGroup = findMatchedGroup(hostRestrictionsString, restrictionTag, KEY_VALUE_GROUP);

            // building restrictions string
            return matchedGroup != null ? hostRestrictionsString.Substring(0, matchedGroup.Index) +
                        hostRestrictionsString.Substring(matchedGroup.Index + matchedGroup.Length)
                    : hostRestrictionsString;
        }

        private static Group findMatchedGroup(string hostRestrictionsString, string restrictionTag, string groupName)
        {
            checkInputRestrictionsString(hostRestrictionsString);

            var regex = new Regex(generatePattern(restrictionTag));
            var match = regex.Match(hostRestrictionsString);

            while (match.Success)
            {
                var g = match.Groups[groupName];
                if (g.Success)
                {
                    return g;
                }

                match = match.NextMatch();
            }

            return null;
        }

        private static void checkInputRestrictionsString(string hostRestrictionsString)
        {
            if (hostRestrictionsString.Contains(" "))
            {
                Guard.LogAndFail("[HostRestrictionsStringParser] Unexpected characters were detected in the restrictions string: '{0}'; parsing may work incorrectly.", hostRestrictionsString);
            }
        }        

        private static string generatePattern(string keyName)
        {
            // the first pattern matches a key=value pair that directly follows '=' (the first key),
            // the second one matches a pair that follows a comma (any later key).
            string firstKeyPattern = @".*[=]+(?<KeyValueGroup>" + keyName + @"=(?<ValueGroup>\d+)[,]*).*";
            string nonFirstKeyPattern = @".*(?<KeyValueGroup>[,]+" + keyName + @"=(?<ValueGroup>\d+)).*";
            return firstKeyPattern + @"|" + nonFirstKeyPattern;
        }
    }
}
