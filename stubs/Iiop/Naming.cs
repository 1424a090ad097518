// Stand-in for IIOP.NET's CosNaming and CosTrading mappings (omg.org.CosNaming, omg.org.CosTrading): the
// naming-context interfaces and exceptions the repo uses, a working in-memory naming context that a server
// binds objects in, and the trading types that offers travel in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CORBA;
using omg.org.CosNaming.NamingContext_package;

namespace omg.org.CosNaming
{
    [Serializable]
    [RepositoryID("IDL:omg.org/CosNaming/NameComponent:1.0")]
    [IdlStruct]
    public struct NameComponent : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)] public string id;
        [ExplicitSerializationOrderNr(1)] public string kind;

        public NameComponent(string id, string kind)
        {
            this.id = id;
            this.kind = kind;
        }

        public NameComponent(string id) : this(id, "") { }
    }

    [RepositoryID("IDL:omg.org/CosNaming/NamingContext:1.0")]
    public interface NamingContext : IIdlEntity
    {
        void bind(NameComponent[] n, MarshalByRefObject obj);
        void rebind(NameComponent[] n, MarshalByRefObject obj);
        void bind_context(NameComponent[] n, NamingContext nc);
        void rebind_context(NameComponent[] n, NamingContext nc);
        MarshalByRefObject resolve(NameComponent[] n);
        void unbind(NameComponent[] n);
        NamingContext new_context();
        NamingContext bind_new_context(NameComponent[] n);
        void destroy();
    }

    [RepositoryID("IDL:omg.org/CosNaming/NamingContextExt:1.0")]
    public interface NamingContextExt : NamingContext
    {
        string to_string(NameComponent[] n);
        NameComponent[] to_name(string sn);
        MarshalByRefObject resolve_str(string n);
    }

    /// <summary>
    /// A naming context held in memory. Compound names are resolved through nested contexts; binding a
    /// compound name creates the missing intermediate contexts, as the servers' registrations expect.
    /// </summary>
    public class NamingContextImpl : MarshalByRefObject, NamingContextExt
    {
        private readonly Dictionary<string, MarshalByRefObject> _bindings = new Dictionary<string, MarshalByRefObject>();

        public override object InitializeLifetimeService() { return null; }

        private static string Key(NameComponent c) { return c.id + "." + (c.kind ?? ""); }

        private NamingContext ContextFor(NameComponent[] n, bool create)
        {
            if (n == null || n.Length == 0)
                throw new InvalidName();
            NamingContext ctx = this;
            for (int i = 0; i < n.Length - 1; i++)
            {
                NameComponent[] head = { n[i] };
                MarshalByRefObject next;
                var local = ctx as NamingContextImpl;
                if (local != null)
                {
                    lock (local._bindings)
                    {
                        if (!local._bindings.TryGetValue(Key(n[i]), out next))
                        {
                            if (!create)
                                throw new NotFound(NotFoundReason.missing_node, n.Skip(i).ToArray());
                            next = new NamingContextImpl();
                            local._bindings[Key(n[i])] = next;
                        }
                    }
                }
                else
                    next = ctx.resolve(head);
                ctx = next as NamingContext;
                if (ctx == null)
                    throw new NotFound(NotFoundReason.not_context, n.Skip(i).ToArray());
            }
            return ctx;
        }

        private void Bind(NameComponent[] n, MarshalByRefObject obj, bool replace)
        {
            NamingContext ctx = ContextFor(n, true);
            NameComponent[] last = { n[n.Length - 1] };
            var local = ctx as NamingContextImpl;
            if (local == null)
            {
                if (replace) ctx.rebind(last, obj); else ctx.bind(last, obj);
                return;
            }
            lock (local._bindings)
            {
                if (!replace && local._bindings.ContainsKey(Key(last[0])))
                    throw new AlreadyBound();
                local._bindings[Key(last[0])] = obj;
            }
        }

        public void bind(NameComponent[] n, MarshalByRefObject obj) { Bind(n, obj, false); }
        public void rebind(NameComponent[] n, MarshalByRefObject obj) { Bind(n, obj, true); }
        public void bind_context(NameComponent[] n, NamingContext nc) { Bind(n, (MarshalByRefObject)nc, false); }
        public void rebind_context(NameComponent[] n, NamingContext nc) { Bind(n, (MarshalByRefObject)nc, true); }

        public MarshalByRefObject resolve(NameComponent[] n)
        {
            NamingContext ctx = ContextFor(n, false);
            NameComponent[] last = { n[n.Length - 1] };
            var local = ctx as NamingContextImpl;
            if (local == null)
                return ctx.resolve(last);
            lock (local._bindings)
            {
                MarshalByRefObject obj;
                if (!local._bindings.TryGetValue(Key(last[0]), out obj))
                    throw new NotFound(NotFoundReason.missing_node, last);
                return obj;
            }
        }

        public void unbind(NameComponent[] n)
        {
            NamingContext ctx = ContextFor(n, false);
            NameComponent[] last = { n[n.Length - 1] };
            var local = ctx as NamingContextImpl;
            if (local == null)
            {
                ctx.unbind(last);
                return;
            }
            lock (local._bindings)
            {
                if (!local._bindings.Remove(Key(last[0])))
                    throw new NotFound(NotFoundReason.missing_node, last);
            }
        }

        public NamingContext new_context() { return new NamingContextImpl(); }

        public NamingContext bind_new_context(NameComponent[] n)
        {
            NamingContext ctx = new_context();
            bind_context(n, ctx);
            return ctx;
        }

        public void destroy()
        {
            lock (_bindings)
            {
                if (_bindings.Count > 0)
                    throw new NotEmpty();
            }
        }

        /// <summary>"a.kind/b" form: components split at '/', id and kind at the last '.'; '\' escapes.</summary>
        public string to_string(NameComponent[] n)
        {
            return string.Join("/", n.Select(c => Escape(c.id) + (string.IsNullOrEmpty(c.kind) ? "" : "." + Escape(c.kind))));
        }

        private static string Escape(string s)
        {
            return (s ?? "").Replace("\\", "\\\\").Replace("/", "\\/").Replace(".", "\\.");
        }

        public NameComponent[] to_name(string sn)
        {
            if (string.IsNullOrEmpty(sn))
                throw new InvalidName();
            var result = new List<NameComponent>();
            var part = new System.Text.StringBuilder();
            int dot = -1;
            for (int i = 0; i <= sn.Length; i++)
            {
                if (i == sn.Length || sn[i] == '/')
                {
                    string s = part.ToString();
                    result.Add(dot < 0 ? new NameComponent(s, "") : new NameComponent(s.Substring(0, dot), s.Substring(dot + 1)));
                    part.Clear();
                    dot = -1;
                }
                else if (sn[i] == '\\' && i + 1 < sn.Length)
                    part.Append(sn[++i]);
                else
                {
                    if (sn[i] == '.')
                        dot = part.Length;
                    part.Append(sn[i]);
                }
            }
            return result.ToArray();
        }

        public MarshalByRefObject resolve_str(string n) { return resolve(to_name(n)); }
    }
}

