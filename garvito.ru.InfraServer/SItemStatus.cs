/*
 * An IDL struct describing one managed item's state, returned in sequences by GetStatuses. Its
 * four fields cross the wire in the order their order numbers give, not in memory order, so the
 * automatic layout does not affect marshaling.
 */
using System.Runtime.InteropServices;

using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer {
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SItemStatus:1.0")]
    [Ch.Elca.Iiop.Idl.IdlStructAttribute()]
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderedAttribute()]
    [StructLayout(LayoutKind.Auto)]
    [System.SerializableAttribute()]
    public struct SItemStatus : Ch.Elca.Iiop.Idl.IIdlEntity {
        
        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNrAttribute(0)]
        public string ItemName;
        
        /// <summary>
        /// Many EStatus names are aliases sharing one value, so a received status compares equal to
        /// every alias of it.
        /// </summary>
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNrAttribute(1)]
        public garvito.ru.InfraServer.EStatus Status;
        
        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNrAttribute(2)]
        public string Timestamp;
        
        [Ch.Elca.Iiop.Idl.StringValueAttribute()]
        [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
        [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNrAttribute(3)]
        public string Changeset;
        
        /// <summary>
        /// Every field is assigned as given, with no checks, so null strings pass through.
        /// </summary>
        public SItemStatus(string ItemName, garvito.ru.InfraServer.EStatus Status, string Timestamp, string Changeset) {
                this.ItemName = ItemName;
                this.Status = Status;
                this.Timestamp = Timestamp;
                this.Changeset = Changeset;
        }
    }
}
