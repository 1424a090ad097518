/*
 * Translates timezone descriptions in both directions between the raw server structs and the
 * business-layer objects. Each public Convert picks the basic or composite shape and delegates the
 * nested start pattern and set operation to the private overloads. The raw side marks an unset
 * start field with -1, and the business side marks it with null.
 */
using System;
using Raw = garvito.ru.InfraServer.Global;
using BLGlobal = garvito.ngp.BusinessLayer.Global;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    internal class TzHelper
    {
        static private BLGlobal.Start Convert(Raw.SStart raw)
        {
            // Fields left at -1 in the raw struct stay unset here, so callers see them as null
            // rather than as a value.
            BLGlobal.Start start = new BLGlobal.Start();
            if (raw.Year != -1) start.Year = raw.Year;
            if (raw.Month != -1) start.Month = raw.Month;
            if (raw.DayOfMonth != -1) start.DayOfMonth = raw.DayOfMonth;
            if (raw.DayOfWeek != -1) start.DayOfWeek = raw.DayOfWeek;
            if (raw.Hour != -1) start.Hour = raw.Hour;
            if (raw.Minute != -1) start.Minute = raw.Minute;
            if (raw.Second != -1) start.Second = raw.Second;
            if (raw.Millisecond != -1) start.Millisecond = raw.Millisecond;

            return start;
        }

        static private Raw.SStart Convert(BLGlobal.Start s)
        {
            // Each null field becomes -1, so this overload and the one above round-trip the same
            // pattern.
            return new Raw.SStart(
                s.Year == null ? (short)-1 : s.Year.Value,
                s.Month == null ? (short)-1 : s.Month.Value,
                s.DayOfMonth == null ? (short)-1 : s.DayOfMonth.Value,
                s.DayOfWeek == null ? (short)-1 : s.DayOfWeek.Value,
                s.Hour == null ? (short)-1 : s.Hour.Value,
                s.Minute == null ? (short)-1 : s.Minute.Value,
                s.Second == null ? (short)-1 : s.Second.Value,
                s.Millisecond == null ? (short)-1 : s.Millisecond.Value);
        }

        static private BLGlobal.SetOperation Convert(Raw.ESetOperation raw)
        {
            switch (raw)
            {
                case Raw.ESetOperation.SetComplement: return BLGlobal.SetOperation.Complement;
                case Raw.ESetOperation.SetUnion: return BLGlobal.SetOperation.Union;
                case Raw.ESetOperation.SetIntersection: return BLGlobal.SetOperation.Intersection;
                case Raw.ESetOperation.SetSymDifference: return BLGlobal.SetOperation.SymDifference;
                // Unknown raw values fall through to the zero value of the business enum instead
                // of throwing.
                default: return 0;
            }
        }

        static private Raw.ESetOperation Convert(BLGlobal.SetOperation oper)
        {
            switch (oper)
            {
                case BLGlobal.SetOperation.Complement: return Raw.ESetOperation.SetComplement;
                case BLGlobal.SetOperation.Union: return Raw.ESetOperation.SetUnion;
                case BLGlobal.SetOperation.Intersection: return Raw.ESetOperation.SetIntersection;
                case BLGlobal.SetOperation.SymDifference: return Raw.ESetOperation.SetSymDifference;
                // An unmapped business value likewise yields the zero value of the raw enum.
                default: return 0;
            }
        }

        static public BLGlobal.Timezone Convert(Raw.STimezone raw)
        {
            BLGlobal.Timezone tz = null;
            // A discriminator of 0 marks a basic timezone; any other value means composite, and
            // that value itself is mapped as its set operation.
            if (raw.Discriminator == 0)
            {
                Raw.STimezoneBasic basic = raw.GetBasic();
                // Raw Length and Period are milliseconds, and one millisecond is 10,000 ticks, so
                // 1500 becomes 15,000,000 ticks (1.5 s).
                tz = new BLGlobal.TimezoneBasic(
                    GuidHelper.Convert(basic.Id),
                    Convert(basic.Start),
                    new TimeSpan(10000 * basic.Length),
                    new TimeSpan(10000 * basic.Period),
                    basic.Names.Brief,
                    basic.Names.Lengthy,
                    basic.Names.Description);
            }
            else
            {
                Raw.SObject composite = raw.GetComposite();
                tz = new BLGlobal.TimezoneComposite(
                    GuidHelper.Convert(composite.Id),
                    Convert(raw.Discriminator),
                    composite.Names.Brief,
                    composite.Names.Lengthy,
                    composite.Names.Description);
            }
            return tz;
        }

        static public Raw.STimezone Convert(BLGlobal.Timezone tz)
        {
            // If tz is neither subtype, including null, neither setter runs and this default
            // packet is returned as is.
            Raw.STimezone packet = new Raw.STimezone();
            if (tz is BLGlobal.TimezoneBasic)
            {
                BLGlobal.TimezoneBasic basic = (BLGlobal.TimezoneBasic)tz;
                // The business Short, Long and Description names go into the same slots that the
                // reverse conversion reads back as Brief, Lengthy and Description.
                var rawBasic = new Raw.STimezoneBasic(
                    GuidHelper.Convert(basic.Id),
                    new Raw.SNames(basic.Name.Short, basic.Name.Long, basic.Description),
                    Convert(basic.Start),
                    (long)basic.Length.TotalMilliseconds,
                    (long)basic.Period.TotalMilliseconds);
                packet.SetBasic(rawBasic);
            }
            else if (tz is BLGlobal.TimezoneComposite)
            {
                BLGlobal.TimezoneComposite composite = (BLGlobal.TimezoneComposite)tz;
                var rawComposite = new Raw.SObject(
                    GuidHelper.Convert(composite.Id),
                    new Raw.SNames(composite.Name.Short, composite.Name.Long, composite.Description));
                // Unlike the basic case, the operation travels with the composite in the setter
                // call, matching how the reverse reads it from the discriminator.
                packet.SetComposite(rawComposite, Convert(composite.Operation));
            }
            return packet;
        }

    } //TzHelper
}
