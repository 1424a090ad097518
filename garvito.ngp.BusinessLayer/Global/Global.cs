/*
 * The Global API: timezones and groups kept in the domain's shared database, read through snapshots and
 * changed through transactions. Written from 044 Global/ (its managers, TzHelper, the interval enumerators)
 * and from the first commit's tests of it (Global/TestTz, TestSdiff, TestGroups ...).
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Global
{
    public interface IUnique
    {
        Guid Id { get; }
    }

    /// <summary>Which objects of a snapshot to get. Several callers' names stand for one kind.</summary>
    public enum Generation
    {
        /// <summary>Every object.</summary>
        All = 0, Unrelated = All, Live = All, Current = All, HEAD = All, Production = All,
        /// <summary>Objects that are no object's child.</summary>
        Actual = 1, Root = Actual, First = Actual,
        /// <summary>Objects that have no children.</summary>
        Dead = 2, Leaf = Dead
    }

    /// <summary>Which relatives of an object to get.</summary>
    public enum Relation
    {
        /// <summary>Every object of the snapshot.</summary>
        Edges = 0, Unrelated = Edges,
        /// <summary>The object and its ancestors.</summary>
        Predecessors = 1,
        /// <summary>The object and its descendants.</summary>
        Successors = 2, Decendant = Successors
    }

    public enum SetOperation
    {
        Complement = 1, Negation = Complement, Difference = Complement, Minus = Complement,
        Union = 2,
        Intersection = 3, Intersect = Intersection,
        SymDifference = 4, SymmetricDifference = SymDifference, Sdiff = SymDifference
    }

    public interface ISnapshot<T> : IDisposable
    {
        IEnumerable<T> Get(Generation gen);
        IEnumerable<T> Get(Generation gen, int offset, int amount);
        IEnumerable<T> Relatives(Guid id, Relation rel);
        IEnumerable<T> Relatives(Guid id, Relation rel, int offset, int amount);
        T Lookup(Guid id);
        IDictionary<Guid, T> Incarnate(IEnumerable<Guid> ids);
        IDictionary<Guid, T> IncarnateExisting(IEnumerable<Guid> ids);
        IEnumerable<T> Children(T obj);
        IEnumerable<T> Children(T obj, int offset, int amount);
        IEnumerable<T> Parents(T obj);
        IEnumerable<T> Parents(T obj, int offset, int amount);
    }

    /// <summary>Changes queued in call order and applied at once by Commit.</summary>
    public interface ITransaction<T> : IDisposable
    {
        ITransaction<T> Add(T o);
        ITransaction<T> Remove(T o);
        ITransaction<T> Modify(T o);
        ITransaction<T> Include(T parent, T child);
        ITransaction<T> Exclude(T parent, T child);
        bool IsEmpty();
        ITransaction<T> Commit();
        ITransaction<T> Commit(string comment);
        void Rollback();
    }

    public interface IManager<T> : IDisposable
    {
        ITransaction<T> Begin();
        ISnapshot<T> MakeSnapshot(bool ignoreStale = false);
        event EventHandler ChangedHandler;
    }

    public interface IGroupsManager : IManager<Group>
    {
        void Bind(Group g, string obj);
        void Unbind(Group g, string obj);
        void Unbind(string obj);
        IEnumerable<string> Objects(Group g);
    }

    /// <summary>The short and the long name of a global object.</summary>
    [Serializable]
    public class Name
    {
        public string Short { get; set; }
        public string Long { get; set; }

        public Name(string shortName, string longName)
        {
            Short = shortName ?? string.Empty;
            Long = longName ?? string.Empty;
        }

        public override bool Equals(object obj)
        {
            var n = obj as Name;
            return n != null && n.Short == Short && n.Long == Long;
        }

        public override int GetHashCode() { return (Short + "\n" + Long).GetHashCode(); }
        public override string ToString() { return Short; }
    }

    /// <summary>A named object with an identity; equal to another when every field is.</summary>
    [Serializable]
    public abstract class GlobalObject : IUnique
    {
        protected GlobalObject(Guid id, string shortName, string longName, string description)
        {
            Id = id;
            Name = new Name(shortName, longName);
            Description = description ?? string.Empty;
        }

        public Guid Id { get; private set; }
        public Name Name { get; private set; }
        public string Description { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as GlobalObject;
            return o != null && o.GetType() == GetType() && o.Id == Id && Name.Equals(o.Name) && o.Description == Description;
        }

        public override int GetHashCode() { return Id.GetHashCode(); }
        public override string ToString() { return Name.Short; }
    }

    [Serializable]
    public class Group : GlobalObject
    {
        public Group() : this(string.Empty, string.Empty, string.Empty) { }
        public Group(string shortName, string longName, string description) : this(Guid.NewGuid(), shortName, longName, description) { }
        public Group(Guid id, string shortName, string longName, string description) : base(id, shortName, longName, description) { }
    }

    [Serializable]
    public abstract class Timezone : GlobalObject
    {
        protected Timezone(Guid id, string shortName, string longName, string description) : base(id, shortName, longName, description) { }
    }

    /// <summary>
    /// When a basic timezone starts: the fields set must match, the others are free. DayOfWeek runs
    /// Monday = 1 ... Sunday = 7.
    /// </summary>
    [Serializable]
    public class Start
    {
        public Start(short? year = null, short? month = null, short? monthday = null, short? weekday = null,
                     short? hour = null, short? minute = null, short? second = null, short? millisecond = null)
        {
            Year = year; Month = month; DayOfMonth = monthday; DayOfWeek = weekday;
            Hour = hour; Minute = minute; Second = second; Millisecond = millisecond;
        }

        public short? Year { get; set; }
        public short? Month { get; set; }
        public short? DayOfMonth { get; set; }
        public short? DayOfWeek { get; set; }
        public short? Hour { get; set; }
        public short? Minute { get; set; }
        public short? Second { get; set; }
        public short? Millisecond { get; set; }

        public override bool Equals(object obj)
        {
            var s = obj as Start;
            return s != null && s.Year == Year && s.Month == Month && s.DayOfMonth == DayOfMonth && s.DayOfWeek == DayOfWeek
                && s.Hour == Hour && s.Minute == Minute && s.Second == Second && s.Millisecond == Millisecond;
        }

        public override int GetHashCode()
        {
            return (Hour ?? -1) * 60 + (Minute ?? -1) + (DayOfMonth ?? -1) * 10000;
        }
    }

    /// <summary>Runs for Length from each Start, again every Period (none when it is zero).</summary>
    [Serializable]
    public class TimezoneBasic : Timezone
    {
        public TimezoneBasic() : this(new Start(), TimeSpan.Zero, TimeSpan.Zero) { }

        public TimezoneBasic(Start start, TimeSpan length, TimeSpan period)
            : this(start, length, period, string.Empty, string.Empty, string.Empty) { }

        public TimezoneBasic(Start start, TimeSpan length, TimeSpan period, string shortName, string longName, string description)
            : this(Guid.NewGuid(), start, length, period, shortName, longName, description) { }

        public TimezoneBasic(Guid id, Start start, TimeSpan length, TimeSpan period, string shortName, string longName, string description)
            : base(id, shortName, longName, description)
        {
            Start = start ?? new Start();
            Length = length;
            Period = period;
        }

        public Start Start { get; set; }
        public TimeSpan Length { get; set; }
        public TimeSpan Period { get; set; }

        public override bool Equals(object obj)
        {
            var t = obj as TimezoneBasic;
            return base.Equals(obj) && Start.Equals(t.Start) && Length == t.Length && Period == t.Period;
        }

        public override int GetHashCode() { return base.GetHashCode(); }
    }

    /// <summary>A set operation over the timezones included in it.</summary>
    [Serializable]
    public class TimezoneComposite : Timezone
    {
        public TimezoneComposite(SetOperation operation) : this(Guid.NewGuid(), operation, string.Empty, string.Empty, string.Empty) { }

        public TimezoneComposite(Guid id, SetOperation operation, string shortName, string longName, string description)
            : base(id, shortName, longName, description)
        {
            Operation = operation;
        }

        public SetOperation Operation { get; set; }

        public override bool Equals(object obj)
        {
            return base.Equals(obj) && ((TimezoneComposite)obj).Operation == Operation;
        }

        public override int GetHashCode() { return base.GetHashCode(); }
    }
}
