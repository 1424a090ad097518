// Stand-in for the vendor server's trader (omg.org.CosTrading Lookup, which HostAgent.GetTraderLookup hands out):
// the offers that the node's configured objects carry in their packets (offers and meta offers) of the asked type
// or of a type derived from it (as the offer types the product declares, 006's [Offer] classes, derive),
// their service references qualified with the object's name (the packets hold them relative to it), filtered by
// the constraint: the trader constraint language's ==, !=, <, <=, >, >=, ~ (the left string within the right),
// in (a value within a sequence), exist, not, and, or, parentheses, TRUE and FALSE, quoted strings and numbers.
// A comparison with a property the offer lacks does not match. One node: federal or not, the same offers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using garvito.ngp.Common;
using garvito.ru.InfraServer._New;
using omg.org.CORBA;
using omg.org.CosTrading;
using omg.org.CosTrading.Lookup_package;

namespace NgpServerStub
{
    public class TraderServant : Servant, Lookup
    {
        private const string ServiceReference = "IDL:garvito.ru/InfraServer/ServiceReference:1.0";
        private const string ServiceReferenceSeq = "IDL:garvito.ru/InfraServer/ServiceReferenceSeq:1.0";
        private readonly Node _node;

        private static Dictionary<string, string[]> _superTypes;

        public TraderServant(Node node) { _node = node; }

        /// <summary>Each declared offer type with the types it derives from.</summary>
        private static Dictionary<string, string[]> SuperTypes()
        {
            if (_superTypes == null)
            {
                var types = new Dictionary<string, string[]>();
                foreach (Type t in typeof(ConfiguratorInterface.OfferBase).Assembly.GetTypes())
                {
                    if (t.GetCustomAttributes(typeof(ConfiguratorInterface.OfferAttribute), false).Length == 0)
                        continue;
                    var supers = new List<string>();
                    for (Type b = t.BaseType; b != null; b = b.BaseType)
                        if (b.GetCustomAttributes(typeof(ConfiguratorInterface.OfferAttribute), false).Length > 0)
                            supers.Add(TypeName(b));
                    types[TypeName(t)] = supers.ToArray();
                }
                _superTypes = types;
            }
            return _superTypes;
        }

        private static string TypeName(Type t)
        {
            var attr = (ConfiguratorInterface.OfferAttribute)t.GetCustomAttributes(typeof(ConfiguratorInterface.OfferAttribute), false)[0];
            return attr.Name != "" ? attr.Name : t.Name;
        }

        public static bool IsOfType(string offerType, string type)
        {
            string[] supers;
            return offerType == type || (SuperTypes().TryGetValue(offerType, out supers) && supers.Contains(type));
        }

        public void query(string type, string constr, string pref, Policy[] policies, SpecifiedProps desired_props,
            int how_many, out Offer[] offers, out OfferIterator offer_itr, out string[] limits_applied)
        {
            Func<IDictionary<string, object>, object> constraint = TraderConstraint.Parse(constr);
            var found = new List<Offer>();
            foreach (SConfigPacket p in _node.LocalConfig.Packets())
            {
                var names = new RelativeNamesConverter("hosts/" + _node.Name + "/" + Idl.Key(p.ServiceName));
                foreach (SOffer o in (p.Offers ?? new SOffer[0]).Concat(p.MetaOffers ?? new SOffer[0]).Where(o => IsOfType(o.Name, type)))
                {
                    _Property[] props = (o.Properties ?? new _Property[0]).Select(q => Qualified(q, names)).ToArray();
                    if (true.Equals(constraint(props.ToDictionary(q => q.name, q => q.value.Value))))
                        found.Add(new Offer(null, Desired(props, desired_props)));
                }
            }
            offers = found.ToArray();
            offer_itr = null;
            limits_applied = new string[0];
        }

        private static _Property Qualified(_Property p, RelativeNamesConverter names)
        {
            if (p.value.Type.kind() != TCKind.tk_alias)
                return p;
            if (p.value.Type.id() == ServiceReference)
                return new _Property(p.name, new Any(names.Qualify((string)p.value.Value), p.value.Type));
            if (p.value.Type.id() == ServiceReferenceSeq)
                return new _Property(p.name, new Any(((string[])p.value.Value).Select(names.Qualify).ToArray(), p.value.Type));
            return p;
        }

        private static _Property[] Desired(_Property[] props, SpecifiedProps desired)
        {
            switch (desired.Discriminator)
            {
                case HowManyProps.none: return new _Property[0];
                case HowManyProps.some: return props.Where(p => desired.Getprop_names().Contains(p.name)).ToArray();
                default: return props;
            }
        }
    }

    /// <summary>The trader constraint language, parsed into a function of an offer's properties (true: it matches).</summary>
    public static class TraderConstraint
    {
        private static readonly object Missing = new object();

