/*
 * Declares a configuration entity tree. IApplications grants and revokes users and exposes its
 * IApplicationConfig items, each of which points back to its parent set and lists IUIObjectConfig
 * items. Each IUIObjectConfig points back to its parent application, loads and saves through
 * streams split into a common part and user parts, and raises ConfigChanged.
 */
using System;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer
{
	#region Entity
	public interface IApplicationConfig : INamedComponent
	{
		IApplications ParentApplicationSet { get; }

		ITypedServiceProvider<IUIObjectConfig> UIObjects { get; }

		void Save();
		void Update();
	}
	#endregion

	#region Entity
	public interface IUIObjectConfig : INamedComponent
	{
		IApplicationConfig ParentApplication { get; }

		/// <summary>
		/// This overload takes both parts at once, while the other loaders read one part each, with
		/// the user part read for either the current user or a named user.
		/// </summary>
		void LoadConfig(System.IO.Stream commonPart, System.IO.Stream usersPart);
		void LoadCommonConfig(System.IO.Stream stream);
		void LoadCurrentUserConfig(System.IO.Stream stream);
		void LoadUserConfig(string username, System.IO.Stream stream);

		void SaveConfig(System.IO.Stream commonPart, System.IO.Stream usersPart);
		void SaveCommonConfig(System.IO.Stream stream);
		void SaveCurrentUserConfig(System.IO.Stream stream);
		void SaveUserConfig(string username, System.IO.Stream stream);

		event EventHandler ConfigChanged;
	}
	#endregion

	#region Entity
	public interface IApplications : INamedComponent
	{
		void GrantToUser(string userName);
		void RevokeFromUser(string userName);
		string[] Users { get; }
		ITypedServiceProvider<IApplicationConfig> ApplicationSet { get; }
	}
	#endregion
}
