using System;
using System.Collections.Generic;
using System.ComponentModel;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.BusinessLayer.Impl.Global;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    class TzIterator : IEnumerable<TimeRange>
    {
        TzManager _mgr;
        Timezone _zone;
        DateTime _start, _limit;
        IEnumerator<TimeRange> _enum;
        object _lockThis;

        public TzIterator(TzManager mgr, Timezone zone, DateTime start)
        {
            _mgr = mgr;
            _zone = zone;
            _start = start;
            _limit = DateTime.MaxValue;
            _enum = null;
            _lockThis = new object();
        }

        public TzIterator(TzManager mgr, Timezone zone, DateTime start, DateTime limit)
        {
            _mgr = mgr;
            _zone = zone;
            _start = start;
            _limit = limit;
            _enum = null;
            _lockThis = new object();
        }

        /// <summary>
        /// Перечислитель создаётся один раз, при первом вызове.
        /// При этом загружается снапшот!
        /// </summary>
        public IEnumerator<TimeRange> GetEnumerator()
        {
            lock (_lockThis)
            {
                if (_enum == null)
                    _enum = GetEnumerator(_mgr.MakeSnapshot(false), _zone);
                return _enum;
            }
        }

        IEnumerator<TimeRange> GetEnumerator(ISnapshot<Timezone> snapshot, Timezone zone)
        {
            if (zone is TimezoneBasic)
                return GetEnumerator(snapshot, (TimezoneBasic)zone);
            if (zone is TimezoneComposite)
            {
                Stack<Timezone> args = new Stack<Timezone>(snapshot.Children(zone));
                TimezoneComposite composite = (TimezoneComposite)zone;
                switch (composite.Operation)
                {
                    case SetOperation.Complement:
                        if (args.Count == 0)
                            return new List<TimeRange>() { new TimeRange(DateTime.MinValue) }.GetEnumerator();
                        return new NegationEnum(GetEnumerator(snapshot, args.Pop()));
                    case SetOperation.Union:
                        return Union(snapshot, args);
                    case SetOperation.Intersection:
                        if (args.Count > 1) return Intersect(snapshot, args);
                        else return Zero;
                    case SetOperation.SymDifference:
                        return Sdiff(snapshot, args);
                }
            }
            return Zero;
        }

        IEnumerator<TimeRange> GetEnumerator(ISnapshot<Timezone> snapshot, TimezoneBasic zone)
        {
            if (zone.Start.DayOfWeek.HasValue)
            {
                //microsoft's DayOfWeek enum: Sunday = 0, Monday = 1, ..., Saturday = 6
                //our DayOfWeek enum: Monday = 1, ..., Saturday = 6, Sunday = 7
                int day = (int)zone.Start.DayOfWeek.Value % 7;
                IEnumerator<TimeRange> oneDay = GetEnumerator(snapshot, zone, (DayOfWeek)day);
                IEnumerator<TimeRange> time = null;
                if (ContainsOnlyDayOfWeek(zone.Start))
                {
                    //special case: start.DayOfWeek is setted but nothing else
                    Start start = new Start();
                    start.Hour = 0;
                    start.Minute = 0;
                    start.Second = 0;
                    start.Millisecond = 0;
                    TimezoneBasic tzb = new TimezoneBasic(start, zone.Length, zone.Period);
                    time = new BasicEnum(tzb, _start, _limit);
                }
                else
                    time = GetEnumerator(snapshot, zone, null);
                return new IntersectionEnum(oneDay, time);
            }
            return GetEnumerator(snapshot, zone, null);
        }

        IEnumerator<TimeRange> GetEnumerator(ISnapshot<Timezone> snapshot, TimezoneBasic zone
            , DayOfWeek? day)
        {
            if (day.HasValue)
                return new DayOfWeekEnum(day.Value, _start, _limit);
            return new BasicEnum(zone, _start, _limit);
        }

        IEnumerator<TimeRange> Union(ISnapshot<Timezone> snapshot, Stack<Timezone> args)
        {
            if (args.Count == 0)
                return Zero;
            IEnumerator<TimeRange> first = GetEnumerator(snapshot, args.Pop());
            return new UnionEnum(first, Union(snapshot, args));
        }

        IEnumerator<TimeRange> Intersect(ISnapshot<Timezone> snapshot, Stack<Timezone> args)
        {
            if (args.Count == 0)
                return Infinity;
            IEnumerator<TimeRange> first = GetEnumerator(snapshot, args.Pop());
            return new IntersectionEnum(first, Intersect(snapshot, args));
        }

        IEnumerator<TimeRange> Sdiff(ISnapshot<Timezone> snapshot, Stack<Timezone> args)
        {
            if (args.Count == 0)
                return Zero;
            IEnumerator<TimeRange> first = GetEnumerator(snapshot, args.Pop());
            return new SdiffEnum(first, Sdiff(snapshot, args));
        }

        static IEnumerator<TimeRange> Zero
        {
            get { yield break; }
        }

        static IEnumerator<TimeRange> Infinity
        {
            get
            {
                yield return new TimeRange(DateTime.MinValue);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        static bool ContainsOnlyDayOfWeek(Start value)
        {
            Start dw = new Start();
            dw.DayOfWeek = value.DayOfWeek;
            return dw.Equals(value);
        }

    } //TzIterator
}
