/*
 * A leaf macro rule holding a Path and a Timeout. The timeout defaults to TimeSpan.MaxValue.
 * Clone, XML reading and writing, and Equals all cover both fields. XML is read in the fixed order
 * Path, then Timeout.
 */
using System;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <impl_for>IMacroTimeoutRule</impl_for>
    /// <seealso cref="garvito.ngp.BusinessLayer.Impl.MacroRule"/>
    /// <seealso cref="garvito.ngp.BusinessLayer.IMacroTimeoutRule"/>
    public class MacroTimeoutRule : MacroRule, IMacroTimeoutRule
    {
        /// <impl_for>IMacroTimeoutRule.Timeout</impl_for>
        public TimeSpan Timeout { get; set; }

        public MacroTimeoutRule()
        {
            // MaxValue is the default when no timeout is given.
            Timeout = TimeSpan.MaxValue;
        }

        /// <seealso cref="IMacroTimeoutRule"/>
        public MacroTimeoutRule(IMacroTimeoutRule rule)
        {
            // Only the timeout is taken from the source rule. Path keeps its default until
            // ResetPaths or XML reading sets it.
            Timeout = new TimeSpan(rule.Timeout.Ticks);
        }

        /// <impl_for>IMacroRule.ResetPaths</impl_for>
        /// <seealso cref="IMacroRule.ResetPaths"/>
        public override void ResetPaths(string path)
        {
            // The rule has no children, so only its own path changes.
            this.Path = path;
        }

        /// <impl_for>ICloneable.Clone</impl_for>
        /// <seealso cref="IMacroRule.Path"/>
        /// <seealso cref="IMacroTimeoutRule.Timeout"/>
        public override System.Object Clone()
        {
            MacroTimeoutRule result = new MacroTimeoutRule();
            // Path must be non-null here, because Clone is called on it.
            result.Path = (string)this.Path.Clone();
            result.Timeout = new TimeSpan(Timeout.Ticks);
            return result;
        }

        /// <impl_for>IMacroRule.TakeDataFromXml</impl_for>
        /// <seealso cref="IMacroRule.TakeDataFromXml"/>
        /// <seealso cref="IMacroTimeoutRule.Timeout"/>
        public override void TakeDataFromXml(XmlReader reader)
        {
            // The elements must appear as Path then Timeout. ReadElementString throws XmlException
            // on any other element name.
            Path = reader.ReadElementString("Path");
            Timeout = TimeSpan.Parse(reader.ReadElementString("Timeout"));
        }
        /// <impl_for>IMacroRule.DumpDataToXml</impl_for>
        /// <seealso cref="IMacroRule.DumpDataToXml"/>
        public override void DumpDataToXml(XmlWriter writer)
        {
            writer.WriteElementString("Path", Path);
            // TimeSpan.ToString writes a value that TimeSpan.Parse reads back. For example, 30
            // seconds becomes "00:00:30", and the MaxValue default becomes
            // "10675199.02:48:05.4775807".
            writer.WriteElementString("Timeout", Timeout.ToString());
        }

        /// <impl_for>IUnlimitItem.Equals</impl_for>
        /// <seealso cref="IUnlimitItem.Equals"/>
        /// <seealso cref="IMacroTimeoutRule.Timeout"/>
        public override bool Equals(MacroRule other)
        {
            // Returns false for a null argument or another rule type, then compares Path and
            // Timeout.
            MacroTimeoutRule otherRule = other as MacroTimeoutRule;
            if(otherRule == null) return false;
            if(Path != otherRule.Path) return false;
            if(!Timeout.Equals(otherRule.Timeout)) return false;
            return true;
        }

    }

} // namespace garvito.ngp.BusinessLayer.Impl
