// Stand-in for the vendor server's trader (omg.org.CosTrading Lookup, which HostAgent.GetTraderLookup hands
// out): the offers of the node's configured objects (their packets' offers), found by service type and
// constraint. A type's offers include those of its sub-types, as the offer types the product declares
// (006's [Offer] classes and their base classes) relate them. References kept relative to the node in a
// packet (ServiceReference values) come back qualified with "hosts/<node>/". The constraint language is the
// part the clients use: TRUE, property == 'text', 'text' ~ property (contains), exist property, with
// and, or, not and brackets; anything else is IllegalConstraint.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using garvito.ngp.Common;
using omg.org.CORBA;
using omg.org.CosTrading;
using omg.org.CosTrading.Lookup_package;
using SOffer = garvito.ru.InfraServer._New.SOffer;

namespace NgpServerStub
{
    public class TraderServant : Servant, Lookup
    {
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
            Func<Dictionary<string, object>, bool> matches = new Constraint(constr).Parse();
            var converter = new RelativeNamesConverter(null, _node.Name);
            var found = new List<Offer>();
            foreach (SOffer o in _node.LocalConfig.Packets().SelectMany(p => p.Offers ?? new SOffer[0]))
            {
                if (!IsOfType(o.Name, type))
                    continue;
                _Property[] props = (o.Properties ?? new _Property[0]).Select(p => Qualified(p, converter)).ToArray();
                if (!matches(props.ToDictionary(p => p.name, p => p.value == null ? null : p.value.Value)))
                    continue;
                if (desired_props.Discriminator == HowManyProps.none)
                    props = new _Property[0];
                else if (desired_props.Discriminator == HowManyProps.some)
                    props = props.Where(p => desired_props.Getprop_names().Contains(p.name)).ToArray();
                found.Add(new Offer(null, props));
            }
            offers = found.Take(Math.Max(how_many, 0)).ToArray();
            offer_itr = found.Count > offers.Length ? new OfferIteratorServant(found.Skip(offers.Length)) : null;
            limits_applied = new string[0];
        }

        private static _Property Qualified(_Property p, RelativeNamesConverter converter)
        {
            if (p.value == null || p.value.Type.kind() != TCKind.tk_alias)
                return p;
            string id = (string)p.value.Type.id();
            if (id == "IDL:garvito.ru/InfraServer/ServiceReference:1.0")
                return new _Property(p.name, new Any(converter.Qualify((string)p.value.Value), p.value.Type));
            if (id == "IDL:garvito.ru/InfraServer/ServiceReferenceSeq:1.0")
                return new _Property(p.name, new Any(converter.Qualify((string[])p.value.Value), p.value.Type));
            return p;
        }

        private class OfferIteratorServant : Servant, OfferIterator
        {
            private readonly Queue<Offer> _rest;

            public OfferIteratorServant(IEnumerable<Offer> rest) { _rest = new Queue<Offer>(rest); }

            public int max_left() { lock (_rest) return _rest.Count; }

            public bool next_n(int n, out Offer[] offers)
            {
                var batch = new List<Offer>();
                lock (_rest)
                {
                    while (batch.Count < n && _rest.Count > 0)
                        batch.Add(_rest.Dequeue());
                    offers = batch.ToArray();
                    return _rest.Count > 0;
                }
            }

            public void destroy() { lock (_rest) _rest.Clear(); }
        }

        /// <summary>A constraint read by recursive descent into a test of an offer's properties.</summary>
        private class Constraint
        {
            private readonly string _text;
            private readonly List<string> _tokens;
            private int _pos;

            public Constraint(string text)
            {
                _text = text ?? "";
                _tokens = Regex.Matches(_text, @"'(?:[^']|'')*'|==|!=|~|\(|\)|[^\s()'=!~]+").Cast<Match>().Select(m => m.Value).ToList();
            }

            public Func<Dictionary<string, object>, bool> Parse()
            {
                if (_tokens.Count == 0)
                    return props => true;
                var test = Or();
                if (_pos != _tokens.Count)
                    throw new IllegalConstraint(_text);
                return test;
            }

            private string Next()
            {
                if (_pos >= _tokens.Count)
                    throw new IllegalConstraint(_text);
                return _tokens[_pos++];
            }

            private bool Take(string token)
            {
                if (_pos < _tokens.Count && string.Equals(_tokens[_pos], token, StringComparison.OrdinalIgnoreCase))
                {
                    _pos++;
                    return true;
                }
                return false;
            }

            private Func<Dictionary<string, object>, bool> Or()
            {
                var left = And();
                while (Take("or"))
                {
                    var l = left;
                    var r = And();
                    left = props => l(props) || r(props);
                }
                return left;
            }

            private Func<Dictionary<string, object>, bool> And()
            {
                var left = Unary();
                while (Take("and"))
                {
                    var l = left;
                    var r = Unary();
                    left = props => l(props) && r(props);
                }
                return left;
            }

            private Func<Dictionary<string, object>, bool> Unary()
            {
                if (Take("not"))
                {
                    var inner = Unary();
                    return props => !inner(props);
                }
                if (Take("("))
                {
                    var inner = Or();
                    if (!Take(")"))
                        throw new IllegalConstraint(_text);
                    return inner;
                }
                if (Take("TRUE"))
                    return props => true;
                if (Take("FALSE"))
                    return props => false;
                if (Take("exist"))
                {
                    string name = Next();
                    return props => props.ContainsKey(name);
                }
                string first = Next();
                string op = Next();
                string second = Next();
                if (op == "~" && IsLiteral(first) && !IsLiteral(second))
                    return props => props.ContainsKey(second) && Text(props[second]).Contains(Literal(first));
                if ((op == "==" || op == "!=") && !IsLiteral(first) && IsLiteral(second))
                    return props => props.ContainsKey(first) && (Text(props[first]) == Literal(second)) == (op == "==");
                throw new IllegalConstraint(_text);
            }

            private static bool IsLiteral(string token) { return token.StartsWith("'"); }

            private static string Literal(string token) { return token.Substring(1, token.Length - 2).Replace("''", "'"); }

            private static string Text(object value) { return value == null ? "" : value.ToString(); }
        }
    }
}
