/*
 * A user control that pairs a toggle button with an optional caption for one relay. A
 * StateControlClient for the relay sends the desired state chosen with the toggle and reports
 * state changes, which repaint the toggle's text and color on the UI thread. The client receives
 * events through EventHandlerForSCClient, which listens to the shared ActiveConsumer and forwards
 * only state events whose source matches the access point it subscribed with.
 */
using CommonNotification;
using garvito.ru.Notification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using garvito.ngp.Common;
namespace RELAY_UI
{
	public class SimpleRelayButton : System.Windows.Forms.UserControl
	{
		private string _uid;
		private bool _defaultState;
		private StateControlClient _stateControlClient;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Label label1;

		public SimpleRelayButton(garvito.ngp.Common.IContainer container, string uid, string caption, string controllerId, bool defaultState, ActiveConsumer consumer)
		{	
			_uid = uid;
			_stateControlClient = new StateControlClient(
				container,
				uid,
				(ap, handler) =>
				{
					// The client calls this to subscribe. Each call attaches a new listener to the
					// shared consumer and returns it to the client.
					var sc = new EventHandlerForSCClient(consumer);
					sc.subscribe(ap, handler);
					return sc;
				}, controllerId);
			
			_defaultState = defaultState;

			InitializeComponent();
			if (caption=="")
			{
				// An empty caption removes the label entirely, so the auto-sized control holds
				// only the toggle.
				label1.Parent.Controls.Remove(label1);
			}
			else
			{
				label1.Text = caption;	
			}

			_stateControlClient.StateChanged += (sender, e) =>
			{
				// Consumer events may arrive off the UI thread, so the update goes through
				// BeginInvoke, which needs the control's handle to exist.
				BeginInvoke(new StateChangedHandler(()=>
				{
					// true shows a blue ON and false a red OFF. Checked is not touched, so the
					// pressed look and the shown state can differ.
					this.checkBox1.Text = e.Current ? "ON" : "OFF";
					this.checkBox1.ForeColor = e.Current ? Color.Blue : Color.Red;
				}));
			};
			checkBox1.CheckedChanged += checkBox1_CheckedChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// The state client is disposed only on explicit disposal, not from a finalizer.
			if (disposing)
				_stateControlClient.Dispose();
			
			base.Dispose(disposing);
		}

		class EventHandlerForSCClient : IDisposable
		{
			ActiveConsumer _consumer;
			private string _ap;
			StateControlClient.StateControlEventhandler _handler;
			public EventHandlerForSCClient(ActiveConsumer consumer)
			{
				_consumer = consumer;
			}

			public void subscribe(string ap, StateControlClient.StateControlEventhandler handler)
			{
				_ap = ap;
				_handler = handler;
				// This receives every event the consumer gets; onEvent does the filtering by
				// access point.
				_consumer.Receive += onEvent;
			}

			// The state events of this button's relay (the access point they come from) go to the
			// client, which shows the state on the button.
			void onEvent(object sender, garvito.ru.Notification._Event[] events)
			{
				foreach (var ev in events)
				{
					// Events of other types or from other sources are skipped, since several
					// buttons can share one consumer.
					if (!(ev.Body is StateEvent) || ((StateEvent)ev.Body).SourceId != _ap)
						continue;
					var state = (StateEvent)ev.Body;
					// SC_ON maps to On and every other change maps to Off. The Guid passed is
					// always empty.
					_handler(state.Change == EStateControlChange.SC_ON ? StateControlSwitch.On : StateControlSwitch.Off,
						System.Guid.Empty, state.TimeStamp.value.ParsePosixTime());
				}
			}

			public void Dispose()
			{
				_consumer.Receive -= onEvent;
			}
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			// With defaultState false, checked requests On and unchecked requests Off. With
			// defaultState true, checked requests Off and unchecked requests Auto.
			_stateControlClient.DesiredState = _defaultState
				? (checkBox1.Checked ? StateControlSwitch.Off : StateControlSwitch.Auto)
				: (checkBox1.Checked ? StateControlSwitch.On : StateControlSwitch.Off);
		}
		
		/// <summary>
		/// The same text goes on both parts, so hovering over the toggle or the caption shows it.
		/// </summary>
		public void SetToolTip(System.Windows.Forms.ToolTip tooltip, string text)
		{
			tooltip.SetToolTip(this.checkBox1, text);
			tooltip.SetToolTip(this.label1, text);
		}

		private delegate void StateChangedHandler();

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// checkBox1
			// 
			this.checkBox1.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkBox1.BackColor = System.Drawing.SystemColors.Control;
			this.checkBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.checkBox1.Location = new System.Drawing.Point(4, 4);
			this.checkBox1.Margin = new System.Windows.Forms.Padding(4);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(53, 33);
			this.checkBox1.TabIndex = 0;
			this.checkBox1.Text = "-";
			this.checkBox1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBox1.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
			this.checkBox1.UseVisualStyleBackColor = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(65, 13);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 17);
			this.label1.TabIndex = 1;
			this.label1.Text = "Caption";
			// 
			// SimpleRelayButton
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBox1);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "SimpleRelayButton";
			this.Size = new System.Drawing.Size(125, 41);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
