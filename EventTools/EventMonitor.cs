/*
 * Receives batches of events from an ActiveConsumer, merges them into one shared EventSet and
 * shows each event type as a read-only grid tab bound to that set, with the selected row's event
 * described in a PropertyGrid below. SetChannel must be called once to create the consumer and
 * start the 200 ms timer. Receive hands both tab creation (DoUpdate) and each row insert to the
 * control's thread through Invoke. Selection changes, tab entry and timer ticks all end in
 * UpdateCurrentEvent, which reads a hidden "?EVENT?" column to find the event object.
 */
namespace EventTools {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;

	using garvito.ngp.Common;
	using garvito.ru.Notification;

	using omg.org.CORBA;

	using CommonNotification;

	using TypeCode = omg.org.CORBA.TypeCode;

	/// <summary>
	/// Uses an ActiveConsumer to display events in a grid.
	/// </summary>
	public class EventMonitor : UserControl {

		/// <summary>
		/// Creates a new <see cref="EventMonitor" />.
		/// </summary>
		public EventMonitor() {
			InitializeComponent();
			this.Disposed += new EventHandler(EventMonitor_Disposed);
		}
		/// <summary>
		/// Runs only when SetChannel created a consumer; the Receive handler is detached before the
		/// consumer and its factory are disposed.
		/// </summary>
		void EventMonitor_Disposed(object sender, EventArgs e) {
			if (consumer != null) {
				consumer.Receive -= new ReceiveDelegate(consumer_Receive);
				consumer.Dispose();
				_factory.Dispose();
			}
		}

		/// <summary>
		/// Sets the notification channel to monitor.
		/// </summary>
		/// <param name="cont">The container on which to set the channel (optional).</param>
		/// <param name="channelName">Channel to monitor.</param>
		/// <param name="typeCodes">Specifies what kinds of events can be consumed by the channel.</param>
		public void SetChannel(IContainer cont, string channelName, TypeCode[] typeCodes) {
			// A second call returns here, so the first channel stays in use for the control's
			// lifetime.
			if (consumer != null) return;
			_factory = new ActiveConsumerFactory(cont);
			consumer = _factory.Create();
			consumer.Receive += new ReceiveDelegate(consumer_Receive);
			consumer.Run(channelName);
			timer1.Enabled = true;
			timer1.Start();
		}

		void consumer_Receive(object sender, _Event[] e) {
			try {
				// When Expand returns true, DoUpdate runs first so the tab and grid for a new type
				// exist before its events are put into the set.
				this.Invoke(new UpdateDelegate(delegate() {
					if (theEventSet.Expand(e)) {
						DoUpdate();
					}
				}));
				// Each event is put through its own blocking Invoke, so rows are added in batch
				// order on the control's thread.
				foreach (_Event theEvent in e) {
					this.Invoke(new PutEventDelegate(delegate(_Event x) {						
						theEventSet.PutEvent(x.Body);
					}), theEvent);
				}
			}
			catch (Exception) {
				
			}
		}

		void DoUpdate() {
			// Pages are keyed by TypeCode id, so a type gets only one tab even if Expand reports
			// it in a later batch.
			lock (_lock) {
				this.SuspendLayout();
				foreach (TypeCode tc in theEventSet.GetTypeCodes()) {
					string id = tc.id();
					if (!pages.ContainsKey(id)) {
						DataTable table = theEventSet.GetTable(tc);
						TabPage page = new TabPage(table.TableName);
						page.Tag = tc;
						DataGridView grid = new DataGridView();
						page.Controls.Add(grid);
						grid.Dock = DockStyle.Fill;
						grid.ReadOnly = true;
						grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
						grid.MultiSelect = false;
						// Binding to the whole set with DataMember set to the table name makes the
						// grid show rows as PutEvent adds them to that table.
						grid.DataSource = theEventSet;
						grid.DataMember = table.TableName;
						grid.AllowUserToAddRows = false;
						grid.AllowUserToDeleteRows = false;

						grid.ColumnAdded += new DataGridViewColumnEventHandler(grid_ColumnAdded);
						grid.SelectionChanged += new EventHandler(grid_SelectionChanged);
						grid.RowsAdded += new DataGridViewRowsAddedEventHandler(grid_RowsAdded);
						page.Enter += new EventHandler(page_Enter);

						eventSetTabs.TabPages.Add(page);
						pages.Add(id, page);
						
					}
				}
				this.ResumeLayout();
			}
		}

