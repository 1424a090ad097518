/*
 * Exports the key given by RegistryHelper.TAO_REGKEY to tao_hklm.reg in the report folder through
 * the shared regedit export.
 */
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.LanriNix.Support.Operations.ReestrOperation
{
	public class CollectTaoRegistrySectionOperation : AbstractRegistryOperation
	{
		public CollectTaoRegistrySectionOperation()
		{
			Description = StringResources.CollectTaoReestrSectionOperation_Desc;
		}


		/// <summary>
		/// The step succeeds exactly when ExportData does.
		/// </summary>
		protected override bool ExecuteOperation()
		{
			return base.ExportData(RegistryHelper.TAO_REGKEY.FullPath, "tao_hklm.reg");
		}
	}
}