        public static Func<IDictionary<string, object>, object> Parse(string constraint)
        {
            var tokens = Tokens(constraint ?? "");
            if (tokens.Count == 0)
                return props => true;
            int pos = 0;
            var expr = Or(tokens, ref pos);
            if (pos != tokens.Count)
                throw new IllegalConstraint(constraint);
            return expr;
        }

        private static List<string> Tokens(string s)
        {
            var tokens = new List<string>();
            for (int i = 0; i < s.Length;)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i;
                if (c == '\'')
                {
                    var text = new System.Text.StringBuilder("'");
                    for (i++; i < s.Length && s[i] != '\''; i++)
                        text.Append(s[i] == '\\' && i + 1 < s.Length ? s[++i] : s[i]);
                    if (i++ >= s.Length)
                        throw new IllegalConstraint(s);
                    tokens.Add(text.ToString());
                    continue;
                }
                if (char.IsLetterOrDigit(c) || c == '_' || c == '.' || (c == '-' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                    for (i++; i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.'); i++) { }
                else if (i + 1 < s.Length && "=!<>".IndexOf(c) >= 0 && s[i + 1] == '=')
                    i += 2;
                else if ("<>~()".IndexOf(c) >= 0)
                    i++;
                else
                    throw new IllegalConstraint(s);
                tokens.Add(s.Substring(start, i - start));
            }
            return tokens;
        }

        private static Func<IDictionary<string, object>, object> Or(List<string> t, ref int pos)
        {
            var left = And(t, ref pos);
            while (pos < t.Count && t[pos] == "or")
            {
                pos++;
                var a = left; var b = And(t, ref pos);
                left = p => true.Equals(a(p)) || true.Equals(b(p));
            }
            return left;
        }

        private static Func<IDictionary<string, object>, object> And(List<string> t, ref int pos)
        {
            var left = Not(t, ref pos);
            while (pos < t.Count && t[pos] == "and")
            {
                pos++;
                var a = left; var b = Not(t, ref pos);
                left = p => true.Equals(a(p)) && true.Equals(b(p));
            }
            return left;
        }

        private static Func<IDictionary<string, object>, object> Not(List<string> t, ref int pos)
        {
            if (pos < t.Count && t[pos] == "not")
            {
                pos++;
                var a = Not(t, ref pos);
                return p => { object v = a(p); return v is bool ? !(bool)v : false; };
            }
            var left = Factor(t, ref pos);
            if (pos < t.Count && new[] { "==", "!=", "<", "<=", ">", ">=", "~", "in" }.Contains(t[pos]))
            {
                string op = t[pos++];
                var a = left; var b = Factor(t, ref pos);
                left = p => Compare(op, a(p), b(p));
            }
            return left;
        }

        private static Func<IDictionary<string, object>, object> Factor(List<string> t, ref int pos)
        {
            if (pos >= t.Count)
                throw new IllegalConstraint(string.Join(" ", t));
            string token = t[pos++];
            if (token == "(")
            {
                var inner = Or(t, ref pos);
                if (pos >= t.Count || t[pos++] != ")")
                    throw new IllegalConstraint(string.Join(" ", t));
                return inner;
            }
            if (token == "exist" && pos < t.Count)
            {
                string name = t[pos++];
                return p => p.ContainsKey(name);
            }
            if (token.StartsWith("'"))
            {
                string text = token.Substring(1);
                return p => text;
            }
            if (string.Equals(token, "TRUE", StringComparison.OrdinalIgnoreCase)) return p => true;
            if (string.Equals(token, "FALSE", StringComparison.OrdinalIgnoreCase)) return p => false;
            double number;
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return p => number;
            if (!char.IsLetter(token[0]) && token[0] != '_')
                throw new IllegalConstraint(string.Join(" ", t));
            return p => { object v; return p.TryGetValue(token, out v) && v != null ? v : Missing; };
        }

        private static object Compare(string op, object a, object b)
        {
            if (a == Missing || b == Missing)
                return false;
            if (op == "~")
                return Convert.ToString(b, CultureInfo.InvariantCulture).Contains(Convert.ToString(a, CultureInfo.InvariantCulture));
            if (op == "in")
                return b is IEnumerable && !(b is string) && ((IEnumerable)b).Cast<object>().Any(x => Compare("==", a, x).Equals(true));
            int c;
            if (IsNumber(a) && IsNumber(b))
                c = Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            else if (a is bool && b is bool)
                c = ((bool)a).CompareTo((bool)b);
            else
                c = string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
            switch (op)
            {
                case "==": return c == 0;
                case "!=": return c != 0;
                case "<": return c < 0;
                case "<=": return c <= 0;
                case ">": return c > 0;
                default: return c >= 0;
            }
        }

        private static bool IsNumber(object v)
        {
            return v is double || v is float || v is int || v is uint || v is short || v is ushort || v is long || v is ulong || v is byte;
        }
    }
}
