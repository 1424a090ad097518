/*
 * Holds one parsed command: its name and object type, the ObjectId, ParentId and Host values, and
 * the list of remaining name=value parameters, with lookups by full parameter name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace lorvivio.Parsers
{
    public class ParsedCommandResult
    {
        public ParsedCommandResult()
        {
            Parameters = new List<ParameterDescriptor>();
            IgnoreErrDuringUpdateParams = false;
        }

        public string CommandName { get; set; }

        public string ObjectType { get; set; }

        public string Verb { get; set; }

        public string ObjectId { get; set; }

        public string ParentId { get; set; }

        public string Host { get; set; }

        public List<ParameterDescriptor> Parameters { get; set; }

        public ParameterDescriptor this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                    return null;

                // The name is compared ordinally and case-sensitively with each descriptor's
                // string form; when names repeat, the first match wins.
                return Parameters.FirstOrDefault(p => name.Equals(p.Name.ToString()));
            }
        }

        public Dictionary<string, string> ToPlainDictionary()
        {
            Dictionary<string, string> retDictionary = new Dictionary<string, string>();

            foreach (var pd in Parameters)
            {
                // For repeated names, the last value overwrites earlier ones here, unlike the
                // indexer, which returns the first.
                retDictionary[pd.Name.ToString()] = pd.Value;
            }

            return retDictionary;
        }

        public bool TryGetValue(string name, out string value)
        {
            ParameterDescriptor propDescriptor = this[name];
            if (propDescriptor == null)
            {
                // A missing name yields an empty string, not null, alongside false.
                value = String.Empty;
                return false;
            }

            value = propDescriptor.Value;

            return true;
        }

        public bool IgnoreErrDuringUpdateParams { get; set; }
    }
}
