// The NVRBL object counter that LogicServer.GetCounter hands out; 044 CounterAgent starts, stops, clears and reads it.
namespace garvito.ru.NVRBL {
    using Ch.Elca.Iiop.Idl;
    using System;
    using System.Runtime.InteropServices;

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/GroupCount:1.0")]
    [Serializable, StructLayout(LayoutKind.Auto), IdlStructAttribute()]
    public struct GroupCount : IIdlEntity {
        [ExplicitSerializationOrderNr(0), IdlSequenceAttribute((Int32) 0), StringValue()]
        [WideCharAttribute(true)]
        public string[] Group;
        [ExplicitSerializationOrderNr(1)]
        public Int64 Count;
        public GroupCount(string[] Group, Int64 Count) {
            this.Group = Group;
            this.Count = Count;
        }
    }

    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/Counter:1.0")]
    public interface Counter : IIdlEntity {
        [FromIdlNameAttribute("IsActive")]
        bool IsActive {
            [FromIdlNameAttribute("_get_IsActive")]
            get;
        }
        [FromIdlNameAttribute("Start")]
        void Start(bool clear);
        [FromIdlNameAttribute("Stop")]
        void _Stop(bool clear);
        [FromIdlNameAttribute("Cleanup")]
        void Cleanup();
        [FromIdlNameAttribute("GetIncreaseCount")]
        Int64 GetIncreaseCount();
        [FromIdlNameAttribute("GetDecreaseCount")]
        Int64 GetDecreaseCount();
        [FromIdlNameAttribute("GetIncreaseGroups")]
        [ThrowsIdlExceptionAttribute(typeof(garvito.ru.NVRBL.Counter_package.XWrongGroupTagList))]
        [return: IdlSequenceAttribute((Int32) 0)]
        garvito.ru.NVRBL.GroupCount[] GetIncreaseGroups([IdlSequenceAttribute((Int32) 0), StringValue(), WideCharAttribute(true)] string[] tags);
        [FromIdlNameAttribute("GetDecreaseGroups")]
        [ThrowsIdlExceptionAttribute(typeof(garvito.ru.NVRBL.Counter_package.XWrongGroupTagList))]
        [return: IdlSequenceAttribute((Int32) 0)]
        garvito.ru.NVRBL.GroupCount[] GetDecreaseGroups([IdlSequenceAttribute((Int32) 0), StringValue(), WideCharAttribute(true)] string[] tags);
    }
}
namespace garvito.ru.NVRBL.Counter_package {
    using Ch.Elca.Iiop.Idl;
    using System;
    using System.Runtime.Serialization;

    [ExplicitSerializationOrdered]
    [RepositoryIDAttribute("IDL:garvito.ru/NVRBL/Counter/XWrongGroupTagList:1.0")]
    [Serializable]
    public class XWrongGroupTagList : global::Ch.Elca.Iiop.AbstractUserException, IIdlEntity {
        protected XWrongGroupTagList(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
        public XWrongGroupTagList() {
        }
    }
}
