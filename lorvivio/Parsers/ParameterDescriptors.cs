/*
 * Models a parameter name as an ordered list of elements, each with a name and an optional
 * indexer, and pairs it with a string value. The string constructor splits a name on dots.
 * ToString joins the elements back with dots and writes each indexer in brackets, so elements a
 * and c[d] print as "a.c[d]".
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace lorvivio.Parsers
{
    public class ParameterNameElement
    {
        public ParameterNameElement(string name = null, string indexer = null)
        {
            Name = name;
            Indexer = indexer;
        }

        public string Name { get; set; }

        public string Indexer { get; set; }

        /// <summary>
        /// Name "c" with Indexer "d" prints "c[d]"; a null or empty indexer prints just the name.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(Name);
            if (!string.IsNullOrEmpty(Indexer))
            {
                sb.AppendFormat("[{0}]", Indexer);
            }

            return sb.ToString();
        }
    }

    public class ParameterNameDescriptor
    {
        public ParameterNameDescriptor()
        {
            ParsedName = new List<ParameterNameElement>();
        }

        /// <summary>
        /// "a.b" becomes two elements with no indexers, so brackets inside the text are kept as
        /// part of a name rather than parsed.
        /// </summary>
        public ParameterNameDescriptor(string name)
            : this()
        {
            ParsedName.AddRange(name.Split('.').Select(part => new ParameterNameElement {Name = part}));
        }

        /// <summary>
        /// The private setter keeps the list instance fixed, while its contents can still be
        /// changed by callers, as HttpRequestParser does.
        /// </summary>
        public List<ParameterNameElement> ParsedName { get; private set; }

        public override string ToString()
        {
            var str = ParsedName.Select(p => p.ToString()).ToList();
            return string.Join(".", str);
        }
    }

    public class ParameterDescriptor
    {
        public ParameterDescriptor(ParameterNameDescriptor nameDescriptor, string value)
        {
            Name = nameDescriptor;
            Value = value;
        }

        public ParameterDescriptor(string name, string value)
        {
            Name = new ParameterNameDescriptor(name);
            Value = value;
        }

        public ParameterNameDescriptor Name { get; set; }

        public string Value { get; set; }
    }
}
