// Stand-in for IIOP.NET: filled in by the IIOP stand-in work.
namespace Ch.Elca.Iiop.Idl { public interface IIdlEntity { } }
