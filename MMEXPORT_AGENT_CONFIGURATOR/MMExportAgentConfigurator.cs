/*
 * Shows an export agent configuration in Windows Forms controls and reads it back. ConfigToWindow
 * copies each field into a control and keeps the object in conf. WindowToConfig writes the control
 * values back into that same object, so the instance passed in is the one returned. Every
 * control's change event, and a confirmed folder choice, calls RaiseConfigChanged(true). Filling
 * the controls fires those events too, so loading a configuration also reports changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using ConfiguratorInterface;

namespace MMEXPORT_AGENT_CONFIGURATOR
{
    public class MMExportAgentConfigurator : BasicBSConfigurator<MMExportAgentConfig>
    {
        /// <summary>
        /// Starts as a fresh configuration so that WindowToConfig has an object to fill even if
        /// ConfigToWindow has not run.
        /// </summary>
        private MMExportAgentConfig conf = new MMExportAgentConfig();
        private string uid;
        private System.ComponentModel.IContainer components;

        public MMExportAgentConfigurator(IManager manager, string uid) : base(manager)
        {
            this.uid = uid;
            // InitializeComponent must run here, before the base class can call ConfigToWindow,
            // because ConfigToWindow writes straight into controls that are created only by this
            // call.
            this.InitializeComponent();
        }

        private void OnChanged(object sender, EventArgs e)
        {
            base.RaiseConfigChanged(true);
        }

        /// <summary>
        /// Each string property must be non-null, since Clone is called on it and would throw
        /// NullReferenceException on null.
        /// </summary>
        protected override void ConfigToWindow(MMExportAgentConfig configuration)
        {
            // conf is replaced before any control is set, so if a later line throws, such as on a
            // bad list index, conf still holds the new object with the controls only partly
            // filled.
            conf = configuration;
            _userNameCtrl.Text = (string)configuration.UserName.Clone();
            _passwdCtrl.Text = (string)configuration.UserPassword.Clone();
            _imageFolderCtrl.Text = (string)configuration.ImageDir.Clone();
            _videoFolderCtrl.Text = (string)configuration.VideoDir.Clone();
            // Setting a NumericUpDown Value outside its Minimum and Maximum throws
            // ArgumentOutOfRangeException, so MaxFileSize must fit the range set in
            // InitializeComponent.
            _fileSizeCtrl.Value = configuration.MaxFileSize;
            // Maps the stored format to a list position: 2 gives 0, 3 gives 1, and any other
            // value, such as 4 or 0, gives 2. WindowToConfig maps back 0 to 2, 1 to 3 and anything
            // else to 4.
            _videoFileFmt.SelectedIndex = 
                configuration.VideoFileFormat == 2 ? 0 : 
                (configuration.VideoFileFormat == 3 ? 1 : 2);
            // Any image format other than 0 selects index 1, and WindowToConfig stores index 1 as
            // 1, so a stored 5 comes back as 1.
            _imageFileFmt.SelectedIndex = (configuration.ImageFileFormat == 0) ? 0 : 1;

            // Codec strings are compared exactly, so "MPEG4" in upper case or an empty string both
            // select index 2. WindowToConfig stores index 2 as an empty string.
            _videoCodec.SelectedIndex = 
                (configuration.VideoCodec == "mpeg4") ? 0 : 
                ((configuration.VideoCodec == "mjpeg") ? 1 : 2);
            // Stored numbers are used directly as positions, so VideoCompression must be -1 to 6
            // and FrameFrequency -1 to 3, or the ComboBox throws ArgumentOutOfRangeException.
            _videoQuality.SelectedIndex = configuration.VideoCompression;
            _frameFrequency.SelectedIndex = configuration.FrameFrequency;
        }

        protected override MMExportAgentConfig WindowToConfig(IList<string> dependencies, 
            IList<ServiceOffer> offers, 
            Dictionary<string, int> licensedFeatures)
        {
            // A TextBox gives an empty string rather than null when it is blank, so the four text
            // fields never become null here.
            conf.UserName = (string)_userNameCtrl.Text.Clone();
            conf.UserPassword = (string)_passwdCtrl.Text.Clone();
            conf.ImageDir = (string)_imageFolderCtrl.Text.Clone();
            conf.VideoDir = (string)_videoFolderCtrl.Text.Clone();
            // ToUInt32 drops any fraction, so 12.7 becomes 12.
            conf.MaxFileSize = Decimal.ToUInt32(_fileSizeCtrl.Value);

            // An unselected list (index -1) falls to the last branch, giving 4 for the video
            // format, 1 for the image format and an empty codec.
            conf.VideoFileFormat = _videoFileFmt.SelectedIndex == 0 ? 2 : 
                (_videoFileFmt.SelectedIndex == 1 ? 3 : 4);
            conf.ImageFileFormat = (_imageFileFmt.SelectedIndex == 0) ? 0 : 1;
            conf.VideoCodec = (_videoCodec.SelectedIndex == 0) ? "mpeg4" : 
                ((_videoCodec.SelectedIndex == 1) ? "mjpeg" : "");
            // These two lists store the position itself, so an unselected list saves -1.
            // ConfigToWindow accepts -1 again and shows no selection.
            conf.VideoCompression = _videoQuality.SelectedIndex;
            conf.FrameFrequency = _frameFrequency.SelectedIndex;

            // Runs after every field is copied, so the offers and dependencies are filled from the
            // edited values.
            conf.FillOffers(offers, dependencies);

            return conf;
        }

        private void ImageFolderBtnClick(System.Object sender, System.EventArgs e)
        {
            // Only an OK result updates the text and reports a change; cancelling leaves both as
            // they were.
            if (this._imageFolderDialog.ShowDialog() == DialogResult.OK)
            {
                _imageFolderCtrl.Text = (string)_imageFolderDialog.SelectedPath.Clone();
                // A folder that differs from the current text has already fired TextChanged, which
                // calls onChanged, so that choice reports a change twice.
                base.RaiseConfigChanged(true);
            }
        }

        private void VideoFolderBtnClick(System.Object sender, System.EventArgs e)
        {
            // Works the same as the image folder button: only an OK result writes the path and
            // reports a change.
            if (this._videoFolderDialog.ShowDialog() == DialogResult.OK)
            {
                _videoFolderCtrl.Text = (string)_videoFolderDialog.SelectedPath.Clone();
                base.RaiseConfigChanged(true);
            }
        }

        private void onChanged(object sender, EventArgs e)
        {
            RaiseConfigChanged(true);
        }

        #region Component Designer generated code
        /// <summary> 
        ///Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit Dispose, not on the finalizer
            // path.
            if (disposing)
            {
                // components is checked for null because InitializeComponent never assigns it, so
                // it can still be null here.
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.TextBox _imageFolderCtrl;
        private System.Windows.Forms.TextBox _videoFolderCtrl;
        private System.Windows.Forms.Button _imageFolderBtn;
        private System.Windows.Forms.Button _videoFolderBtn;
        /// <summary>
        /// Holds a decimal value. WindowToConfig turns it into a uint with Decimal.ToUInt32, which
        /// throws OverflowException for values outside the uint range.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _fileSizeCtrl;
        private System.Windows.Forms.FolderBrowserDialog _imageFolderDialog;
        private System.Windows.Forms.FolderBrowserDialog _videoFolderDialog;
        /// <summary>
        /// Positions 0, 1 and 2 stand for stored video formats 2, 3 and 4, through the mappings in
        /// ConfigToWindow and WindowToConfig.
        /// </summary>
        private System.Windows.Forms.ComboBox _videoFileFmt;
        private System.Windows.Forms.ComboBox _imageFileFmt;
        /// <summary>
        /// Positions 0 and 1 stand for the codec strings "mpeg4" and "mjpeg". Position 2 stands for
        /// the empty string.
        /// </summary>
        private ComboBox _videoCodec;
        private ComboBox _videoQuality;
        private ComboBox _frameFrequency;
        private TextBox _passwdCtrl;
        private TextBox _userNameCtrl;

        /// <summary>
        /// Creates every control, sets its layout and wires each editable control's change event to
        /// onChanged. It also wires each Browse button to its folder handler. The order of each
        /// ComboBox's Items fixes what every list position means to ConfigToWindow and
        /// WindowToConfig, so inserting or reordering items changes how stored values are read and
        /// written. The file size control is wrapped in BeginInit and EndInit so that its Maximum
        /// is set before the control starts checking values against it.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label imagePrompt;
            System.Windows.Forms.Label videoPrompt;
            System.Windows.Forms.Label filesizePrompt;
            System.Windows.Forms.Label videoFileFmtPrompt;
            System.Windows.Forms.Label imageFileFmtPrompr;
            System.Windows.Forms.Label videoCodecPrompt;
            System.Windows.Forms.Label videoQualityPrompt;
            System.Windows.Forms.Label frameFreqPrompt;
            System.Windows.Forms.Label passwdLabel;
            System.Windows.Forms.Label userNameLabel;
            this._imageFolderCtrl = new System.Windows.Forms.TextBox();
            this._videoFolderCtrl = new System.Windows.Forms.TextBox();
            this._imageFolderBtn = new System.Windows.Forms.Button();
            this._videoFolderBtn = new System.Windows.Forms.Button();
            this._fileSizeCtrl = new System.Windows.Forms.NumericUpDown();
            this._imageFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this._videoFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this._videoFileFmt = new System.Windows.Forms.ComboBox();
            this._imageFileFmt = new System.Windows.Forms.ComboBox();
            this._videoCodec = new System.Windows.Forms.ComboBox();
            this._videoQuality = new System.Windows.Forms.ComboBox();
            this._frameFrequency = new System.Windows.Forms.ComboBox();
            this._passwdCtrl = new System.Windows.Forms.TextBox();
            this._userNameCtrl = new System.Windows.Forms.TextBox();
            imagePrompt = new System.Windows.Forms.Label();
            videoPrompt = new System.Windows.Forms.Label();
            filesizePrompt = new System.Windows.Forms.Label();
            videoFileFmtPrompt = new System.Windows.Forms.Label();
            imageFileFmtPrompr = new System.Windows.Forms.Label();
            videoCodecPrompt = new System.Windows.Forms.Label();
            videoQualityPrompt = new System.Windows.Forms.Label();
            frameFreqPrompt = new System.Windows.Forms.Label();
            passwdLabel = new System.Windows.Forms.Label();
            userNameLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._fileSizeCtrl)).BeginInit();
            this.SuspendLayout();
            // 
            // imagePrompt
            // 
            imagePrompt.AutoSize = true;
            imagePrompt.Location = new System.Drawing.Point(5, 9);
            imagePrompt.Name = "imagePrompt";
            imagePrompt.Size = new System.Drawing.Size(68, 13);
            imagePrompt.TabIndex = 0;
            imagePrompt.Text = "Image folder:";
            // 
            // videoPrompt
            // 
            videoPrompt.AutoSize = true;
            videoPrompt.Location = new System.Drawing.Point(5, 35);
            videoPrompt.Name = "videoPrompt";
            videoPrompt.Size = new System.Drawing.Size(66, 13);
            videoPrompt.TabIndex = 0;
            videoPrompt.Text = "Video folder:";
            // 
            // filesizePrompt
            // 
            filesizePrompt.AutoSize = true;
            filesizePrompt.Location = new System.Drawing.Point(6, 87);
            filesizePrompt.Name = "filesizePrompt";
            filesizePrompt.Size = new System.Drawing.Size(67, 13);
            filesizePrompt.TabIndex = 0;
            filesizePrompt.Text = "Max file size:";
            // 
            // videoFileFmtPrompt
            // 
            videoFileFmtPrompt.AutoSize = true;
            videoFileFmtPrompt.Location = new System.Drawing.Point(5, 114);
            videoFileFmtPrompt.Name = "videoFileFmtPrompt";
            videoFileFmtPrompt.Size = new System.Drawing.Size(85, 13);
            videoFileFmtPrompt.TabIndex = 5;
            videoFileFmtPrompt.Text = "Video file format:";
            // 
            // imageFileFmtPrompr
            // 
            imageFileFmtPrompr.AutoSize = true;
            imageFileFmtPrompr.Location = new System.Drawing.Point(5, 138);
            imageFileFmtPrompr.Name = "imageFileFmtPrompr";
            imageFileFmtPrompr.Size = new System.Drawing.Size(87, 13);
            imageFileFmtPrompr.TabIndex = 7;
            imageFileFmtPrompr.Text = "Image file format:";
            // 
            // videoCodecPrompt
            // 
            videoCodecPrompt.AutoSize = true;
            videoCodecPrompt.Location = new System.Drawing.Point(275, 87);
            videoCodecPrompt.Name = "videoCodecPrompt";
            videoCodecPrompt.Size = new System.Drawing.Size(70, 13);
            videoCodecPrompt.TabIndex = 8;
            videoCodecPrompt.Text = "Video codec:";
            // 
            // videoQualityPrompt
            // 
            videoQualityPrompt.AutoSize = true;
            videoQualityPrompt.Location = new System.Drawing.Point(275, 114);
            videoQualityPrompt.Name = "videoQualityPrompt";
            videoQualityPrompt.Size = new System.Drawing.Size(70, 13);
            videoQualityPrompt.TabIndex = 10;
            videoQualityPrompt.Text = "Video quality:";
            // 
            // frameFreqPrompt
            // 
            frameFreqPrompt.AutoSize = true;
            frameFreqPrompt.Location = new System.Drawing.Point(275, 141);
            frameFreqPrompt.Name = "frameFreqPrompt";
            frameFreqPrompt.Size = new System.Drawing.Size(89, 13);
            frameFreqPrompt.TabIndex = 12;
            frameFreqPrompt.Text = "Frame frequency:";

            passwdLabel.AutoSize = true;
            passwdLabel.Location = new System.Drawing.Point(275, 61);
            passwdLabel.Name = "passwdLabel";
            passwdLabel.Size = new System.Drawing.Size(56, 13);
            passwdLabel.TabIndex = 14;
            passwdLabel.Text = "Password:";

            userNameLabel.AutoSize = true;
            userNameLabel.Location = new System.Drawing.Point(5, 61);
            userNameLabel.Name = "userNameLabel";
            userNameLabel.Size = new System.Drawing.Size(36, 13);
            userNameLabel.TabIndex = 15;
            userNameLabel.Text = "Login:";
            //
            // _imageFolderCtrl
            //
            this._imageFolderCtrl.Location = new System.Drawing.Point(98, 6);
            this._imageFolderCtrl.Name = "_imageFolderCtrl";
            this._imageFolderCtrl.Size = new System.Drawing.Size(311, 20);
            this._imageFolderCtrl.TabIndex = 1;
            this._imageFolderCtrl.TextChanged += (new System.EventHandler(this.onChanged));
            // 
            // _videoFolderCtrl
            // 
            this._videoFolderCtrl.Location = new System.Drawing.Point(98, 32);
            this._videoFolderCtrl.Name = "_videoFolderCtrl";
            this._videoFolderCtrl.Size = new System.Drawing.Size(311, 20);
            this._videoFolderCtrl.TabIndex = 1;
            this._videoFolderCtrl.TextChanged += (new System.EventHandler(this.onChanged));
            // 
            // _imageFolderBtn
            // 
            this._imageFolderBtn.Location = new System.Drawing.Point(415, 4);
            this._imageFolderBtn.Name = "_imageFolderBtn";
            this._imageFolderBtn.Size = new System.Drawing.Size(75, 23);
            this._imageFolderBtn.TabIndex = 2;
            this._imageFolderBtn.Text = "Browse";
            this._imageFolderBtn.UseVisualStyleBackColor = true;
            this._imageFolderBtn.Click += (new System.EventHandler(this.ImageFolderBtnClick));
            // 
            // _videoFolderBtn
            // 
            this._videoFolderBtn.Location = new System.Drawing.Point(415, 29);
            this._videoFolderBtn.Name = "_videoFolderBtn";
            this._videoFolderBtn.Size = new System.Drawing.Size(75, 23);
            this._videoFolderBtn.TabIndex = 2;
            this._videoFolderBtn.Text = "Browse";
            this._videoFolderBtn.UseVisualStyleBackColor = true;
            this._videoFolderBtn.Click += (new System.EventHandler(this.VideoFolderBtnClick));
            // 
            // _fileSizeCtrl
            // 
            this._fileSizeCtrl.Location = new System.Drawing.Point(98, 85);
            this._fileSizeCtrl.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this._fileSizeCtrl.Name = "_fileSizeCtrl";
            this._fileSizeCtrl.Size = new System.Drawing.Size(120, 20);
            this._fileSizeCtrl.TabIndex = 3;
            this._fileSizeCtrl.ValueChanged += (new System.EventHandler(this.onChanged));
            // 
            // _videoFileFmt
            // 
            this._videoFileFmt.FormattingEnabled = true;
            this._videoFileFmt.Items.AddRange(new object[] {
            "MKV",
            "AVI",
            "EXE"});
            this._videoFileFmt.Location = new System.Drawing.Point(97, 111);
            this._videoFileFmt.Name = "_videoFileFmt";
            this._videoFileFmt.Size = new System.Drawing.Size(121, 21);
            this._videoFileFmt.TabIndex = 4;
            this._videoFileFmt.SelectedIndexChanged += (new System.EventHandler(this.onChanged));
            // 
            // _imageFileFmt
            // 
            this._imageFileFmt.FormattingEnabled = true;
            this._imageFileFmt.Items.AddRange(new object[] {
            "JPG",
            "PDF"});
            this._imageFileFmt.Location = new System.Drawing.Point(97, 138);
            this._imageFileFmt.Name = "_imageFileFmt";
            this._imageFileFmt.Size = new System.Drawing.Size(121, 21);
            this._imageFileFmt.TabIndex = 6;
            this._imageFileFmt.SelectedIndexChanged += (new System.EventHandler(this.onChanged));
            // 
            // _videoCodec
            // 
            this._videoCodec.FormattingEnabled = true;
            this._videoCodec.Items.AddRange(new object[] {
            "MPEG4",
            "MJPEG",
            "default"});
            this._videoCodec.Location = new System.Drawing.Point(370, 84);
            this._videoCodec.Name = "_videoCodec";
            this._videoCodec.Size = new System.Drawing.Size(121, 21);
            this._videoCodec.TabIndex = 9;
            this._videoCodec.SelectedIndexChanged += (new System.EventHandler(this.onChanged));
            // 
            // _videoQuality
            // 
            this._videoQuality.FormattingEnabled = true;
            this._videoQuality.Items.AddRange(new object[] {
            "best quality",
            "fine quality",
            "good quality",
            "normal",
            "small size",
            "tiny size",
            "best size"});
            this._videoQuality.Location = new System.Drawing.Point(370, 111);
            this._videoQuality.Name = "_videoQuality";
            this._videoQuality.Size = new System.Drawing.Size(121, 21);
            this._videoQuality.TabIndex = 11;
            this._videoQuality.SelectedIndexChanged += (new System.EventHandler(this.onChanged));
            // 
            // _frameFrequency
            // 
            this._frameFrequency.FormattingEnabled = true;
            this._frameFrequency.Items.AddRange(new object[] {
            "original",
            "half",
            "quarter",
            "octant"});
            this._frameFrequency.Location = new System.Drawing.Point(370, 138);
            this._frameFrequency.Name = "_frameFrequency";
            this._frameFrequency.Size = new System.Drawing.Size(121, 21);
            this._frameFrequency.TabIndex = 13;
            this._frameFrequency.SelectedIndexChanged += (new System.EventHandler(this.onChanged));

            this._passwdCtrl.Location = new System.Drawing.Point(369, 58);
            this._passwdCtrl.Name = "_passwdCtrl";
            this._passwdCtrl.PasswordChar = '*';
            this._passwdCtrl.ShortcutsEnabled = false;
            this._passwdCtrl.Size = new System.Drawing.Size(121, 20);
            this._passwdCtrl.TabIndex = 16;
            this._passwdCtrl.TextChanged += new System.EventHandler(this.onChanged);
            //
            // _userNameCtrl
            //
            this._userNameCtrl.Location = new System.Drawing.Point(98, 59);
            this._userNameCtrl.Name = "_userNameCtrl";
            this._userNameCtrl.Size = new System.Drawing.Size(120, 20);
            this._userNameCtrl.TabIndex = 17;
            this._userNameCtrl.TextChanged += new System.EventHandler(this.onChanged);
            // 
            // MMExportAgentConfigurator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._passwdCtrl);
            this.Controls.Add(this._userNameCtrl);
            this.Controls.Add(passwdLabel);
            this.Controls.Add(userNameLabel);
            this.Controls.Add(this._frameFrequency);
            this.Controls.Add(frameFreqPrompt);
            this.Controls.Add(this._videoQuality);
            this.Controls.Add(videoQualityPrompt);
            this.Controls.Add(this._videoCodec);
            this.Controls.Add(videoCodecPrompt);
            this.Controls.Add(imageFileFmtPrompr);
            this.Controls.Add(this._imageFileFmt);
            this.Controls.Add(videoFileFmtPrompt);
            this.Controls.Add(this._videoFileFmt);
            this.Controls.Add(this._fileSizeCtrl);
            this.Controls.Add(this._videoFolderBtn);
            this.Controls.Add(this._imageFolderBtn);
            this.Controls.Add(this._videoFolderCtrl);
            this.Controls.Add(this._imageFolderCtrl);
            this.Controls.Add(filesizePrompt);
            this.Controls.Add(videoPrompt);
            this.Controls.Add(imagePrompt);
            this.Name = "MMExportAgentConfigurator";
            this.Size = new System.Drawing.Size(493, 241);
            ((System.ComponentModel.ISupportInitialize)(this._fileSizeCtrl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
