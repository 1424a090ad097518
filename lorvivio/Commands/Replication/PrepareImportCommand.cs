/*
 * Sets up a host to receive an imported stream. It creates an ECHD IP device, a detector on that
 * device's video channel, a new archive with a color no other archive uses, and a binding from the
 * channel into that archive, then reads the offline analytics vmda source of that binding. Each
 * object is made by filling a ParsedCommandResult and running the command the factory builds for
 * it, with flush commands between the steps. Device ids and archive colors continue from Counters,
 * which is loaded from persistent storage at the start and saved only when the whole sequence
 * succeeds. When a step fails, the device is deleted again, and from the binding step onward the
 * archive is deleted too, before a CriticalError is returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using omg.org.CosNaming;
using lorvivio.Domain.Replication;
using lorvivio.Enums;
using lorvivio.Interfaces;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using lorvivio.Parsers;
using lorvivio.Utility;

namespace lorvivio.Commands.Replication
{
  /// <summary>
  /// State kept between runs under the "counters" storage key: the last device id handed out and
  /// the last archive color used, both advanced before each new use.
  /// </summary>
  public class Counters
  {
    public ulong LastDeviceId;
    public KnownColor LastArchiveColor;
  }

  public class PrepareImportCommand : ICommand
  {
    private const string OBJECT_ID_COUNTERS_KEY = "counters";

    private readonly PrepareImportParameters _parameters;
    private readonly string _host;
    private readonly IPersistentStorage _storage;
    private readonly ICommandFactory _commandFactory;

    private const int DETECTOR_CREATE_TIMEOUT = 60000; // 60 sec
    /// <summary>
    /// Set by onDetectorCollectionChanged when the camera's detector collection changes;
    /// createDetector waits on it for up to DETECTOR_CREATE_TIMEOUT milliseconds.
    /// </summary>
    private readonly ManualResetEvent _detectorCreatedEvent = new ManualResetEvent(false);
    /// <summary>
    /// Name of the detector reported by that event, which createDetector returns as its result.
    /// </summary>
    private string _newDetectorId;
    private Counters _counters;

    public PrepareImportCommand(
      PrepareImportParameters parameters, 
      string host,
      IPersistentStorage storage,
      ICommandFactory commandFactory)
    {
      _parameters = parameters;
      _host = host;
      _storage = storage;
      _commandFactory = commandFactory;
    }

    public CommandResult Execute(IBusinessLayerProvider blProvider)
    {
      if (!_parameters.IsValid())
      {
        return new CommandResult(ECommandResult.Error, "Expecting following parameters to set: ServiceAddress, DeviceGuid, Login, ExtLogin");
      }

      // When nothing is stored yet, fresh Counters with default values are used.
      _counters = _storage.Deserialize<Counters>(OBJECT_ID_COUNTERS_KEY) ?? new Counters();

      var currentHost = blProvider.GetCurrentHost(_host);
      // Returns the full device path, such as hosts/H/DeviceIpint.7; null means the create command
      // failed.
      string deviceName = createIpDevice(blProvider, currentHost);
      if (string.IsNullOrEmpty(deviceName))
      {
        return new CommandResult(ECommandResult.CriticalError, "Can't create ipint object");
      }

      string detectorName = createDetector(blProvider, currentHost, deviceName);
      if (string.IsNullOrEmpty(detectorName))
      {
        // Only the device exists at this point, so it is the only object removed.
        removeObject(blProvider, "ipint", deviceName);
        flush(blProvider);
        return new CommandResult(ECommandResult.CriticalError, string.Format("Can't create detector for device {0}", deviceName));
      }

      // A face detector also needs a region of interest; other detector types skip this step.
      if (_parameters.DetectorType == EImportDetectorType.FaceDetector && 
        !updateVisualElement(blProvider, deviceName, detectorName))
      {
        removeObject(blProvider, "ipint", deviceName);
        flush(blProvider);
        return new CommandResult(ECommandResult.CriticalError, "Can't update detector visual element");
      }
      
      string archiveName = createArchive(blProvider, currentHost);
      if (string.IsNullOrEmpty(archiveName))
      {
        removeObject(blProvider, "ipint", deviceName); 
        flush(blProvider);
        return new CommandResult(ECommandResult.CriticalError, string.Format("Can't create archive for device {0}", deviceName));
      }

      // From here on an archive exists too, so a failure removes both the device and the archive.
      string bindingName = createBinding(blProvider, deviceName, detectorName, archiveName);
      if (string.IsNullOrEmpty(bindingName))
      {
        removeObject(blProvider, "ipint", deviceName);
        removeObject(blProvider, "archive", archiveName);
        flush(blProvider);
        return new CommandResult(ECommandResult.CriticalError, string.Format("Can't create binding for device {0}", deviceName));
      }

      // The live video and low-stream settings are best-effort: their methods only log a failure,
      // and the sequence goes on.
      setLiveVideoParamForEchdDevice(blProvider, deviceName, _parameters.EnableLiveVideo);
      flush(blProvider);

      disableLowStream(blProvider, deviceName);
      flush(blProvider);

      // Reads the vmda source from the host's view of the archive just created and bound; an empty
      // result means the archive, its binding or the source was not found.
      string vmdaSource = extractVmdaSourceId(currentHost, archiveName);
      if (string.IsNullOrEmpty(vmdaSource))
      {
        removeObject(blProvider, "ipint", deviceName);
        removeObject(blProvider, "archive", archiveName);
        flush(blProvider);
        return new CommandResult(ECommandResult.CriticalError, string.Format("Can't get vmda source for {0}", deviceName));
      }

      // Counters are saved only on full success, so a failed run leaves the stored values
      // unchanged and the next run starts from them again.
      _storage.Serialize(OBJECT_ID_COUNTERS_KEY, _counters);
      // The vmda source is returned without its first six characters (see removePrefix).
      return new CommandResult(ECommandResult.Success, new PrepareImportResult(deviceName, archiveName, bindingName, removePrefix(vmdaSource)));
    }

    /// <summary>
    /// Finds the archive by exact ordinal name, takes its first replication binding as
    /// IOfflineAnaliticsSupported, and returns the name of that binding's first vmda source; each
    /// missing link is logged and yields null.
    /// </summary>
    private string extractVmdaSourceId(IHost host, string archiveId)
    {
      var archive = host.Archives.FirstOrDefault(arch => arch.Name.Equals(archiveId, StringComparison.Ordinal));
      if (archive == null)
      {
        Log.Error("Can't find archive {0}", archiveId);
        return null;
      }

      var binding = archive.GetAllBindingsBy<IReplicationArchiveBinding>().FirstOrDefault() as IOfflineAnaliticsSupported;
      if (binding == null)
      {
        Log.Error("Archive {0} doesn't contain replication bindings", archiveId);
        return null;
      }

      var vmdaSource = binding.OfflineAnaliticsVmdaSources.FirstOrDefault();
      if (vmdaSource == null)
      {
        Log.Error("Binding {0} doesn't contain offline analytics vmda source", ((IArchiveBinding)binding).Name);
        return null;
      }

      return vmdaSource.Name;
    }

    private string createIpDevice(IBusinessLayerProvider blProvider, IHost host)
    {
      // Existing device ids are read from the kind of the first local name component of each
      // device name, so the new id can be checked against them as a string.
      List<string> deviceIds = host.IpDevices.Select(dev => CorbaHelpers.GetLocalName(CorbaHelpers.StringToCosName(dev.Name)).First().kind).ToList();
      // Advances the counter until it reaches an unused id. For example, with LastDeviceId 3 and
      // devices 4 and 5 present, it tries 4 and 5 and settles on 6. The counter only moves
      // forward, so ids below it are not handed out again.
      do
      {
        _counters.LastDeviceId++;
      } while (deviceIds.Contains(_counters.LastDeviceId.ToString()));

      // LANAddress takes the form ServiceAddress:DeviceGuid:login_guid. The login part is ExtLogin
      // when it is set and Login otherwise, and the guid is a new 32-digit hex Guid (format N), so
      // every call gives a different address.
      string networkAddress = string.Format("{0}:{1}:{2}_{3}",
        _parameters.ServiceAddress, _parameters.DeviceGuid, string.IsNullOrEmpty(_parameters.ExtLogin) ? _parameters.Login : _parameters.ExtLogin, Guid.NewGuid().ToString("N"));
      var parsedCommand = new ParsedCommandResult();
      parsedCommand.CommandName = "create";
      parsedCommand.ObjectType = "ipint";
      parsedCommand.ObjectId = _counters.LastDeviceId.ToString(); 
      parsedCommand.Parameters.Add(new ParameterDescriptor("Vendor", "ECHD"));
      parsedCommand.Parameters.Add(new ParameterDescriptor("Model", "ECHD Device"));
      parsedCommand.Parameters.Add(new ParameterDescriptor("LANAddress", networkAddress));
      parsedCommand.Parameters.Add(new ParameterDescriptor("Login", _parameters.Login));
      parsedCommand.Parameters.Add(new ParameterDescriptor("Password", _parameters.Password));
      // IPPort is sent only when a port was given.
      if (_parameters.Port.HasValue)
      {
        parsedCommand.Parameters.Add(new ParameterDescriptor("IPPort", _parameters.Port.Value.ToString()));
      }

      var createDeviceCommand = _commandFactory.CreateCommand(parsedCommand);
      var result = createDeviceCommand.Execute(blProvider);
      if (result.Result != ECommandResult.Success)
      {
        Log.Error(string.Format("Can't create ipint object: {0}", result.Message));
        return null;
      }

      // Builds the device path from the host name and the id chosen above; later steps derive
      // channel, binding and detector ids from this path.
      return string.Format("hosts/{0}/DeviceIpint.{1}", host.Name, _counters.LastDeviceId);
    }

    private void setLiveVideoParamForEchdDevice(IBusinessLayerProvider blProvider, string deviceName, bool value)
    {
      var parsedCommand = new ParsedCommandResult();
      parsedCommand.CommandName = "update";
      parsedCommand.ObjectType = "ipint";
      // Targets the device's video channel rather than the device itself.
      parsedCommand.ObjectId = buildVideoChannelName(deviceName);
      parsedCommand.Parameters.Add(new ParameterDescriptor("/enableLiveVideo", value.ToString()));
      var updateDeviceCommand = _commandFactory.CreateCommand(parsedCommand);
      var result = updateDeviceCommand.Execute(blProvider);
      if (result.Result != ECommandResult.Success)
      {
        Log.Error("Can't update enableLiveVideo parameter");
      }
    }

    private void disableLowStream(IBusinessLayerProvider blProvider, string deviceName)
    {
      var parsedCommand = new ParsedCommandResult();
      parsedCommand.CommandName = "update";
      parsedCommand.ObjectType = "ipint";
      // The channel id is wrapped in ^ and $, the same form removeObject uses for its ids.
      parsedCommand.ObjectId = string.Format("^{0}$", buildVideoChannelName(deviceName));
      parsedCommand.Parameters.Add(new ParameterDescriptor("RepresentationStreamingName", "0"));
      var updateDeviceCommand = _commandFactory.CreateCommand(parsedCommand);
      var result = updateDeviceCommand.Execute(blProvider);
      if (result.Result != ECommandResult.Success)
      {
        Log.Error("Can't set representation streaming");
      }
    }

    private string createArchive(IBusinessLayerProvider blProvider, IHost host)
    {
      // The colors of the existing archives are collected so that the new archive gets a color no
      // other archive on the host has.
      List<KnownColor> archiveColors = host.Archives.Select(arch => arch.DisplayColor.ToKnownColor()).ToList();
      KnownColor lastKnown = KNOWN_COLOR_VALUES.Last();
      int colorCycleCount = 0;
      // Steps through the KnownColor values starting after the last color used, wrapping from the
      // last enum value back to the first. The search gives up and returns null once the step
      // count reaches the number of KnownColor values.
      do
      {
        _counters.LastArchiveColor++;
        colorCycleCount++;
        if (_counters.LastArchiveColor > lastKnown)
        {
          _counters.LastArchiveColor = KNOWN_COLOR_VALUES.First();
        }

        if (colorCycleCount >= KNOWN_COLOR_VALUES.Length)
        {
          Log.Error("Too many archives in the system");
          return null;
        }
      } while (archiveColors.Contains(_counters.LastArchiveColor));

      var parsedCommandResult = new ParsedCommandResult();
      try
      {
        // The name, size and path are built inside the try, so an exception from them, for example
        // while walking the folder tree, ends in a logged null instead of leaving Execute.
        string newArchiveName = buildNewArchiveName(host.Archives);
        // ArchiveSize is divided by 1024 and printed with the invariant culture, so 2048 becomes
        // "2" and 1536 becomes "1.5", always with a dot, in the volume string path|size|true.
        string sizeToGb = (_parameters.ArchiveSize / (1024f)).ToString(CultureInfo.InvariantCulture);
        // compute path to archive
        string pathToArchive = string.IsNullOrEmpty(_parameters.PathToArchive) ? buildNewArchiveFileNameInDefaultPath(host, _counters.LastArchiveColor) : buildNewArchiveFileName(host, _counters.LastArchiveColor, _parameters.PathToArchive);
        string volume = string.Format("{0}|{1}|true", pathToArchive, sizeToGb);
        parsedCommandResult.CommandName = "create";
        parsedCommandResult.ObjectType = "archive";
        parsedCommandResult.Parameters.Add(new ParameterDescriptor("Volumes", volume));
        parsedCommandResult.Parameters.Add(new ParameterDescriptor("Name", newArchiveName));
        parsedCommandResult.Parameters.Add(new ParameterDescriptor("Color", _counters.LastArchiveColor.ToString()));
      }
      catch (Exception ex)
      {
        Log.Error(ex, "Error while preparing create archive command");
        return null;
      }

      var createArchiveCommand = _commandFactory.CreateCommand(parsedCommandResult);
      var result = createArchiveCommand.Execute(blProvider);
      if (result.Result != ECommandResult.Success)
      {
        Log.Error("Can't create archive: {0}", result.Message);
        return null;
      }

      // The returned path uses the chosen color as its storage id, while the display name
      // archive_N set above is separate from it.
      return string.Format("hosts/{0}/MultimediaStorage.{1}/MultimediaStorage", host.Name, _counters.LastArchiveColor);
    }

    private string createBinding(
      IBusinessLayerProvider blProvider, 
      string deviceName, 
      string detectorName,
      string archiveName)
    {
      // The binding is named after the device's video channel, and that name is what the method
      // returns. Its SourceArchive is the device's own MultimediaStorage.0, and ParentId attaches
      // it under the new archive.
      string channelName = buildVideoChannelName(deviceName);
      string sourceArchive = deviceName + "/MultimediaStorage.0";
      var parsedCommand = new ParsedCommandResult();
      parsedCommand.CommandName = "create";
      parsedCommand.ObjectType = "binding";
      parsedCommand.ObjectId = channelName;
      parsedCommand.ParentId = archiveName;
      parsedCommand.Parameters.Add(new ParameterDescriptor("Bind", channelName));
      parsedCommand.Parameters.Add(new ParameterDescriptor("PermanentWrite", "false"));
      parsedCommand.Parameters.Add(new ParameterDescriptor("SourceArchive", sourceArchive));

      var createBindingCommand = _commandFactory.CreateCommand(parsedCommand);
      var result = createBindingCommand.Execute(blProvider);
      if (result.Result != ECommandResult.Success)
      {
        Log.Error(string.Format("Can't create binding object: {0}", result.Message));
        return null;
      }

      return channelName;
    }

    private string createDetector(IBusinessLayerProvider blProvider, IHost host, string deviceName)
    {
      // Flushes first so the device created just before reaches the host before the camera is
      // looked up by its video channel name.
      flush(blProvider);
      string cameraName = buildVideoChannelName(deviceName);
      var camera = host.Cameras.FirstOrDefault(cam => cam.Name.Equals(cameraName, StringComparison.Ordinal));
      if (camera == null)
      {
        Log.Error("Can't create detector because camera doesn't exist");
        return null;
      }

      var moduleDetectorPair = getModuleAndDetectorFromImportDetectorType(_parameters.DetectorType);
      if (moduleDetectorPair == null)
      {
        Log.Error("Can't create detector: unknown type passed - {0}", _parameters.DetectorType);
        return null;
      }

      try
      {
        // The handler is attached before the create command runs so the change it causes is not
        // missed, and the finally block detaches it on every path.
        camera.Detectors.CollectionChanged += onDetectorCollectionChanged;
        var parsedCommand = new ParsedCommandResult();
        parsedCommand.CommandName = "create";
        parsedCommand.ObjectType = "detector";
        parsedCommand.ParentId = buildVideoChannelName(deviceName);
        parsedCommand.Parameters.Add(new ParameterDescriptor("DetectorModule", moduleDetectorPair.Item1));
        parsedCommand.Parameters.Add(new ParameterDescriptor("DetectorType", moduleDetectorPair.Item2));
        var createDeviceCommand = _commandFactory.CreateCommand(parsedCommand);
        var result = createDeviceCommand.Execute(blProvider);
        if (result.Result != ECommandResult.Success)
        {
          Log.Error(string.Format("Can't create detector: {0}", result.Message));
          return null;
        }

        flush(blProvider);

        // Waits up to 60 s for the collection change. On timeout it asks for an update and accepts
        // whatever name the handler has stored by then, failing only if no name is stored.
        if (!_detectorCreatedEvent.WaitOne(DETECTOR_CREATE_TIMEOUT))
        {
          camera.Detectors.SendRequestToUpdate();
          if (string.IsNullOrEmpty(_newDetectorId))
          {
            Log.Error("Can't create detector. Host didn't respond");
            return null;
          }
        }
      }
      finally
      {
        camera.Detectors.CollectionChanged -= onDetectorCollectionChanged;
      }
      
      return _newDetectorId;
    }

    private void onDetectorCollectionChanged(object sender, CollectionChangeEventArgs collectionChangeEventArgs)
    {
      // Any change sets the event, but only an element that is an IDetector2 records a name; for
      // any other element, _newDetectorId keeps its earlier value.
      var detector = collectionChangeEventArgs.Element as IDetector2;
      if (detector != null)
      {
        _newDetectorId = detector.Name;
      }

      _detectorCreatedEvent.Set();
    }

    private bool updateVisualElement(IBusinessLayerProvider blProvider, string deviceId, string detectorId)
    {
      var parsedCommand = new ParsedCommandResult();
      parsedCommand.CommandName = "create";
      parsedCommand.ObjectType = "visualelement";
      // The parent is the detector, addressed as videoChannel|detectorName.
      parsedCommand.ParentId = buildFullDetectorId(deviceId, detectorId);
      parsedCommand.Parameters.Add(new ParameterDescriptor("VisualElementType", "RegionOfInterest"));
      parsedCommand.Parameters.Add(new ParameterDescriptor("ReplaceIfExist", "0"));
      parsedCommand.Parameters.Add(new ParameterDescriptor("Shape", "0,0,1,1"));
      var createDeviceCommand = _commandFactory.CreateCommand(parsedCommand);
      var result = createDeviceCommand.Execute(blProvider);
      if (result.Result != ECommandResult.Success)
      {
        Log.Error(string.Format("Can't update visual element: {0}", result.Message));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Runs a bare flush command and does not check its result.
    /// </summary>
    private void flush(IBusinessLayerProvider blProvider)
    {
      var parsedCommand = new ParsedCommandResult();
      parsedCommand.CommandName = "flush";
      var flushCommand = _commandFactory.CreateCommand(parsedCommand);
      flushCommand.Execute(blProvider);
    }

    /// <summary>
    /// Picks the first of archive_0, archive_1 and so on that no existing archive uses as its
    /// display name.
    /// </summary>
    private static string buildNewArchiveName(ITypedServiceProvider<IArchive> archives)
    {
      var archiveNames = archives.Select(arch => arch.DisplayName).ToList();
      string archiveName;
      int index = 0;
      do
      {
        archiveName = string.Format("archive_{0}", index++);
      } while (archiveNames.Contains(archiveName));

      return archiveName;
    }

    /// <summary>
    /// Places the file in the first folder of the host file system.
    /// </summary>
    private static string buildNewArchiveFileNameInDefaultPath(IHost host, KnownColor color)
    {
      var rootFolder = host.FileSystem.Folders.First();
      return string.Format("{0}/{1}", rootFolder.Name, getUniqueFileName(rootFolder, color));
    }

    /// <summary>
    /// Tries archive_{color}.afs first, then archive_{color}_0.afs, archive_{color}_1.afs and so
    /// on, until the name is not already in the folder.
    /// </summary>
    private static string getUniqueFileName(RemoteFolder folder, KnownColor color)
    {
      var fileList = folder.Files.Select(rf => rf.Name).ToList();
      string archiveFileName = string.Format("archive_{0}.afs", color);
      int index = 0;
      while (fileList.Contains(archiveFileName))
      {
        archiveFileName = string.Format("archive_{0}_{1}.afs", color, index++);
      }

      return archiveFileName;
    }

    /// <summary>
    /// Walks the given path down from the host file system and returns it with a unique file name
    /// appended. For example, D:\video\arch\ becomes D:/video/arch, which is split into D:, video
    /// and arch.
    /// </summary>
    private static string buildNewArchiveFileName(IHost host, KnownColor color, string pathToArchive)
    {
      // prepare path to archive
      string path = pathToArchive.Replace('\\', '/');
      if (path.Last() == '/')
      {
        path = path.Substring(0, path.Length - 1);
      }

      List<string> archivePath = path.Split(new[] { '/', '\\' }).ToList();
      // get last folder

      var currentFolder = host.FileSystem;

      for (int level = 0; level < archivePath.Count; level++)
      {
        string fsElement = archivePath[level];
        // An element that PathHelper.IsDriveLetter accepts at its level is compared ignoring case;
        // every other element must match exactly.
        var foundFolder = currentFolder.Folders.FirstOrDefault(
          rf => rf.Name.Equals(fsElement, PathHelper.IsDriveLetter(level, fsElement)? StringComparison.OrdinalIgnoreCase: StringComparison.Ordinal));
        // The first element must already exist; folders below it are created when missing.
        if (foundFolder == null && level > 0)
        {
          foundFolder = currentFolder.Folders.Create(fsElement);
        }

        if (foundFolder == null)
        {
          Log.Error("Wrong path to archive file '{0}'", pathToArchive);
          // An empty string tells the caller that the path could not be resolved.
          return string.Empty;
        }
        
        currentFolder = foundFolder;
      }

      return string.Format("{0}/{1}", path, getUniqueFileName(currentFolder, color));
    }

    private static string buildVideoChannelName(string deviceName)
    {
      // All channel, binding and detector ids are built from this suffix, so it must match the
      // camera name the host reports.
      return deviceName + "/SourceEndpoint.video:0:0";
    }

    private static string buildFullDetectorId(string deviceId, string detectorId)
    {
      return string.Format("{0}|{1}", buildVideoChannelName(deviceId), detectorId);
    }

    private void removeObject(IBusinessLayerProvider provider, string objectType, string objectId)
    {
      var parsedCommand = new ParsedCommandResult();
      parsedCommand.CommandName = "delete";
      parsedCommand.ObjectType = objectType;
      // The id is wrapped in ^ and $, and the result of the delete is not checked.
      parsedCommand.ObjectId = string.Format("^{0}$", objectId);
      var deleteCommand = _commandFactory.CreateCommand(parsedCommand);
      deleteCommand.Execute(provider);
    }

    /// <summary>
    /// All KnownColor values in enum order; they serve as the wrap-around points and as the bound
    /// of the color search.
    /// </summary>
    private static readonly KnownColor[] KNOWN_COLOR_VALUES = (KnownColor[])Enum.GetValues(typeof(KnownColor));

    /// <summary>
    /// Maps the import detector type to the DetectorModule and DetectorType parameters; any other
    /// type gives null, which createDetector reports as an unknown type.
    /// </summary>
    private static Tuple<string, string> getModuleAndDetectorFromImportDetectorType(EImportDetectorType importDetectorType)
    {
      switch (importDetectorType)
      {
        case EImportDetectorType.ObjectTracker:
          return new Tuple<string, string>("SituationDetector", "SceneDescription");
        case EImportDetectorType.IntellivisionTracker:
          return new Tuple<string, string>("IntelliVisionTracker", "SceneDescription");
        case EImportDetectorType.FaceDetector:
          return new Tuple<string, string>("TvaFaceDetector", "TvaFaceDetector");
      }

      return null;
    }

    private static string removePrefix(string id)
    {
      // Drops the first six characters, the length of "hosts/", so hosts/H/x becomes H/x;
      // ClearVmdaDataCommand adds the same prefix back.
      return id.Substring(6); // hosts/<hostname> a/.../binding...
    }
  }
}
