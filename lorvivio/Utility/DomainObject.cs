/*
 * Builds read-only snapshots of business-layer objects, namely visual elements, archives with
 * their bindings and volumes, and groups, by copying values in constructors into properties with
 * private setters. A JSON helper turns any object into indented text with enums written by name.
 * Two factories choose which model to build. One tests a visual element against three interfaces
 * in a fixed order. The other reflects over the assembly's types that carry
 * ModelObjectTypeAttribute and instantiates a match, either by the runtime type of a source object
 * or by a type name.
 */
namespace lorvivio.Utility
{
    using System.Collections.Generic;
    using System.Drawing;
    using garvito.ngp.BusinessLayer;
    using garvito.ngp.BusinessLayer.Archive;
    using System;
    using System.Linq;
    using Drarerex.Ngp.BusinessLayer.Configuration;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using garvito.ngp.BusinessLayer.Global;
    using lorvivio.Attributes;
    using lorvivio.Interfaces;
    using System.Reflection;
    using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
    using static garvito.ngp.BusinessLayer.Archive.VolumeInformation;
    using garvito.ngp.Common;

    #region Visual elements model
    /// <summary>
    /// Représente le modèle pour les éléments de visualisation
    /// </summary>
    internal class PolylineInfo : EquipmentInfo
    {
        public PolylineInfo(IPolyline element)
            : base(element.GetUid())
        {
            // The enumerable is stored without being enumerated, so its items are read only when
            // the model is later iterated or serialized.
            Points = element.Points;
        }

        public IEnumerable<System.Drawing.PointF> Points
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Represents rectangle model
    /// </summary>
    internal class RectangleInfo : EquipmentInfo
    {
        public RectangleInfo(IRectangle element)
            : base(element.GetUid())
        {
            // Copying the struct into a small class exposes only X, Y, Width and Height, not
            // RectangleF's derived members such as Left, Right or IsEmpty.
            Shape = new RectangleFInfo(element.Shape);
        }

        public RectangleFInfo Shape
        {
            get; 
            private set;
        }

        public class RectangleFInfo
        {
            public RectangleFInfo(RectangleF rect)
            {
                X = rect.X;
                Y = rect.Y;
                Width = rect.Width;
                Height = rect.Height;
            }

            public float X
            {
                get;
                private set;
            }

            public float Y
            {
                get;
                private set;
            }

            public float Width
            {
                get;
                private set;
            }

            public float Height
            {
                get;
                private set;
            }
        }
    }

    internal class ImageMaskInfo : EquipmentInfo
    {
        public ImageMaskInfo(IImageMask element)
            : base(element.GetUid())
        {
            Data = element.Data;
        }

        /// <summary>
        /// Representation of image mask (array[height][width])
        /// where value means
        /// - 0 - mask area
        /// - 1 - area where image is present
        /// </summary>
        public bool[,] Data
        {
            get; 
            private set;
        }
    }
    #endregion

    #region Archive model
    internal class ArchiveInfo
    {
        /// <summary>
        /// 2^20 bytes, used to turn the megabyte figures from the recording information into bytes.
        /// </summary>
        private const long MEGABYTE = 1048576;

        public ArchiveInfo(IArchive archive)
        {
            Name = archive.Name;
            Color = archive.DisplayColor;
            DepthRestriction = archive.DepthRestriction;

            // The lists are created before the parse steps so that they can add to them, and so
            // that an archive without bindings or volumes yields empty lists rather than null.
            StorageBindings = new List<StorageBindingInfo>();
            ReplicationBindings = new List<StorageBindingInfo>();
            Volumes = new List<VolumeInfo>();

            // If the recording information is missing, this returns early and RecordingSize,
            // SystemSize, Capacity and RecordingRate keep their default of 0.
            parseRecordingInformation(archive);
            parseStorageBindings(archive);
            parseReplicationBindings(archive);
            parseVolumes(archive);
        }

        public string Name
        {
            get;
            private set;
        }

        public Color Color
        {
            get; 
            private set;
        }

        public ulong DepthRestriction
        {
            get; 
            private set;
        }

        public long RecordingRate
        {
            get; 
            private set;
        }

        public long RecordingSize
        {
            get; 
            private set;
        }

        public long SystemSize
        {
            get; 
            private set;
        }

        public long Capacity
        {
            get; 
            private set;
        }

        public List<StorageBindingInfo> StorageBindings
        {
            get; 
            private set;
        }

