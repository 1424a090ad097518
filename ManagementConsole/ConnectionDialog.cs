using System;
using System.Windows.Forms;
using garvito.ngp.Common;

namespace ManagementConsole
{
	/// <summary>
	/// Asks where and as whom the console connects: the node (typed or picked among the nodes
	/// NodeSelectorComboBox detects), the endpoints of its naming service, the user name and the
	/// password. Picking a detected node puts its endpoints in; OK or Cancel close the dialog.
	/// </summary>
	public class ConnectionDialog : Form
	{
		private NodeSelectorComboBox nodeSelector;
		private TextBox endpoints;
		private TextBox userName;
		private TextBox password;

		public ConnectionDialog()
		{
			Text = "Connect to";
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new System.Drawing.Size(360, 160);

			nodeSelector = new NodeSelectorComboBox();
			nodeSelector.SelectedNode = Utils.NgpNodeName;
			nodeSelector.SelectedIndexChanged += nodeSelector_SelectedIndexChanged;
			endpoints = new TextBox();
			endpoints.Text = Utils.NgpSponsorEndpoints;
			userName = new TextBox();
			password = new TextBox();
			password.UseSystemPasswordChar = true;

			TableLayoutPanel table = DialogLayout.Table(this, 2);
			DialogLayout.AddRow(table, "Node:", nodeSelector);
			DialogLayout.AddRow(table, "Endpoints:", endpoints);
			DialogLayout.AddRow(table, "User name:", userName);
			DialogLayout.AddRow(table, "Password:", password);
			DialogLayout.OkCancel(this);
			ActiveControl = userName;
		}

		public string Node
		{
			get { return nodeSelector.SelectedNode; }
		}

		public string Endpoints
		{
			get { return endpoints.Text; }
		}

		public string UserName
		{
			get { return userName.Text; }
		}

		public string Password
		{
			get { return password.Text; }
		}

		private void nodeSelector_SelectedIndexChanged(object sender, EventArgs e)
		{
			GuiClient.NodeDetector.Node node = nodeSelector.GetNodeProperties(nodeSelector.SelectedNode);
			if (node != null && !string.IsNullOrEmpty(node.Endpoints))
			{
				endpoints.Text = node.Endpoints;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				nodeSelector.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
