using System;
using boris = garvito.ru.InfraServer.Global;
using galina = garvito.ngp.BusinessLayer.Global;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    internal class TzHelper
    {
        static private galina.Start Convert(boris.SStart raw)
        {
            galina.Start start = new galina.Start();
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

        static private boris.SStart Convert(galina.Start s)
        {
            return new boris.SStart(
                s.Year == null ? (short)-1 : s.Year.Value,
                s.Month == null ? (short)-1 : s.Month.Value,
                s.DayOfMonth == null ? (short)-1 : s.DayOfMonth.Value,
                s.DayOfWeek == null ? (short)-1 : s.DayOfWeek.Value,
                s.Hour == null ? (short)-1 : s.Hour.Value,
                s.Minute == null ? (short)-1 : s.Minute.Value,
                s.Second == null ? (short)-1 : s.Second.Value,
                s.Millisecond == null ? (short)-1 : s.Millisecond.Value);
        }

        static private galina.SetOperation Convert(boris.ESetOperation raw)
        {
            switch (raw)
            {
                case boris.ESetOperation.SetComplement: return galina.SetOperation.Complement;
                case boris.ESetOperation.SetUnion: return galina.SetOperation.Union;
                case boris.ESetOperation.SetIntersection: return galina.SetOperation.Intersection;
                case boris.ESetOperation.SetSymDifference: return galina.SetOperation.SymDifference;
                default: return 0;
            }
        }

        static private boris.ESetOperation Convert(galina.SetOperation oper)
        {
            switch (oper)
            {
                case galina.SetOperation.Complement: return boris.ESetOperation.SetComplement;
                case galina.SetOperation.Union: return boris.ESetOperation.SetUnion;
                case galina.SetOperation.Intersection: return boris.ESetOperation.SetIntersection;
                case galina.SetOperation.SymDifference: return boris.ESetOperation.SetSymDifference;
                default: return 0;
            }
        }

        static public galina.Timezone Convert(boris.STimezone raw)
        {
            galina.Timezone tz = null;
            if (raw.Discriminator == 0)
            {
                boris.STimezoneBasic basic = raw.GetBasic();
                tz = new galina.TimezoneBasic(
                    GuidHelper.Convert(basic.Id),
                    Convert(basic.Start),
                    new TimeSpan(10000 * (long)basic.Length),
                    new TimeSpan(10000 * (long)basic.Period),
                    basic.Names.Brief,
                    basic.Names.Lengthy,
                    basic.Names.Description);
            }
            else
            {
                boris.SObject composite = raw.GetComposite();
                tz = new galina.TimezoneComposite(
                    GuidHelper.Convert(composite.Id),
                    Convert(raw.Discriminator),
                    composite.Names.Brief,
                    composite.Names.Lengthy,
                    composite.Names.Description);
            }
            return tz;
        }

        static public boris.STimezone Convert(galina.Timezone tz)
        {
            boris.STimezone packet = new boris.STimezone();
            if (tz is galina.TimezoneBasic)
            {
                galina.TimezoneBasic basic = (galina.TimezoneBasic)tz;
                var boricBasic = new boris.STimezoneBasic(
                    GuidHelper.Convert(basic.Id),
                    new boris.SNames(basic.Name.Short, basic.Name.Long, basic.Description),
                    Convert(basic.Start),
                    (long)basic.Length.TotalMilliseconds,
                    (long)basic.Period.TotalMilliseconds);
                packet.SetBasic(boricBasic);
            }
            else if (tz is galina.TimezoneComposite)
            {
                galina.TimezoneComposite composite = (galina.TimezoneComposite)tz;
                var boricComposite = new boris.SObject(
                    GuidHelper.Convert(composite.Id),
                    new boris.SNames(composite.Name.Short, composite.Name.Long, composite.Description));
                packet.SetComposite(boricComposite, Convert(composite.Operation));
            }
            return packet;
        }

    } //TzHelper
}
