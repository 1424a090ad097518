/*
 * Represents a macro rule whose only data is its Path. ResetPaths just stores the given path,
 * because the rule has no children to renumber. Clone copies the path, and the XML methods read
 * and write a single "Path" element. Equals matches only another MacroAbortRule with the same
 * path, so two abort rules at different places in a macro tree are unequal.
 */
using System;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <impl_for>IMacroAbortRule</impl_for>
    /// <seealso cref="garvito.ngp.BusinessLayer.Impl.MacroRule"/>
    /// <seealso cref="garvito.ngp.BusinessLayer.IMacroAbortRule"/>
    public class MacroAbortRule : MacroRule, IMacroAbortRule
    {
        public MacroAbortRule()
        { }

        /// <seealso cref="IMacroAbortRule"/>
        public MacroAbortRule(IMacroAbortRule rule)
        {}


        /// <impl_for>IMacroRule.ResetPaths</impl_for>
        /// <seealso cref="IMacroRule.ResetPaths"/>
        public override void ResetPaths(string path)
        {
            this.Path = path;
        }

        /// <impl_for>ICloneable.Clone</impl_for>
        public override System.Object Clone()
        {
            MacroAbortRule result = new MacroAbortRule();
            result.Path = this.Path;
            return result;
        }

        /// <impl_for>IMacroRule.TakeDataFromXml</impl_for>
        /// <seealso cref="IMacroRule.TakeDataFromXml"/>
        public override void TakeDataFromXml(XmlReader reader)
        {
            // ReadElementString with a name throws XmlException if the reader is not on an element
            // called "Path", so the XML must start with it.
            Path = reader.ReadElementString("Path");
        }
        
        /// <impl_for>IMacroRule.DumpDataToXml</impl_for>
        /// <seealso cref="IMacroRule.DumpDataToXml"/>
        public override void DumpDataToXml(XmlWriter writer)
        {
            writer.WriteElementString("Path", Path);
        }

        /// <impl_for>IUnlimitItem.Equals</impl_for>
        /// <seealso cref="IUnlimitItem.Equals"/>
        public override bool Equals(MacroRule other)
        {
            // The "as" cast yields null both for a null argument and for any other MacroRule
            // subtype, and both cases return false.
            MacroAbortRule otherRule = other as MacroAbortRule;
            if(otherRule == null) return false;
            return Path == otherRule.Path;
        }

    }

} // namespace garvito.ngp.BusinessLayer.Impl
