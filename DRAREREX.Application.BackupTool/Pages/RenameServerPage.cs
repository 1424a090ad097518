/*
 * Lets the user type a new server name and enables the wizard's Next step only for a valid one.
 * The constructor reads the current node name from the service options in the registry. Every edit
 * reruns validateNameOfDomain, which shows the validator's message in the error label.
 */
using System.Linq;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages;

namespace DRAREREX.Application.BackupTool.Pages
{
	public partial class RenameServerPage : BasePage
	{
		#region Data members

		private readonly string _currentServerName;
		private readonly DomainNameValidator _domainNameValidator = new DomainNameValidator();

		#endregion

		public RenameServerPage()
		{
			// Tokens are split on spaces and on '=' and must be key=value. Tokens without '=' are
			// dropped, and only the text between the first and second '=' is kept, so "--x=1 -v
			// --ngp-node-name=srv01" gives --x:1 and --ngp-node-name:srv01. A repeated key makes
			// ToDictionary throw.
			var args = RegistryHelper.GetNGPNTServiceOpts().Split(' ')
								.Where(o => o.Contains('=')) // removing args without a value
								.ToDictionary(o => o.Split('=').ToArray()[0], // key
											  o => o.Split('=').ToArray()[1]); // value
			// The options must contain --ngp-node-name; otherwise the indexer throws and the page
			// is never built.
			_currentServerName = args["--ngp-node-name"];
			InitializeComponent();
			// Replaces the designer's "[error]" placeholder.
			_errorTextBox.Text = string.Empty;
			_domainNameTextBox.TextChanged += domainNameTextBox_TextChanged;
			Header = StringResources.BackupTool_RenameServerPage_Header;
			HeaderDescription = StringResources.BackupTool_RenameServerPage_Description + " " + _currentServerName;
			_domainNameLabel.Text = StringResources.BackupTool_RenameServerLabel;
			// Runs once while the box is still empty, so Next starts disabled.
			validateNameOfDomain();
		}

		public string CurrentServerName
		{
			get { return _currentServerName; }
		}

		public string NewServerName
		{
			get { return _domainNameTextBox.Text; }
		}

		private void domainNameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			validateNameOfDomain();
		}

		private void validateNameOfDomain()
		{
			if (string.IsNullOrEmpty(_domainNameTextBox.Text))
			{
				_errorTextBox.Text = string.Empty;
				IsNextPageAvailable = false;
				return;
			}

			// An empty result means the name passed; anything else is shown as the error.
			var errorMessage = _domainNameValidator.Validate(_domainNameTextBox.Text, StringResources.Validator_IncorrectDomainName);
			_errorTextBox.Text = errorMessage;
			IsNextPageAvailable = string.IsNullOrEmpty(errorMessage);
		}
	}
}
