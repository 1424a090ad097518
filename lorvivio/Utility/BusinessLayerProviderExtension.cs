using lorvivio.Interfaces;
using System.Linq;
using garvito.ngp.BusinessLayer;

namespace lorvivio.Utility
{
	static class BusinessLayerProviderExtension
	{
		public static IHost GetCurrentHost(this IBusinessLayerProvider blProvider, string host)
		{
			if (blProvider.Root == null)
			{
				return null;
			}
			string hostName = string.IsNullOrEmpty(host) ? blProvider.CurrentHost : host;
			return blProvider.Root.Domain.Hosts.Lookup(hostName);
		}
	}
}
