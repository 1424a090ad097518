/*
 * Lets the user edit one event per type, each in its own tab with a PropertyGrid, and save or load
 * either the shown event or the list of types as files. UpdateTypeList rebuilds the tabs from a
 * TypeCode array, registering the types with DescribedEvent, adding a tab for each new id and
 * removing tabs whose id is absent. The pages dictionary and the tab control are kept in step by
 * that method. CurrentEvent reads the edited event from the selected tab and, when set, finds the
 * tab whose id matches the value's TypeCode. SetChannel opens a SinkConnection that is disposed
 * with the control.
 */
namespace EventTools {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml.Serialization;

	using omg.org.CORBA;

	using garvito.ngp.Common;
	using garvito.ngp.Common.Serialization;

	using CommonNotification;

	using IContainer = garvito.ngp.Common.IContainer;
	using TypeCode = omg.org.CORBA.TypeCode;

	public partial class EventUtil : System.Windows.Forms.UserControl {

		public EventUtil() {
			InitializeComponent();
			this.Disposed += new EventHandler(EventUtil_Disposed);			
		}

		void EventUtil_Disposed(object sender, EventArgs e) {
			if (connection != null) {
				connection.Dispose();
			}
		}

		public void SetChannel(IContainer cont, string channelName) {
			connection = new SinkConnection(cont, channelName);
		}

		/// <summary>
		/// tcs is the complete new type list. Example: tabs for A and B, tcs holding B and C, gives
		/// A removed, C added and B kept with its edited values.
		/// </summary>
		void UpdateTypeList(TypeCode[] tcs, bool isExpandable) {
			lock (_lock) {
				List<string> oldKeys = new List<string>();
				this.SuspendLayout();
				DescribedEvent.RegisterTypes(tcs);
				foreach (TypeCode tc in tcs) {
					oldKeys.Add(tc.id());
					System.Type x = orb.get_type_for_tc(tc);
					if (!pages.ContainsKey(tc.id())) {
						TabPage p = new TabPage(tc.name());
						p.Tag = tc;
						PropertyGrid grid = new PropertyGrid();
						grid.Dock = DockStyle.Fill;
						grid.SelectedObject = DescribedEvent.CreateDescribedEvent(tc);
						p.Controls.Add(grid);
						eventTabs.TabPages.Add(p);
						pages.Add(tc.id(), p);
					}
				}
				// Stale keys are collected first because the dictionary cannot be changed while it
				// is being enumerated.
				List<string> oldPages = new List<string>();
				foreach (KeyValuePair<string, TabPage> kvp in pages) {
					if (!oldKeys.Contains(kvp.Key)) {
						oldPages.Add(kvp.Key);
					}
				}
				foreach (string key in oldPages) {
					eventTabs.TabPages.Remove(pages[key]);
					pages.Remove(key);
				}

				// With an empty tcs every per-event button is disabled; isExpandable alone decides
				// the Load types button.
				bool hasPages = pages.Count > 0;
				sendButton.Enabled = hasPages;
				clearButton.Enabled = hasPages;
				loadObjectButton.Enabled = saveObjectButton.Enabled = saveTypesButton.Enabled = hasPages;
				loadTypesButton.Enabled = isExpandable;
				this.ResumeLayout();
			}
		}

		private void saveObjectButton_Click(object sender, EventArgs e) {
			sfd.FileName = eventTabs.SelectedTab.Text;
			if (sfd.ShowDialog(this) != DialogResult.OK) {
				return;
			}
			using (Stream s = sfd.OpenFile()) {
				// Writes the object unwrapped from the selected tab's grid through
				// ObjectSerializer.
				ObjectSerializer.Serialize(CurrentEvent, s);
			}
		}

		private void loadObjectButton_Click(object sender, EventArgs e) {
			if (ofd.ShowDialog(this) != DialogResult.OK) {
				return;
			}
			using (Stream s = ofd.OpenFile()) {
				// The loaded object passes through the CurrentEvent setter, so it is shown only if
				// its type already has a tab.
				CurrentEvent = ObjectSerializer.Deserialize(s);
			}
		}

		private void sendButton_Click(object sender, EventArgs e) {
			// Sends the selected tab's event through the channel that SetChannel opened.
			connection.SendEvents(CurrentEvent);
		}

