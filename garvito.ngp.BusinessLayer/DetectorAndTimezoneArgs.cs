/*
 * Defines two sealed argument types that extend GuiActionArgs by passing an id and a data string
 * to its constructor and adding read-only targets. DetectorArgs names a camera, a detector engine
 * and a unit number, and TimezoneArgs names a camera and a timezone Guid. Every added field is
 * readonly and is set only in the constructors.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Аргументы события
	/// выполняет действия над детектором или зонной логикой 
	/// </summary>
	public sealed class DetectorArgs : GuiActionArgs
	{
		readonly string _camera;
		readonly string _detectorEngine;
		/// <summary>
		/// The unit number is a plain int with no range check, so any value, negative ones
		/// included, is kept as passed.
		/// </summary>
		readonly int _detectorUnit;

		public DetectorArgs(Guid id, string data, string camera, string engine, int unit)
			: base(id, data)
		{
			_camera = camera;
			_detectorEngine = engine;
			_detectorUnit = unit;
		}

		public string Camera { get { return _camera; } }
		public string DetectorEngine { get { return _detectorEngine; } }
		public int DetectorUnit { get { return _detectorUnit; } }
	}

	/// <summary>
	/// Аргументы события 
	/// выполняет действия над камерой
	/// </summary>
	public sealed class TimezoneArgs : GuiActionArgs
	{
		readonly string _camera;
		readonly Guid _timezone;

		public TimezoneArgs(Guid id, string data, string camera, Guid timezone)
			: base(id, data)
		{
			_camera = camera;
			_timezone = timezone;
		}

		public string Camera { get { return _camera; } }
		public Guid Timezone { get { return _timezone; } }
	}
}
