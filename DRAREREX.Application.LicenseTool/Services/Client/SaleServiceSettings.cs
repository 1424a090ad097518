using System;
using System.Configuration;

namespace DRAREREX.Application.LicenseTool.Services.Client
{
    /// <summary>
    /// Where the online sale (activation) service answers: the setting SaleServiceUrl of LicenseTool.exe.config,
    /// or the environment variable SALE_SERVICE_URL where it is set (it wins).
    /// </summary>
    internal static class SaleServiceSettings
    {
        public const string SERVICE_NAMESPACE = "urn:SaleService";

        public static string Url
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("SALE_SERVICE_URL");
                if (string.IsNullOrEmpty(url))
                    url = ConfigurationManager.AppSettings["SaleServiceUrl"];
                if (string.IsNullOrEmpty(url))
                    throw new ConfigurationErrorsException("The sale service's address (the setting SaleServiceUrl) is not set.");
                return url;
            }
        }
    }
}
