/*
 * Lists the install folders of add-ons registered under an Addons key in HKLM. Each subkey of that
 * key goes to one shared chain of path receivers, built once in a static field. The paths the
 * chain returns are merged into a single list with no empty or repeated entries.
 */
using System;
using System.Collections.Generic;
using DRAREREX.LanriNix.Support.FileInformationChecker.AddonPathReceiver;
using Microsoft.Win32;

namespace DRAREREX.LanriNix.Support.FileInformationChecker
{
	internal class AddonPathObtainer
	{
		/// <summary>
		/// CodecPackPathCorrector calls its inner receiver first and then edits the result, so it
		/// works on what InstallVersionPathReceiver and DriverPackPathCorrector yield.
		/// </summary>
		private static readonly IAddonPathReceiver _pathReceiver = new DriversPathReceiver(
			new DriverPackModulesPathReceiver(
				new CodecPackPathCorrector(
					new DriverPackPathCorrector(
						new InstallVersionPathReceiver()))));

		private static string REGISTRY_ADDONS_KEY =
			string.Format(@"SOFTWARE\{0}\Addons", "Belnorio");

		public static IEnumerable<string> Obtain()
		{
			IEnumerable<string> uniformPaths = new List<string>();

			try
			{
				// A missing Addons key gives an empty list. Any exception, including one from the
				// receiver chain, becomes an ApplicationException that carries its message.
				using (RegistryKey hklmAddonsKey = Registry.LocalMachine.OpenSubKey(REGISTRY_ADDONS_KEY))
				{
					if (hklmAddonsKey != null)
					{
						uniformPaths = getPathsForAddons(hklmAddonsKey);
					}
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException(
					string.Format("[AddonPathObtainer]: Error occurred: '{0}'.", ex.Message));
			}

			return uniformPaths;
		}

		private static IEnumerable<string> getPathsForAddons(RegistryKey addonsKey)
		{
			List<string> uniformPaths = new List<string>();

			string[] subKeyNames = addonsKey.GetSubKeyNames();
			foreach (string subKeyName in subKeyNames)
			{
				RegistryKey subKey = addonsKey.OpenSubKey(subKeyName);
				if (subKey == null)
				{
					continue;
				}

				IEnumerable<string> subKeyPath = getPathForAddon(subKey);
				foreach (string path in subKeyPath)
				{
					// List.Contains compares case-sensitively, so C:\A and c:\a are both kept.
					if (!string.IsNullOrEmpty(path) && !uniformPaths.Contains(path))
					{
						uniformPaths.Add(path);
					}
				}
			}

			return uniformPaths;
		}

		private static IEnumerable<string> getPathForAddon(RegistryKey key)
		{
			// The subkey opened by getPathsForAddons is disposed here once the chain has returned.
			using (key)
			{
				return _pathReceiver.ReceiverForm(key);
			}
		}
	}
}
