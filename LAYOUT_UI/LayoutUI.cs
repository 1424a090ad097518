using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using ConfiguratorInterface;
using LAYOUT_CONFIGURATOR;

using garvito.ngp.Common;

using _infraManager = garvito.ru.InfraServer;
using _New = garvito.ru.InfraServer._New;

namespace LAYOUT_UI
{
	// The layout's configuration classes stand in 027 too (LAYOUT_CONFIGURATOR, the same XML): the build uses 027's.
#if false
	public class ConfigDictionary : Dictionary<string, string>, System.Xml.Serialization.IXmlSerializable
	{
		#region IXmlSerializable Members
		public System.Xml.Schema.XmlSchema GetSchema() { return null; }

		public void ReadXml(System.Xml.XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			} 
			reader.ReadStartElement();
			while ( reader.NodeType == System.Xml.XmlNodeType.Element && reader.Name == "object")
			{
				reader.Read();
				string key = (string) reader.ReadElementContentAsString();
				string value = (string) reader.ReadElementContentAsString();
				reader.ReadEndElement();
				this.Add(key, value);
			}
			reader.ReadEndElement();		
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			foreach(string name in this.Keys)
			{
				writer.WriteStartElement("object");
				writer.WriteStartElement("name");
				writer.WriteString(name);
				writer.WriteEndElement();
				writer.WriteStartElement("config");
				writer.WriteString(this[name]);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		 }
		 #endregion
	}

	[XmlRoot("configuration")]
	public class LayoutUserConfig
	{
		[XmlElement("user")] public string user;
	}

	[XmlRoot("configuration")]
	public class LayoutConfig
	{
		[XmlElement("objects")] public ConfigDictionary configDictionary;

		public LayoutConfig()
		{
			configDictionary = new ConfigDictionary();
		}
	}
#endif

	public class LayoutUI : IUserObject, ILayout
	{
		// Загрузка текущей конфигурации
		static XmlSerializer xml = new XmlSerializer(typeof(LayoutConfig));
		// Загрузка конфигурации пользователя
		static XmlSerializer xmlUser = new XmlSerializer(typeof(LayoutUserConfig));

		IManager manager;
		// Ассоциативный массив локальных имен дочерних объектов
		Dictionary<string, IUserObject> objectMap;
		LayoutConfig configuration = new LayoutConfig();

		bool bShown;
		string roleName;
		string userName;
		string myName;

		bool isAdminMode;
		bool isInited;

		private string layoutName;

		public LayoutUI(IManager mgr, Stream stream, string UID)
		{
			manager = mgr;

			layoutName = mgr.GetFriendlyName(UID, true);

			roleName = CorbaHelpers.GetObjectOwnerFromUID(UID);
			myName = CorbaHelpers.GetLocalName(UID);

			// Загрузка доступных в виде каталогов дочерних UI-объектов
			objectMap = new Dictionary<string, IUserObject>();

			configuration = (LayoutConfig)xml.Deserialize(stream);
			
			string objectsRoot = "roles/" + roleName + "/";

			foreach(string objectLocalName in configuration.configDictionary.Keys)
			{
				IUserObject theObject = manager.CreateUserObject(objectsRoot + objectLocalName);
				if(theObject != null)
					objectMap.Add(objectLocalName, theObject);
			}

			_guiManager = new Robust<_infraManager.GuiManager>(
				delegate() { // acquire handler
					var sdb = ((IClientHelper)manager).RootContainer.FindExternalObject(
							@"SharedDatabaseManagement/Manager"
							) as _infraManager.SharedDatabaseManager;

					return sdb.GetGuiManager();
			});
		}

		private Robust<_infraManager.GuiManager> _guiManager;

		#region ILayout methods
		public void Init(ILayout layout, Stream layoutConfig, Stream userConfig)
		{
			isInited = true;
			isAdminMode = false;
			try{
				LayoutUserConfig userConfiguration = (LayoutUserConfig )xmlUser.Deserialize(userConfig);
				userName = userConfiguration.user;
			}
			catch(Exception)
			{
				userName = Environment.UserName;
			}

		}

		public void InitAdmin(ILayout layout, Stream layoutConfig)
		{
			isInited = true;
			isAdminMode = true;
		}

