/*
 * Carries the settings of a GotoPTZPreset rule action: a telemetry identifier, a preset number,
 * speed, pan, tilt, zoom, focus and iris values, a treatment flag, a priority and a hold time.
 * Numeric settings use the MaxValue of their type as an "unset" marker. Each Xml* string property
 * turns that marker into an empty element (or "-" for iris) and back, so unset values survive an
 * XML round trip without being written as huge numbers. Equals, Clone and the copy constructor all
 * cover the eleven fields.
 */
using garvito.ngp.BusinessLayer.RuleAction;
using garvito.ru.ORM;
using garvito.ru.Equipment.Telemetry_package;

using System;
using System.Globalization;
using System.Xml.Serialization;


namespace garvito.ngp.BusinessLayer.Impl
{
    public class GotoPTZPresetAction : Action, IGotoPTZPresetAction
    {
        private String _telemetry;
        /// <summary>
        /// Идентификатор телеметрического сигнала для передачи команд управления.
        /// </summary>
        public String Telemetry
        {
            get
            {
                return _telemetry;
            }
            set
            {
                _telemetry = value;
            }
        }
        /// <summary>
        /// Порядковый номер предустановки.
        /// </summary>
        private int _presetNumber = Int32.MaxValue;
        [XmlIgnore]
        public int PresetNumber
        {
            get
            {
                return _presetNumber;
            }
            set
            {
                _presetNumber = value;
            }
        }
        /// <summary>
        /// For example, preset 3 is written as "3" and an unset preset as an empty string. Reading
        /// "3" sets 3, and reading "" restores Int32.MaxValue. Any other text that is not an
        /// integer makes Int32.Parse throw.
        /// </summary>
        [XmlElement(ElementName = "PresetNumber")]
        public String XmlPresetNumber
        {
            get
            {
                return _presetNumber != Int32.MaxValue ? _presetNumber.ToString() : String.Empty;
            }
            set
            {
                // Int32.Parse here uses the current culture, while XmlSpeed fixes the invariant
                // one.
                _presetNumber = String.IsNullOrEmpty(value) ? Int32.MaxValue : Int32.Parse(value);
            }
        }
        /// <summary>
        /// Скорость достижения ПТЗ-позиции.
        /// </summary>
        private double _speed = Double.MaxValue;
        [XmlIgnore]
        public double Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                _speed = value;
            }
        }
        /// <summary>
        /// Uses the invariant culture in both directions, so the decimal separator is always a
        /// period: a speed of 0.75 is written as "0.75" under any current culture and is read back
        /// the same way.
        /// </summary>
        [XmlElement(ElementName = "Speed")]
        public String XmlSpeed
        {
            get
            {
                return _speed != Double.MaxValue ? _speed.ToString(NumberFormatInfo.InvariantInfo) : String.Empty;
            }
            set
            {
                _speed = String.IsNullOrEmpty(value) ? Double.MaxValue : Double.Parse(value, NumberFormatInfo.InvariantInfo);
            }
        }
        /// <summary>
        /// Азимут поворота положения ПТЗ-устройства.
        /// </summary>
        private int _pan = Int32.MaxValue;
        /// <summary>
        /// Pan, tilt, zoom and focus share one scheme: Int32.MaxValue by default, written as an
        /// empty element when unset, and parsed with Int32.Parse otherwise.
        /// </summary>
        [XmlIgnore]
        public int Pan
        {
            get
            {
                return _pan;
            }
            set
            {
                _pan = value;
            }
        }
        [XmlElement(ElementName = "Pan")]
        public String XmlPan
        {
            get
            {
                return _pan != Int32.MaxValue ? _pan.ToString() : String.Empty;
            }
            set
            {
                _pan = String.IsNullOrEmpty(value) ? Int32.MaxValue : Int32.Parse(value);
            }
        }
        /// <summary>
        /// Угол наклона положения ПТЗ-устройства.
        /// </summary>
        private int _tilt = Int32.MaxValue;
        [XmlIgnore]
        public int Tilt
        {
            get
            {
                return _tilt;
            }
            set
            {
                _tilt = value;
            }
        }
        [XmlElement(ElementName = "Tilt")]
        public String XmlTilt
        {
            get
            {
                return _tilt != Int32.MaxValue ? _tilt.ToString() : String.Empty;
            }
            set
            {
                _tilt = String.IsNullOrEmpty(value) ? Int32.MaxValue : Int32.Parse(value);
            }
        }
        /// <summary>
        /// Зум положения ПТЗ-устройства.
        /// </summary>
        private int _zoom = Int32.MaxValue;
        [XmlIgnore]
        public int Zoom
        {
            get
            {
                return _zoom;
            }
            set
            {
                _zoom = value;
            }
        }
        [XmlElement(ElementName = "Zoom")]
        public String XmlZoom
        {
            get
            {
                return _zoom != Int32.MaxValue ? _zoom.ToString() : String.Empty;
            }
            set
            {
                _zoom = String.IsNullOrEmpty(value) ? Int32.MaxValue : Int32.Parse(value);
            }
        }
        /// <summary>
        /// Фокус положения ПТЗ-устройства.
        /// </summary>
        private int _focus = Int32.MaxValue;
        [XmlIgnore]
        public int Focus
        {
            get
            {
                return _focus;
            }
            set
            {
                _focus = value;
            }
        }
        [XmlElement(ElementName = "Focus")]
        public String XmlFocus
        {
            get
            {
                return _focus != Int32.MaxValue ? _focus.ToString() : String.Empty;
            }
            set
            {
                _focus = String.IsNullOrEmpty(value) ? Int32.MaxValue : Int32.Parse(value);
            }
        }
        /// <summary>
        /// Рассреканье положения ПТЗ-устройства.
        /// </summary>
        private int _iris = Int32.MaxValue;
        [XmlIgnore]
        public int Iris
        {
            get
            {
                return _iris;
            }
            set
            {
                _iris = value;
            }
        }
        /// <summary>
        /// Unlike the other PTZ values, an unset iris is written as "-", and only "-" reads back as
        /// unset. An empty element is passed to Int32.Parse, which throws on an empty string.
        /// </summary>
        [XmlElement(ElementName = "Iris")]
        public String XmlIris
        {
            get
            {
                return _iris != Int32.MaxValue ? _iris.ToString() : "-";
            }
            set
            {
                _iris = value == "-" ? Int32.MaxValue : Int32.Parse(value);
            }
        }
        /// <summary>
        /// Директива трактовки телеметрического сигнала.
        /// </summary>
        private EValueFlag _treat;
        /// <summary>
        /// Kept out of XML; XmlTreat carries the flag as its integer value, and its setter casts
        /// any int back without checking it.
        /// </summary>
        [XmlIgnore]
        public EValueFlag Treat
        {
            get
            {
                return _treat;
            }
            set
            {
                _treat = value;
            }
        }
        [XmlElement(ElementName = "Treat")]
        public int XmlTreat
        {
            get
            {
                return (int)_treat;
            }
            set
            {
                _treat = (EValueFlag)value;
            }
        }
        /// <summary>
        /// Приоритет действия.
        /// </summary>
        private int _priority = 600;
        /// <summary>
        /// Defaults to 600. It has no Xml attribute, so it is serialized as a plain integer element
        /// named after the property.
        /// </summary>
        public int Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                _priority = value;
            }
        }
        /// <summary>
        /// Длительность удержания положения.
        /// </summary>
        private TimeSpan _keepTime = TimeSpan.Zero;
        [XmlIgnore]
        public TimeSpan KeepTime
        {
            get
            {
                return _keepTime;
            }
            set
            {
                _keepTime = value;
            }
        }
        /// <summary>
        /// KeepTime as TimeSpan text. The default TimeSpan.Zero is written as "00:00:00", so unlike
        /// the numeric fields it has no unset marker.
        /// </summary>
        [XmlElement(ElementName = "KeepTime")]
        public String XmlKeepTime
        {
            get
            {
                return _keepTime.ToString();
            }
            set
            {
                _keepTime = TimeSpan.Parse(value);
            }
        }

        /// <summary>
        /// Copies all eleven values unchanged, including MaxValue markers, so a field that is unset
        /// in the source stays unset here.
        /// </summary>
        public GotoPTZPresetAction(IGotoPTZPresetAction a)
        {
            _telemetry = a.Telemetry;
            _presetNumber = a.PresetNumber;
            _speed = a.Speed;
            _pan = a.Pan;
            _tilt = a.Tilt;
            _zoom = a.Zoom;
            _focus = a.Focus;
            _iris = a.Iris;
            _treat = a.Treat;
            _priority = a.Priority;
            _keepTime = a.KeepTime;
        }

        public GotoPTZPresetAction()
        {
        }

        public override RuleActionType ActionType()
        {
            return RuleActionType.GotoPTZPreset;
        }

        public override bool Equals(object other)
        {
            GotoPTZPresetAction a = other as GotoPTZPresetAction;
            if (a == null)
                return false;
            // Compares every field. The other side is read partly through fields and partly
            // through properties, which return the same stored values. Speed is compared with
            // double ==, so two unset speeds, both Double.MaxValue, are equal.
            return _telemetry == a._telemetry
                && _presetNumber == a._presetNumber
                && _speed == a._speed
                && _pan == a.Pan
                && _tilt == a.Tilt
                && _zoom == a.Zoom
                && _focus == a.Focus
                && _iris == a.Iris
                && _treat == a.Treat
                && _priority == a.Priority
                && _keepTime == a.KeepTime;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override object Clone()
        {
            GotoPTZPresetAction a = new GotoPTZPresetAction();
            a._telemetry = _telemetry;
            a._presetNumber = _presetNumber;
            a._speed = _speed;
            // The properties used from here on assign their fields directly, so the result is the
            // same as assigning the fields.
            a.Pan = _pan;
            a.Tilt = _tilt;
            a.Zoom = _zoom;
            a.Focus = _focus;
            a.Iris = _iris;
            a.Treat = _treat;
            a.Priority = _priority;
            a.KeepTime = _keepTime;
            return a;
        }
    }
}
