/*
 * Defines the macro run mode: a base with Enable, UserRole and IsAddToMenu, plus three subclasses
 * that add timezone, continuous-run and autorule settings. Serialize writes a numeric Type element
 * followed by the fields. Deserialize reads that number to pick the class, then lets the instance
 * read its own fields, so each DumpDataToXml must write fields in the order its TakeDataFromXml
 * reads them. Each subclass handles the base fields first, then its own. Equals demands the exact
 * same concrete class, and Clone goes through the copy constructors.
 */
using System;
using System.Xml;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class MacroMode
        : IMacroMode
    {
        /// <summary>
        /// Stored as its integer value: COMMON 0, TIMEZONE 1, AUTORULE 2, CONTINUOUS 3. Reordering
        /// the members changes the meaning of stored XML.
        /// </summary>
        protected enum EMacroModeType
        {
            COMMON,
            TIMEZONE,
            AUTORULE,
            CONTINUOUS
        };

        public bool Enable
        {
            get;
            set;
        }

        public string UserRole
        {
            get;
            set;
        }

        public bool IsAddToMenu
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults: enabled, empty role, not added to the menu.
        /// </summary>
        public MacroMode()
        {
            Enable = true;
            UserRole = "";
            IsAddToMenu = false;
        }

        public MacroMode(bool enable, string role = "", bool isAddToMenu = false)
        {
            Enable = enable;
            UserRole = role;
            IsAddToMenu = isAddToMenu;
        }

        public MacroMode(IMacroMode mode)
        {
            Enable = mode.Enable;
            UserRole = (string)mode.UserRole.Clone();
            IsAddToMenu = mode.IsAddToMenu;
        }

        #region IEquatable

        public virtual object Clone()
        {
            return new MacroMode(this);
        }

        /// <summary>
        /// A subclass instance never equals a base MacroMode, even with identical base fields,
        /// because the type check is exact.
        /// </summary>
        public virtual bool Equals(IMacroMode other)
        {
            return other.GetType() == typeof(MacroMode) &&
                Enable == other.Enable &&
                UserRole == other.UserRole &&
                IsAddToMenu == other.IsAddToMenu;
        }

        #endregion

        #region XmlSerializable

        /// <summary>
        /// Expects the reader on the wrapping element, which ReadStartElement consumes and
        /// ReadEndElement closes after the fields. A Type of 2, for example, creates an
        /// AutoruleMacroMode. A number outside 0 to 3 throws XmlException, and a non-numeric Type
        /// makes Convert.ToInt16 throw.
        /// </summary>
        static public MacroMode Deserialize(XmlReader reader)
        {
            reader.ReadStartElement();
            MacroMode mode = null;
            switch (((MacroMode.EMacroModeType)(Convert.ToInt16(reader.ReadElementString("Type")))))
            {
                case MacroMode.EMacroModeType.COMMON:
                    mode = new MacroMode();
                    break;

                case MacroMode.EMacroModeType.TIMEZONE:
                    mode = new TimezoneMacroMode();
                    break;

                case MacroMode.EMacroModeType.AUTORULE:
                    mode = new AutoruleMacroMode();
                    break;

                case MacroMode.EMacroModeType.CONTINUOUS:
                    mode = new ContinuousMacroMode();
                    break;

                default:
                    throw new XmlException("Invalid value of 'Type' tag.");
            }

            mode.TakeDataFromXml(reader);
            reader.ReadEndElement();
            return mode;
        }

        /// <summary>
        /// Writes only the Type element and the fields; the caller writes the enclosing element, as
        /// Macro.DumpDataToXml does with "Mode". The subclass checks decide the Type number, and
        /// any other instance is written as COMMON, 0.
        /// </summary>
        static public void Serialize(XmlWriter writer, MacroMode mode)
        {
            EMacroModeType modeType = EMacroModeType.COMMON;
            if (mode is TimezoneMacroMode)
            {
                modeType = EMacroModeType.TIMEZONE;
            }
            else if (mode is AutoruleMacroMode)
            {
                modeType = EMacroModeType.AUTORULE;
            }
            else if (mode is ContinuousMacroMode)
            {
                modeType = EMacroModeType.CONTINUOUS;
            }

            writer.WriteElementString("Type", ((int)modeType).ToString());
            mode.DumpDataToXml(writer);
        }

        /// <summary>
        /// Enable is required. UserRole and IsAddToMenu are read only when the reader stands on
        /// them, so XML without them keeps the constructor defaults.
        /// </summary>
        public virtual void TakeDataFromXml(XmlReader reader)
        {
            Enable = Boolean.Parse(reader.ReadElementString("Enable"));
            if (reader.Name == "UserRole")
            {
                UserRole = reader.ReadElementString("UserRole");
            }
            if (reader.Name == "IsAddToMenu")
            {
                IsAddToMenu = Boolean.Parse(reader.ReadElementString("IsAddToMenu"));
            }
        }

        /// <summary>
        /// Always writes all three fields, with booleans as lowercase "true" or "false", which
        /// Boolean.Parse reads back.
        /// </summary>
        public virtual void DumpDataToXml(XmlWriter writer)
        {
            writer.WriteElementString("Enable", Enable ? "true" : "false");
            writer.WriteElementString("UserRole", UserRole);
            writer.WriteElementString("IsAddToMenu", IsAddToMenu ? "true" : "false");
        }

        #endregion
    }

    /// <summary>
    /// Mode tied to a timezone id, which is Guid.Empty when unset.
    /// </summary>
    public class TimezoneMacroMode
        : MacroMode
          , ITimezoneMacroMode
    {
        public Guid Timezone
        {
            get;
            set;
        }

        public TimezoneMacroMode() :
            base()
        {
            Timezone = Guid.Empty;
        }

        /// <summary>
        /// Copies the Guid through its string form, which yields an equal value.
        /// </summary>
        public TimezoneMacroMode(ITimezoneMacroMode mode) :
            base(mode.Enable, mode.UserRole, mode.IsAddToMenu)
        {
            Timezone = new Guid(mode.Timezone.ToString());
        }

        #region IEquatable

        public override bool Equals(IMacroMode other)
        {
            if (other.GetType() == typeof(TimezoneMacroMode) &&
                Enable == other.Enable &&
                UserRole == other.UserRole &&
                IsAddToMenu == other.IsAddToMenu)
            {
                return Timezone.Equals(((TimezoneMacroMode)other).Timezone);
            }
            return false;
        }

        public override object Clone()
        {
            return new TimezoneMacroMode(this);
        }

        #endregion

        #region XmlSerializable

        /// <summary>
        /// Timezone follows the base fields and is required; an invalid Guid string throws
        /// FormatException.
        /// </summary>
        public override void TakeDataFromXml(XmlReader reader)
        {
            base.TakeDataFromXml(reader);

            Timezone = new Guid(reader.ReadElementString("Timezone"));
        }

        public override void DumpDataToXml(XmlWriter writer)
        {
            base.DumpDataToXml(writer);

            writer.WriteElementString("Timezone", Timezone.ToString());
        }

        #endregion
    }

    /// <summary>
    /// Continuous mode with a server, a timezone, a heartbeat interval and a Random flag, all
    /// empty, zero or false by default.
    /// </summary>
    public class ContinuousMacroMode
        : MacroMode
          , IContinuousMacroMode
    {
        public string Server
        {
            get;
            set;
        }

        public Guid Timezone
        {
            get;
            set;
        }

        public TimeSpan Heartbeat
        {
            get;
            set;
        }

        public bool Random
        {
            get;
            set;
        }

        public ContinuousMacroMode() :
            base()
        {
            Server = String.Empty;
            Timezone = Guid.Empty;
            Heartbeat = TimeSpan.Zero;
            Random = false;
        }

        public ContinuousMacroMode(IContinuousMacroMode mode) :
            base(mode.Enable, mode.UserRole, mode.IsAddToMenu)
        {
            Server = (string)mode.Server.Clone();
            Timezone = new Guid(mode.Timezone.ToString());
            Heartbeat = new TimeSpan(mode.Heartbeat.Ticks);
            Random = mode.Random;
        }

        #region IEquatable

        /// <summary>
        /// Every field must match, and so must the exact class.
        /// </summary>
        public override bool Equals(IMacroMode other)
        {
            if (other.GetType() == typeof(ContinuousMacroMode) &&
                Enable == other.Enable &&
                UserRole == other.UserRole &&
                IsAddToMenu == other.IsAddToMenu &&
                Server == ((IContinuousMacroMode)other).Server &&
                Timezone.Equals(((IContinuousMacroMode)other).Timezone) &&
                Heartbeat.Equals(((IContinuousMacroMode)other).Heartbeat) &&
                Random == ((IContinuousMacroMode)other).Random)
            {
                return true;
            }
            return false;
        }

        public override object Clone()
        {
            return new ContinuousMacroMode(this);
        }

        #endregion

        #region XmlSerializable

        /// <summary>
        /// Server, Timezone and Heartbeat are required, in that order. Random is optional and stays
        /// false when absent. Heartbeat is read with TimeSpan.Parse from the TimeSpan.ToString
        /// text, such as "00:00:30" for 30 seconds.
        /// </summary>
        public override void TakeDataFromXml(XmlReader reader)
        {
            base.TakeDataFromXml(reader);

            Server = reader.ReadElementString("Server");
            Timezone = new Guid(reader.ReadElementString("Timezone"));
            Heartbeat = TimeSpan.Parse(reader.ReadElementString("Heartbeat"));
            if (reader.Name == "Random")
            {
                Random = Boolean.Parse(reader.ReadElementString("Random"));
            }
        }

        public override void DumpDataToXml(XmlWriter writer)
        {
            base.DumpDataToXml(writer);

            writer.WriteElementString("Server", Server);
            writer.WriteElementString("Timezone", Timezone.ToString());
            writer.WriteElementString("Heartbeat", Heartbeat.ToString());
            writer.WriteElementString("Random", Random ? "true" : "false");
        }

        #endregion
    }

    /// <summary>
    /// Autorule mode with a zone name, an OnlyIfArmed flag and a timezone.
    /// </summary>
    public class AutoruleMacroMode
        : MacroMode
          , IAutoruleMacroMode
    {
        public string Zone
        {
            get;
            set;
        }

        public bool OnlyIfArmed
        {
            get;
            set;
        }

        public Guid Timezone
        {
            get;
            set;
        }

        public AutoruleMacroMode() :
            base()
        {
            Zone = string.Empty;
            OnlyIfArmed = false;
            Timezone = Guid.Empty;
        }

        public AutoruleMacroMode(IAutoruleMacroMode mode) :
            base(mode.Enable, mode.UserRole, mode.IsAddToMenu)
        {
            Zone = (string)mode.Zone.Clone();
            OnlyIfArmed = mode.OnlyIfArmed;
            Timezone = new Guid(mode.Timezone.ToString());
        }

        #region IEquatable

        /// <summary>
        /// The casts to AutoruleMacroMode are reached only after the exact type check has passed.
        /// </summary>
        public override bool Equals(IMacroMode other)
        {
            if (other.GetType() == typeof(AutoruleMacroMode) &&
                Enable == other.Enable &&
                UserRole == other.UserRole &&
                IsAddToMenu == other.IsAddToMenu &&
                Zone == ((AutoruleMacroMode)other).Zone &&
                OnlyIfArmed == ((AutoruleMacroMode)other).OnlyIfArmed)
            {
                return Timezone.Equals(((AutoruleMacroMode)other).Timezone);
            }

            return false;
        }

        public override object Clone()
        {
            return new AutoruleMacroMode(this);
        }

        #endregion

        #region XmlSerializable

        /// <summary>
        /// Zone, OnlyIfArmed and Timezone are all required, in the order DumpDataToXml writes them.
        /// </summary>
        public override void TakeDataFromXml(XmlReader reader)
        {
            base.TakeDataFromXml(reader);

            Zone = reader.ReadElementString("Zone");
            OnlyIfArmed = Boolean.Parse(reader.ReadElementString("OnlyIfArmed"));
            Timezone = new Guid(reader.ReadElementString("Timezone"));
        }

        public override void DumpDataToXml(XmlWriter writer)
        {
            base.DumpDataToXml(writer);

            writer.WriteElementString("Zone", Zone);
            writer.WriteElementString("OnlyIfArmed", OnlyIfArmed ? "true" : "false");
            writer.WriteElementString("Timezone", Timezone.ToString());
        }

        #endregion
    }
}