        public List<StorageBindingInfo> ReplicationBindings
        {
            get; 
            private set;
        }

        public List<VolumeInfo> Volumes
        {
            get; 
            private set;
        }

        private void parseRecordingInformation(IArchive archive)
        {
            RecordingInformation recInfo = archive.GetRecordingInformation(false);

            if (recInfo == null)
            {
                return;
            }

            // Sizes are scaled from megabytes to bytes; for example, a RecordingSize of 500
            // becomes 500 * 1048576 = 524288000.
            RecordingSize = recInfo.RecordingSize * MEGABYTE;
            SystemSize = recInfo.SystemSize * MEGABYTE;
            Capacity = recInfo.Capacity * MEGABYTE;
            // Unlike the three sizes, the rate is copied unscaled.
            RecordingRate = recInfo.RecordingRate;
        }

        private void parseStorageBindings(IArchive archive)
        {
            var bindings = archive.GetAllBindingsBy<IStorageArchiveBinding>();
            if (bindings != null)
            {
                // The bindings are materialized with ToList before the loop, so the source
                // sequence is enumerated exactly once.
                foreach (IStorageArchiveBinding binding in bindings.ToList())
                {
                    StorageBindings.Add(new StorageBindingInfo(binding));
                }
            }
        }

        private void parseReplicationBindings(IArchive archive)
        {
            var bindings = archive.GetAllBindingsBy<IReplicationArchiveBinding>();
            if (bindings != null)
            {
                foreach (IReplicationArchiveBinding binding in bindings.ToList())
                {
                    // Replication bindings go into a list typed as StorageBindingInfo, so
                    // SourceArchiveName is reachable only through the runtime type of each entry.
                    ReplicationBindings.Add(new ReplicationBindingInfo(binding));
                }
            }
        }

        private void parseVolumes(IArchive archive)
        {
            // Each remote file becomes one VolumeInfo holding its path and size.
            foreach (RemoteFile volume in archive.VolumeFiles)
            {
                Volumes.Add(new VolumeInfo(volume));
            }
        }
    }

    internal class StorageBindingInfo
    {
        public StorageBindingInfo(IArchiveBinding binding)
        {
            BindingName = binding.Name;
            AccessPoints = binding.AccessPoints;
            MaximumFramerate = (uint)binding.MaximumFramerate;
            // Only ArchiveWriteMode.Permanent maps to true; every other write mode gives false.
            PermanentWrite = binding.WriteMode == ArchiveWriteMode.Permanent;
            IsOnline = binding.IsOnline;
            BufferingTime = binding.BufferingTime;
            CurrentState = binding.CurrentState;
        }

        public string BindingName
        {
            get;
            private set;
        }

        public IEnumerable<string> AccessPoints
        {
            get;
            private set;
        }

        public uint MaximumFramerate
        {
            get;
            private set;
        }

        public bool PermanentWrite
        {
            get; 
            private set;
        }

        public bool IsOnline
        {
            get; 
            private set;
        }

        public uint BufferingTime
        {
            get; 
            private set;
        }

        public ArchiveState CurrentState
        {
            get; 
            private set;
        }
    }

    internal class ReplicationBindingInfo : StorageBindingInfo
    {
        public ReplicationBindingInfo(IReplicationArchiveBinding binding) : base(binding)
        {
            SourceArchiveName = binding.SourceArchiveName;
        }

        public string SourceArchiveName
        {
            get; 
            private set;
        }
    }

    public class VolumeInfo
    {
        // format "vol|size"
        public static List<VolumeInfo> ParseVolumeInfoList(string value)
        {
            var parameters = new List<VolumeInfo>();
            try
            {
                // Expects comma-separated "volume|size" pairs. For example, "C:|100,D:|200" yields
                // two entries with sizes 100 and 200, and any text after a second '|' is ignored.
                // An empty string, an entry without '|' or a non-numeric size throws inside the
                // loop and is rethrown as BadCommandException with the input text and the reason,
                // so the caller never gets a partial list.
                foreach (string volume in value.Split(','))
                {
                    string[] nameValue = volume.Split('|');
                    parameters.Add(new VolumeInfo(nameValue[0], long.Parse(nameValue[1])));
                }
            }
            catch (Exception e)
            {
                throw new BadCommandException(string.Format("Can't parse volumes parameter value - \"{0}\". Reason - {1}", value, e.Message));
            }

            return parameters;
        }

