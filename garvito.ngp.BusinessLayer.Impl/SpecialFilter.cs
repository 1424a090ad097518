/*
 * A key/value filter whose value round-trips through XML as a numeric range, a number or plain
 * text. Reading tries the range form first, then a number, and otherwise keeps the string. Writing
 * formats ranges in the invariant culture and every other value through ToString.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Text.RegularExpressions;
using System.Globalization;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class SpecialFilter : ISpecialFilter, IXmlSerializable
    {
        /// <summary>
        /// Both groups are greedy, so "[1,000,2]" captures "1,000" and "2"; with AllowThousands
        /// that yields the range 1000 to 2.
        /// </summary>
        private static readonly Regex RANGE_REGEX = new Regex(@"\[(.+),(.+)\]");
        #region ISpecialFilter Members

        public SpecialFilter()
        {
            Key = "";
            Value = 0;
        }

        public SpecialFilter(ISpecialFilter filter)
        {
            Key = filter.Key;
            Value = filter.Value;
        }

        public string Key
        {
            get;
            set;
        }

        public object Value
        {
            get;
            set;
        }

        #endregion


        #region IEquatable

        public object Clone()
        {
            return new SpecialFilter(this);
        }

        /// <summary>
        /// object.Equals compares boxed doubles and tuples by value.
        /// </summary>
        public bool Equals(ISpecialFilter other)
        {
            return ((Key == other.Key) && object.Equals(Value, other.Value));
        }

        #endregion

        #region XmlSerializable

        public XmlSchema GetSchema()
        {
            return (null);
        }

        /// <summary>
        /// A bracketed text whose parts are not numbers, such as "[a,b]", falls through. The plain
        /// number parse uses the current culture, and anything still unparsed is kept as the
        /// original string.
        /// </summary>
        private object DeserializeValue(string str)
        {
            System.Text.RegularExpressions.Match match = RANGE_REGEX.Match(str);
            if (match.Success)
            {
                double min = 0;
                double max = 0;
                if (double.TryParse(match.Groups[1].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out min) && double.TryParse(match.Groups[2].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out max))
                {
                    return new Tuple<double, double>(min, max);
                }
            }
            double d = 0;
            if (double.TryParse(str, out d))
            {
                return d;
            }
            return str;
        }

        private string SerializeValue(object val)
        {
            if (val.GetType() == typeof(Tuple<double, double>))
            {
                var tuple = (Tuple<double, double>)val;
                return String.Format(CultureInfo.InvariantCulture, "[{0},{1}]", tuple.Item1, tuple.Item2);
            }
            else
            {
                return val.ToString();
            }
        }

        /// <summary>
        /// An empty element is consumed and leaves Key and Value unchanged. Otherwise the reader
        /// steps inside, reads Key then Value, and consumes the closing tag.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.Read();

            Key = reader.ReadElementString("Key");
            Value = DeserializeValue(reader.ReadElementString("Value"));
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the child elements; the wrapping element comes from the caller, as
        /// IXmlSerializable expects.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Key", Key);
            writer.WriteElementString("Value", SerializeValue(Value));
        }

        #endregion
    }
}
