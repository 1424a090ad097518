/*
 * Finds the NGP nodes of a cluster by querying supervisors over HTTP. Supervisors are tried in the
 * order given until one answers. The answering supervisor is asked first for its peer list, which
 * becomes the new cluster connection string. It is then asked for the passing ngp-node services,
 * whose tags are turned into node records. The small JSON types only mirror the fields read from
 * those replies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
	class NodeType
	{

	}

	class ServiceType
	{
		public string ID { get; set; }
		public string Service { get; set; }
		public List<string> Tags { get; set; }
		public int Port { get; set; }
		public string Address { get; set; }
	}

	class Check
	{

	}

	class ServiceEntry
	{
		public NodeType Node { get; set; }
		public ServiceType Service { get; set; }
		public List<Check> Checks { get; set; }
	}

	class ClusterNgpNodeDiscovery
	{
		private const int DEFAULT_SUPERVISOR_PORT = 4000;
		private const string NODE_TAG = "node";
		private const string ENPOINTS_TAG = "endpoints";
		private const string NBL_ENPOINTS_TAG = "bl-endpoints";

		/// <summary>
		/// Splitting on commas leaves an empty string as a single entry, so it still gets one
		/// attempt. Any exception from one supervisor moves on to the next. If every supervisor
		/// fails, DiscoveryFailedException carries the last error.
		/// </summary>
		internal static BusinessLayer.ClusterDiscovery.Result Discover(string connectionString)
		{
			var result = new BusinessLayer.ClusterDiscovery.Result();

			var supervisors = connectionString.Split(new[] { "," }, StringSplitOptions.None);

			Exception lastException = null;
			foreach (var supervisor in supervisors)
			{
				try
				{
					var ip = string.Empty;
					var port = DEFAULT_SUPERVISOR_PORT;
					parseAddressAndPort(supervisor, ref ip, ref port);

					var peers = requestPeers(ip, port);
					// The queried supervisor goes first, and Distinct keeps first occurrences. So
					// supervisor "a" with peers ["b","a"] yields "a,b".
					peers.Insert(0, supervisor);
					result.ClusterConnectionString = string.Join(",", peers.Distinct());

					result.NgpNodes = requestServices(ip, port);
					return result;
				}
				catch (Exception ex)
				{
					Log.Warn("Request to {0} failed with error {1}", supervisor, ex);
					lastException = ex;
				}
			}
			throw new ClusterDiscovery.DiscoveryFailedException("Can't discover NGP nodes for cluster", lastException);
		}

		private static void parseAddressAndPort(string address, ref string ip, ref int port)
		{
			ip = address;
			var colonPosition = address.IndexOf(':');
			if ((colonPosition >= 0) && (colonPosition < address.Length - 1))
			{
				if (int.TryParse(address.Substring(colonPosition + 1), out port))
				{
					ip = address.Substring(0, colonPosition);
				}
			}
		}

		private static string SafeGetValue(Dictionary<string, string> kvpairs, string key)
		{
			var value = string.Empty;
			kvpairs.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// Only entries reporting at least two health checks are kept.
		/// </summary>
		private static IEnumerable<ServiceEntry> IgnoreOrphanedServices(IEnumerable<ServiceEntry> input)
		{
			return input.Where(s => s.Checks.Count >= 2);
		}

		private static List<BusinessLayer.ClusterDiscovery.NgpNode> requestServices(string address, int port)
		{
			var result = RequestData(string.Format("http://{0}:{1}/v1/health/service/ngp-node?passing", address, port));
			var services = JsonConvert.DeserializeObject<List<ServiceEntry>>(result);
			var hosts = new List<BusinessLayer.ClusterDiscovery.NgpNode>();
			foreach (var entry in IgnoreOrphanedServices(services))
			{
				// Tags are read as key=value: "node=n1" maps "node" to "n1", while "flag" and
				// "a=b=c" map to an empty value. A repeated key makes ToDictionary throw, which
				// fails this supervisor.
				var config = entry.Service.Tags.Select(value => value.Split('=')).ToDictionary(pair => pair[0], pair => (pair.Length == 2) ? pair[1] : string.Empty);

				var host = new BusinessLayer.ClusterDiscovery.NgpNode()
				{
					NodeId = SafeGetValue(config, NODE_TAG),
					Endpoints = SafeGetValue(config, ENPOINTS_TAG),
					NativeBLEndpoints = SafeGetValue(config, NBL_ENPOINTS_TAG)
				};
				hosts.Add(host);
			}
			return hosts;
		}

		private static List<string> requestPeers(string address, int port)
		{
			var result = RequestData(string.Format("http://{0}:{1}/v1/status/peers", address, port));
			return JsonConvert.DeserializeObject<List<string>>(result);
		}

		/// <summary>
		/// Each request waits at most 3000 ms. If the body cannot be read, the response counts as
		/// not OK. A non-OK status throws ApplicationException after the response is closed.
		/// </summary>
		private static string RequestData(string url)
		{
            var webRequest = WebRequest.Create(url);
			webRequest.Credentials = CredentialCache.DefaultCredentials;
			webRequest.Timeout = 3000;

			var response = webRequest.GetResponse();

			var responseOk = ((HttpWebResponse)response).StatusCode == HttpStatusCode.OK;

			var responceFromServer = string.Empty;
			try
			{
				Stream dataStream = response.GetResponseStream();
				var reader = new StreamReader(dataStream);
				responceFromServer = reader.ReadToEnd();
				reader.Close();
			}
			catch (Exception ex)
			{
				Log.Warn("Can't get url {0} error {1}", url, ex);
				responseOk = false;
			}
			
			response.Close();

			if (!responseOk)
			{
				throw new ApplicationException("Can't discover ngp nodes. Status:" + ((HttpWebResponse)response).StatusDescription);
			}
			return responceFromServer;
        }
	}
}
