/*
 * Internal contract, seen only inside its assembly, for formatting the differences found in file
 * information.
 */
namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
    internal interface IFileInformationDiff
    {
        /// <summary>
        /// An non empty result text to view some info 
        /// for support engineers. Empty, if there 
        /// is no differences in data.
        /// </summary>        
        string GetFormattedDifferences();
    }
}
