/*
 * First wizard page. It lists the cultures found under the resource path whose culture files
 * exist, shows each native name with a capital first letter and selects the current culture.
 * Install applies the chosen culture to the thread and to Program. It then opens the install-type
 * page for an install or upgrade, and the remove/repair dialog otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Setup.Dialogs
{
	public partial class ChooseLanguage : Form
	{
		/// <summary>
		/// After Load this list holds the same entries in the same order as the combo box items, so
		/// a SelectedIndex can index it directly.
		/// </summary>
		private readonly List<KeyValuePair<string, CultureInfo>> _culturesList;

		public ChooseLanguage()
		{
			InitializeComponent();
			Program.FormLocalizer.LocalizeForm(this);

			_culturesList = SetupHelpClass.GetCulturesList(PackageStructFolders.ResourcePath);
		}

		private void InstallBtn_Click(object sender, EventArgs e)
		{
			// Load always sets an index of 0 or more whenever any item exists.
			Program.CurrentLanguage = _culturesList[LanguageComboBox.SelectedIndex].Key;
			Thread.CurrentThread.CurrentCulture = _culturesList[LanguageComboBox.SelectedIndex].Value;
			Thread.CurrentThread.CurrentUICulture = _culturesList[LanguageComboBox.SelectedIndex].Value;
			Program.CurrentCulture = _culturesList[LanguageComboBox.SelectedIndex].Value;
			Hide();
			if ((Program.InstallationAction == Constants.InstallationAction.Install) || (Program.InstallationAction == Constants.InstallationAction.UpgradeOldVersion))
				new ChooseClientServer().Show();
			else
				new RemoveRepairDialog().Show();
		}

		private void CancelBtn_Click(object sender, EventArgs e)
		{
			Program.Exit();
		}

		private void ChooseLanguage_Load(object sender, EventArgs e)
		{
			var culturesToRemove = new List<KeyValuePair<string, CultureInfo>>();
			foreach (KeyValuePair<string, CultureInfo> currentCulture in _culturesList)
			{
				if (Program.IsCultureFilesExist(currentCulture.Key))
				{
					var nativeName = currentCulture.Value.NativeName;
					// For example, "français" becomes "Français". The length check covers
					// one-character names.
					nativeName = char.ToUpper(nativeName[0]) + (nativeName.Length > 1 ? nativeName.Substring(1) : string.Empty);
					var newIndex = LanguageComboBox.Items.Add(nativeName);
					if (Program.CurrentCulture.Equals(currentCulture.Value))
						LanguageComboBox.SelectedIndex = newIndex;
				}
				else
					culturesToRemove.Add(currentCulture);
			}
			// Entries are removed after the loop because changing the list inside the foreach
			// would throw.
			foreach (var cultureToRemove in culturesToRemove)
			{
				_culturesList.Remove(cultureToRemove);
			}
			// If no culture has its files, the page shows an error naming the resource path and
			// exits.
			if (LanguageComboBox.Items.Count == 0)
			{
				MessageBox.Show(Program.GetString("ErrorFindMstFiles") +
					PackageStructFolders.ResourcePath, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
			}
			if (LanguageComboBox.SelectedIndex == -1 && LanguageComboBox.Items.Count > 0)
				LanguageComboBox.SelectedIndex = 0;
		}

		private void ChooseLanguage_Activated(object sender, EventArgs e)
		{
			// A language given on the command line moves past this page automatically.
			if (Program.CmdParams.LANG != null)
				InstallBtn_Click(sender, e);
		}
	}
}
