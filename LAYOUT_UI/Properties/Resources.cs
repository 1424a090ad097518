// The resources LayoutUI reads (LAYOUT_UI.Properties.Resources), which the first commit lacks: the layout
// window's icon, a blank placeholder (Resources.resx).
namespace LAYOUT_UI.Properties
{
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new global::System.Resources.ResourceManager("LAYOUT_UI.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static System.Drawing.Icon INFRA_LAYOUT
		{
			get { return (System.Drawing.Icon)ResourceManager.GetObject("INFRA_LAYOUT"); }
		}
	}
}
