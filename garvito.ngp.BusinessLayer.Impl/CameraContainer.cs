/*
 * Handles the removal of cameras from the host. Before a camera is disposed and dropped from the
 * container, everything tied to it is detached: archive bindings, detectors, text-source links,
 * decoders and encoders, its channel on an IP server, and its automatic rules. A plain Remove
 * always goes through CommonRemove with saving switched on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class CameraContainer : TypedContainer<ICamera>
	{
		private readonly Host _host;

		public CameraContainer(Host host)
		{
			_host = host;
		}

		public void CommonRemove(string name, bool doSave)
		{
			Log.Info("Remove {0}, {1}", name, doSave);
			var camera = Lookup(name) as Camera;
			if (camera == null) return;
			foreach (IArchive archive in camera.Archives.ToList())
			{
				var bindings = (from bnd in archive.GetAllBindings()
								where bnd.OriginAccessPoints.Contains(camera.Name)
								select bnd).ToList();

				foreach (var bnd in bindings)
				{
					archive.RemoveBinding(bnd);
				}
			}

			foreach (var detector in camera.Detectors)
			{
				camera.Detectors.Delete(detector);
			}

			// Each linked text source is checked against every host text event source whose name
			// appears in its live address. Those sources lose any link whose source is that text
			// source's consumer. The host list is copied first, so the walk runs over a snapshot.
			camera.LinkedTextSources.ForEach(ts =>
				{
					new List<ITextEventSource>(_host.TextEventSources).ForEach(tes =>
						{
							if (ts.LiveAddress.Contains(tes.Name))
							{
								var provider = tes as TextEventSource;
								if (provider != null)
								{
									provider.Unit.Value.Links.RemoveAll(l => l.Source == ts.Consumer);
								}
							}
						});
				});

			var ipDeviceService = (IpDeviceServiceProvider)_host.IpDevices;

			ipDeviceService.DeleteDecoders(camera.Name, "Video");
			ipDeviceService.DeleteVideoEncoders(camera.Name);

			var ipDevice = (IpDevice)camera.IpDevice;
			if (doSave && ipDevice.IsIpServer)
			{
				// The channel key is the next-to-last colon-separated part of the camera name, so
				// "srv:3:0" gives "3". That key is removed from the unit's video, microphone and
				// telemetry lists before the unit is marked dirty and saved.
				var components = camera.Name.Split(':');
				var channel = components[components.Length - 2];
				ipDevice.Unit.Value.VideoChannels.Remove(channel);
				ipDevice.Unit.Value.Microphones.Remove(channel);
				ipDevice.Unit.Value.Telemetries.Remove(channel);
				ipDevice.Unit.Value.SetDirty();
				ipDevice.Unit.Value.Save();
			}

			// Failures while clearing rules are only logged, so the camera is still disposed and
			// removed from the container.
			try
			{
				var zone = camera.Zone as Zone;
				if (zone != null)
				{
					zone.AutoRules.RemoveAllRules();
				}

				var rays = camera.Equipment.IoDeviceChannels.SelectMany(io => io.Rays).ToList();

				_host.RulesPersistenceHelper.RemoveRulesForGroup(new List<IAutomaticRulesTrigger>(rays));
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			camera.Dispose();
			base.Remove(name);
		}


		public override void Remove(string name)
		{
			CommonRemove(name, true);
		}
	}
}
