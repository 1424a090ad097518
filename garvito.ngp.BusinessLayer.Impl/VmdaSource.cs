/*
 * Describes a motion-analysis source. Its live address also serves as its name, and its origin is
 * always empty, so OriginalAccessPoint returns an empty string. The type and the parent detector
 * are fixed at construction.
 */
using System;
using garvito.ru;
using garvito.ngp.Common;


using garvito.ngp.Component;
using garvito.ngp.Common.Logging;
using garvito.ngp.mmss.Monitor;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class VmdaSource : MediaSourceImpl, IVmdaSource
	{
		public System.ComponentModel.ISite Site { get; set; }
		public event EventHandler Disposed;
		public void Dispose() { if (Disposed != null) Disposed(this, EventArgs.Empty); }
		private VmdaSourceType _type;
		private readonly string _parentDetector;

		/// <summary>
		/// <see cref="IVmdaSourceDescriptor.SupplierServiceName"/>
		/// </summary>
		public string SupplierServiceName
		{
			// The supplier service is the federal application part of the name, parsed as an
			// ObjectName.
			get { return ObjectName.Parse(Name).FederalApplicationName; }
		}

		/// <summary>
		/// <see cref="IVmdaSourceDescriptor.Name"/>
		/// </summary>
		public override String Name
		{
			get { return LiveAddress; }
		}

		public VmdaSourceType Type
		{
			get { return _type; }
		}

		public string ParentDetector
		{
			get { return _parentDetector; }
		}

        /// <summary>
        /// mimetype becomes the base media type, so it takes part in Equals.
        /// </summary>
        public VmdaSource(Host host, VmdaSourceType type, string sourceEndpoint,
                          string mimetype, string parentDetector)
			: base(host, String.Empty, sourceEndpoint, mimetype)
		{
			_type = type;
            _parentDetector = parentDetector;
		}
	}
}
