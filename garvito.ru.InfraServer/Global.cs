/*
 * The InfraServer Global module, which no part declared: the shared database's managers of timezones and
 * groups (SharedDatabaseManager.GetTimezonesManager/GetGroupsManager), written from their callers in 044
 * Global/ (Snapshot.cs, Transaction.cs, Tz_Managers.cs, Groups.cs, TzHelper.cs).
 *
 * What a server gives back, as those callers read it:
 * - Apply(packets, comment) applies the packets in order, all or none: New/PackContentCreateTimezone add an
 *   object, Modified/PackContentModifyTimezone replace it, Removed/PackContentRemoveTimezone delete it with its
 *   relations, RelationAdd/RelationRemove link or unlink parent and child. A taken id raises XTheIdIsNotUnique,
 *   an unknown one XDoesNotExist, a cycle XRecursion, an empty list XNothingToCommit; a complement timezone
 *   with a second operand raises TimezonesManager_package.XTooManyOperands, a basic timezone with a start field
 *   out of its calendar range XOutOfRange(field), a zone made basic while zones are under it XContainsNestedZones.
 * - MakeSlice gives a read view; its queries answer with object packets (discriminator Modified or
 *   PackContentModifyTimezone) followed by every relation among the objects (discriminator Relation).
 *   _Get(All) gives every object, _Get(Actual) those that are no object's child, _Get(Dead) those without
 *   children; Relatives(id, Successors) the object and its descendants, Predecessors the object and its
 *   ancestors, Edges every object; Incarnate(ids) the objects named (XDoesNotExist for an unknown one unless
 *   ignoreAbsent). offset/amount page the objects (amount 0: all). After a change the slice may raise XStale.
 */
