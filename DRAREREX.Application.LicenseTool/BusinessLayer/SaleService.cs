/*
 * Calls the sale SOAP service to generate activation keys and to look up system information by
 * serial number. Any exception from the client call is rethrown as a WebException with a formatted
 * message. After that, a non-empty error key in the result is turned into an exception by the
 * injected builder and thrown. The constructor sets the process-wide default web proxy before it
 * creates the client.
 */
using System;
using System.Net;
using System.Text;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Services.Client;
using DRAREREX.Framework.BaseUtils;

namespace DRAREREX.Application.LicenseTool.BusinessLayer
{
	public class SaleService : ISaleService
	{
		readonly ISaleSoapServiceClient _saleSoapServiceClient;
		private readonly ISaleServiceExceptionBuilder _exceptionBuilder;

		public SaleService(ISaleServiceExceptionBuilder exceptionBuilder)
		{
			_exceptionBuilder = Guard.ArgumentNotNull(exceptionBuilder, "exceptionBuilder");
			// WebRequest.DefaultWebProxy is static, so each construction resets it for the whole
			// process. It uses the system proxy with the current user's network credentials.
			setDefaultProxyForAllWebRequest();

			_saleSoapServiceClient = SaleSoapServiceClientFactory.MakeNew();
		}

		/// <summary>
		/// Example: ErrorKey "serial.number.not.found" with params ["A","B"] gives
		/// "serial.number.not.found\n\tA\n\tB". That combined text equals no builder key, so the
		/// builder's fallback exception carries it. An empty key with any params still throws. The
		/// key bytes are decoded as UTF-8 only when there is no error.
		/// </summary>
		public string GenerateKey(string productId, bool isDemo, string activationRequest)
		{
			var generateKeyResult = getKeyResult(productId, isDemo, activationRequest);
			var errorDetails = generateKeyResult.ErrorKey;
			foreach (var error in generateKeyResult.ErrorParams)
			{
				errorDetails += "\n\t" + error;
			}
			
			checkErrorMessage(errorDetails);

			return Encoding.UTF8.GetString(generateKeyResult.Key);
		}

		public SystemInformation FindSystemInformationBySerialNumber(string serialNumber)
		{
			SystemInformation systemInformation;
			try
			{
				systemInformation = _saleSoapServiceClient.FindSystemInformationBySerialNumber(serialNumber);
			}
			catch (Exception e)
			{
				throw new WebException(formatWebServiceErrorMessage(e.Message), e);
			}

			// The error-key check sits outside the try, so the builder's exception reaches the
			// caller unwrapped rather than as a WebException.
			checkErrorMessage(systemInformation.ErrorKey);

			return systemInformation;
		}

		/// <summary>
		/// A null or empty key means success.
		/// </summary>
		private void checkErrorMessage(string errorKey)
		{
			if (!string.IsNullOrEmpty(errorKey))
			{
				throw _exceptionBuilder.GetException(errorKey);
			}
		}

		/// <summary>
		/// The demo path calls GenerateKeyAdvanced and ignores productId. The other path passes
		/// productId as the configuration serial number.
		/// </summary>
		private GenerateKeyResult getKeyResult(string productId, bool isDemo, string activationRequest)
		{
			GenerateKeyResult generateKeyResult;
			try
			{
				if (isDemo)
				{
					var generateParams = new GenerateParams(isDemo);
					generateKeyResult = _saleSoapServiceClient.GenerateKeyAdvanced(activationRequest, generateParams);
				}
				else
				{
					generateKeyResult = _saleSoapServiceClient.GenerateKey(productId, activationRequest);
				}
			}
			catch (Exception e)
			{
				throw new WebException(formatWebServiceErrorMessage(e.Message), e);
			}

			return generateKeyResult;
		}

		/// <summary>
		/// Example: "timeout" becomes "Web server return error: timeout.".
		/// </summary>
		private static string formatWebServiceErrorMessage(string errorMessage)
		{
			return "Web server return error: " + errorMessage + ".";
		}

		private static void setDefaultProxyForAllWebRequest()
		{
			WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
			WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
		}
	}
}