        /// <summary>
        /// Used only by the parser above; the public constructor builds the same shape from a
        /// RemoteFile.
        /// </summary>
        private VolumeInfo(string volume, long size)
        {
            Volume = volume;
            Size = size;
        }

        public VolumeInfo(RemoteFile file)
        {
            Size = file.Size;
            Volume = file.Path;
        }

        public string Volume
        {
            get;
            private set;
        }

        public long Size
        {
            get;
            private set;
        }
    }

    #endregion

    #region Group model
    internal class GroupInfo
    {
        public GroupInfo(IGroupsManager manager, Group group)
        {
            // Groups starts empty and nothing here fills it; child GroupInfo instances must be
            // added afterwards through the list.
            Parameters = new GroupParameters(group);
            // The member names come from the manager at construction time, not from the group
            // object itself.
            Objects = manager.Objects(group);
            Groups = new List<GroupInfo>();
        }

        public GroupParameters Parameters
        {
            get;
            private set;
        }

        public IEnumerable<string> Objects
        {
            get;
            private set;
        }
        
        public List<GroupInfo> Groups
        {
            get;
            private set;
        }
    }
    #endregion

    internal static class JsonSerializaion
    {
        /// <summary>
        /// The settings object is built once by the static initializer and shared by every
        /// Serialize call.
        /// </summary>
        private static readonly JsonSerializerSettings JSON_SETTINGS = getOptions();

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, JSON_SETTINGS);
        }

        private static JsonSerializerSettings getOptions()
        {
            return new JsonSerializerSettings
            {
                Formatting = Newtonsoft.Json.Formatting.Indented,
                Converters =
                {
                    new StringEnumConverter
                    {
                        // StringEnumConverter writes enum values as their names instead of
                        // numbers, and with camel casing off the names keep their declared casing.
                        CamelCaseText = false
                    }
                }
            };
        }
    }

    internal static class VisualElementHelper
    {
        public static EquipmentInfo CreateVisualElementEquipmentInfo(IVisualElement element)
        {
            // The checks run in a fixed order and the first matching interface wins, so an element
            // implementing several of them is modelled as a polyline first, then as a rectangle.
            // Any other type raises BadCommandException with the element's uid.
            if (element is IPolyline)
            {
                return new PolylineInfo(element as IPolyline);
            }

            if (element is IRectangle)
            {
                return new RectangleInfo(element as IRectangle);
            }

            if (element is IImageMask)
            {
                return new ImageMaskInfo(element as IImageMask);
            }

            throw new BadCommandException("Unknown visual element type. Uid = " + element.GetUid());
        }
    }

    public static class ModelObjectHelper
    {
        private static readonly List<Type> _modelObjectTypes;

        static ModelObjectHelper()
        {
            // The assembly is scanned once in the static constructor, with inherited attributes
            // counted. The resulting list keeps the order that GetTypes returns, and
            // CreateModel(object) relies on that order.
            _modelObjectTypes = Assembly.GetExecutingAssembly().GetTypes()
                .Where((type) => type.GetCustomAttributes(typeof(ModelObjectTypeAttribute), true).Any())
                .ToList();
        }

        public static IModelObject CreateModel(object obj)
        {
            foreach (var type in _modelObjectTypes)
            {
                // The attribute is read again on each call for every candidate type; the first
                // type whose attribute Type accepts obj is chosen.
                var attr = (type.GetCustomAttributes(typeof(ModelObjectTypeAttribute), true).FirstOrDefault())
                            as ModelObjectTypeAttribute;
                
                // IsInstanceOfType returns false for null, so a null obj matches nothing and the
                // method returns null.
                if (attr != null && attr.Type.IsInstanceOfType(obj))
                {
                    // The chosen type needs a public constructor that accepts obj. If the created
                    // instance does not implement IModelObject, the 'as' cast yields null.
                    return Activator.CreateInstance(type, new[] { obj }) as IModelObject;
                }
            }

            return null;
        }

        public static IModelObject CreateModel(string modelType)
        {
            // Matching is on the simple type name, case-sensitive and ordinal. The type then needs
            // a parameterless constructor, and an unknown name returns null.
            var type = _modelObjectTypes.FirstOrDefault(t => t.Name.Equals(modelType));
            if (type != default(Type))
            {
                return Activator.CreateInstance(type) as IModelObject;
            }

            return null;
        }
    }
}
