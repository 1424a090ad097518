/*
 * Borderless modal dialog with a marquee bar that runs a Func<T> on a BackgroundWorker and hands
 * back its result once the dialog closes. DoAsyncWork starts the worker, hides the wizard buttons
 * and shows itself modally over the wizard view. The worker runs the action under the culture
 * captured in the constructor. On completion, a UI-thread timer closes the window, and DoAsyncWork
 * then restores the buttons and returns the stored result. If the action throws, the error is only
 * logged and the previous _result is returned, which is default(T) on first use.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool.Contracts;
using DRAREREX.Framework.Utility.DependencyInjector;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace DRAREREX.Application.LicenseTool
{
	public class ProgressWindow<T> : Form
	{
		#region Constants

		private const int TOP_OFFSET = 35;

		#endregion

		#region Fields

		private Func<T> _currentAction;
		private readonly BackgroundWorker _worker;
		private T _result;
		private Label _label;
		private ProgressBar _progressBar;
		private readonly CultureInfo _mainThreadCulture;
		private readonly CultureInfo _mainThreadCultureUi;

		private Timer _timer;

		private IContainer components;

		#endregion

		#region ctor

		public ProgressWindow(StatesFactory factory)
		{
			InitializeComponent();
			// Captured on the constructing thread so the worker can reuse it. Pool threads do not
			// inherit these cultures, so without this the action's formatting and localized text
			// could differ from the UI's.
			_mainThreadCulture = Thread.CurrentThread.CurrentCulture;
			_mainThreadCultureUi = Thread.CurrentThread.CurrentUICulture;
			_worker = new BackgroundWorker();
			_worker.DoWork += worker_OnDoWork;
			_worker.RunWorkerCompleted += worker_RunWorkerCompleted;
			// Applied after InitializeComponent so the theme overrides the designer defaults.
			factory.SetProgressWindowAppearance(this);
		}



		#endregion

		#region Public Methods
		public T DoAsyncWork(Func<T> action, string title)
		{
			_label.Text = title;
			_currentAction = action;
			// Started before ShowDialog. RunWorkerCompleted is posted to the UI message loop,
			// which ShowDialog pumps, so the close logic runs only while the dialog is showing,
			// even if the action is already done.
			_worker.RunWorkerAsync();
			Closing += ProgressWindow_Closing;
			var view = ServiceLocator.GetInstance<IWizardView>();
			view.ShowButtons(false);

			Log.Info("[ProgressWindow] ShowDialog start");
			if (view is Form)
			{
				StartPosition = FormStartPosition.CenterParent;
				ShowDialog(view as Form);
			}
			else
			{
				StartPosition = FormStartPosition.CenterScreen;
				ShowDialog();
			}
			Log.Info("[ProgressWindow] ShowDialog end");

			// Attached per call and detached here, so repeated calls do not stack handlers.
			Closing -= ProgressWindow_Closing;
			view.ShowButtons(true);

			if (_timer != null)
			{
				_timer.Dispose();
			}

			return _result;
		}

		private void ProgressWindow_Closing(object sender, CancelEventArgs e)
		{
			if (_timer != null) _timer.Stop();
			Log.Info("[ProgressWindow] Closing");
		}


		#endregion

		#region Private Methods

		#region BackgroundWorker

		private void worker_OnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
		{
			if (_currentAction != null)
			{
				Thread.CurrentThread.CurrentCulture = _mainThreadCulture;
				Thread.CurrentThread.CurrentUICulture = _mainThreadCultureUi;
				_result = _currentAction();
			}
		}
		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				Log.Error(e.Error, @"[DoAsyncWork] An error occurred while executing async action.");
			}

			// SynchronizingObject marshals Elapsed onto the UI thread. The first tick comes after
			// 20 ms; each tick then sets 200 ms and calls Close, and ticks keep repeating until
			// the Closing handler stops the timer.
			_timer = new Timer(20) { AutoReset = true, SynchronizingObject = this };

			_timer.Elapsed += (s, ee) =>
			 {
				 _timer.Interval = 200;
				 Log.Info("[ProgressWindow] Close");
				 Close();
			 };
			_timer.Start();
		}


		#endregion


		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Clips the form to a rounded rectangle whose corner arcs use 10x10 bounds, giving a 5
			// px radius. For the designer size 495x78, the top edge runs from x=10 to x=485. The
			// region is rebuilt on every paint, so it follows the current size.
			using (GraphicsPath path = new GraphicsPath())
			{
				path.StartFigure();
				path.AddArc(0, 0, 10, 10, 180, 90);
				path.AddLine(10, 0, Width - 10, 0);
				path.AddArc(Width - 10, 0, 10, 10, 270, 90);
				path.AddLine(Width, 10, Width, Height - 10);
				path.AddArc(Width - 10, Height - 10, 10, 10, 0, 90);
				path.AddLine(Width - 10, Height, 10, Height);
				path.AddArc(0, Height - 10, 10, 10, 90, 90);
				path.CloseFigure();
				Region = new Region(path);
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			_label = new Label();
			_progressBar = new ProgressBar();
			SuspendLayout();
			// 
			// _label
			// 
			_label.Location = new Point(2, 5);
			_label.Name = @"_label";
			_label.Size = new Size(491, 23);
			_label.TabIndex = 1;
			_label.Text = @"Loading...";
			_label.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// _progressBar
			// 
			_progressBar.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
			_progressBar.Location = new Point(2, 33);
			_progressBar.Margin = new Padding(0);
			_progressBar.MarqueeAnimationSpeed = 40;
			_progressBar.Name = @"_progressBar";
			_progressBar.Size = new Size(491, 24);
			_progressBar.Style = ProgressBarStyle.Marquee;
			_progressBar.TabIndex = 0;
			// 
			// ProgressWindow
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.None;
			AutoValidate = AutoValidate.EnableAllowFocusChange;
			BackColor = Color.White;
			CausesValidation = false;
			ClientSize = new Size(495, 78);
			Controls.Add(_label);
			Controls.Add(_progressBar);
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;
			Name = @"ProgressWindow";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = @"ProgressWindow";
			ResumeLayout(false);
		}
		#endregion

		#endregion
	}
}
