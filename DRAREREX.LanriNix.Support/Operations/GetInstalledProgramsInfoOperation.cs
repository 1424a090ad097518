/*
 * Writes the list of installed programs to InstalledProgramsInformation.csv in the report folder.
 * getInstalledProgramInformation builds the whole text in memory from
 * InstalledProgramInfoCollector, one line per entry. saveToFile then writes it as UTF-8, replacing
 * any earlier file.
 */
using System.Globalization;
using System.IO;
using System.Text;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class GetInstalledProgramsInfoOperation : AbstractOperation
    {
        public GetInstalledProgramsInfoOperation()
        {
            Description = StringResources.GetInstalledProgramsInfoOperation_Desc;
        }

        protected override bool ExecuteOperation()
        {
            saveToFile(Path.Combine(Locations.ReportFolder, "InstalledProgramsInformation.csv"), getInstalledProgramInformation());
            return true;
        }

        private static void saveToFile(string filePath, string textData)
        {
            using (var streamWriter = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                streamWriter.Write(textData);
            }
        }

        private static string getInstalledProgramInformation()
        {
            var builder = new StringBuilder();

            var informationCollector = new InstalledProgramInfoCollector();

            foreach (var info in informationCollector.Collect())
            {
                // Fields are separated by the current culture's list separator, so the columns
                // split correctly in a spreadsheet opened under the same locale, e.g. a comma in
                // en-US or a semicolon in de-DE.
                builder.AppendLine(info.ToFormatedString(CultureInfo.CurrentCulture.TextInfo.ListSeparator));
            }

            return builder.ToString();
        }
    }
}
