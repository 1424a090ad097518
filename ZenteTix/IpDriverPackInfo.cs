/*
 * Decides whether the installed driver pack is at least the version that a given MSI package
 * carries. The needed version is cut from the package's summary Subject after "v.". The installed
 * version comes from RegistryHelper through DriverPackVer. Both are then compared as
 * System.Version values.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace ZenteTix
{
    public class IpDriverPackInfo
    {
        private Session _session;
        private string _path = string.Empty;

        public IpDriverPackInfo(string PathToMsi, Session session = null)
        {
            _session = session;
            _path = PathToMsi;
        }


        public string DriverPackVer
        {
            // Every read queries the registry and logs again, and IsInstalled reads this property
            // twice.
            get { return getInstalledVersion(); }
        }



        public bool IsInstalled()
        {
            string driverPackVer = string.Empty;

            try
            {
                string Subject;

                using (var database = new Database(_path))
                {
                    Subject     = database.SummaryInfo.Subject;
                }

                // Example: "Drivers v.3.1.2" gives "3.1.2". Without "v.", IndexOf returns -1 and
                // the text is kept from index 1 on.
                Subject         = Subject.Substring(Subject.IndexOf("v.") + 2);

                if (!string.IsNullOrEmpty(Subject))
                {
                    driverPackVer = Subject;
                }
            }
            catch (Exception exc)
            {
                CommonHelper.Log(_session, "Unable to get need driver pack version. Exception: " + exc.Message);
            }


            try
            {
                // No installed version means false. An equal or newer version gives true; for
                // example, installed 3.2.0 against needed 3.1.2 makes CompareTo positive. An empty
                // or unparsable needed version makes the Version constructor throw, which is
                // logged.
                if (!string.IsNullOrEmpty(DriverPackVer))
                {
                    System.Version v1 = new System.Version(DriverPackVer);
                    System.Version v2 = new System.Version(driverPackVer);

                    int res = v1.CompareTo(v2);

                    if (res < 0)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                CommonHelper.Log(_session, "Error comparing installed and need Driver Pack version. Exception: " + e.Message);
            }

            return false;
        }


        //Try to get installed driver pack version
        private string getInstalledVersion()
        {
            string result = RegistryHelper.GetDriversVersion();

            string regKeys = String.Join(@", ", RegistryHelper.DrvpackVendorSpecidifcKeys);

            CommonHelper.Log(_session, "We are going to look for " + regKeys);

            if (result == string.Empty)
            {
                CommonHelper.Log(_session, "Can't find installed Driver Pack.");
            }
            else
            {
                CommonHelper.Log(_session, "Driver Pack is installed, ver.=" + result + ".");
            }

            return result;
        }

    } //end of class
}
