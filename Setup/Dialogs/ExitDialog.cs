/*
 * Exit confirmation with two modes. In the plain mode Yes quits and No closes the dialog. In
 * detailed mode the extra labels appear and the buttons swap roles: No quits, Yes hides.
 */
using System;
using System.Windows.Forms;

namespace Setup.Dialogs
{
	public partial class ExitDialog : Form
	{
		public ExitDialog(bool isDetailed = false)
		{
			InitializeComponent(isDetailed);
			Program.FormLocalizer.LocalizeForm(this);
		}

		private void NoBtn_Click(object sender, EventArgs e)
		{
			// This visibility was set from isDetailed in InitializeComponent, so it tells which
			// mode the dialog is in.
			if (AdditionalMessageLabel.Visible)
			{
				Application.Exit();
			}
			else
			{
				Hide();
			}
		}

		private void YesBtn_Click(object sender, EventArgs e)
		{
			if (AdditionalMessageLabel.Visible)
			{
				Hide();
			}
			else
			{
				Application.Exit();
			}
		}
	}
}
