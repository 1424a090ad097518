using System;
using System.Windows.Forms;
using garvito.ru.InfraServer;

namespace ManagementConsole
{
	/// <summary>
	/// The System tab's right panel for a started host: what its host agent
	/// ("hosts/&lt;name&gt;/HostAgent/HostAgent") tells of it, one property a line; a host whose
	/// agent cannot be reached shows only its name and the reason.
	/// </summary>
	public class HostViewPanel : UserControl
	{
		private ListView properties;

		public HostViewPanel(string hostName, GuiClient.ManagerImpl manager)
		{
			properties = new ListView();
			properties.View = View.Details;
			properties.FullRowSelect = true;
			properties.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			properties.Dock = DockStyle.Fill;
			properties.Columns.Add("Property", 150);
			properties.Columns.Add("Value", 350);
			Controls.Add(properties);

			add("Host", hostName);
			try
			{
				HostAgent agent = (HostAgent) manager.ResolveObject("hosts/" + hostName + "/HostAgent/HostAgent");
				HostStatus status = agent.GetSelfInfo();
				PlatformInfo platform = agent.GetPlatformInfo();
				add("Friendly name", agent.GetFriendlyName());
				add("Domain", status.DomainName);
				add("Endpoints", status.Endpoints);
				add("Machine", platform.OsMachine);
				add("Operating system", platform.OsSysName + " " + platform.OsRelease + " " + platform.OsVersion);
				add("NGP version", platform.NgpVersion);
			}
			catch (Exception ex)
			{
				garvito.ngp.Common.Logging.Log.Error(ex);
				add("State", "offline: " + ex.Message);
			}
		}

		private void add(string name, string value)
		{
			properties.Items.Add(new ListViewItem(new[] { name, value }));
		}
	}
}
