namespace DRAREREX.Application.WatermarkCheck
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Forms;
	using DRAREREX.Framework.BaseUtils;
	using DRAREREX.Framework.BaseUtils.Logging;
	using DRAREREX.Framework.UI.LocalizableResources;
	using DRAREREX.Framework.UI.OEM.Properties;
	using DRAREREX.Framework.UI.Utility;
	using DRAREREX.Framework.Utility.DependencyInjector;
	using DRAREREX.Framework.Utility.Logging;
	using System.Drawing;

	public class Form1 : Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox _pictureView;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox _filepathTextBox;
		private System.Windows.Forms.Button _selectFileButton;
		private System.Windows.Forms.Label _errorLabel;
		private System.Windows.Forms.Label _resultLabel;
		private System.Windows.Forms.Label _selectedFile;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;

		public Form1()
		{
			this.InitializeComponent();
			this._selectFileButton.Text = StringResources.WatermarkChecker_SelectFileButton_Text;
			this.label1.Text = StringResources.WatermarkChecker_SelectFile_Description;
			this.Text = StringResources.WatermarkChecker_Name;
		}
		
		void selectFileButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();

			openFileDialog.CheckFileExists = true;
			openFileDialog.CheckPathExists = true;
			openFileDialog.Filter = StringResources.WatermarkChecker_SupportedFormats;
			openFileDialog.Multiselect = false;
			openFileDialog.ShowReadOnly = true;

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
					this._errorLabel.Text = string.Empty;
					this._resultLabel.Text = string.Empty;
					this._resultLabel.ForeColor = Color.Black;

					if (fileInfo.Extension.ToUpper() == ".JPG")
					{
						this._pictureView.ImageLocation = openFileDialog.FileName;
						this._pictureView.Visible = true;
						this._pictureView.BringToFront();
					}
					else if (fileInfo.Extension.ToUpper() == ".MKV")
					{
						this._pictureView.ImageLocation = string.Empty;
						this._pictureView.Visible = false;
						this._errorLabel.Text = StringResources.WatermarkChecker_PreviewError;
					}

					this._filepathTextBox.Text = openFileDialog.FileName;
					if (verifySign(openFileDialog.FileName))
						this._resultLabel.Text = StringResources.WatermarkChecker_CheckResult_OK;
					else
					{
						this._resultLabel.Text = StringResources.WatermarkChecker_CheckResult_Wrong;
						this._resultLabel.ForeColor = Color.Red;
					}
				}
				catch (Exception ex)
				{
					Guard.RegisterException(ex, "Can't open file");
				}
			}
		}

		private bool verifySign(string fileName)
		{
			try
			{
				Log.Info("[Program]: verifyExportedFile. Start verifying file. File name is {0}", fileName);
				using (Process process = new Process
				{
					StartInfo = new ProcessStartInfo
					{
						FileName = GlobalConsts.CmdToolFileName,
						Arguments = "--watermark \"" + fileName.Replace("\"", "\\\"") + "\"",
						CreateNoWindow = true,
						WindowStyle = ProcessWindowStyle.Minimized,
						RedirectStandardOutput = true,
						UseShellExecute = false
					}
				})
				{
					process.Start();
					string consoleOutput = process.StandardOutput.ReadToEnd();
					process.WaitForExit();

					if (process.ExitCode == 0)
					{
						Log.Info("[Program]: verifyExportedFile. Succesfully verified file. File name is {0}",
								 fileName);
						return true;
					}

					Log.Info(
						"[Program]: verifyExportedFile. Error during verifying file. File name is {0}, output is {1}",
						fileName, consoleOutput);
				}
			}
			catch (Exception ex)
			{
				Guard.RegisterException(ex, "[Program]: verifyExportedFile. Cannot verify file using watermark utility.");
			}
			return false;
		}

		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this._pictureView = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this._selectedFile = new System.Windows.Forms.Label();
			this._resultLabel = new System.Windows.Forms.Label();
			this._filepathTextBox = new System.Windows.Forms.TextBox();
			this._selectFileButton = new System.Windows.Forms.Button();
			this._errorLabel = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this._pictureView)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// _pictureView
			// 
			this._pictureView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pictureView.Location = new System.Drawing.Point(0, 168);
			this._pictureView.Name = "_pictureView";
			this._pictureView.Size = new System.Drawing.Size(557, 209);
			this._pictureView.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this._pictureView.TabIndex = 0;
			this._pictureView.TabStop = false;
			this._pictureView.Visible = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this._selectedFile);
			this.panel1.Controls.Add(this._resultLabel);
			this.panel1.Controls.Add(this._filepathTextBox);
			this.panel1.Controls.Add(this._selectFileButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 100);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(557, 68);
			this.panel1.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 7);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(35, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "label1";
			// 
			// _selectedFile
			// 
			this._selectedFile.AutoSize = true;
			this._selectedFile.Location = new System.Drawing.Point(12, 9);
			this._selectedFile.Name = "_selectedFile";
			this._selectedFile.Size = new System.Drawing.Size(0, 13);
			this._selectedFile.TabIndex = 6;
			// 
			// _resultLabel
			// 
			this._resultLabel.AutoSize = true;
			this._resultLabel.Location = new System.Drawing.Point(12, 46);
			this._resultLabel.Name = "_resultLabel";
			this._resultLabel.Size = new System.Drawing.Size(0, 13);
			this._resultLabel.TabIndex = 5;
			// 
			// _filepathTextBox
			// 
			this._filepathTextBox.Location = new System.Drawing.Point(12, 23);
			this._filepathTextBox.Name = "_filepathTextBox";
			this._filepathTextBox.ReadOnly = true;
			this._filepathTextBox.Size = new System.Drawing.Size(457, 20);
			this._filepathTextBox.TabIndex = 4;
			// 
			// _selectFileButton
			// 
			this._selectFileButton.Location = new System.Drawing.Point(475, 21);
			this._selectFileButton.Name = "_selectFileButton";
			this._selectFileButton.Size = new System.Drawing.Size(75, 23);
			this._selectFileButton.TabIndex = 3;
			this._selectFileButton.UseVisualStyleBackColor = true;
			this._selectFileButton.Click += new System.EventHandler(this.selectFileButton_Click);
			// 
			// _errorLabel
			// 
			this._errorLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._errorLabel.Location = new System.Drawing.Point(0, 168);
			this._errorLabel.Name = "_errorLabel";
			this._errorLabel.Size = new System.Drawing.Size(557, 209);
			this._errorLabel.TabIndex = 2;
			this._errorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBox1.Image = global::DRAREREX.Framework.UI.OEM.Properties.OemResources.WatermarkFormBackground;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(557, 100);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(601, 377);
			this.Controls.Add(this._errorLabel);
			this.Controls.Add(this._pictureView);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = DRAREREX.Framework.UI.OEM.Properties.OemResources.WatermarkChecker;
			this.Name = "Form1";
			this.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
			this.Text = "<Watermark>";
			((System.ComponentModel.ISupportInitialize)(this._pictureView)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}		
		#endregion
	}
}
