/*
 * Edits a service's configuration as plain text: the whole stream is shown in one monospace
 * multiline TextBox and written back as it stands, encoded as UTF-8 with no byte-order mark.
 * _config keeps the text last loaded or saved, so ResetConfiguration can restore it. Every edit in
 * the box sets Changed, and its setter raises ConfigChanged only when the flag actually flips.
 * Saving reports no dependencies, offers or licensed features, and the start and stop hooks do
 * nothing.
 */
using NGP.Components.ExecutionManager;
using System.IO;
using System.Collections.Generic;
using System;
using System.Text;

namespace ConfiguratorInterface

{
    /// <summary>
    /// <remarks>At least one attribute <code>ConfiguratorFactoryAttribute</code> 
    /// or <code>UiObjectFactoryAttribute</code> shall be specified in the 
    /// fallback configuration control class to make it registered by Configurator's factories or UiFactories.
    /// <para>
    /// The attribute of ConfiguratorFactoryAtrribute is used to set up a configurator control
    /// as the base configurator. </para>
    /// </remarks>
    /// <example> This sample shows how to specify at least one attribute for making a
    /// user control registered:
    /// <code>
    /// [UiObjectFactory()]
    /// [ConfiguratorFactory()]
    /// public class FallbackConfigurator : System.Windows.Forms.UserControl, 
    /// </code></example>
    /// </summary>
    public class FallbackConfigurator : System.Windows.Forms.UserControl, IConfigurator
    {
        private readonly string _uid = "";
        private readonly IManager _manager;
        /// <summary>
        /// Last loaded or saved text; the state that Reset returns to.
        /// </summary>
        private string _config;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox _configText;

        public FallbackConfigurator()
        {
            InitializeComponent();
        }

        public FallbackConfigurator(IManager manager, string uid) 
        {
            _manager = manager;
            _uid = uid;
            InitializeComponent();
        }

        #region IConfigurator Members

        public System.Windows.Forms.Control Control
        {
            get { return this; }
        }

        public System.Windows.Forms.TabControl.TabPageCollection TabPages
        {
            // No extra tab pages are supplied.
            get { return null; }
        }

        public bool IsValid
        {
            // Any text is accepted as valid.
            get { return true; }
        }
        #endregion

        bool _changed;
        bool Changed
        {
            set
            {
                // XOR is true only when the value differs, so a run of keystrokes raises a single
                // ConfigChanged(true).
                if (_changed ^ value)
                {
                    if (ConfigChanged != null)
                        ConfigChanged(this, new ConfigChangedEventArgs(value));
                    _changed = value;
                }
            }
            get
            {
                return _changed;
            }
        }

        #region IConfigurator Members

        public void ResetConfiguration()
        {
            // Assigning Text fires TextChanged, which sets Changed to true, so clearing it has to
            // come afterwards.
            _configText.Text = _config;
            Changed = false;
        }

        public void LoadConfiguration(Stream stream)
        {
            // StreamReader still detects a byte-order mark in the input and skips it; disposing
            // the reader also closes the caller's stream.
            using (TextReader reader = new StreamReader(stream, UTF8EncodingWithoutBOM.Instance))
            {
                _config = reader.ReadToEnd();
                _configText.Text = _config;
                Changed = false;
            }
        }

        private class UTF8EncodingWithoutBOM : UTF8Encoding
        {
            /// <summary>
            /// An empty preamble makes StreamWriter write no byte-order mark at the start of the
            /// stream.
            /// </summary>
            private static byte[] _preamble = new byte[0];
            public static UTF8EncodingWithoutBOM Instance = new UTF8EncodingWithoutBOM();
            public override byte[] GetPreamble()
            {
                return _preamble;
            }
        }
        public void SaveConfiguration(Stream stream, out string[] dependencies, out ServiceOffer[] offers, out Dictionary<string, System.Int32> licensedFeatures)
        {
            dependencies = null;
            offers = null;
            licensedFeatures = null;
            // Disposing the writer flushes it and closes the caller's stream.
            using (TextWriter writer = new StreamWriter(stream, UTF8EncodingWithoutBOM.Instance))
            {
                // _config is updated as well, so a later Reset returns the text just saved.
                _config = _configText.Text;
                writer.Write(_config);
            }
            Changed = false;
        }

        #endregion

        #region IConfigurator Members


        public event ConfigChangedEventHandler ConfigChanged;


        #endregion

        /// <summary>
        /// Raised for any change to the text, including assignments made in code, which is why load
        /// and reset clear the flag after assigning.
        /// </summary>
        private void _configText_TextChanged(object sender, EventArgs e)
        {
            Changed = true;
        }

        #region IConfigurator Members

        public void OnStart()
        {
        }

        public void OnStop()
        {
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a single TextBox that fills the control, with no word wrap and both scroll bars,
        /// so long configuration lines keep their layout.
        /// </summary>
        private void InitializeComponent()
        {
            this._configText = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // _configText
            // 
            this._configText.Dock = System.Windows.Forms.DockStyle.Fill;
            this._configText.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._configText.Location = new System.Drawing.Point(0, 0);
            this._configText.Multiline = true;
            this._configText.Name = "_configText";
            this._configText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this._configText.Size = new System.Drawing.Size(150, 150);
            this._configText.TabIndex = 0;
            this._configText.WordWrap = false;
            this._configText.TextChanged += new System.EventHandler(this._configText_TextChanged);
            // 
            // FallbackConfigurator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._configText);
            this.Name = "FallbackConfigurator";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