		private void clearButton_Click(object sender, EventArgs e) {
			// Replaces the selected tab's event with a new one built from that tab's TypeCode.
			CurrentEvent = DescribedEvent.CreateDescribedEvent((TypeCode)eventTabs.SelectedTab.Tag).Event;
		}

		private void saveTypesButton_Click(object sender, EventArgs e) {
			if (sfdt.ShowDialog(this) != DialogResult.OK) {
				return;
			}
			using (Stream s = sfdt.OpenFile()) {
				// The array is sized from pages and filled in tab order, which holds because
				// UpdateTypeList adds and removes both together.
				TypeCode[] tcs = new TypeCode[pages.Count];
				int i = 0;
				foreach (TabPage p in eventTabs.TabPages) {
					tcs[i] = (TypeCode)p.Tag;
					i++;
				}
				TypeCodeContainer container = new TypeCodeContainer(tcs);
				tc_serializer.Serialize(s, container);
			}
		}

		private void loadTypesButton_Click(object sender, EventArgs e) {
			if (ofdt.ShowDialog(this) != DialogResult.OK) {
				return;
			}
			using (Stream s = ofdt.OpenFile()) {
				TypeCodeContainer container = (TypeCodeContainer)tc_serializer.Deserialize(s);
				TypeCode[] tcs = container.TypeCodes;
				// A loaded file replaces the whole type list and keeps loading enabled.
				UpdateTypeList(tcs, true);
			}
		}