namespace omg.org.CosNaming.NamingContext_package
{
    public enum NotFoundReason { missing_node, not_context, not_object }

    [Serializable]
    [RepositoryID("IDL:omg.org/CosNaming/NamingContext/NotFound:1.0")]
    public class NotFound : AbstractUserException
    {
        public NotFoundReason why;
        public NameComponent[] rest_of_name;

        public NotFound() { }
        public NotFound(NotFoundReason why, NameComponent[] rest_of_name)
            : base("name not found: " + string.Join("/", (rest_of_name ?? new NameComponent[0]).Select(c => c.id)))
        {
            this.why = why;
            this.rest_of_name = rest_of_name;
        }
        protected NotFound(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            why = (NotFoundReason)info.GetValue("why", typeof(NotFoundReason));
            rest_of_name = (NameComponent[])info.GetValue("rest_of_name", typeof(NameComponent[]));
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("why", why);
            info.AddValue("rest_of_name", rest_of_name);
        }
    }

    [Serializable]
    public class InvalidName : AbstractUserException
    {
        public InvalidName() { }
        protected InvalidName(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class AlreadyBound : AbstractUserException
    {
        public AlreadyBound() { }
        protected AlreadyBound(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class NotEmpty : AbstractUserException
    {
        public NotEmpty() { }
        protected NotEmpty(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

namespace omg.org.CosTrading
{
    [Serializable]
    [RepositoryID("IDL:omg.org/CosTrading/Property:1.0")]
    [IdlStruct]
    public struct _Property : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)] public string name;
        [ExplicitSerializationOrderNr(1)] public Any value;

        public _Property(string name, Any value)
        {
            this.name = name;
            this.value = value;
        }
    }

    [Serializable]
    [RepositoryID("IDL:omg.org/CosTrading/Offer:1.0")]
    [IdlStruct]
    public struct Offer : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)] public MarshalByRefObject reference;
        [ExplicitSerializationOrderNr(1)] public _Property[] properties;

        public Offer(MarshalByRefObject reference, _Property[] properties)
        {
            this.reference = reference;
            this.properties = properties;
        }
    }

