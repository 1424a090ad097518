/*
 * Shows a tool window with one toggle button for each enabled relay contact, read from the XML
 * configuration given to the constructor. InitAdmin reads a layout stored as percentages of the
 * primary screen working area, places the window and builds the buttons. Init does the same, then
 * loads a saved controller id and enables the buttons, so buttons stay disabled in admin mode.
 * Contacts that share a connector share one ActiveConsumer, which is started once and kept in
 * consumersDictionary. SaveLayoutConfiguration turns the current bounds back into percentages.
 * HideForm disposes the buttons and consumers, so InitAdmin or Init must run again to rebuild
 * them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using ConfiguratorInterface;
using CommonNotification;
using garvito.ngp.Common;
using System.IO;
using garvito.ngp.Common.Logging;

namespace RELAY_UI
{
	public class RelayUI : Form, IUserObject
	{
		/// <summary>
		/// Maps each connector string to the one consumer shared by all buttons on that connector.
		/// InitButtons fills it, and HideForm and Dispose empty it.
		/// </summary>
		public Dictionary<string, ActiveConsumer> consumersDictionary = new Dictionary<string, ActiveConsumer>();
		/// <summary>
		/// A new id for each window, replaced by the saved one when Init reads the user
		/// configuration. It is passed to every button's state client.
		/// </summary>
		private string controllerId = Guid.NewGuid().ToString();
		/// <summary>
		/// Stays empty if the configuration stream fails to deserialize, and then no buttons are
		/// built.
		/// </summary>
		private RelayUI.ContactConfig[] contacts = new RelayUI.ContactConfig[0];
		private IManager manager;
		private string uid;
		private bool isAdminMode;
		private object _lock = new object();
		private IContainer container;
		private ActiveConsumerFactory _consumerFactory;

		private RelayUI.RelayLayoutConfig layoutConfig;

		private System.ComponentModel.IContainer components;
		private ToolTip toolTip;
		private FlowLayoutPanel panel;

		private static XmlSerializer xml = new XmlSerializer(typeof(RelayUI.RelayControlConfig));

		private static XmlSerializer xmlLayout = new XmlSerializer(typeof(RelayUI.RelayLayoutConfig));

		public RelayUI(IManager mgr, Stream stream, string UID)
		{
			this.manager = mgr;
			this.uid = UID;
			// The manager must also implement IClientHelper, or this cast throws
			// InvalidCastException.
			this.container = ((IClientHelper) this.manager).RootContainer.CreateContainer();
			this._consumerFactory = new ActiveConsumerFactory(this.container);
			this.InitializeComponent();
			this.Text = mgr.GetFriendlyName(UID, true);
			try
			{
				// A deserialization error is only logged, and the window is still created with the
				// empty contact list.
				this.contacts = ((RelayUI.RelayControlConfig) RelayUI.xml.Deserialize(stream)).contacts;
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}

		private void InitButtons()
		{
			foreach (RelayUI.ContactConfig contactConfig in this.contacts)
			{
				if (contactConfig.enabled)
				{
					ActiveConsumer consumer;
					// Example: two enabled contacts on connector "A" and one on "B" create and run
					// two consumers, and the second "A" button reuses the first consumer.
					if (!this.consumersDictionary.TryGetValue(contactConfig.connector, out consumer))
					{
						consumer = this._consumerFactory.Create();
						this.consumersDictionary.Add(contactConfig.connector, consumer);
						consumer.Run(contactConfig.connector);
					}
					SimpleRelayButton simpleRelayButton = new SimpleRelayButton(this.container, contactConfig.uid, contactConfig.caption, this.controllerId, contactConfig.defaultState, consumer);
					// An empty tooltip falls back to the contact's friendly name from the manager.
					simpleRelayButton.SetToolTip(this.toolTip, contactConfig.tooltip == "" ? this.manager.GetFriendlyName(contactConfig.uid, true) : contactConfig.tooltip);
					// Buttons start disabled and only Init enables them, so in admin mode they
					// cannot change relay state.
					simpleRelayButton.Enabled = false;
					this.panel.Controls.Add(simpleRelayButton);
				}
			}
		}

		private bool IsAdminMode
		{
			get
			{
				return this.isAdminMode;
			}
		}

		public void Init(ILayout layout, Stream layoutConfigStream, Stream userConfigStream)
		{
			// InitAdmin sets a sizable border and isAdminMode to true, and the next two lines
			// override both, so they must come after the call.
			this.InitAdmin(layout, layoutConfigStream);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.isAdminMode = false;
			if (userConfigStream != null && userConfigStream.Length > 0L)
			{
				using (StreamReader streamReader = new StreamReader(userConfigStream))
				{
					// The first line of the user configuration, as written by
					// SaveUserConfiguration, becomes the controller id.
					this.controllerId = streamReader.ReadLine();
					int num = this.controllerId.IndexOf(Environment.NewLine);
					if (num != -1)
						this.controllerId = this.controllerId.Substring(0, num);
				}
			}
			// The cast holds because InitButtons adds only SimpleRelayButton controls to the
			// panel.
			foreach (SimpleRelayButton simpleRelayButton in this.panel.Controls)
				simpleRelayButton.Enabled = true;
		}

		public void InitAdmin(ILayout layout, Stream layoutConfigStream)
		{
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			// A missing or empty layout falls back to the default size in RelayLayoutConfig at
			// position 0,0.
			if (layoutConfigStream != null && layoutConfigStream.Length > 0L)
				this.layoutConfig = (RelayUI.RelayLayoutConfig) RelayUI.xmlLayout.Deserialize(layoutConfigStream);
			else
				this.layoutConfig = new RelayUI.RelayLayoutConfig();
			this.isAdminMode = true;
			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
			// Layout values are percentages of the working area, so w = 25 on a 1600-pixel-wide
			// area gives 400 pixels. x and y are also offset by the area's left and top.
			this.Width = (int) (this.layoutConfig.w * workingArea.Width / 100.0);
			this.Height = (int) (this.layoutConfig.h * workingArea.Height / 100.0);
			this.Top = (int) (this.layoutConfig.y * workingArea.Height / 100.0 + workingArea.Top);
			this.Left = (int) (this.layoutConfig.x * workingArea.Width / 100.0 + workingArea.Left);
			// The panel is not cleared here; only HideForm removes earlier buttons.
			this.InitButtons();
		}

		public void SaveUserConfiguration(Stream userConfigStream)
		{
			// Disposing the writer also closes the caller's stream.
			using (StreamWriter streamWriter = new StreamWriter(userConfigStream))
				streamWriter.WriteLine(this.controllerId);
		}

		public void SaveLayoutConfiguration(Stream layoutConfigStream)
		{
			if (this.layoutConfig == null)
				this.layoutConfig = new RelayUI.RelayLayoutConfig();
			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
			// This is the inverse of InitAdmin, so a 400-pixel width on a 1600-pixel working area
			// is stored as w = 25.
			this.layoutConfig.x = 100.0 * (this.Left - workingArea.Left) / workingArea.Width;
			this.layoutConfig.y = 100.0 * (this.Top - workingArea.Top) / workingArea.Height;
			this.layoutConfig.w = 100.0 * this.Width / workingArea.Width;
			this.layoutConfig.h = 100.0 * this.Height / workingArea.Height;
			RelayUI.xmlLayout.Serialize(layoutConfigStream, this.layoutConfig);
		}

		public void ShowForm(Form parent)
		{
			// Only InitAdmin (also reached through Init) and SaveLayoutConfiguration set
			// layoutConfig, so it serves as the initialized flag.
			if (this.layoutConfig != null)
			{
				this.Show(parent);
			}
			else
			{
				MessageBox.Show("Not Initialized!");
			}
		}

		public void HideForm()
		{
			this.Hide();
			// Copying first keeps the loop independent of the panel's collection, which disposing
			// a child control changes.
			Control[] buttons = new Control[this.panel.Controls.Count];
			this.panel.Controls.CopyTo(buttons, 0);
			foreach (Control control in buttons)
				((SimpleRelayButton) control).Dispose();
			this.panel.Controls.Clear();
			// Consumers are disposed after the buttons that use them.
			foreach (ActiveConsumer consumer in this.consumersDictionary.Values)
				consumer.Dispose();
			this.consumersDictionary.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			// Also frees any consumers still held if the window is disposed without HideForm.
			foreach (ActiveConsumer consumer in this.consumersDictionary.Values)
				consumer.Dispose();
			this.consumersDictionary.Clear();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new ToolTip(this.components);
			this.panel = new FlowLayoutPanel();
			this.SuspendLayout();
			this.panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.panel.Dock = DockStyle.Fill;
			this.panel.Location = new Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new Size(119, 200);
			this.panel.TabIndex = 0;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(119, 200);
			this.ControlBox = false;
			this.Controls.Add(this.panel);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RelayUI";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "RelayUI";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Window position and size as percentages of the primary screen working area, serialized
		/// under a configuration root element.
		/// </summary>
		[XmlRoot("configuration")]
		public class RelayLayoutConfig
		{
			public double x;
			public double y;
			public double w;
			public double h;

			public RelayLayoutConfig()
			{
				// The default size is 400 by 300 pixels expressed as percentages, so on a
				// 1600-pixel-wide area w = 40000 / 1600 = 25.
				this.w = 40000.0 / Screen.PrimaryScreen.WorkingArea.Width;
				this.h = 30000.0 / Screen.PrimaryScreen.WorkingArea.Height;
			}
		}

		public class RelayControlConfig
		{
			/// <summary>
			/// Contacts are read from a relay element that holds contact items.
			/// </summary>
			[XmlArray("relay")]
			[XmlArrayItem("contact")]
			public RelayUI.ContactConfig[] contacts;

			public RelayControlConfig()
			{
				this.contacts = new RelayUI.ContactConfig[0];
			}
		}

		/// <summary>
		/// One relay contact. uid names the relay for its button and friendly name, connector picks
		/// the shared consumer, and defaultState decides how the toggle maps to a desired state.
		/// </summary>
		public class ContactConfig
		{
			public string uid;
			public string connector;
			public string caption;
			public string tooltip;
			public bool enabled;
			public bool defaultState;

			public ContactConfig()
			{
				// Empty defaults keep missing elements from being null, so the tooltip == ""
				// fallback and the connector dictionary key both work.
				this.uid = "";
				this.connector = "";
				this.caption = "";
				this.tooltip = "";
			}
		}
	}
}
