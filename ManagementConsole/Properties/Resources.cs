namespace ManagementConsole.Properties {
	/// <summary>
	/// The console's images (context menu items, window icon), read from Resources.resx.
	/// </summary>
	internal class Resources {
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					resourceMan = new global::System.Resources.ResourceManager("ManagementConsole.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		internal static System.Drawing.Bitmap START {
			get { return (System.Drawing.Bitmap) ResourceManager.GetObject("START"); }
		}

		internal static System.Drawing.Bitmap START_WITH_DEPS {
			get { return (System.Drawing.Bitmap) ResourceManager.GetObject("START_WITH_DEPS"); }
		}

		internal static System.Drawing.Bitmap STOP {
			get { return (System.Drawing.Bitmap) ResourceManager.GetObject("STOP"); }
		}

		internal static System.Drawing.Bitmap STOP_WITH_DEPS {
			get { return (System.Drawing.Bitmap) ResourceManager.GetObject("STOP_WITH_DEPS"); }
		}

		internal static System.Drawing.Bitmap DELETE {
			get { return (System.Drawing.Bitmap) ResourceManager.GetObject("DELETE"); }
		}

		internal static System.Drawing.Icon services {
			get { return (System.Drawing.Icon) ResourceManager.GetObject("services"); }
		}
	}
}
