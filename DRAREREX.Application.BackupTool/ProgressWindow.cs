using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Contracts;
using DRAREREX.Framework.Utility.DependencyInjector;

namespace DRAREREX.Application.BackupTool
{
    /// <summary>
    /// The backup wizard's wait window: it runs a long operation on a worker thread (in the UI thread's culture)
    /// and shows its title and a running bar over the wizard, whose buttons are hidden meanwhile, until it ends.
    /// The operation's result is returned; an exception in it is logged and gives default(T).
    /// </summary>
    public class ProgressWindow<T> : Form
    {
        private readonly Label _label;
        private readonly BackgroundWorker _worker = new BackgroundWorker();
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;
        private Func<T> _action;
        private T _result;

        public ProgressWindow(StatesFactory factory)
        {
            _label = new Label { Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleCenter };
            var progressBar = new ProgressBar { Dock = DockStyle.Top, Height = 24, Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 40 };
            Controls.Add(progressBar);
            Controls.Add(_label);
            ClientSize = new Size(495, 66);
            Padding = new Padding(2, 5, 2, 5);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            BackColor = Color.White;
            factory.SetProgressWindowAppearance(this);

            _worker.DoWork += (s, e) =>
            {
                Thread.CurrentThread.CurrentCulture = _culture;
                Thread.CurrentThread.CurrentUICulture = _uiCulture;
                _result = _action();
            };
            _worker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    Log.Error(e.Error, "[ProgressWindow]: An error occurred while executing async action.");
                }
                Close();
            };
        }

        public T DoAsyncWork(Func<T> action, string title)
        {
            _label.Text = title;
            _action = action;
            var view = ServiceLocator.GetInstance<IWizardView>();
            view.ShowButtons(false);
            Shown += (s, e) => _worker.RunWorkerAsync();
            var owner = view as Form;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ShowDialog(owner);
            view.ShowButtons(true);
            return _result;
        }
    }
}