		object CurrentEvent {
			get {
				// Unwraps the raw event from the IDescribedEvent that the selected tab's grid
				// shows.
				return ((IDescribedEvent)((PropertyGrid)eventTabs.SelectedTab.Controls[0]).SelectedObject).Event;
			}
			set {
				// The value's TypeCode id is matched against the page keys; the first match is
				// selected and given the wrapped value, and with no match nothing changes.
				TypeCode tc = orb.create_tc_for(value);
				foreach (KeyValuePair<string, TabPage> kvp in pages) {
					if (kvp.Key == tc.id()) {
						TabPage p = kvp.Value;
						eventTabs.SelectedTab = p;
						((PropertyGrid)p.Controls[0]).SelectedObject = DescribedEvent.DescribeEvent((omg.org.CORBA.TypeCode)p.Tag, value);
						break;
					}
				}
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.eventTabs = new TabControl();
			this.sendButton = new Button();
			this.clearButton = new Button();
			this.saveObjectButton = new Button();
			this.loadObjectButton = new Button();
			this.ofd = new OpenFileDialog();
			this.sfd = new SaveFileDialog();
			this.saveTypesButton = new Button();
			this.loadTypesButton = new Button();
			this.sfdt = new SaveFileDialog();
			this.ofdt = new OpenFileDialog();
			this.SuspendLayout();
			// 
			// eventTabs
			// 
			this.eventTabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.eventTabs.Location = new Point(3, 0);
			this.eventTabs.Name = "eventTabs";
			this.eventTabs.SelectedIndex = 0;
			this.eventTabs.Size = new Size(541, 297);
			this.eventTabs.TabIndex = 0;
			// 
			// sendButton
			// 
			this.sendButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.sendButton.Enabled = false;
			this.sendButton.Location = new Point(3, 303);
			this.sendButton.Name = "sendButton";
			this.sendButton.Size = new Size(60, 23);
			this.sendButton.TabIndex = 1;
			this.sendButton.Text = "Send";
			this.sendButton.UseVisualStyleBackColor = true;
			this.sendButton.Click += new EventHandler(this.sendButton_Click);
			// 
			// clearButton
			// 
			this.clearButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.clearButton.Enabled = false;
			this.clearButton.Location = new Point(70, 303);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new Size(60, 23);
			this.clearButton.TabIndex = 2;
			this.clearButton.Text = "Clear";
			this.clearButton.UseVisualStyleBackColor = true;
			this.clearButton.Click += new EventHandler(this.clearButton_Click);
			// 
			// saveObjectButton
			// 
			this.saveObjectButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.saveObjectButton.Enabled = false;
			this.saveObjectButton.Location = new Point(136, 303);
			this.saveObjectButton.Name = "saveObjectButton";
			this.saveObjectButton.Size = new Size(82, 23);
			this.saveObjectButton.TabIndex = 4;
			this.saveObjectButton.Text = "Save object...";
			this.saveObjectButton.UseVisualStyleBackColor = true;
			this.saveObjectButton.Click += new EventHandler(this.saveObjectButton_Click);
			// 
			// loadObjectButton
			// 
			this.loadObjectButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.loadObjectButton.Enabled = false;
			this.loadObjectButton.Location = new Point(224, 303);
			this.loadObjectButton.Name = "loadObjectButton";
			this.loadObjectButton.Size = new Size(84, 23);
			this.loadObjectButton.TabIndex = 5;
			this.loadObjectButton.Text = "Load object...";
			this.loadObjectButton.UseVisualStyleBackColor = true;
			this.loadObjectButton.Click += new EventHandler(this.loadObjectButton_Click);
			// 
			// ofd
			// 
			this.ofd.DefaultExt = "object";
			this.ofd.FileName = "object";
			this.ofd.Filter = "Serialized objects (*.object)|*.object|XML files (*.xml)|*.xml|All files (*.*)|*.*";
			this.ofd.Title = "Load serialized event";
			// 
			// sfd
			// 
			this.sfd.DefaultExt = "object";
			this.sfd.Filter = "Serialized objects (*.object)|*.object|XML files (*.xml)|*.xml|All files (*.*)|*.*";
			this.sfd.Title = "Save serialized event";
			// 
			// saveTypesButton
			// 
			this.saveTypesButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.saveTypesButton.Enabled = false;
			this.saveTypesButton.Location = new Point(314, 303);
			this.saveTypesButton.Name = "saveTypesButton";
			this.saveTypesButton.Size = new Size(79, 23);
			this.saveTypesButton.TabIndex = 6;
			this.saveTypesButton.Text = "Save types...";
			this.saveTypesButton.UseVisualStyleBackColor = true;
			this.saveTypesButton.Click += new EventHandler(this.saveTypesButton_Click);
			// 
			// loadTypesButton
			// 
			this.loadTypesButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.loadTypesButton.Enabled = false;
			this.loadTypesButton.Location = new Point(399, 303);
			this.loadTypesButton.Name = "loadTypesButton";
			this.loadTypesButton.Size = new Size(78, 23);
			this.loadTypesButton.TabIndex = 7;
			this.loadTypesButton.Text = "Load types...";
			this.loadTypesButton.UseVisualStyleBackColor = true;
			this.loadTypesButton.Click += new EventHandler(this.loadTypesButton_Click);
			// 
			// sfdt
			// 
			this.sfdt.DefaultExt = "types";
			this.sfdt.Filter = "Serialized type codes (*.types)|*.types|XML files (*.xml)|*.xml|All files (*.*)|*.*";
			this.sfdt.Title = "Save serialized event types";
			// 
			// ofdt
			// 
			this.ofdt.DefaultExt = "types";
			this.ofdt.FileName = "typecodes";
			this.ofdt.Filter = "Serialized type codes (*.types)|*.types|XML files (*.xml)|*.xml|All files (*.*)|*.*";
			this.ofdt.Title = "Load serialized event types";
			// 
			// EventUtil
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.loadTypesButton);
			this.Controls.Add(this.saveTypesButton);
			this.Controls.Add(this.loadObjectButton);
			this.Controls.Add(this.saveObjectButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.sendButton);
			this.Controls.Add(this.eventTabs);
			this.Name = "EventUtil";
			this.Size = new Size(544, 334);
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components;
		private TabControl eventTabs;
		private Button sendButton;
		private Button clearButton;
		private Button saveObjectButton;
		private Button loadObjectButton;
		private OpenFileDialog ofd;
		private SaveFileDialog sfd;
		private Button saveTypesButton;
		private Button loadTypesButton;
		private SaveFileDialog sfdt;
		private OpenFileDialog ofdt;

		SinkConnection connection;
		object _lock = new object();
		Dictionary<string, TabPage> pages = new Dictionary<string, TabPage>();

		/// <summary>
		/// ORB services map between TypeCodes and objects; the serializer writes a
		/// TypeCodeContainer under a "types" root element.
		/// </summary>
		static OrbServices orb = OrbServices.GetSingleton();
		static XmlSerializer tc_serializer = new XmlSerializer(typeof(TypeCodeContainer), new XmlRootAttribute("types"));

		delegate void UpdateProc();
	}
}
