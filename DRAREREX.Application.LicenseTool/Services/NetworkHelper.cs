/*
 * Checks whether the sale service can be reached by making a test call, and sets up the
 * process-wide default web proxy before that first check.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using DRAREREX.Application.LicenseTool.BusinessLayer;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Services.Client;
using DRAREREX.Framework.BaseUtils;

namespace DRAREREX.Application.LicenseTool.Services
{
    internal static class NetworkHelper
    {
        /// <summary>
        /// Runs once, before the first use of NetworkHelper. It sets WebRequest.DefaultWebProxy for
        /// the whole process to the system proxy with the current user's default network
        /// credentials, which affects later web requests in the process.
        /// </summary>
        static NetworkHelper()
        {
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Investigated")]
        public static bool IsNetConnected()
        {
            try
            {
                // A new client is made for each probe and its reply is ignored; any exception,
                // whether proxy, DNS, HTTP or SOAP, is passed to Guard.LogAndFail and counts as
                // not connected.
                SaleSoapServiceClientFactory.MakeNew().TesService("SaleServiceSoap");                
            }
            catch (Exception ex)
            {
                Guard.LogAndFail("[NetworkHelper]: Test sale service failed: {0}", ex);
                return false;
            }

            return true;
        }
    }
}
