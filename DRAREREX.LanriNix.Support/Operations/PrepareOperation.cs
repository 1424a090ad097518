/*
 * Unpacks the helper tools into the utility folder before collection starts. It writes the
 * embedded 7-Zip self-extractor from resources, runs it to extract into the utility folder, and
 * then deletes it. Next it writes the tools resource as tools.tmp and creates cs.dll through
 * CreateFileFromResource. Embedded bytes pass through extractFileFromResource, which XORs them
 * with a rolling key before writing.
 */
using System.Diagnostics;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.Support.Properties;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class PrepareOperation : AbstractOperation
    {
        public PrepareOperation()
        {
            IsHidden = true;
        }
        
        protected override bool ExecuteOperation()
        {
            string sevenZipPath = Path.Combine(Locations.UtilityFolder, "7za.sfx.exe");

            extractFileFromResource(sevenZipPath, Resources._7za);

            // -y answers every prompt with yes, -p supplies the archive password and -o sets the
            // output folder; with UseShellExecute false the executable is started directly.
            var sevenZaProcessStartInfo = new ProcessStartInfo(sevenZipPath,
                                                               string.Format(" -y -pitv -o\"{0}\"", Locations.UtilityFolder))
            {
                UseShellExecute = false,
            };

            using (CurrentProcess = new ProcessEx(sevenZaProcessStartInfo))
            {
                // RunAndWait blocks until extraction ends, so the self-extractor is no longer
                // running when it is deleted below.
                CurrentProcess.RunAndWait();
            }
            
            File.Delete(sevenZipPath);

            extractFileFromResource(Path.Combine(Locations.UtilityFolder, "tools.tmp"), Resources.tools);

            CreateFileFromResource(Locations.UtilityFolder + "cs.dll");

            return true;
        }

        private static void extractFileFromResource(string filename, byte[] resource)
        {
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                byte[] bts = resource;
                // The key starts at 133 and rises by one per byte, wrapping from 255 to 1, so it
                // is never 0; e.g. byte 0 uses 133, byte 122 uses 255 and byte 123 uses 1.
                int key = 133;
                for (int i = 0; i < bts.Length; i++)
                {
                    // bts refers to the same array as the resource parameter, so the XOR rewrites
                    // that array itself before it is written whole.
                    bts[i] = (byte)(bts[i] ^ key);
                    key++;
                    if (key > 255)
                    {
                        key = 1;
                    }
                }

                stream.Write(bts, 0, bts.Length);
                stream.Close();
            }
        }
    }
}