		public void SaveUserConfiguration(Stream userConfig)
		{
		}

		public void SaveLayoutConfiguration(Stream layoutConfig)
		{
			LayoutConfig newConfig = new LayoutConfig();

			if(!isInited || !isAdminMode)
				throw new Exception("Not initialized with 'InitAdmin'");

			foreach(KeyValuePair<string, IUserObject> childPair in objectMap)
			{
				using(MemoryStream memStream = new MemoryStream())
				{
					childPair.Value.SaveLayoutConfiguration(memStream);
					newConfig.configDictionary.Add(childPair.Key, System.Convert.ToBase64String(memStream.ToArray()));
				}
			}
			xml.Serialize(layoutConfig, newConfig);
		}
		#endregion

		#region IUserObject methods
		public IUserObject GetUserObject(string uid)
		{
			string[] pathElements = uid.Split('/');
			if(objectMap.ContainsKey(pathElements[pathElements.Length - 1]))
				return objectMap[pathElements[pathElements.Length - 1]];
			else
				return null;
		}

		public void Dispose()
		{
            HideForm();
			foreach(var child in objectMap.Values)
				child.Dispose();
			if(theLayoutForm != null)
			{
				theLayoutForm.Dispose();
				theLayoutForm = null;
			}
		}
		#endregion

		Form theLayoutForm;

		public void ShowForm(Form parent)
		{
			if(!isInited)
				throw new Exception("Not initialized! Call 'Init' or 'InitAdmin' first");
			
			if(bShown)
				return;
			bShown = true;
			
			if(theLayoutForm == null)
			{
				theLayoutForm = new Form();
				theLayoutForm.Icon = Properties.Resources.INFRA_LAYOUT;
				theLayoutForm.Text = layoutName;
				theLayoutForm.Size = Size.Empty;
				theLayoutForm.ShowInTaskbar = true;
				
				theLayoutForm.StartPosition = FormStartPosition.Manual;
				theLayoutForm.Left = 10000;
				theLayoutForm.Top = 10000;
				theLayoutForm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				theLayoutForm.Enabled = false;
				theLayoutForm.Opacity = 0;
			}

			theLayoutForm.Show();

			foreach(KeyValuePair<string, IUserObject> childPair in objectMap)
			{
				using(MemoryStream memStream = new MemoryStream(Convert.FromBase64String(configuration.configDictionary[childPair.Key])))
				{
					if(isAdminMode)
						childPair.Value.InitAdmin(this, memStream);
					else using(MemoryStream userStream = new MemoryStream(LoadUserConfiguration(childPair.Key)))
						childPair.Value.Init(this, memStream, userStream);
				}
			}

			foreach(var child in objectMap.Values)
			{
				child.ShowForm(theLayoutForm);
			}

			
		}

        public void HideForm()
        {
			if(!bShown)
				return;
			bShown = false;

			if(isAdminMode)
			{
				foreach(var child in objectMap.Values)
					child.HideForm();
			}
			else foreach(KeyValuePair<string, IUserObject> childPair in objectMap)
			{
				using(MemoryStream memStream = new MemoryStream())
				{
					childPair.Value.SaveUserConfiguration(memStream);
					SaveUserConfiguration(childPair.Key, memStream.ToArray());
					childPair.Value.HideForm();
				}
			}

			theLayoutForm.Hide();
        }

		private byte[] LoadUserConfiguration(string objectLocalName)
		{
			// No user configuration is kept (SaveUserConfiguration stores none): an empty one.
			var mainconfig = new _infraManager._New.SMainConfig();
			return mainconfig.Data ?? new byte[0];
		}

		private void SaveUserConfiguration(string objectLocalName, byte[] config)
		{
		}

		public string CurrentUser
		{
			get { return isAdminMode ? null : userName; }
		}
	}

	// Класс фабрики объекта UI
	[UiObjectFactory(ObjectTypeName = "LAYOUT")]
	public class LayoutUIFactory : IUserObjectFactory
	{
		public IUserObject CreateUserObject(IManager mgr, Stream stream, String uid)
		{
			return new LayoutUI(mgr, stream, uid);
		}
	}
}
