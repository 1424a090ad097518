/*
 * Holds text event sources by name. Removing one first unhooks each stream from the camera named
 * by its consumer, drops the stream's live address from that camera's archive bindings and saves
 * each archive, then disposes the source. Names not resolving to a TextEventSource are left
 * untouched.
 */
using System;

using garvito.ngp.Common;
using garvito.ngp.BusinessLayer.Archive;


namespace garvito.ngp.BusinessLayer.Impl
{
	internal class TextEventSourceContainer: TypedContainer<ITextEventSource>
	{
		Host _host;

		public TextEventSourceContainer(Host host)
		{
			_host = host;
		}

		public override void Remove(String name)
		{
			var tes = Lookup(name) as TextEventSource;
			if (tes != null)
			{
				tes.Streams.ForEach(s =>
					{
						var camera = _host.Cameras.Lookup(s.Consumer);
						if (camera != null)
						{
							camera.LinkedTextSources.Remove(s);
							foreach (IArchive archive in camera.Archives)
							{
								var bindings = archive.GetBindings<IArchiveBinding>(camera.Name);
								foreach (var binding in bindings)
								{
									binding.RemoveChannel(s.LiveAddress);
								}
								archive.Save();
							}
						}
					});
				tes.Dispose();
				base.Remove(name);
			}
		}
	}
}
