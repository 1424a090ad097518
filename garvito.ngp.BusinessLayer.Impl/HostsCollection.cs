/*
 * Keeps the domain's hosts as Host objects keyed by name and mirrors creation and removal notices
 * from the domain. Creating or deleting a host distributes a ticket to the domain and then changes
 * the local collection. Added and Removed apply an incoming notice only when its timestamp is
 * newer than the last one recorded for that host name, and they run under a lock on the timestamp
 * map.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
	using System;
	using System.Collections.Generic;

	using ConfiguratorInterface;

	using garvito.ru.InfraServer;
	using garvito.ngp.Common;

	internal class HostsCollection : TypedServiceProvider<IHost>
	{
		IAdminClientHelper _adminHelper;
		HostAgent _hostAgent;
		garvito.ru.InfraServer.Domain _domain;
		Domain _parentDomain;

		/// <summary>
		/// Last applied POSIX timestamp per host name, used to drop stale or repeated notices.
		/// </summary>
		Dictionary<string, DateTime> _timestamps;

		public HostsCollection(IAdminClientHelper adminHelper, HostAgent hostAgent, Domain parentDomain)
		{
			_adminHelper = adminHelper;
			_hostAgent = hostAgent;
			_domain = hostAgent.GetDomain();
			_parentDomain = parentDomain;
			_timestamps = new Dictionary<string, DateTime>();

			HostStatus[] hosts = _domain.EnumerateHostStatuses(true);

			IHost h;
			foreach (HostStatus hs in hosts)
			{
				// A host that fails to build, add or record is logged and skipped, so one bad
				// entry does not stop loading the rest.
				try
				{
					h = new Host(_adminHelper, hs.HostName, _parentDomain);
					Add(h, h.Name);

					_timestamps.Add(hs.HostName, Utils.ParsePosixTime(hs.Timestamp));
				}
				catch (Exception e)
				{
					Utils.Log(e);
				}
			}
		}

		public override void Create(string hostName, params object[] createParams)
		{
			Ticket[] tickets = new Ticket[1];
			tickets[0].DomainName = _domain.GetName();
			tickets[0].HostName = hostName;
			tickets[0].Ior = "";
			tickets[0].TimeCreation = Utils.ToPosixString(DateTime.UtcNow);
			tickets[0].Type = ETicketType.TicketCreation;
			_domain.DistributeTickets(tickets);

			Host h = new Host(_adminHelper, hostName, _parentDomain);
			// If adding fails, for example on a duplicate name, the new Host is disposed and the
			// error is swallowed; the creation ticket has already been sent by then.
			try
			{
				Add(h, h.Name);
			}
			catch
			{
				h.Dispose();
			}
		}

		public override void Delete(IHost h)
		{
			Ticket[] tickets = new Ticket[1];
			tickets[0].DomainName = _domain.GetName();
			tickets[0].HostName = h.Name;
			tickets[0].Ior = "";
			tickets[0].Type = ETicketType.TicketRemove;
			tickets[0].TimeCreation = Utils.ToPosixString(DateTime.UtcNow);
			_domain.DistributeTickets(tickets);

			DestroyHost(h.Name);
		}

		public void Added(string hostName, string posixTimestamp)
		{
			DateTime timestamp = Utils.ParsePosixTime(posixTimestamp);

			lock (_timestamps)
			{
				// Example: with 100 recorded, a notice stamped 100 or 90 is ignored, while one
				// stamped 120 rebuilds the host and records 120.
				if (_timestamps.ContainsKey(hostName) && _timestamps[hostName] >= timestamp)
					return;

				DestroyHost(hostName);

				Host host = new Host(_adminHelper, hostName, _parentDomain);

				// Copies DaysKeep from the first database of the first existing host that has one;
				// hosts without a database leave daysKeep at -1 and the search moves on. The new
				// host is not added yet, so it never copies from itself.
				int daysKeep = -1;
				foreach (Host h in this)
				{
					foreach (VmdaDatabase db in h.VmdaDatabases)
					{
						daysKeep = db.DaysKeep;
						break;
					}
					if (daysKeep >= 0)
					{
						foreach (VmdaDatabase db in host.VmdaDatabases)
						{
							db.DaysKeep = daysKeep;
						}
						break;
					}
				}
                    
				Add(host);

				_timestamps[hostName] = timestamp;
			}
		}

		public void Removed(string hostName, string posixTimestamp)
		{
			DateTime timestamp = Utils.ParsePosixTime(posixTimestamp);

			lock (_timestamps)
			{
				if (_timestamps.ContainsKey(hostName) && _timestamps[hostName] >= timestamp)
					return;

				DestroyHost(hostName);

				_timestamps[hostName] = timestamp;
			}
		}

		/// <summary>
		/// Does nothing when the name is absent or its entry is not a Host.
		/// </summary>
		void DestroyHost(string name)
		{
			Host host = Lookup(name) as Host;
			if (host != null)
			{
				Remove(name);
				host.Dispose();
			}
		}
	}
}
