/*
 * Text-event media source tied to a parent TextEventSource. It is registered under the parent's
 * host and name with the application/textEvent media type, and it exposes the consumer given at
 * creation.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class TextSource : MediaSourceImpl, ITextSource, IMediaSource, IMediaArchive
	{
		private readonly string _consumer;
		private readonly TextEventSource _parentComponent;

		/// <summary>
		/// The parent's Host is cast with 'as', so a host of another type reaches the base as null.
		/// </summary>
		public TextSource(TextEventSource parentComponent, string liveAddress, string consumer)
			: base((parentComponent.Host as Host), parentComponent.Name, liveAddress, "application/textEvent")
		{
			_parentComponent = parentComponent;
			_consumer = consumer;
		}

		public string Consumer
		{
			get
			{
				return _consumer;
			}
		}

		public IDeviceComponent ParentComponent
		{
			get
			{
				return _parentComponent;
			}
		}
	}
}
