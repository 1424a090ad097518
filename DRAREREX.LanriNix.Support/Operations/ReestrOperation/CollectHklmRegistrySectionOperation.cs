/*
 * Exports the key given by RegistryHelper.NORVIVIO_REGKEY to hklm.reg in the report folder through
 * the shared regedit export.
 */
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.LanriNix.Support.Operations.ReestrOperation
{
	public class CollectHklmRegistrySectionOperation : AbstractRegistryOperation
	{
		public CollectHklmRegistrySectionOperation()
		{
			Description = StringResources.CollectHKLMReestrSectionOperation_Desc;
		}


		/// <summary>
		/// The step succeeds exactly when ExportData does.
		/// </summary>
		protected override bool ExecuteOperation()
		{
			return base.ExportData(RegistryHelper.NORVIVIO_REGKEY.FullPath, "hklm.reg");
		}
	}
}
