/*
 * Describes how items are drawn. A Visualisation keeps a default form plus forms keyed by event
 * name, and VisualisationInfo groups the icon and polyline visualisations.
 * ComponentWithDisplayName supplies the name and display-name members of IFriendlyNamedComponent,
 * with no-op disposal and a change event that keeps no handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	public class VisualisationInfo
	{
		public IEnumerable<Visualisation<IIconVisualisation>> AsIcon { get; private set; }
		public IEnumerable<Visualisation<PolylineVisualisation>> AsPolyline { get; private set; }

		public VisualisationInfo(IEnumerable<Visualisation<IIconVisualisation>> icon,
		                         IEnumerable<Visualisation<PolylineVisualisation>> polyline)
		{
			AsIcon = icon;
			AsPolyline = polyline;
		}
	}

	public class ComponentWithDisplayName : IFriendlyNamedComponent
	{
		public ComponentWithDisplayName(string name, string displayName)
		{
			Name = name;
			// A null display name falls back to the name, so DisplayName is null only when both
			// are null.
			DisplayName = displayName ?? name;
		}

		public string Name { get; }
		public string DisplayName { get; }

		public string DisplayId
		{
			get { return String.Empty; }
		}

		public System.ComponentModel.ISite Site { get; set; }
		public event EventHandler Disposed;
		public void Dispose() { }

		#pragma warning disable 0067
		/// <summary>
		/// Handlers are discarded on add, so subscribers to DisplayNameChanged are never called.
		/// </summary>
		public event EventHandler DisplayNameChanged
		{
			add {}
			remove {}
		}
	}

	public class Visualisation<T> : ComponentWithDisplayName
	{
		public T Default { get; private set; }
		public string Type { get; }

		public Dictionary<string, T> Events { get; } = new Dictionary<string, T>();

		public Visualisation(string name, string displayName, string type) : base(name, displayName)
		{
			Type = type;
		}

		/// <summary>
		/// A null or empty name replaces the default form, so the last such call wins. For a named
		/// event the first form added is kept, and later calls with the same name are ignored.
		/// </summary>
		public void Add(string name, T eventForm)
		{
			if (String.IsNullOrEmpty(name))
			{
				Default = eventForm;
				return;
			}

			if (!Events.ContainsKey(name))
			{
				Events.Add(name, eventForm);
			}
		}

		public bool IsEmpty
		{
			// True only when no default form has been set and no named forms have been added.
			get { return (Default == null) && !Events.Any(); }
		}
	}

	public class PolylineVisualisation
	{
		public int Width { get; }
		public Color Color { get; }
		public EPolylineStyles Style { get; }

		public Color FillColor { get; }
		public EPolylineStyles FillStyle { get; }

		/// <summary>
		/// Leaves FillColor as Color.Empty and FillStyle at the enum's zero value, since neither is
		/// assigned here.
		/// </summary>
		public PolylineVisualisation(int width, Color color,
									 EPolylineStyles style = EPolylineStyles.Solid)
		{
			Width = width;
			Color = color;
			Style = style;
		}

		public PolylineVisualisation(int width, Color color, EPolylineStyles style, Color fillColor,
									 EPolylineStyles fillStyle) : this(width, color, style)
		{
			FillColor = fillColor;
			FillStyle = fillStyle;
		}
	}
}
