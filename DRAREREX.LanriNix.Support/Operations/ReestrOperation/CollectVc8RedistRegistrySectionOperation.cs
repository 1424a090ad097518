/*
 * Exports the key given by RegistryHelper.VC_REDIS_REGKEY to vcredist_hklm.reg in the report
 * folder through the shared regedit export.
 */
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.LanriNix.Support.Operations.ReestrOperation
{
	public class CollectVc8RedistRegistrySectionOperation : AbstractRegistryOperation
	{
		public CollectVc8RedistRegistrySectionOperation()
		{
			Description = StringResources.CollectVC8RedistReestrSectionOperation_Desc;
		}

		/// <summary>
		/// The step succeeds exactly when ExportData does.
		/// </summary>
		protected override bool ExecuteOperation()
		{
			return base.ExportData(RegistryHelper.VC_REDIS_REGKEY.FullPath, "vcredist_hklm.reg");
		}
	}
}
