/*
 * Wraps a registration helper, reached through a Robust wrapper, to bind or unbind a domain, check
 * whether it is bound, and read or write the proxy settings and cloud URL. Each public method does
 * its work inside ExecuteMethod and sets a captured local from the success callback. The error
 * callback only logs, so a failed call leaves that local at its default (Failed, Unknown, null or
 * false). Static helpers translate between the helper's result and proxy types and this layer's
 * own types.
 */
using System;
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer.NetCore;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.CloudClient;

namespace garvito.ngp.BusinessLayer.Impl
{
	public class CloudClient : ICloudClient
	{
		private readonly Robust<RegHelper> _regHelper;

		public CloudClient(IClientHelper helper)
		{
			// The factory yields null when the resolved object is not a RegHelper, because it uses
			// an as-cast.
			_regHelper = new Robust<RegHelper>(() => helper.ResolveObject("CloudClient.0/RegHelper") as RegHelper);
		}

		public EBindDomainResult Bind(string token)
		{
			// Remains Failed unless the success callback assigns it, so a failed call is both
			// logged and returned as Failed.
			EBindDomainResult result = EBindDomainResult.Failed;

			_regHelper.ExecuteMethod(client =>
			{
				result = convertRegistrationResult(client.Bind(token));
			},
			ex =>
			{
				Log.Error(ex, "Can't bind domain");
			});
			
			Log.Info("Domain registration completed with result: {0}", result);
			return result;
		}

		public EBindDomainResult Unbind()
		{
			EBindDomainResult result = EBindDomainResult.Failed;
			
			_regHelper.ExecuteMethod(client =>
			{
				result = convertRegistrationResult(client.Unbind());
			},
			ex =>
			{
				Log.Error(ex, "Can't unbind domain");
			});
			
			Log.Info("Domain registration completed with result: {0}", result);
			return result;
		}

		public EDomainStatus GetDomainStatus()
		{
			EDomainStatus result = EDomainStatus.Unknown;

			_regHelper.ExecuteMethod(client =>
			{
				// Unknown is returned only when this check does not complete; otherwise the
				// boolean maps directly to Bound or NotBound.
				result = (client.IsDomainBound()) ? EDomainStatus.Bound : EDomainStatus.NotBound;
			},
			ex =>
			{
				Log.Error(ex, "Can't get domain status");
			});

			return result;
		}

		public ProxySettings GetProxySettings()
		{
			// Stays null when the connection info could not be read or converted.
			ProxySettings result = null;

			_regHelper.ExecuteMethod(client =>
			{
				result = convertConnectionInfo(client.GetConnectionInfo());
			},
			ex =>
			{
				Log.Error(ex, "Can't get connection info");
			});

			return result;
		}

		public void UpdateProxySettings(ProxySettings settings)
		{
			_regHelper.ExecuteMethod(client =>
			{
				client.UpdateProxySettings(convertProxySettings(settings));
			},
			ex =>
			{
				Log.Error(ex, "Can't set proxy settings");
			});
		}

		public bool UpdateCloudUrl(string cloudUrl)
		{
			var result = false;
			_regHelper.ExecuteMethod(client=> 
			{ 
				client.UpdateCloudUrl(cloudUrl);
				// Reached only after UpdateCloudUrl returns, so an exception it throws leaves the
				// method returning false.
				result = true;
			},
			ex =>
			{
				Log.Error(ex,"Can't update cloud url");
			});
			return result;
		}

		private static EBindDomainResult convertRegistrationResult(EDomainOperationResult result)
		{
			switch (result)
			{
				case EDomainOperationResult.Success:
					return EBindDomainResult.Success;
				case EDomainOperationResult.InvalidToken:
					return EBindDomainResult.InvalidToken;
				case EDomainOperationResult.AlreadyDone:
					return EBindDomainResult.AlreadyDone;
			}

			// Any operation result not matched above becomes Failed.
			return EBindDomainResult.Failed;
		}

		private static ProxySettings convertConnectionInfo(garvito.ru.CloudClient.ConnectionInfo connectionInfo)
		{
			var result = new ProxySettings();
			// A type with no listed counterpart falls to Undefined. Endpoint, login and password
			// are copied unchanged.
			switch (connectionInfo.ProxyInfo.Type)
			{
				case EProxyType.None:
					result.Type = ECloudProxyType.None;
					break;
				case EProxyType.Static:
					result.Type = ECloudProxyType.Static;
					break;
				case EProxyType.Web:
					result.Type = ECloudProxyType.Web;
					break;
				default:
					result.Type = ECloudProxyType.Undefined;
					break;
			}
			result.Endpoint = connectionInfo.ProxyInfo.Endpoint;
			result.Login = connectionInfo.ProxyInfo.Login;
			result.Password = connectionInfo.ProxyInfo.Password;

			return result;
		}

		private static ProxyInfo convertProxySettings(ProxySettings proxySettings)
		{
			var result = new ProxyInfo();
			// This is the reverse of convertConnectionInfo. An unmatched value, such as
			// ECloudProxyType.Undefined, becomes EProxyType.Undefined.
			switch (proxySettings.Type)
			{
				case ECloudProxyType.None:
					result.Type = EProxyType.None;
					break;
				case ECloudProxyType.Static:
					result.Type = EProxyType.Static;
					break;
				case ECloudProxyType.Web:
					result.Type = EProxyType.Web;
					break;
				default:
					result.Type = EProxyType.Undefined;
					break;
			}
			result.Endpoint = proxySettings.Endpoint;
			result.Login = proxySettings.Login;
			result.Password = proxySettings.Password;

			return result;
		}
	}
}
