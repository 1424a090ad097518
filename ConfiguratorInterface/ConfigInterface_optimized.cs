/*
 * Hosts a configuration editor as a WinForms control. A concrete subclass turns a configuration
 * object of type T into control values and back, while the base class drives loading, saving and
 * resetting through the explicitly implemented IConfigurator members. Loading runs the stream
 * through DeserializeConfig and then ConfigToWindow. Saving runs WindowToConfig, which also fills
 * the dependency, offer and licensed-feature collections, and then SerializeConfig. Two
 * intermediate bases fix the stream format: one uses XmlSerializer and the other goes through
 * BoostConfig. ServiceTable is a DataTable keyed by object uid, used to list lookup results.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using garvito.ngp.Common;
using garvito.ngp.Common.Config;
using System;
using System.Data;
using System.Linq;

namespace ConfiguratorInterface
{
    public abstract class BasicConfigurator<T> : UserControl, IConfigurator where T : class, new()
    {
        private IManager manager;

        protected BasicConfigurator(IManager manager)
        {
            this.manager = manager;
        }

        protected abstract T DeserializeConfig(Stream stream);
        protected abstract void SerializeConfig(T configuration, Stream stream);

        #region IConfigurator members

        Control IConfigurator.Control
        {
            get { return this; }
        }

        /// <summary>
        /// Only direct children are searched, so a TabControl nested inside a panel is not found.
        /// The first TabControl in Controls order wins, and null means there is none.
        /// </summary>
        TabControl.TabPageCollection IConfigurator.TabPages
        {
            get
            {
                foreach (Control ctrl in this.Controls)
                {
                    if (ctrl is TabControl)
                        return (ctrl as TabControl).TabPages;
                }
                return null;
            }
        }

        bool IConfigurator.IsValid
        {
            get { return OnCheckValid(); }
        }

        /// <summary>
        /// Resetting shows a freshly constructed T, so the defaults are whatever T's parameterless
        /// constructor and field initializers set.
        /// </summary>
        void IConfigurator.ResetConfiguration()
        {
            ConfigToWindow(new T());
        }

        void IConfigurator.LoadConfiguration(Stream stream)
        {
            ConfigToWindow(DeserializeConfig(stream));
        }

        /// <summary>
        /// Fresh collections are created on every call and handed to WindowToConfig before
        /// serialization. The out values therefore report exactly what the subclass added while
        /// building the configuration. The lists become arrays only after SerializeConfig returns.
        /// </summary>
        void IConfigurator.SaveConfiguration(Stream stream, out string[] dependencies, out ServiceOffer[] offers, out Dictionary<string, int> licensedFeatures)
        {
            List<string> deps = new List<string>();
            List<ServiceOffer> offs = new List<ServiceOffer>();
            licensedFeatures = new Dictionary<string, int>();

            SerializeConfig(WindowToConfig(deps, offs, licensedFeatures), stream);

            dependencies = deps.ToArray();
            offers = offs.ToArray();
        }

        /// <summary>
        /// Subscribers are reachable only through the IConfigurator interface; subclasses notify
        /// them via RaiseConfigChanged.
        /// </summary>
        private event ConfigChangedEventHandler configChanged;
        event ConfigChangedEventHandler IConfigurator.ConfigChanged
        {
            add { configChanged += value; }
            remove { configChanged -= value; }
        }

        #endregion

        #region Bindings

        protected abstract void ConfigToWindow(T configuration);
        protected abstract T WindowToConfig(IList<string> dependencies, IList<ServiceOffer> offers, Dictionary<string, int> licensedFeatures);

        public virtual void OnStart()
        {
        }

        public virtual void OnStop()
        {
        }

        protected virtual bool OnCheckValid()
        {
            return true;
        }

        protected void RaiseConfigChanged(bool isChanged)
        {
            if (configChanged != null)
                configChanged(this, new ConfigChangedEventArgs(isChanged));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Both helpers forward to the IManager given to the constructor.
        /// </summary>
        protected IContainer RootContainer
        {
            get { return manager.RootContainer; }
        }

        protected IObjectInfo[] FindObjects(string type, string condition)
        {
            return manager.FindObjects(type, condition);
        }

        #endregion
    }

    public abstract class BasicXmlConfigurator<T> : BasicConfigurator<T> where T : class, new()
    {
        protected BasicXmlConfigurator()
            : this(null)
        {
        }

        protected BasicXmlConfigurator(IManager manager)
            : base(manager)
        {
        }

        #region Bindings

        /// <summary>
        /// Static fields of a generic class exist once per constructed type, so each T gets its own
        /// serializer, shared by every instance of that configurator type.
        /// </summary>
        private static XmlSerializer ser = new XmlSerializer(typeof(T));

        protected override void SerializeConfig(T configuration, Stream stream)
        {
            ser.Serialize(stream, configuration);
        }

        protected override T DeserializeConfig(Stream stream)
        {
            return (T)ser.Deserialize(stream);
        }

        #endregion
    }

    public abstract class BasicBSConfigurator<T> : BasicConfigurator<T> where T : BoostConfig, new()
    {
        protected BasicBSConfigurator()
            : this(null)
        {
        }

        protected BasicBSConfigurator(IManager manager)
            : base(manager)
        {
        }

        #region Bindings

        protected override void SerializeConfig(T configuration, Stream stream)
        {
            configuration.Serialize(stream);
        }

        protected override T DeserializeConfig(Stream stream)
        {
            return BoostConfig.Deserialize<T>(stream);
        }

        #endregion
    }

    public class ServiceTable : DataTable
    {
        /// <summary>
        /// The ID column returned by Columns.Add becomes the primary key, which Rows.Find in
        /// FindService relies on.
        /// </summary>
        public ServiceTable()
        {
            BeginInit();

            PrimaryKey = new DataColumn[] {
				Columns.Add("ID", typeof(String))
			};
            Columns.Add("Name", typeof(String));
            Columns.Add("Object", typeof(IObjectInfo));

            EndInit();
        }

        /// <summary>
        /// Rebuilds the table from objs. With allowEmpty, a placeholder row with ID "" comes first.
        /// Any object whose uid starts with a non-empty exceptUID is skipped, so exceptUID "cam1"
        /// drops both "cam1" and "cam10". BeginLoadData suspends constraint checks until
        /// EndLoadData, which throws if two rows share an ID.
        /// </summary>
        public void SetServices(IEnumerable<IObjectInfo> objs, bool allowEmpty, string exceptUID)
        {
            BeginLoadData();

            Rows.Clear();

            if (allowEmpty)
            {
                Rows.Add(new object[] { "", "", null });
            }

            foreach (IObjectInfo obj in objs)
            {
                if (exceptUID != "" && obj.uid.StartsWith(exceptUID))
                    continue;

                Rows.Add(new object[] { obj.uid, obj.name, obj });
            }

            EndLoadData();
        }

        /// <summary>
        /// Returns null both for an unknown uid and for the empty placeholder row, so callers
        /// cannot tell the two apart.
        /// </summary>
        public IObjectInfo FindService(string uid)
        {
            DataRow row = Rows.Find(uid);

            if (row == null || row["ID"].Equals(""))
                return null;

            return (IObjectInfo)row["Object"];
        }
    }
}
