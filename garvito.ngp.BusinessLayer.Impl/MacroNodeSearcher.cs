/*
 * Resolves a slash-separated path to a condition or rule inside a macro tree. MakeAccessMap parses
 * the path into steps of a letter and a hex index, and FindNode walks those steps from the root
 * macro through GetChild. FindRule and FindCondition then check what kind of node was reached. A
 * parse failure, a missing child or the wrong kind all end in NotFoundMacroNode rather than a null
 * result.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    using AccessMap = List<KeyValuePair<char, UInt16>>;
    public class NotFoundMacroNode : Exception
    {
        public NotFoundMacroNode(string message) : base(message) { }
    }

    public class MacroNodeSearcher
    {
        private Macro _macro;

        public MacroNodeSearcher(IMacro macro)
        {
            // Wrapping the interface in a new Macro gives GetChild a root it can match by exact
            // type.
            _macro = new Macro(macro);
        }

        public MacroNodeSearcher(Macro macro)
        {
            _macro = macro;
        }

        public MacroRule FindRule(string path)
        {
            Object node = FindNode(path);
            // The is check rejects conditions, so a valid path that ends at a condition still
            // throws here.
            if (node != null && node is MacroRule)
            {
                return (MacroRule)node;
            }
            throw new NotFoundMacroNode("Not found rule with path: " + path);
        }

        public MacroCondition FindCondition(string path)
        {
            Object node = FindNode(path);
            if (node != null && node is MacroCondition)
            {
                return (MacroCondition)node;
            }

            throw new NotFoundMacroNode("Not found condition with path: " + path);
        }

        /// <summary>
        /// Each step replaces the current node with one of its children, and a null stops the walk.
        /// A parsed map always has at least one step, so a returned node is never null.
        /// </summary>
        public object FindNode(string path)
        {
            AccessMap map = MakeAccessMap(path);

            if (map == null) { throw new NotFoundMacroNode("Not found node with path: " + path); }

            Object node = _macro;

            foreach (KeyValuePair<char, UInt16> place in map)
            {
                node = GetChild(node, place);
                if (node == null) { throw new NotFoundMacroNode("Not found node with path: " + path); }
            }

            return node;
        }

        /// <summary>
        /// Children are chosen by comparing the exact runtime type, so a subclass of a listed type
        /// gets null, as does a letter its parent doesn't support. Letters: C means conditions
        /// (cancel conditions on action rules), E means event rules or nested rules, T means
        /// timeout rules.
        /// </summary>
        protected Object GetChild(Object parent, KeyValuePair<char, UInt16> place)
        {
            if (parent == null) { return null; }

            Type t = parent.GetType();

            // An index missing from a keyed collection surfaces as KeyNotFoundException and
            // becomes null here like any other miss.
            try
            {
                if (t == typeof(Macro))
                {
                    Macro macro = (Macro)parent;
                    switch (place.Key)
                    {
                        case 'C':
                            return macro.Conditions[place.Value];
                        case 'E':
                            return macro.EventRules[place.Value];
                    }
                }
                else if (t == typeof(MacroWaitRule))
                {
                    MacroWaitRule rule = (MacroWaitRule)parent;

                    switch (place.Key)
                    {
                        case 'C':
                            return rule.Conditions[place.Value];
                        case 'E':
                            return rule.EventRules[place.Value];
                        case 'T':
                            return rule.TimeoutRules[place.Value];
                    }
                }
                else if (t == typeof(MacroActionRule))
                {
                    MacroActionRule rule = (MacroActionRule)parent;

                    switch (place.Key)
                    {
                        case 'C':
                            return rule.CancelConditions[place.Value];
                    }
                }
                else if (t == typeof(MacroAfterPreviousRule))
                {
                    MacroAfterPreviousRule rule = (MacroAfterPreviousRule)parent;

                    switch (place.Key)
                    {
                        case 'E':
                            return rule.Rules[place.Value];
                    }
                }
            }
            catch (KeyNotFoundException) { }

            return null;
        }

        protected AccessMap MakeAccessMap(string path)
        {
            AccessMap map = new AccessMap();

            // Everything up to and including the first slash is dropped; with no slash IndexOf
            // gives -1 and the whole path is kept. Example: "m/C:1/E:a" becomes "C:1/E:a", giving
            // ('C',1) then ('E',10).
            int start = path.IndexOf('/') + 1;
            path = path.Substring(start, path.Length - start);

            string[] tokens = path.Split('/');

            foreach (string token in tokens)
            {
                string[] data = token.Split(':');

                // A token must be one letter, a colon and an index; an empty token from "" or a
                // trailing slash fails and discards the whole map.
                if (data.Length != 2 || data[0].Length != 1) { return null; }

                char key = data[0][0];
                ushort place;

                try
                {
                    // The index is hexadecimal and must fit in 16 bits: "ff" is 255, while "10000"
                    // overflows and yields null.
                    place = Convert.ToUInt16(data[1], 16);
                }
                catch (FormatException) { return null; }
                catch (OverflowException) { return null; }
                catch (ArgumentException) { return null; }

                map.Add(new KeyValuePair<char, ushort>(key, place));
            }

            return map;
        }   
    }
}
