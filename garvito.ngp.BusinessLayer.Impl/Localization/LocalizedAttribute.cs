/*
 * Gives property-grid attributes for display name, description and category. Each one passes its
 * resource key to its base class and points it at this assembly's Resources.ResourceManager, so
 * the key is looked up in this assembly's resources.
 */
using System;
using Drarerex.Localization.PropertyGrid;

namespace garvito.ngp.BusinessLayer.Impl.Localization
{
    [AttributeUsage(AttributeTargets.All)]
    class LocalizedDisplayNameAttribute : ResourceDisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayNameKey)
            : base(displayNameKey)
        {
        }

        protected override System.Resources.ResourceManager GetResourceManager()
        {
            return Resources.ResourceManager;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    class LocalizedDescriptionAttribute : ResourceDescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string descriptionKey)
            : base(descriptionKey)
        {
        }

        protected override System.Resources.ResourceManager GetResourceManager()
        {
            return Resources.ResourceManager;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    class LocalizedCategoryAttribute : ResourceCategoryAttribute
    {
        /// <summary>
        /// Passes no key to the base class.
        /// </summary>
        public LocalizedCategoryAttribute()
            : base()
        {
        }

        public LocalizedCategoryAttribute(string categoryKey)
            : base(categoryKey)
        {
        }

        protected override System.Resources.ResourceManager GetResourceManager()
        {
            return Resources.ResourceManager;
        }
    }
}