    [Serializable]
    [RepositoryID("IDL:omg.org/CosTrading/Policy:1.0")]
    [IdlStruct]
    public struct Policy : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)] public string name;
        [ExplicitSerializationOrderNr(1)] public Any value;

        public Policy(string name, Any value)
        {
            this.name = name;
            this.value = value;
        }
    }

    [RepositoryID("IDL:omg.org/CosTrading/OfferIterator:1.0")]
    public interface OfferIterator : IIdlEntity
    {
        int max_left();
        bool next_n(int n, out Offer[] offers);
        void destroy();
    }

    /// <summary>Finds the offers of a service type that satisfy a constraint.</summary>
    [RepositoryID("IDL:omg.org/CosTrading/Lookup:1.0")]
    public interface Lookup : IIdlEntity
    {
        void query(string type, string constr, string pref, Policy[] policies, Lookup_package.SpecifiedProps desired_props,
            int how_many, out Offer[] offers, out OfferIterator offer_itr, out string[] limits_applied);
    }

    [Serializable]
    [RepositoryID("IDL:omg.org/CosTrading/IllegalConstraint:1.0")]
    public class IllegalConstraint : AbstractUserException
    {
        public string constr;

        public IllegalConstraint() { }
        public IllegalConstraint(string constr) : base("illegal constraint: " + constr) { this.constr = constr; }
        protected IllegalConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            constr = info.GetString("constr");
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("constr", constr);
        }
    }
}

namespace omg.org.CosTrading.Lookup_package
{
    public enum HowManyProps { none, some, all }

    /// <summary>Which properties the returned offers carry: none, the named ones, or all.</summary>
    [Serializable]
    [IdlUnion]
    [RepositoryID("IDL:omg.org/CosTrading/Lookup/SpecifiedProps:1.0")]
    public struct SpecifiedProps : IIdlEntity
    {
        private HowManyProps m_discriminator;
        private string[] m_prop_names;

        public HowManyProps Discriminator { get { return m_discriminator; } }

        public string[] Getprop_names()
        {
            if (m_discriminator != HowManyProps.some)
                throw new BAD_OPERATION(34, CompletionStatus.Completed_MayBe);
            return m_prop_names;
        }

        public void Setprop_names(string[] val)
        {
            m_discriminator = HowManyProps.some;
            m_prop_names = val;
        }

        public void SetDefault(HowManyProps discrVal)
        {
            m_discriminator = discrVal;
            m_prop_names = null;
        }
    }
}
