/*
 * The garvito.ru.vmda IDL module, which no part declares: the query iterator and exceptions that the
 * heat-map interfaces (012) name. The rest of the module comes in with the parts that use it.
 */
using System;
using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.vmda
{
    [RepositoryID("IDL:garvito.ru/vmda/QueryResultsIterator:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface QueryResultsIterator : IIdlEntity { }

    [Serializable, RepositoryID("IDL:garvito.ru/vmda/InvalidTime:1.0")]
    public class InvalidTime : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
    {
        public InvalidTime() { }
        protected InvalidTime(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable, RepositoryID("IDL:garvito.ru/vmda/InvalidQuery:1.0")]
    public class InvalidQuery : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
    {
        public InvalidQuery() { }
        protected InvalidQuery(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable, RepositoryID("IDL:garvito.ru/vmda/InvalidName:1.0")]
    public class InvalidName : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
    {
        public InvalidName() { }
        protected InvalidName(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable, RepositoryID("IDL:garvito.ru/vmda/DataBaseError:1.0")]
    public class DataBaseError : Ch.Elca.Iiop.AbstractUserException, IIdlEntity
    {
        public DataBaseError() { }
        protected DataBaseError(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
