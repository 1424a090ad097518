/*
 * Exports the key given by RegistryHelper.SERVICES_REGKEY to services_hklm.reg in the report
 * folder through the shared regedit export.
 */
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.LanriNix.Support.Operations.ReestrOperation
{
	public class CollectServiceRegistrySectionOperation : AbstractRegistryOperation
	{
		public CollectServiceRegistrySectionOperation()
		{
			Description = StringResources.CollectServiceReestrSectionOperation_Desc;
		}

		/// <summary>
		/// The step succeeds exactly when ExportData does.
		/// </summary>
		protected override bool ExecuteOperation()
		{
			return base.ExportData(RegistryHelper.SERVICES_REGKEY.FullPath, "services_hklm.reg");
		}
	}
}