using System;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer.Global
{
    using NGuid = garvito.ru.Notification.Guid;

    [IdlEnum]
    public enum EGeneration { All, Actual, Dead }

    [IdlEnum]
    public enum ERelation { Edges, Predecessors, Successors }

    /// <summary>The operation of a timezone; SetNone marks a basic one.</summary>
    [IdlEnum]
    public enum ESetOperation { SetNone, SetComplement, SetUnion, SetIntersection, SetSymDifference }

    [IdlEnum]
    public enum EPackContent
    {
        Relation, RelationAdd, RelationRemove, New, Modified, Removed,
        PackContentCreateTimezone, PackContentModifyTimezone, PackContentRemoveTimezone
    }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/InfraServer/Global/SNames:1.0")]
    public struct SNames : IIdlEntity
    {
        public string Brief, Lengthy, Description;
        public SNames(string Brief, string Lengthy, string Description) { this.Brief = Brief; this.Lengthy = Lengthy; this.Description = Description; }
    }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/InfraServer/Global/SObject:1.0")]
    public struct SObject : IIdlEntity
    {
        public NGuid Id;
        public SNames Names;
        public SObject(NGuid Id, SNames Names) { this.Id = Id; this.Names = Names; }
    }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/InfraServer/Global/SRelation:1.0")]
    public struct SRelation : IIdlEntity
    {
        public NGuid Parent, Child;
        public SRelation(NGuid Parent, NGuid Child) { this.Parent = Parent; this.Child = Child; }
    }

    /// <summary>Start fields of a basic timezone; -1 leaves a field free.</summary>
    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/InfraServer/Global/SStart:1.0")]
    public struct SStart : IIdlEntity
    {
        public short Year, Month, DayOfMonth, DayOfWeek, Hour, Minute, Second, Millisecond;
        public SStart(short Year, short Month, short DayOfMonth, short DayOfWeek, short Hour, short Minute, short Second, short Millisecond)
        {
            this.Year = Year; this.Month = Month; this.DayOfMonth = DayOfMonth; this.DayOfWeek = DayOfWeek;
            this.Hour = Hour; this.Minute = Minute; this.Second = Second; this.Millisecond = Millisecond;
        }
    }

    /// <summary>A basic timezone; Length and Period in milliseconds.</summary>
    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/InfraServer/Global/STimezoneBasic:1.0")]
    public struct STimezoneBasic : IIdlEntity
    {
        public NGuid Id;
        public SNames Names;
        public SStart Start;
        public long Length, Period;
        public STimezoneBasic(NGuid Id, SNames Names, SStart Start, long Length, long Period)
        { this.Id = Id; this.Names = Names; this.Start = Start; this.Length = Length; this.Period = Period; }
    }

    /// <summary>Union over ESetOperation: SetNone holds a basic timezone, the others a composite one.</summary>
    [Serializable, IdlUnion, RepositoryID("IDL:garvito.ru/InfraServer/Global/STimezone:1.0")]
    public struct STimezone : IIdlEntity
    {
        private ESetOperation _d;
        private STimezoneBasic _basic;
        private SObject _composite;

        public ESetOperation Discriminator { get { return _d; } }
        public STimezoneBasic GetBasic() { return _basic; }
        public SObject GetComposite() { return _composite; }
        public void SetBasic(STimezoneBasic value) { _d = ESetOperation.SetNone; _basic = value; }
        public void SetComposite(SObject value, ESetOperation d) { _d = d; _composite = value; }
    }

    /// <summary>Union over EPackContent: a relation, a timezone or a group.</summary>
    [Serializable, IdlUnion, RepositoryID("IDL:garvito.ru/InfraServer/Global/SPacket:1.0")]
    public struct SPacket : IIdlEntity
    {
        private EPackContent _d;
        private SRelation _relation;
        private STimezone _timezone;
        private SObject _group;

        public EPackContent Discriminator { get { return _d; } }
        public SRelation GetRelation() { return _relation; }
        public STimezone GetTimezone() { return _timezone; }
        public SObject GetGroup() { return _group; }
        public void SetRelation(SRelation value, EPackContent d) { _d = d; _relation = value; }
        public void SetTimezone(STimezone value, EPackContent d) { _d = d; _timezone = value; }
        public void SetGroup(SObject value, EPackContent d) { _d = d; _group = value; }
    }

    [RepositoryID("IDL:garvito.ru/InfraServer/Global/Slice:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface Slice : IIdlEntity
    {
        SPacket[] _Get(EGeneration gen, int offset, int amount);
        SPacket[] Relatives(NGuid id, ERelation rel, int offset, int amount);
        SPacket[] Incarnate(NGuid[] ids, bool ignoreAbsent);
        void Destroy();
    }

    [RepositoryID("IDL:garvito.ru/InfraServer/Global/Reader:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface Reader : IIdlEntity
    {
        Slice MakeSlice(bool ignoreStale);
    }

    [RepositoryID("IDL:garvito.ru/InfraServer/Global/TimezonesManager:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface TimezonesManager : Reader
    {
        void Apply(SPacket[] packets, string comment);
    }

    [RepositoryID("IDL:garvito.ru/InfraServer/Global/GroupsManager:1.0")]
    [InterfaceType(IdlTypeInterface.ConcreteInterface)]
    public interface GroupsManager : Reader
    {
        void Apply(SPacket[] packets, string comment);
        void Bind(NGuid group, string obj);
        void Unbind(NGuid group, string obj);
        void UnbindGroups(string obj);
        string[] Objects(NGuid group);
    }

    [Serializable]
    public class XTheIdIsNotUnique : Ch.Elca.Iiop.AbstractUserException
    {
        public XTheIdIsNotUnique() { }
        protected XTheIdIsNotUnique(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class XRecursion : Ch.Elca.Iiop.AbstractUserException
    {
        public XRecursion() { }
        protected XRecursion(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class XNothingToCommit : Ch.Elca.Iiop.AbstractUserException
    {
        public XNothingToCommit() { }
        protected XNothingToCommit(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    // what the groups manager raises (044 Global/Groups.cs turns them into the business layer's exceptions)
    [Serializable]
    public class XInsufficientId : Ch.Elca.Iiop.AbstractUserException
    {
        public XInsufficientId() { }
        protected XInsufficientId(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class XRepoError : Ch.Elca.Iiop.AbstractUserException
    {
        public XRepoError() { }
        protected XRepoError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class XTraderError : Ch.Elca.Iiop.AbstractUserException
    {
        public XTraderError() { }
        protected XTraderError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>The domain event of an object put into or taken out of a group (044 Host.SendGroupChangedEvent).</summary>
    [IdlEnum]
    public enum EGroupMemberState { GMS_INCLUDED, GMS_EXCLUDED }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/InfraServer/Global/SGroupMemberEvent:1.0")]
    public struct SGroupMemberEvent : IIdlEntity
    {
        public NGuid GroupId;
        public string ObjectId;
        public EGroupMemberState State;
    }

    [Serializable]
    public class XDoesNotExist : Ch.Elca.Iiop.AbstractUserException
    {
        public string Id;
        public XDoesNotExist() { }
        public XDoesNotExist(string id) : base(id) { Id = id; }
        protected XDoesNotExist(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { Id = info.GetString("Id"); }
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        { base.GetObjectData(info, context); info.AddValue("Id", Id); }
    }
}

namespace garvito.ru.InfraServer.Global
{
    /// <summary>Types of the Slice interface (the callers reach them through this name).</summary>
    public static class Slice_package
    {
        [Serializable]
        public class XStale : Ch.Elca.Iiop.AbstractUserException
        {
            public XStale() { }
            protected XStale(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }
    }

    /// <summary>Types of the TimezonesManager interface.</summary>
    public static class TimezonesManager_package
    {
        /// <summary>A user exception carrying one string, kept across the wire.</summary>
        [Serializable]
        public abstract class XWithText : Ch.Elca.Iiop.AbstractUserException
        {
            protected string Text;
            protected XWithText() { }
            protected XWithText(string text) : base(text) { Text = text; }
            protected XWithText(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { Text = info.GetString("Text"); }
            public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context); info.AddValue("Text", Text); }
        }

        [Serializable]
        public class XContainsNestedZones : XWithText
        {
            public XContainsNestedZones(string Zone) : base(Zone) { }
            protected XContainsNestedZones(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
            public string Zone { get { return Text; } }
        }

        [Serializable]
        public class XTooManyOperands : XWithText
        {
            public XTooManyOperands(string SetOperation) : base(SetOperation) { }
            protected XTooManyOperands(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
            public string SetOperation { get { return Text; } }
        }

        [Serializable]
        public class XOutOfRange : XWithText
        {
            public XOutOfRange(string Field) : base(Field) { }
            protected XOutOfRange(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
            public string Field { get { return Text; } }
        }
    }
}
