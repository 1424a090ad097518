namespace MMStorageMonitor.Properties {
    /// <summary>
    ///   The tree's node images (Resources.resx).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("MMStorageMonitor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap Storage {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Storage"))); }
        }
        
        internal static System.Drawing.Bitmap Volume {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Volume"))); }
        }
        
        internal static System.Drawing.Bitmap Context {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Context"))); }
        }
        
        internal static System.Drawing.Bitmap Source {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Source"))); }
        }
    }
}
