/*
 * Sealed event data holding one application component and a sequence of components for a
 * configuration change, both set at construction and exposed only through getters.
 */
using System;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	public sealed class ConfigurationChangedEventArgs : EventArgs
	{
		private INamedComponent _application;

		public INamedComponent Application
		{
			get { return _application; }
		}

		private IEnumerable<INamedComponent> _components;

		public IEnumerable<INamedComponent> Components
		{
			get { return _components; }
		}

		public ConfigurationChangedEventArgs(INamedComponent application, IEnumerable<INamedComponent> components)
			:
			base()
		{
			this._application = application;
			// The sequence is kept by reference as given, so a lazy sequence is evaluated again on
			// every enumeration of Components.
			this._components = components;
		}
	}
}
