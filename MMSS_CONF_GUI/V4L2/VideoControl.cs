/*
 * The video part of a V4L2 grabber's panel (Grabber_GUI), which is not in the repo: it holds the
 * grabber's TV ADC settings (TVADCGrabberConfig, kept under <video>). The repo names none of their
 * members, so the control shows none and hands the settings back as loaded.
 */
using System;
using System.Windows.Forms;
using garvito.ngp.Common.Config;

namespace Grabber_GUI
{
	public class TVADCGrabberConfig
	{
	}

	public class VideoControl : UserControl
	{
		/// <summary>Raised when an edit changes the settings (the panel subscribes).</summary>
		public event EventHandler ConfigChanged;

		public void LoadTvadc(TVADCGrabberConfig config)
		{
		}

		public void SaveTvadc(TVADCGrabberConfig config)
		{
		}
	}
}
