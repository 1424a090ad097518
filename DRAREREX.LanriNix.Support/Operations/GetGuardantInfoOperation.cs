/*
 * Lists the protection dongles that the Guardant API finds on the local machine into guardants.txt
 * in the report folder. It writes one line per dongle, then either a closing count or a not-found
 * line. The API calls run in a fixed order: startup, handle creation, a First search then Next
 * searches, handle close, and cleanup. Nested finally blocks keep the close before the cleanup on
 * every exit path.
 */
using System;
using System.IO;
using Guardant;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class GetGuardantInfoOperation : AbstractOperation
    {
        const string GUARDANT_OUT_FILE_NAME = "guardants.txt";

        public GetGuardantInfoOperation()
        {
            Description = StringResources.GetGuardantInfoOperation_Desc;
        }

        /// <summary>
        /// Returns true once the search has run to its end without an exception, even when no
        /// dongle was found or the search stopped on an error code. Exceptions are logged here and
        /// give false.
        /// </summary>
        protected override bool ExecuteOperation()
        {
            var isFindDonglesSuccess = false;
            try
            {
                GrdE nRet = GrdApi.GrdStartup(GrdFMR.Local);
                try
                {
                    Handle hDriver = new Handle();
                    FindInfo findInfo = new FindInfo();
                    hDriver = GrdApi.GrdCreateHandle(hDriver, GrdCHM.MultiThread);
                    // A zero address means no handle was created; the early return still runs
                    // GrdCleanup through the outer finally.
                    if (hDriver.Address == 0)
                    {
                        GuardantErrorHandling(GrdE.MemoryAllocation);
                        return isFindDonglesSuccess;
                    }
                    try
                    {
                        uint reserved = 0;
                        nRet = GrdApi.GrdFind(hDriver, GrdF.First, out reserved, out findInfo);
                        // FileMode.Create replaces any earlier report, so the file exists even
                        // when no dongles are found.
                        using (var stream = new FileStream(Path.Combine(Locations.ReportFolder, GUARDANT_OUT_FILE_NAME), FileMode.Create))
                        using (TextWriter tw = new StreamWriter(stream))
                        {
                            var currentDonglesCount = 0;
                            while (nRet == GrdE.OK)
                            {
                                currentDonglesCount++;
                                var productName = findInfo.dwPublicCode.ToString();
                                // Two known public codes are replaced by names; any other code is
                                // written as its number.
                                switch (findInfo.dwPublicCode)
                                {
                                    case -683583669:
                                        productName = "URAGAN";
                                        break;
                                    case 1083744119:
                                        productName = "DRAREREX";
                                        break;
                                }

                                var findDonglesOutput = StringResources.GetGuardantInfoOperation_DongleInfoFormat(currentDonglesCount, findInfo.dwID, reserved, productName);
                                tw.WriteLine(findDonglesOutput);
                                nRet = GrdApi.GrdFind(hDriver, GrdF.Next, out reserved, out findInfo);

                                if (nRet == GrdE.AllDonglesFound)
                                    tw.WriteLine(StringResources.GetGuardantInfoOperation_AllDonglesFoundFormat(currentDonglesCount));
                            }
                            if (currentDonglesCount == 0)
                                tw.WriteLine(StringResources.GetGuardantInfoOperation_DonglesNotFound);
                        }
                        // Any final code other than AllDonglesFound, such as an error from the
                        // first search, is logged but leaves the return value unchanged.
                        if (nRet != GrdE.AllDonglesFound || hDriver.Address == 0)
                        {
                            GuardantErrorHandling(nRet);
                        }
                    }
                    finally
                    {
                        nRet = GrdApi.GrdCloseHandle(hDriver);
                    }
                    isFindDonglesSuccess = true;
                }
                finally
                {
                    nRet = GrdApi.GrdCleanup();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetGuardantInfoOperation fail");
            }
            return isFindDonglesSuccess;
        }

        GrdE GuardantErrorHandling(GrdE nRet)
        {
            Log.Error("Handling message: {0}", GrdApi.PrintResult((int)nRet));
            return nRet;
        }
    }
}
