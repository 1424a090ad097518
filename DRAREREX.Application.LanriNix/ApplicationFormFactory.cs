/*
 * Builds the application's forms behind the factory interface. Each skinned form gets a fixed skin
 * identifier and an optional background bitmap. Only template-form captions depend on the
 * environment, and its ApplicationName is read on each call.
 */
using System.Drawing;
using System.Windows.Forms;

using DRAREREX.Application.Common;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Contracts.WinFormsControls;
using DRAREREX.Framework.UI.OEM.Properties;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.Utility.Contracts;

namespace DRAREREX.Application.LanriNix
{
	public class ApplicationFormFactory : IApplicationFormFactory
	{
		private readonly IApplicationEnvironment _applicationEnvironment;

		/// <summary>
		/// Each constant is passed unchanged to its form's constructor, and the form decides what
		/// the identifier selects.
		/// </summary>
		public const string CONNECTION_FORM_SKIN_ID = "{A3858029-965E-430d-A702-548B9C2BEE94}";
		public const string DEMO_MODE_NOTICE_FORM_SKIN_ID = "{C01E6644-5C7C-41d8-81F9-5C7A1CEED5EE}";
		public const string RECONNECTION_FORM_SKIN_ID = "{AB7E2362-2E68-4857-BE26-AAF01A6772F4}";
		public const string APP_LOCK_FORM_SKIN_ID = "{CBB2E606-0E92-40C6-9388-EE41835CF942}";

		public ApplicationFormFactory(IApplicationEnvironment applicationEnvironment)
		{
			_applicationEnvironment = Guard.ArgumentNotNull(applicationEnvironment, "applicationEnvironment");
		}

		public TemplateForm CreateTemplateForm(string formCaptionPostfix, bool mainForm)
		{
			// For a monitor-2 instance the caption is the application name, a space, "2", and then
			// the postfix.
			return new TemplateForm(_applicationEnvironment.ApplicationName + formCaptionPostfix, OemResources.AppIcon, mainForm);
		}

		public IConnectionForm CreateConnectionForm(Bitmap overridedBackground)
		{
			return new ConnectionForm(CONNECTION_FORM_SKIN_ID, overridedBackground);
		}

		public Form CreateDemoModeNoticeForm(Bitmap overridedBackground)
		{
			return new DemoModeNoticeForm(DEMO_MODE_NOTICE_FORM_SKIN_ID, overridedBackground);
		}

		public Form CreateReconnectionForm(Bitmap overridedBackground)
		{
			return new ReconnectionForm(RECONNECTION_FORM_SKIN_ID, overridedBackground);
		}

		public Form CreateLogoffForm()
		{
			// Unlike the other forms, the logoff form receives neither a skin identifier nor a
			// background.
			return new LogoffForm();
		}

		public AppLockForm CreateAppLockForm()
		{
			return new AppLockForm(APP_LOCK_FORM_SKIN_ID);
		}
	}
}
