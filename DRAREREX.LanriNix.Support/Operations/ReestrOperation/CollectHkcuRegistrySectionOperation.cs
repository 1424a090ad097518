/*
 * Exports the key given by RegistryHelper.HKCU_NORVIVIO_REGKEY to hkcu.reg in the report folder
 * through the shared regedit export.
 */
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.LanriNix.Support.Operations.ReestrOperation
{
	public class CollectHkcuRegistrySectionOperation : AbstractRegistryOperation
	{
		public CollectHkcuRegistrySectionOperation()
		{
			Description = StringResources.CollectHKCUReestrSectionOperation_Desc;
		}

		/// <summary>
		/// The step succeeds exactly when ExportData does.
		/// </summary>
		protected override bool ExecuteOperation()
		{
			return base.ExportData(RegistryHelper.HKCU_NORVIVIO_REGKEY.FullPath, "hkcu.reg");
		}
	}
}
