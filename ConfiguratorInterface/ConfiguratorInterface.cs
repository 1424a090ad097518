/*
 * Holds the argument of the configuration-changed event and two class attributes that tie
 * configurator and UI object classes to a service object type name. Both attributes allow several
 * instances on one class, so one implementation can serve several object types. The parameterless
 * form leaves ObjectTypeName null unless it is given as a named argument. FallbackConfigurator
 * shows the use of the event argument: it is raised with true on the first edit and with false
 * after load, save or reset.
 */
using System;
using System.Windows.Forms;
using NGP.Components.ExecutionManager;
using NGP.Components.Discovery;
using garvito.ngp.Common;
using garvito.ru.InfraServer;

namespace ConfiguratorInterface
{
	/// <summary>
	/// Event argument class for NGP V4.6
	/// <remarks>
	/// The class forBoolean value of IsChanged, which is used by user control to set 
	/// it configuration changed or not. 
	/// </remarks>
	/// </summary>
	public class ConfigChangedEventArgs
	{
		private bool isChanged;
		/// <summary>
		/// The flag is fixed at construction; IsChanged is read-only.
		/// </summary>
		public ConfigChangedEventArgs(bool configChanged)
		{
			// true means the edited content differs from what was last loaded or saved.
			isChanged = configChanged;
		}
		public bool IsChanged
		{
			get { return isChanged; }
		}
	}

	/// <summary>
	/// When applied to a service configurator class denotes an <c>IConfiguratorFactory</c> implementation,
	/// which shall be used for the service objects of the specified type.
	/// </summary>
	/// <remarks>At least one of the attributes shall be given for service configurator implementation to have any effect.</remarks>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class ConfiguratorFactoryAttribute : Attribute
	{
		/// <summary>
		/// Service object type name.
		/// </summary>
		string objectTypeName;
		/// <summary>
		/// Service object type name.
		/// </summary>
		public string ObjectTypeName
		{
			// The setter permits the named-argument form, e.g. [ConfiguratorFactory(ObjectTypeName
			// = ...)], together with the parameterless constructor.
			set { objectTypeName = value; }
			get { return objectTypeName; }
		}
		
		/// <summary>
		/// Creates an attribute object with specified name for service objects.
		/// </summary>
		/// <param name="objectTypeName">Full service object type name, e.g. <c>garvito.ru/DBSource/DbAlert:1.0</c></param>
		public ConfiguratorFactoryAttribute(string objectTypeName) { this.objectTypeName = objectTypeName; }

		/// <summary>
		/// Creates an attribute object for service objects.
		/// </summary>
		public ConfiguratorFactoryAttribute() { }
	}

	/// <summary>
	/// When applied to a service UI object class denotes an <c>IUiObjectFactory</c> implementation,
	/// which shall be used for the service objects of the specified type.
	/// </summary>
	/// <remarks>At least one of the attributes shall be given for service UI object implementation to have any effect.</remarks>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class UiObjectFactoryAttribute : Attribute
	{
		/// <summary>
		/// Service object type name.
		/// </summary>
		string objectTypeName;
		/// <summary>
		/// Service object type name.
		/// </summary>
		public string ObjectTypeName
		{
			// As with ConfiguratorFactoryAttribute, the setter lets the type name be given as a
			// named argument.
			set { objectTypeName = value; }
			get { return objectTypeName; }
		}
		
		/// <summary>
		/// Creates an attribute object with specified name for service objects.
		/// </summary>
		/// <param name="objectTypeName">Full service object type name, e.g. <c>garvito.ru/DBSource/DbAlert:1.0</c></param>
		public UiObjectFactoryAttribute(string objectTypeName) { this.objectTypeName = objectTypeName; }

		/// <summary>
		/// Creates an attribute object for service objects.
		/// </summary>
		public UiObjectFactoryAttribute() { }
	}
}
