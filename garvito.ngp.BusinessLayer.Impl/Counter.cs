/*
 * Counter holds one counter's settings: an Id, name, host, autostart flag, timezone Guid, period,
 * and lists of increment macros, decrement macros and extensions. Each list is created as a
 * VarietyList paired with an XML adapter type, and Equals, ReadFromXml and WriteToXml cast the
 * lists back to those exact types. Assigning any other IList to these properties makes those
 * methods throw InvalidCastException. The copy constructor, which Clone uses, rebuilds every list
 * by passing each item through MacroCondition.Convert or CounterExtension.Convert.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class Counter : ICounter
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Host { get; set; }
        public Boolean Autostart { get; set; }
        public Guid Timezone { get; set; }
        public TimeSpan Period { get; set; }
        public IList<Object> Increments { get; set; }
        public IList<Object> Decrements { get; set; }
        public IList<Object> Extensions { get; set; }

        public Counter()
        {
            // Both Id and Timezone get a fresh random Guid, so two default-built counters never
            // compare equal.
            Id = Guid.NewGuid();
            Name = String.Empty;
            Host = String.Empty;
            Autostart = true;
            Timezone = Guid.NewGuid();
            Period = TimeSpan.Zero;
            Increments = new VarietyList<Object, MacroConditionXmlAdapter>();
            Decrements = new VarietyList<Object, MacroConditionXmlAdapter>();
            Extensions = new VarietyList<Object, CounterExtensionXmlAdapter>();
        }

        /// <summary>
        /// Name and Host of the source must be non-null, or the Clone calls throw. The copy gets
        /// its own new lists, so adding to or removing from them leaves the source's lists
        /// unchanged.
        /// </summary>
        public Counter(ICounter other)
        {
            Id = other.Id;
            Name = (String)other.Name.Clone();
            Host = (String)other.Host.Clone();
            Autostart = other.Autostart;
            Timezone = other.Timezone;
            Period = other.Period;
            Increments = new VarietyList<Object, MacroConditionXmlAdapter>();
            Decrements = new VarietyList<Object, MacroConditionXmlAdapter>();
            Extensions = new VarietyList<Object, CounterExtensionXmlAdapter>();
            foreach (Object macro in other.Increments)
            {
                Increments.Add(MacroCondition.Convert(macro));
            }
            foreach (Object macro in other.Decrements)
            {
                Decrements.Add(MacroCondition.Convert(macro));
            }
            foreach (Object ext in other.Extensions)
            {
                Extensions.Add(CounterExtension.Convert(ext));
            }
        }

        public object Clone()
        {
            return new Counter(this);
        }

        public override bool Equals(object other)
        {
            // The argument must be a Counter, not just any ICounter, or the result is false.
            // Equality of the lists is left to VarietyList.Equals.
            Counter counter = other as Counter;
            if (counter != null
                && Id.Equals(counter.Id)
                && Name == counter.Name
                && Host == counter.Host
                && Autostart == counter.Autostart
                && Timezone.Equals(counter.Timezone)
                && Period.Equals(counter.Period)
                && ((VarietyList<Object, MacroConditionXmlAdapter>)Increments).Equals((VarietyList<Object, MacroConditionXmlAdapter>)counter.Increments)
                && ((VarietyList<Object, MacroConditionXmlAdapter>)Decrements).Equals((VarietyList<Object, MacroConditionXmlAdapter>)counter.Decrements)
                && ((VarietyList<Object, CounterExtensionXmlAdapter>)Extensions).Equals((VarietyList<Object, CounterExtensionXmlAdapter>)counter.Extensions))
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            // Only Id is hashed, which stays consistent with Equals because equal counters always
            // share an Id.
            return Id.GetHashCode();
        }

        public void ReadFromXml(XmlReader reader)
        {
            // The reader must sit on the first child element. The loop consumes sibling elements
            // until it meets an end tag or non-element node. Elements can come in any order, and
            // any field whose element is missing keeps its current value.
            while (reader.IsStartElement())
            {
                if (reader.Name == "Id")
                {
                    // A malformed Guid string makes this throw FormatException and stops the read
                    // partway.
                    Id = new Guid(reader.ReadElementString("Id"));
                }
                else if (reader.Name == "Name")
                {
                    Name = reader.ReadElementString("Name");
                }
                else if (reader.Name == "Host")
                {
                    Host = reader.ReadElementString("Host");
                }
                else if (reader.Name == "Autostart")
                {
                    // Boolean.Parse accepts "true" or "false" in any letter case and throws on
                    // anything else.
                    Autostart = Boolean.Parse(reader.ReadElementString("Autostart"));
                }
                else if (reader.Name == "Timezone")
                {
                    Timezone = new Guid(reader.ReadElementString("Timezone"));
                }
                else if (reader.Name == "Period")
                {
                    // Reads back the format written by Period.ToString. For example, 1 day 2 hours
                    // is written as "1.02:00:00" and parses to the same value.
                    Period = TimeSpan.Parse(reader.ReadElementString("Period"));
                }
                else if (reader.Name == "Increments")
                {
                    ((VarietyList<Object, MacroConditionXmlAdapter>)Increments).ReadXml(reader);
                }
                else if (reader.Name == "Decrements")
                {
                    ((VarietyList<Object, MacroConditionXmlAdapter>)Decrements).ReadXml(reader);
                }
                else if (reader.Name == "Extensions")
                {
                    ((VarietyList<Object, CounterExtensionXmlAdapter>)Extensions).ReadXml(reader);
                }
                else
                {
                    // Unknown elements are skipped whole, so extra data does not stop the read.
                    reader.Skip();
                }
            }
        }

        public void WriteToXml(XmlWriter writer)
        {
            // Writes only child elements, so the caller must open and close the enclosing element.
            writer.WriteElementString("Id", Id.ToString());
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Host", Host);
            // Lowercase literals that Boolean.Parse reads back.
            writer.WriteElementString("Autostart", Autostart ? "true" : "false");
            writer.WriteElementString("Timezone", Timezone.ToString());
            writer.WriteElementString("Period", Period.ToString());
            writer.WriteStartElement("Increments");
            ((VarietyList<Object, MacroConditionXmlAdapter>)Increments).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("Decrements");
            ((VarietyList<Object, MacroConditionXmlAdapter>)Decrements).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("Extensions");
            ((VarietyList<Object, CounterExtensionXmlAdapter>)Extensions).WriteXml(writer);
            writer.WriteEndElement();
        }
    };
}
