/*
 * Holds only an icon name and fetches the icon stream from the shared cache provider on every read
 * of Icon, keeping no copy in the object.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    using System.Diagnostics.Contracts;
    using System.IO;

    internal class IconVisualisation : IIconVisualisation
    {
        readonly string _iconName;

        public Stream Icon
        {
            get
            {
                return CacheProvider.Instance.Get(_iconName);
            }
        }
        internal IconVisualisation(string iconName)
        {
            _iconName = iconName;
        }
    }
}