		void grid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e) {
			DataGridView grid = (DataGridView)sender;
			// grid.Tag holds the last added row; if its second cell was selected, selection moves
			// to the new row. Example: the user selects the newest row, an event arrives,
			// selection follows to it; an older selected row stays selected.
			if (grid.Tag != null && ((DataGridViewRow) grid.Tag).Cells[1].Selected) {
				grid.Rows[e.RowIndex + e.RowCount - 1].Cells[1].Selected = true;
			}
			grid.Tag = grid.Rows[e.RowIndex + e.RowCount - 1];
		}

		void page_Enter(object sender, EventArgs e) {
			UpdateCurrentEvent();
		}

		void grid_ColumnAdded(object sender, DataGridViewColumnEventArgs e) {
			// Columns named with a leading "?" hold internal data such as "?EVENT?"; they are
			// hidden but still readable through Cells.
			if (e.Column.Name.StartsWith("?")) {
				e.Column.Visible = false;
			}
		}

		void UpdateCurrentEvent() {
			if (eventSetTabs.SelectedTab == null) return;
			// Relies on DoUpdate having made the grid the page's first control.
			DataGridView view = (DataGridView)eventSetTabs.SelectedTab.Controls[0];
			if (view.SelectedRows.Count == 0) {
				currentEvent.SelectedObject = null;
				currentEvent.Tag = null;
				return;
			};
			object ev = view.SelectedRows[0].Cells["?EVENT?"].Value;
			if (ev is DBNull) {
				currentEvent.SelectedObject = null;
				currentEvent.Tag = null;
				return;
			}
			// Tag holds the last described object, so the reference check skips rebuilding the
			// description while the same event stays selected.
			if (currentEvent.Tag != ev) {
				try {
					// The tab's Tag holds the TypeCode stored by DoUpdate.
					currentEvent.SelectedObject = DescribedEvent.DescribeEvent((TypeCode)eventSetTabs.SelectedTab.Tag, ev);
					currentEvent.Tag = ev;
				}
				catch (Exception xe) {
					currentEvent.SelectedObject = null;
					currentEvent.Tag = null;
				}
			}
		}

		void grid_SelectionChanged(object sender, EventArgs e) {
			try {
				UpdateCurrentEvent();
			}
			catch (Exception xe) {
			}
		}

		void timer1_Tick(object sender, EventArgs e) {
			// Refreshes the detail pane every 200 ms; cheap when the selection is unchanged
			// because of the Tag check.
			UpdateCurrentEvent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.splitContainer1 = new SplitContainer();
			this.eventSetTabs = new TabControl();
			this.currentEvent = new PropertyGrid();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.Location = new Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = Orientation.Horizontal;
			this.splitContainer1.Panel1.Controls.Add(this.eventSetTabs);
			this.splitContainer1.Panel2.Controls.Add(this.currentEvent);
			this.splitContainer1.Size = new Size(524, 449);
			this.splitContainer1.SplitterDistance = 275;
			this.splitContainer1.TabIndex = 0;
			// 
			// eventSetTabs
			// 
			this.eventSetTabs.Dock = DockStyle.Fill;
			this.eventSetTabs.Location = new Point(0, 0);
			this.eventSetTabs.Name = "eventSetTabs";
			this.eventSetTabs.SelectedIndex = 0;
			this.eventSetTabs.Size = new Size(524, 275);
			this.eventSetTabs.TabIndex = 0;
			// 
			// currentEvent
			// 
			this.currentEvent.Dock = DockStyle.Fill;
			this.currentEvent.Location = new Point(0, 0);
			this.currentEvent.Name = "currentEvent";
			this.currentEvent.Size = new Size(524, 170);
			this.currentEvent.TabIndex = 0;
			// 
			// timer1
			// 
			this.timer1.Interval = 200;
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			// 
			// EventMonitor
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "EventMonitor";
			this.Size = new Size(524, 449);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components;
		private SplitContainer splitContainer1;
		private TabControl eventSetTabs;
		private PropertyGrid currentEvent;
		private System.Windows.Forms.Timer timer1;

		ActiveConsumerFactory _factory;
		ActiveConsumer consumer;

		public delegate void UpdateDelegate();
		delegate void PutEventDelegate(_Event theEvent);

		object _lock = new object();
		EventSet theEventSet = new EventSet(new TypeCode[0]);
		Dictionary<string, TabPage> pages = new Dictionary<string, TabPage>();
	}
}
