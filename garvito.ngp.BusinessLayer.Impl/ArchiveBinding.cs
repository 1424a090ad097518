/*
 * Binds one camera to one archive through a list of media proxies: one for the archive video
 * channel, one for each microphone, and one for each VMDA source on the archive and display
 * channels. Each SingleProxy derives its own proxy access point, looks up a StorageSource trading
 * offer and opens a state control client on it; those clients share one notification consumer and
 * report changes through UpdateCurrentState, which raises StateChanged. Save writes each proxy's
 * config to the host's config repository and attaches the proxy to the archive. Load reads
 * framerate, buffering and permanent-write back from the offers. _lock guards the settings and the
 * proxy clients.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
  /// <summary>
  /// Edited settings (framerate, buffering, permanent write) stay in memory and set IsModified
  /// until Save pushes them to the host; Load replaces them with values read from trading offers.
  /// </summary>
  class ArchiveBinding : IArchiveBinding, IDisposable, IPersistent
  {
    Camera _camera;
    Archive _archive;
    Host _cameraHost;
    /// <summary>
    /// Shared by every proxy's state control client; created in the constructor and released in
    /// Dispose.
    /// </summary>
    CommonNotification.ActiveConsumer _consumer;

    /// <summary>
    /// Built from the archive name; Save uses it to turn each proxy's source name into a name
    /// relative to the archive.
    /// </summary>
    RelativeNamesConverter _cvt;
    uint  _maxFramerate = 0;
    bool  _permWrite = false;
    /// <summary>
    /// Remembered so that Load can apply forcing again after proxies have been given new state
    /// control clients.
    /// </summary>
    bool  _isForcedWrite;

    public List<SingleProxy> Proxies { get { return _proxies; } }
    /// <summary>
    /// The constructor adds the archive video channel proxy first, so _proxies[0] is always that
    /// channel; GrabberChannel and GetCurrentState rely on this.
    /// </summary>
    List<SingleProxy>          _proxies = new List<SingleProxy>();
    object                     _lock = new object();

    public event EventHandler<ArchiveStateEventArgs> StateChanged;
    /// <summary>
    /// GetCurrentState returns only Recording or OffLine, so the first UpdateCurrentState call
    /// always differs from this Stopped value and counts as a change.
    /// </summary>
    ArchiveState _lastState = ArchiveState.Stopped;

    public ArchiveBinding(Host cameraHost, Camera camera, Archive archive)
    {
      _camera = camera;
      _archive = archive;
      _cameraHost = cameraHost;
      string thisHost = _cameraHost.Name;
      string archiveName = _archive.Name;

      _cvt = new RelativeNamesConverter(archiveName);
      _consumer = new CommonNotification.ActiveConsumer();
      // The consumer subscribes at the archive's object name with its access point replaced by
      // "EventSupplier".
      _consumer.Run(this._cameraHost.AdminHelper.RootContainer, (ObjectName.Parse(_archive.Name).ReplaceAccessPoint("EventSupplier")).ToString());
      _proxies.Add(new SingleProxy(_camera.ArchiveVideoChannel.Name, thisHost, archiveName, _consumer, _cameraHost));

      foreach (IMicrophone a in camera.Equipment.Microphones)
      {
          SingleProxy b = new SingleProxy(a.Name, thisHost, archiveName, _consumer, _cameraHost);
          _proxies.Add(b);
      }

      foreach (IVmdaSource a in _camera.ArchiveVideoChannel.VmdaSources)
      {
        SingleProxy p = new SingleProxy(a.Name, thisHost, archiveName, _consumer, _cameraHost);
        _proxies.Add(p);
      }

      foreach (IVmdaSource a in _camera.DisplayVideoChannel.VmdaSources)
      {
        SingleProxy p = new SingleProxy(a.Name, thisHost, archiveName, _consumer, _cameraHost);
        _proxies.Add(p);
      }

      // Subscribes only after all proxies exist; a proxy whose offer lookup failed has no client
      // yet and is subscribed later in Load, once Update creates one.
      foreach (SingleProxy p in _proxies)
      {
        if (p.ScClient != null)
        {
          p.ScClient.StateChanged += _scClient_StateChanged;
        }
      }
    }

    #region IArchiveBinding Members

    public Archive Archive { get { return _archive; } }

    [Localization.LocalizedCategory("Category_ObjectSettings")]
    [Localization.LocalizedDescription("ArchiveBinding_FramerateDescription")]
    [Localization.LocalizedDisplayName("ArchiveBinding_Framerate")]
    public uint MaximumFramerate
    {
      get { return _maxFramerate; }
      // IsModified is raised only on a real change, so assigning the same value leaves the binding
      // unmodified.
      set { if (_maxFramerate != value) { _maxFramerate = value; IsModified = true; } }
    }

    [Localization.LocalizedCategory("Category_ObjectSettings")]
    [Localization.LocalizedDescription("ArchiveBinding_PermWriteDescription")]
    [Localization.LocalizedDisplayName("ArchiveBinding_PermWrite")]
    public bool PermanentWrite
    {
      get { return _permWrite; }
      set { if (_permWrite != value) { _permWrite = value; IsModified = true; } }
    }

    /// <summary>
    /// Uses the first proxy's source name, which is the archive video channel.
    /// </summary>
    public IGrabberChannel GrabberChannel { get { return _camera.Equipment.VideoChannels.Lookup(_proxies[0].OriginAP); } }

    /// <summary>
    /// Only the primary proxy decides the state: its client switch being On means Recording. A
    /// missing client, a switch that is not On, or an ApplicationException whose message is exactly
    /// "Disconnected" all map to OffLine. Any other ApplicationException is rethrown.
    /// </summary>
    private ArchiveState GetCurrentState()
    {
      try
      {
          if (_proxies[0].ScClient != null)
          {
              if (_proxies[0].ScClient.CurrentState == CommonNotification.StateControlClientSwitch.On)
              {
                  return ArchiveState.Recording;
              }
              return ArchiveState.OffLine;
          }
          return ArchiveState.OffLine;
      }
      catch (ApplicationException ex)
      {
        if (ex.Message != "Disconnected") throw ex;
        return ArchiveState.OffLine;
      }
    }

    /// <summary>
    /// Reads the state and compares it with _lastState under the lock, but raises StateChanged
    /// after the lock is released, so handlers never run while _lock is held. _lastState is updated
    /// even when nobody is subscribed.
    /// </summary>
    ArchiveState UpdateCurrentState()
    {
      ArchiveState state;
      bool check = false;
      lock (_lock)
      {
        state = GetCurrentState();
        check = state != _lastState;
        _lastState = state;
      }
      if (StateChanged != null)
      {
        if (check)
        {
          StateChanged(this, new ArchiveStateEventArgs(state));
        }
      }
      return state;
    }

    /// <summary>
    /// Every read queries the client and may raise StateChanged as a side effect.
    /// </summary>
    public ArchiveState CurrentState { get { return UpdateCurrentState(); } }

    /// <summary>
    /// True unless some proxy's client reports Off. Proxies without a client are skipped, so a
    /// binding with no clients at all counts as online.
    /// </summary>
    public bool IsOnline
    {
      get
      {
        lock (_lock)
        {
          foreach (SingleProxy p in _proxies)
          {
            if (p.ScClient != null)
            {
              if (p.ScClient.CurrentState == CommonNotification.StateControlClientSwitch.Off)
              {
                return false;
              }
            }
          }
          return true;
        }
      }
    }

    /// <summary>
    /// Sets the desired switch on every proxy client. Repeating the current value does nothing, so
    /// the clients are not told again; Load relies on this when it reapplies forcing.
    /// </summary>
    public void ForceWrite(bool isOn)
    {
      lock (_lock)
      {
        if (_isForcedWrite == isOn) return;
        _isForcedWrite = isOn;
        foreach (SingleProxy p in _proxies)
        {
          if (p.ScClient != null)
          {
            p.ScClient.DesiredState = isOn ? CommonNotification.StateControlClientSwitch.On : CommonNotification.StateControlClientSwitch.Off;
          }
        }
      }
    }

    #endregion IArchiveBinding Members

    [Localization.LocalizedCategory("Category_ObjectSettings")]
    [Localization.LocalizedDisplayName("ArchiveBinding_BufferingTime")]
    [Localization.LocalizedDescription("ArchiveBinding_BufferingTimeDescription")]
    public uint BufferingTime
    {
      // Stored in milliseconds and exposed in seconds: setting 5 stores 5000. The getter divides
      // as an integer, so a loaded 2500 reads as 2.
      get { return _bufferingTime/1000; }
      set { if (_bufferingTime/1000 != value) { _bufferingTime = value*1000; IsModified = true; } }
    }

    uint _bufferingTime = 0;
    bool _isModified;
    /// <summary>
    /// Returns early unless modified. Otherwise, under the lock and inside an archive update
    /// bracket, it builds an MMProxy config for each proxy and creates it, rewrites it or keeps it,
    /// then attaches the proxy to the archive.
    /// </summary>
    public void Save()
    {
      if (!IsModified) return;

      string                          cameraArchive = _camera.ArchiveVideoChannel.Name;
      string                          cameraDisplayName = _camera.DisplayName;
      garvito.ru.InfraServer.ConfigRepository     configRep;
      lock (_lock)
      {
          // BeginUpdate is paired with EndUpdate in finally, so the archive leaves update mode
          // even if a proxy fails.
          _archive.BeginUpdate(true);
          try
          {
            configRep = _cameraHost.ConfigManager.GetConfigRepository();

            foreach (SingleProxy p in _proxies)
            {
              // The proxy's object name without its access point serves as the config name and the
              // admin object name.
              ObjectName                        proxyAccessPoint = ObjectName.Parse(p.ProxyAP).ReplaceAccessPoint("");
              omg.org.CosNaming.NameComponent[] nc = proxyAccessPoint.ToCosName();
              // Set when any stored config name, qualified with the proxy's parent, equals the
              // proxy name, so names stored without a host still match.
              bool                              configured = false;
              //is camera configured on this host.
              foreach (omg.org.CosNaming.NameComponent[] cn in configRep.GetConfigNames())
                if (proxyAccessPoint.Equals(ObjectName.Parse(cn).QualifyHost(proxyAccessPoint.ObjectParent))) { configured = true;  break; }

              MMSS_CONF_GUI.MMProxyConfig cfgProxy = new MMSS_CONF_GUI.MMProxyConfig();
              // Decimation is set only for the archive video channel proxy; the others keep the
              // config's default.
              if (p.OriginAP == cameraArchive)
              {
                  cfgProxy.decimation = _maxFramerate;
              }
              // Written in milliseconds, the unit _bufferingTime holds.
              cfgProxy.nBufferTime = (int)_bufferingTime; 
              cfgProxy.sSource = _cvt.Unqualify(p.OriginAP);

              List<string> deps = new List<string>();
              List<ConfiguratorInterface.OfferBase> off = new List<ConfiguratorInterface.OfferBase>();

              // Fills both the trading offers and the dependency names, which are then used for
              // the new or rewritten config.
              cfgProxy.FillOffers(off, deps, proxyAccessPoint.ToString(), this._cameraHost.AdminHelper);
              garvito.ru.InfraServer.BlobIterator bell = MakeConfigBlob(cfgProxy);

              // With no config yet, a new one is created and the object is started.
              if (!configured)
              {
                IpDevice ip = _camera.IpDevice as IpDevice;
                // This launcher ID is the default; a camera with an IpDevice uses its device
                // unit's launcher ID instead.
                string theStartupUnitId = "APP_HOST.NVR_PROXY";
                if (ip != null)
                {
                  theStartupUnitId = ((NgpApplicationUnit)ip.DeviceUnit).GetLauncherID();
                }

                string     fn = string.Format("{0} proxy", cameraDisplayName);
                // Starts with no dependencies; ApplyNewDeps then sets them from deps.
                garvito.ru.InfraServer.MetaConfig config = new garvito.ru.InfraServer.MetaConfig(new omg.org.CosNaming.NameComponent[0][], garvito.ru.InfraServer.StartupType.ON_REQUEST, theStartupUnitId, 0, new garvito.ru.InfraServer.LogStreamInfo[0], new garvito.ru.InfraServer.FriendlyName(fn, fn), new garvito.ru.InfraServer.SLicensedFeature[0]);
                        
                ApplyNewDeps(config, deps);
                        
                configRep.CreateConfig(nc, bell, config, ConvertOffers(off, proxyAccessPoint));
                ((ConfiguratorInterface.IAdminHelper)_cameraHost.AdminHelper).StartObject(nc, false);
              }
              else
              {
                //Make sure config is updated
                omg.org.CosTrading.Offer[] ol = _cameraHost.Trading.FindOffers("MediaSource", string.Format("access_point == '{0}'", p.ProxyAP), true);
                // An existing config is rewritten and restarted when no MediaSource offer is
                // found, or when the offer's buffering or framerate differs from the current
                // values.
                Dictionary<string, object> stoOff = ol.Length == 0? null: garvito.ngp.Component.Trading.ExtractProperties(ol[0]);
                if (stoOff== null || ((int)stoOff["buffering"]) != _bufferingTime || ((int)stoOff["framerate"]) != _maxFramerate)
                {
                  // The revision read with the meta config is passed back by ref when the document
                  // is put.
                  garvito.ru.InfraServer.Configuration config = configRep.GetConfig(nc);
                  garvito.ru.InfraServer.RevisionInfo rev;
                  garvito.ru.InfraServer.MetaConfig meta = this.ApplyNewDeps(config.GetMetaConfig(out rev), deps);
                        
                  ApplyNewDeps(meta, deps);
                        
                  config.PutConfigDocument(bell, meta, ConvertOffers(off, proxyAccessPoint), ref rev);

                  ((ConfiguratorInterface.IAdminHelper)_cameraHost.AdminHelper).StopObject(nc, false);
                  ((ConfiguratorInterface.IAdminHelper)_cameraHost.AdminHelper).StartObject(nc, false);
                }
                else
                {
                  // Nothing changed, so the blob built for this proxy is not handed to the
                  // repository and is destroyed.
                  bell.Destroy();
                }
              }
              // Every proxy is attached on all three paths, with the current permanent-write flag.
              _archive.AttachChannel(p.ProxyAP, p.OriginAP, cameraArchive, _permWrite);
            }
          }
          finally
          {
            _archive.EndUpdate();
          }
      }
    }

    /// <summary>
    /// Replaces the whole dependency list on the given object and returns that same object. An
    /// empty deps list gives an empty array.
    /// </summary>
    garvito.ru.InfraServer.MetaConfig ApplyNewDeps(garvito.ru.InfraServer.MetaConfig metaConfig, List<string> deps)
    {
      metaConfig.theDependencies = new omg.org.CosNaming.NameComponent[deps.Count][];
      for (int i = 0; i < deps.Count; i++)
      {
        metaConfig.theDependencies[i] = CorbaHelpers.GetServiceName(CorbaHelpers.StringToCosName(deps[i]));
      }
      return metaConfig;
    }

    garvito.ru.InfraServer.OfferInfo[] ConvertOffers(List<ConfiguratorInterface.OfferBase> off, ObjectName on)
    {
      return ConfiguratorInterface.OfferBase.ConvertOffers(off, on);
    }

    /// <summary>
    /// Wraps the XML bytes as a UTF-8 "text/xml" blob in the host's config container.
    /// </summary>
    garvito.ru.InfraServer.BlobIterator MakeConfigBlob(byte[] xml)
    {
        return new Application.BlobIteratorImpl(_cameraHost.AdminHelper.ConfigContainer, xml, "text/xml", "utf-8");
    }

    /// <summary>
    /// Serializes the config into memory and wraps the bytes with the overload above.
    /// </summary>
    garvito.ru.InfraServer.BlobIterator MakeConfigBlob(MMSS_CONF_GUI.MMProxyConfig configuration)
    {
      byte[] bb;
      using (System.IO.MemoryStream m = new System.IO.MemoryStream())
      {
        configuration.Serialize(m);
        bb = m.ToArray();
      }
      return MakeConfigBlob(bb);
    }

    /// <summary>
    /// Snapshots the current settings, resets them to zero/false, then rebuilds them from every
    /// proxy. Buffering and framerate become the maximum across offers: offers with 3000 and 5000
    /// ms give 5000. Permanent write becomes true if any offer has defaultState true.
    /// </summary>
    public void Load()
    {
      lock (_lock)
      {
        string            origChannelAp = _archive.Name;

        uint  maxFramerate = _maxFramerate;
        uint  curbuf = _bufferingTime;
        bool  curpw = _permWrite;

        _maxFramerate = 0;
        _bufferingTime = 0;
        _permWrite = false;

        foreach (SingleProxy p in _proxies)
        {
          // Update returns true when the client was replaced or dropped; only a new client needs
          // subscribing.
          if (p.Update(_cameraHost, _consumer))
          {
            if (p.ScClient != null)
              p.ScClient.StateChanged += _scClient_StateChanged;
          }

          if (p.StorageSourceOffer != null)
          {
            string   mapCnt = (string)p.StorageSourceOffer["mediaSource"];
            Dictionary<string, object> stoOff;
            // Settings are read only when the storage offer names the proxy itself as its media
            // source, not the original source.
            if (mapCnt == p.ProxyAP)
            {
              omg.org.CosTrading.Offer[] ol = _cameraHost.Trading.FindOffers("MediaSource", string.Format("access_point == '{0}'", mapCnt), false);
              if (ol.Length==0)
              {
                Utils.Log("Offers for MediaSource with access_point == '{0}' not found. Proxy for '{1}'", mapCnt, p.OriginAP);
              }
              else
              {
                stoOff = garvito.ngp.Component.Trading.ExtractProperties(ol[0]);
                // The trading properties hold int values, so they are unboxed as int before the
                // uint conversion.
                _bufferingTime = Math.Max(_bufferingTime, (uint)((int)stoOff["buffering"]));
                _maxFramerate  = Math.Max(_maxFramerate, (uint)((int)stoOff["framerate"]));
              }
            }

            if ((bool)p.StorageSourceOffer["defaultState"])
            {
              _permWrite = true;
            }
          }
        }

        // Freshly loaded values are the baseline, so the binding is not considered modified.
        IsModified = false;
        // The flag is cleared first so that ForceWrite's same-value check does not skip the call,
        // and newly created clients also get the On desired state.
        if (this._isForcedWrite)
        {
            _isForcedWrite = false;
            this.ForceWrite(true);
        }

        // BindingUpdated is raised, still inside the lock, only when a loaded setting differs from
        // its value before Load.
        if (maxFramerate != _maxFramerate || curbuf != _bufferingTime || curpw != _permWrite)
        {
          if (this.BindingUpdated != null) 
            this.BindingUpdated(this, EventArgs.Empty);
        }
      }

      // Called after the lock is released, so any StateChanged handlers run outside it.
      UpdateCurrentState();
    }

    /// <summary>
    /// Every proxy client is wired here, so a switch change on any proxy refreshes the binding
    /// state.
    /// </summary>
    private void _scClient_StateChanged(object sender, CommonNotification.StateChangedArgs e)
    {
      UpdateCurrentState();
    }

    /// <summary>
    /// IsModifiedChanged fires only when the value actually flips.
    /// </summary>
    [Browsable(false)]
    public bool IsModified
    {
      get { return _isModified; }

      set
      {
        if (_isModified == value)
          return;
        _isModified = value;
        if (IsModifiedChanged != null)
          IsModifiedChanged(this, new EventArgs());
      }
    }

    public event EventHandler IsModifiedChanged;

    #region IDisposable Members

    /// <summary>
    /// Disposes every proxy client and then the shared consumer; clearing _consumer stops a second
    /// call from disposing it again.
    /// </summary>
    public void Dispose()
    {
      foreach (SingleProxy p in _proxies)
      {
        if (p.ScClient != null)
        {
          p.ScClient.Dispose();
        }
      }
      if (_consumer != null)
      {
        _consumer.Dispose();
        _consumer = null;
      }
    }

    #endregion

    /// <summary>
    /// Removes the camera from the archive by its archive video channel name, then deletes every
    /// proxy object. A failure on one proxy is ignored so the rest are still tried.
    /// </summary>
    internal void RemoveBinding()
    {
      _archive.RemoveCamera(this._camera.ArchiveVideoChannel.Name);
      foreach (SingleProxy p in _proxies)
        try
        {
          this._cameraHost.AdminHelper.DeleteObject(ObjectName.Parse(p.ProxyAP).ReplaceAccessPoint("").ToCosName());
        }
        catch { }
    }

    /// <summary>
    /// Deletes the proxy objects just as RemoveBinding does, but leaves the archive's camera entry
    /// alone.
    /// </summary>
    internal void PermanentRemoveBinding()
    {
      foreach (SingleProxy p in _proxies)
        try
        {
          this._cameraHost.AdminHelper.DeleteObject(ObjectName.Parse(p.ProxyAP).ReplaceAccessPoint("").ToCosName());
        }
        catch { }
    }

    public event EventHandler<EventArgs> BindingUpdated;

    /// <summary>
    /// One source's proxy: the source name, the derived proxy access point, the best matching
    /// storage offer and a state control client on that offer's access point.
    /// </summary>
    internal class SingleProxy
    {
      public readonly string ArchiveName;
      public readonly string OriginAP;
      public readonly string ProxyAP;
      public CommonNotification.StateControlClient ScClient;

      /// <summary>
      /// Properties of the chosen StorageSource offer, or null when none was found.
      /// </summary>
      public Dictionary<string, object> StorageSourceOffer;

      System.Security.Cryptography.MD5CryptoServiceProvider _md5 =
      new System.Security.Cryptography.MD5CryptoServiceProvider();

      /// <summary>
      /// The id joins the host-relative source and archive names with ":+:" and becomes the
      /// uppercase hex MD5 of that text with dashes removed. The same source, archive and host
      /// always give the same ProxyAP, which is the source name with type MMProxy, that id and
      /// access point SourceEndpoint.
      /// </summary>
      public SingleProxy(string src, string srcHost, string arc, CommonNotification.ActiveConsumer consumer, Host host)
      {
        OriginAP = src;
        ArchiveName = arc;

        ObjectName  on = ObjectName.Parse(src);
        string id = ((ObjectName)on.UnqualifyHost(srcHost)) +
            ":+:" + ((ObjectName)ObjectName.Parse(arc).UnqualifyHost(srcHost));
        id = BitConverter.ToString(_md5.ComputeHash(Encoding.ASCII.GetBytes(id))).Replace("-", "");

        ProxyAP = (ObjectName.Parse(src).ReplaceObjectType("MMProxy").ReplaceObjectId(id).ReplaceAccessPoint("SourceEndpoint")).ToString();

        // Lookup failures are swallowed, leaving both StorageSourceOffer and ScClient null.
        try
        {
          // Matches offers in this archive whose media source is either the original source or the
          // proxy.
          omg.org.CosTrading.Offer[] ol = host.Trading.FindOffers("StorageSource", string.Format("(mediaSource == '{0}' or mediaSource=='{1}') and storage=='{2}'", OriginAP, ProxyAP, ArchiveName), false);

          if (ol.Length > 0)
          {
            StorageSourceOffer = FindBestStorageRecord(ol);
            ScClient = new CommonNotification.StateControlClient(host.AdminHelper.RootContainer, (string)StorageSourceOffer["access_point"], consumer, Root.ClientID, host.Priority);
          }
        }
        catch
        {
        }
      }

      /// <summary>
      /// Ranks offers naming the proxy as 2, the original source as 1 and others as 0, keeps the
      /// first offer with the highest rank and stops at the first proxy match. An empty array gives
      /// null; both callers pass only non-empty arrays.
      /// </summary>
      Dictionary<string, object> FindBestStorageRecord(omg.org.CosTrading.Offer[] off)
      {
        Dictionary<string, object> ret = null;
        int                        prio = -1;

        foreach (omg.org.CosTrading.Offer o in off)
        {
          int                        pr = 0;
          Dictionary<string, object> s = garvito.ngp.Component.Trading.ExtractProperties(o);
          string      mp = (string)s["mediaSource"];
          if (mp == ProxyAP)
            pr = 2;
          else if (mp == OriginAP)
            pr = 1;

          if (pr > prio)
          {
            prio = pr;
            ret = s;
            if (pr == 2)
              break;
          }
        }

        return ret;
      }

      /// <returns>true if access point changed</returns>
      public bool Update(Host             host, CommonNotification.ActiveConsumer      consumer)
      {
        // Also returns true when no offer remains and an existing client is disposed. A lookup
        // failure returns false and leaves the client and offer as they were.
        try
        {
          omg.org.CosTrading.Offer[] ol = host.Trading.FindOffers("StorageSource", string.Format("(mediaSource == '{0}' or mediaSource=='{1}') and storage=='{2}'", OriginAP, ProxyAP, ArchiveName), false);
          if (ol.Length > 0)
          {
            Dictionary<string, object> nl = FindBestStorageRecord(ol);
            string      ap = (string)nl["access_point"];
            // The client is rebuilt only when there was no previous offer or the access point
            // changed; otherwise only the stored offer properties are refreshed.
            if(StorageSourceOffer == null || ap != (string)StorageSourceOffer["access_point"])
            {
              if (ScClient !=null)
                ScClient.Dispose();
              ScClient = new CommonNotification.StateControlClient(host.AdminHelper.RootContainer, 
                ap, consumer, Root.ClientID, host.Priority);

              StorageSourceOffer = nl;
              return true;
            }
            else
                StorageSourceOffer = nl;
          }
          else 
          {
            // With no offer left, the client and offer are cleared; this counts as a change only
            // if a client existed.
            if (ScClient !=null)
            {
              ScClient.Dispose();
              ScClient = null;
              StorageSourceOffer = null;
              return true;
            }
            else
              StorageSourceOffer = null;
          }
        }
        catch { }
        return false;
      }
    }
  }
}
