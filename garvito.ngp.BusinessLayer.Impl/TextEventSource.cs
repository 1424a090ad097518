/*
 * Represents a device's text event source as a list of text streams. Each stream is a TextSource
 * tied to a consumer, and cameras are looked up by that consumer. The constructor builds the
 * streams from trading offers. After that, actualizeSourceState keeps them in step with the unit's
 * links whenever the IP device's configuration changes: it attaches new streams to cameras and
 * detaches removed ones, all under _lockStreams. Once the unit is acquired, serial port changes on
 * the host are pushed into the unit. RequestRemoteSettings checks the unit, then either reports
 * failure at once or hands the request to RemoteSettingsHelper.
 */
using System;
using System.Collections.Generic;

using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ngp.BusinessLayer.Impl.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;


namespace garvito.ngp.BusinessLayer.Impl
{
	internal class TextEventSource: EquipmentEventComponent<TextEventSourceUnit>, ITextEventSource
	{
		/// <summary>
		/// Kept so that CollectComponentUnits and RequestRemoteSettings can reach the owning device
		/// and its unit.
		/// </summary>
		private readonly IpDevice _ipDevice;
		private ObservableList<ITextSource> _streams;
		/// <summary>
		/// Guards both the membership sync in actualizeSourceState and reads of Streams.
		/// </summary>
		private Object _lockStreams = new Object();

		public TextEventSource(
			IpDevice ipDevice, 
			string origin,
			string friendlyName,
			IEnumerable<omg.org.CosTrading.Offer> streamsOffers,
			garvito.ngp.Common.Lazy<TextEventSourceUnit> tesUnit):
			base(ipDevice, origin, string.Empty, friendlyName, tesUnit)
		{
			_ipDevice = ipDevice;

			_streams = new ObservableList<ITextSource>();

			// создает и добавляет в список TextSource при загрузке TextEventSource
			foreach (omg.org.CosTrading.Offer offer in streamsOffers)
			{
				// Each offer supplies the access point and the consumer; a property value that is
				// not a string becomes null because of the as String cast.
				_streams.Add(
					new TextSource(this,
						Trading.GetPropertyValue(offer, "access_point") as String,
						Trading.GetPropertyValue(offer, "consumer") as String));

			}

			ipDevice.ConfigurationChanged += actualizeSourceState;

			// Subscribing first and then calling unitAcquired directly when IsAcquired is already
			// true covers a unit acquired before this object was built as well as one acquired
			// later.
			Unit.Acquired += unitAcquired;
            if (Unit.IsAcquired)
            {
                unitAcquired();
            }
		}


        void unitAcquired(object sender, EventArgs e)
        {
            unitAcquired();
        }


        void unitAcquired()
        {
			HostImpl.SerialPortsChanged += onSerialPortsChanged;
		}

		/// <summary>
		/// Pushes the host's current serial port list into the unit each time the host reports a
		/// change.
		/// </summary>
		private void onSerialPortsChanged(object sender, EventArgs args)
		{
			Unit.Value.UpdateSerialPorts(HostImpl.SerialPorts);
		}

		// проверяет зависимости (отслеживает удаление камер)
		// следит за изменением подключенных камер
		void actualizeSourceState(object sender, EventArgs e)
		{
			lock (_lockStreams)
			{
                // First pass: each link whose Source has no stream with the same Consumer gets a
                // new stream whose access point joins the unit uid and the link Id, e.g. uid u1
                // and Id 3 give u1:3.
                Unit.Value.Links.ForEach(l =>
                    {
						if (!_streams.Exists(s => s.Consumer == l.Source))
						{
							TextSource newTextSource = new TextSource(this,
								String.Format("{0}:{1}", ((BaseUnit)Unit.Value).GetUid(), l.Id), 
								l.Source);

                            _streams.Add(newTextSource);

							var camera = this.Host.Cameras.Lookup(newTextSource.Consumer);
							// Replace swaps out a linked source with the same consumer and the
							// same parent component name; only when nothing matched is the new
							// stream added to the camera.
							if (camera != null && !camera.LinkedTextSources.Replace(newTextSource, t => (t.Consumer == newTextSource.Consumer) && (t.ParentComponent.Name == newTextSource.ParentComponent.Name)))
							{
								camera.LinkedTextSources.Add(newTextSource);
							}
						}
                    });

				// Second pass: streams whose Consumer no longer appears as any link's Source are
				// detached from their camera, when one is found, and removed from the list.
				_streams.FindAll(s => !Unit.Value.Links.Exists(l => l.Source == s.Consumer)).
                ForEach(s => 
                {
                    var camera = Host.Cameras.Lookup(s.Consumer);
                    if (camera != null)
                    {
                        camera.LinkedTextSources.Remove(s);
                    }
                    _streams.Remove(s);
                });
			}
		}

		public ObservableList<ITextSource> Streams
		{
			get
			{
				lock (_lockStreams)
				{
					return _streams;
				}
			}
		}

		/// <summary>
		/// Adds the IP device's own unit to the chain and returns the same list.
		/// </summary>
		protected override List<Drarerex.Ngp.BusinessLayer.Configuration.IUnit> CollectComponentUnits(List<Drarerex.Ngp.BusinessLayer.Configuration.IUnit> listToChain)
		{
			listToChain.Add(_ipDevice.Unit.Value);
			return listToChain;
		}

		protected override void OnDisposing()
		{
			Unit.Acquired -= unitAcquired;
			this.ServiceComponent.ConfigurationChanged -= actualizeSourceState;

            if (Unit.IsAcquired)
            {
				HostImpl.SerialPortsChanged -= onSerialPortsChanged;

				Unit.Value.Loaded -= actualizeSourceState;
				Unit.Value.Saved -= actualizeSourceState;
			}
			base.OnDisposing();
		}

		/// <summary>
		/// A missing or disabled unit reports rsComponentDoesNotExist through the completed event
		/// synchronously and stops. Otherwise the request id is textEventSource: plus the unit Id,
		/// and the helper receives the handlers subscribed at the moment of the call.
		/// </summary>
		public void RequestRemoteSettings()
		{
			var unit = Unit.Value;
			if (unit == null)
			{
				Log.Error("RequestRemoteSettings failed - unit doesn't exist");
				notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.rsComponentDoesNotExist);
				return;
			}

			if (!unit.Enabled)
			{
				Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
				notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.rsComponentDoesNotExist);
				return;
			}

			var settingId = String.Format("textEventSource:{0}", unit.Id);
			RemoteSettingsHelper.RequestRemoteSettings(
				settingId, 
				this, 
				_ipDevice, 
				unit, 
				RequestRemoteSettingsCompleted);
		}

		public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;

		private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result)
		{
			var handler = RequestRemoteSettingsCompleted;
			if (handler != null)
			{
				handler(this, new RequestRemoteSettingsCompletedEventArg(result));
			}
		}

		public override string DisplayId
		{
			get
			{
				return ServiceComponent.DisplayId;
			}
		}
	}
}
