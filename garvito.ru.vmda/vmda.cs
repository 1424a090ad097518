/*
 * The garvito.ru.vmda IDL module, which no part declares: the query iterator and exceptions that the
 * heat-map interfaces (012) name, with the operations and result types 044's TimeRangeEnumerator uses (the
 * next batch of intervals with their objects, the progress, destroy). The rest of the module comes in with
 * the parts that use it; with it the VMDA database (044's VmdaDatabase: its schemes, the clean-up of a source).
 */
using System;
using System.Runtime.Serialization;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.vmda
{
    [RepositoryID("IDL:garvito.ru/vmda/QueryResultsIterator:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface QueryResultsIterator : IIdlEntity
    {
        /// <summary>Up to maxCount intervals, waiting at most timeout ms; false when none came yet.</summary>
        [FromIdlName("NextEvents")]
        bool NextEvents(int maxCount, int timeout,
            [IdlSequence(0)] out QueryResultsIterator_package.Interval[] intervals, out bool more);

        /// <summary>The time the query has reached (posix string).</summary>
        [FromIdlName("Progress")]
        string Progress {
            [FromIdlName("_get_Progress")]
            [return: StringValue, WideChar(false)]
            get;
        }

        [FromIdlName("Destroy")]
        void Destroy();
    }

    [RepositoryID("IDL:garvito.ru/vmda/Database:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface Database : IIdlEntity
    {
        /// <summary>The schemes of the database with their names in the given language.</summary>
        [FromIdlName("EnumerateSchemes")]
        void EnumerateSchemes([StringValue, WideChar(false)] string language,
            [IdlSequence(0)] out string[] schemaIds, [IdlSequence(0)] out string[] schemaNames);

        /// <summary>Drops the data of a source in a scheme; false while the data is in use.</summary>
        [FromIdlName("Cleanup")]
        bool Cleanup([StringValue, WideChar(false)] string source, [StringValue, WideChar(false)] string schemaId);
    }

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

namespace garvito.ru.vmda.QueryResultsIterator_package
{
    [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [ExplicitSerializationOrdered, IdlStruct, RepositoryID("IDL:garvito.ru/vmda/QueryResultsIterator/Object:1.0")]
    public struct Object : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0)] public int Id;
        [ExplicitSerializationOrderNr(1)] public double Left;
        [ExplicitSerializationOrderNr(2)] public double Top;
        [ExplicitSerializationOrderNr(3)] public double Right;
        [ExplicitSerializationOrderNr(4)] public double Bottom;

        public Object(int Id, double Left, double Top, double Right, double Bottom)
        {
            this.Id = Id;
            this.Left = Left;
            this.Top = Top;
            this.Right = Right;
            this.Bottom = Bottom;
        }
    }

    [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [ExplicitSerializationOrdered, IdlStruct, RepositoryID("IDL:garvito.ru/vmda/QueryResultsIterator/Interval:1.0")]
    public struct Interval : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0), StringValue, WideChar(false)] public string BeginTime;
        [ExplicitSerializationOrderNr(1), StringValue, WideChar(false)] public string EndTime;
        [ExplicitSerializationOrderNr(2), IdlSequence(0)] public Object[] Objects;

        public Interval(string BeginTime, string EndTime, Object[] Objects)
        {
            this.BeginTime = BeginTime;
            this.EndTime = EndTime;
            this.Objects = Objects;
        }
    }
}
