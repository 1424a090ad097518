/*
 * Property-grid attributes whose text is looked up by key in a resource manager the subclass names
 * (044's Localization/LocalizedAttribute.cs derives from them). Written from that caller. A key the
 * resources lack shows as the key itself.
 */
using System.ComponentModel;
using System.Resources;

namespace Drarerex.Localization.PropertyGrid
{
    public abstract class ResourceDisplayNameAttribute : DisplayNameAttribute
    {
        protected ResourceDisplayNameAttribute(string displayNameKey) : base(displayNameKey) { }
        protected abstract ResourceManager GetResourceManager();
        public override string DisplayName { get { return GetResourceManager().GetString(DisplayNameValue) ?? DisplayNameValue; } }
    }

    public abstract class ResourceDescriptionAttribute : DescriptionAttribute
    {
        protected ResourceDescriptionAttribute(string descriptionKey) : base(descriptionKey) { }
        protected abstract ResourceManager GetResourceManager();
        public override string Description { get { return GetResourceManager().GetString(DescriptionValue) ?? DescriptionValue; } }
    }

    public abstract class ResourceCategoryAttribute : CategoryAttribute
    {
        protected ResourceCategoryAttribute() { }
        protected ResourceCategoryAttribute(string categoryKey) : base(categoryKey) { }
        protected abstract ResourceManager GetResourceManager();
        protected override string GetLocalizedString(string value) { return GetResourceManager().GetString(value) ?? value; }
    }
}
