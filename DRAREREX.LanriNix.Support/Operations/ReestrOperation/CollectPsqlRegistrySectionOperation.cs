/*
 * Exports the key given by RegistryHelper.POSTGRESQL_REGKEY to postgresql_hklm.reg in the report
 * folder through the shared regedit export.
 */
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.LanriNix.Support.Operations.ReestrOperation
{
	public class CollectPsqlRegistrySectionOperation : AbstractRegistryOperation
	{
		public CollectPsqlRegistrySectionOperation()
		{
			Description = StringResources.CollectPSQLReestrSectionOperation_Desc;
		}


		/// <summary>
		/// The step succeeds exactly when ExportData does.
		/// </summary>
		protected override bool ExecuteOperation()
		{
			return base.ExportData(RegistryHelper.POSTGRESQL_REGKEY.FullPath, "postgresql_hklm.reg");
		}
	}
}
