/*
 * Turns string parameters from command dictionaries into typed values. It handles polylines
 * written as "direction|x,y|x,y…", rectangles written as "x,y,w,h", group create and update
 * fields, and archive volume specs written as "volume|size|format". Each class exposes a static
 * GetParameterList that joins its recognised keys with commas. ParameterUtility.SetValue feeds
 * group fields and passes an empty string for absent keys, so those properties become empty rather
 * than null.
 */
namespace lorvivio.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using Drarerex.Ngp.BusinessLayer.Configuration;
    using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
    using garvito.ngp.BusinessLayer.Global;
    using System.Linq;

    #region VisualElementParameters
    /// <summary>
    /// Represents parameters for VisualElement:create/Update commands
    /// </summary>
    internal class PolylineModel
    {
        /// <summary>
        /// Parses polyline parameters
        /// </summary>
        /// <param name="value"></param>
        public PolylineModel(string value)
        {
            // normalDirection|List<X,Y>
            List<string> pointsList = value.Split('|').ToList();
            // A direction token plus at least two points is required. "L|0,0" gives only two
            // tokens and is rejected, while "R|0,0|10.5,20" gives RIGHT with the points (0,0) and
            // (10.5,20).
            if (pointsList.Count < 3)
            {
                throw new BadCommandException("can't parse polyline");
            }

            // Any token other than L or R, in either case, including an empty one, gives BOTH.
            NormalDirection = parseNormalDirection(pointsList[0]);

            List<PointF> points = new List<PointF>();
            for (int idx = 1; idx < pointsList.Count; idx++)
            {
                // Parsing uses the invariant culture, so the decimal separator is '.'. Coordinates
                // after the second one are ignored, and a missing y throws an index error rather
                // than BadCommandException.
                string[] xy = pointsList[idx].Split(',');
                points.Add(new PointF(
                    float.Parse(xy[0], CultureInfo.InvariantCulture.NumberFormat), 
                    float.Parse(xy[1], CultureInfo.InvariantCulture.NumberFormat)));
            }

            Points = points;
        }
        public IList<PointF> Points
        {
            get;
            private set;
        }

        public NormalDirection NormalDirection
        {
            get;
            private set;
        }

        private NormalDirection parseNormalDirection(string value)
        {
            switch (value.ToUpper())
            {
                case "L":
                    return NormalDirection.LEFT;
                case "R":
                    return NormalDirection.RIGHT;
                default:
                    return NormalDirection.BOTH;
            }
        }
    }

    internal class VisualElementParameters
    {
        private const string PROP_VISUAL_ELEMENT_TYPE = "VisualElementType";
        private const string PROP_POINTS = "Points";
        private const string PROP_SHAPE = "Shape";
        private const string PROP_IMAGE_MASK = "ImageMask";
        private const string PROP_REPLACE_IF_EXIST = "ReplaceIfExist";
        
        /// <summary>
        /// Parses parameters for visual elements create/update/remove commands
        /// </summary>
        /// <param name="parameters"></param>
        public VisualElementParameters(Dictionary<string, string> parameters)
        {
            Parameters = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                // Keys are matched case-sensitively; anything not listed in the cases is kept
                // unchanged in Parameters.
                switch (kvp.Key)
                {
                    case PROP_POINTS: Polyline = new PolylineModel(kvp.Value); break;
                    case PROP_SHAPE:
                        // For example, "10,20,100,50" gives a rectangle at (10,20) of size 100 by
                        // 50. Fewer than four parts throws, and extra parts are ignored.
                        List<string> xywh = kvp.Value.Split(',').ToList();
                        Shape = new RectangleF(
                            float.Parse(xywh[0], CultureInfo.InvariantCulture.NumberFormat),
                            float.Parse(xywh[1], CultureInfo.InvariantCulture.NumberFormat),
                            float.Parse(xywh[2], CultureInfo.InvariantCulture.NumberFormat),
                            float.Parse(xywh[3], CultureInfo.InvariantCulture.NumberFormat));
                        break;
                    case PROP_IMAGE_MASK: ImageMask = kvp.Value; break;
                    case PROP_VISUAL_ELEMENT_TYPE: VisualElementType = kvp.Value; break;
                    case PROP_REPLACE_IF_EXIST: 
                        int ifExist;
                        // A non-integer value leaves ReplaceIfExist null without raising an error.
                        if (!int.TryParse(kvp.Value, out ifExist))
                        {
                            break;
                        }

                        ReplaceIfExist = ifExist;
                        break;
                    default:
                        Parameters.Add(kvp.Key, kvp.Value);
                        break;
                }
            }
        }

        public static string GetParameterList()
        {
            // Lists only the keys that have dedicated handling; other keys still pass through into
            // Parameters.
            string[] parameters =
                {
                    PROP_VISUAL_ELEMENT_TYPE,
                    PROP_POINTS, 
                    PROP_SHAPE,
                    PROP_IMAGE_MASK, 
                    PROP_REPLACE_IF_EXIST
                };
            return string.Join(",", parameters);
        }


        public string VisualElementType
        {
            get;
            private set;
        }

        public PolylineModel Polyline
        {
            get; 
            private set;
        }

        public RectangleF? Shape
        {
            get;
            private set;
        }

        public string ImageMask
        {
            get;
            private set;
        }

        public int? ReplaceIfExist
        {
            get;
            private set;
        }

        public Dictionary<string, string> Parameters
        {
            get;
            set;
        }
    }
    #endregion

    #region Group parameters
    /// <summary>
    /// Parameters for Group 'create' command
    /// </summary>
    internal class GroupParameters
    {
        private const string PROP_ID = "Id";
        private const string PROP_SHORT_NAME = "ShortName";
        private const string PROP_LONG_NAME = "LongName";
        private const string PROP_DESCRIPTION = "Description";

        /// <summary>
        /// Constructor from creation parameters
        /// </summary>
        /// <param name="parameters"></param>
        public GroupParameters(Dictionary<string, string> parameters)
        {
            // SetValue calls each setter even when the key is absent, passing "", so missing
            // fields become empty strings.
            ParameterUtility.SetValue(parameters, PROP_ID, (v) => { Id = v; });
            ParameterUtility.SetValue(parameters, PROP_SHORT_NAME, (v) => { ShortName = v; });
            ParameterUtility.SetValue(parameters, PROP_LONG_NAME, (v) => { LongName = v; });
            ParameterUtility.SetValue(parameters, PROP_DESCRIPTION, (v) => { Description = v; });
        }

        /// <summary>
        /// Constructor from BusinessLayer group
        /// </summary>
        /// <param name="group"></param>
        public GroupParameters(Group group)
        {
            // The id is stored as text so that both constructors fill the same string-typed
            // properties.
            Id = group.Id.ToString();
            ShortName = group.Name.Short;
            LongName = group.Name.Long;
            Description = group.Description;
        }

        public static string GetParameterList()
        {
            string[] parameters =
                {
                    PROP_ID,
                    PROP_SHORT_NAME,
                    PROP_LONG_NAME,
                    PROP_DESCRIPTION
                };
            return string.Join(",", parameters);
        }


        public string Id
        {
            get;
            private set;
        }

        public string ShortName
        {
            get;
            private set;
        }

        public string LongName
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Parameters for Group 'update' command
    /// </summary>
    internal class GroupUpdateParameters
    {
        private const string PROP_BIND = "Bind";
        private const string PROP_UNBIND = "Unbind";

        /// <summary>
        /// Constructor from update parameters
        /// </summary>
        /// <param name="parameters"></param>
        public GroupUpdateParameters(Dictionary<string, string> parameters)
        {
            // An absent or empty value gives an empty list, and "a,b" gives ["a","b"]. Because the
            // setter always runs, Bind and Unbind are non-null by the time of the check below.
            ParameterUtility.SetValue(parameters, PROP_BIND, (v) => { 
                Bind = string.IsNullOrEmpty(v) ? 
                    new List<string>() : 
                    v.Split(',').ToList(); 
            });

            ParameterUtility.SetValue(parameters, PROP_UNBIND, (v) => {
                Unbind = string.IsNullOrEmpty(v) ? 
                    new List<string>() : 
                    v.Split(',').ToList(); 
            });

            // At least one of the two lists must be non-empty, otherwise the command is rejected
            // with the supported keys listed.
            if (!Bind.Any() && !Unbind.Any())
            {
                throw new BadCommandException("Cameras are not specified. Supported parameters are: " + GetParameterList());
            }
        }

        public IEnumerable<string> Bind
        {
            get; 
            private set;
        }

        public IEnumerable<string> Unbind
        {
            get; 
            private set;
        }

        public static string GetParameterList()
        {
            string[] parameters =
            {
                PROP_BIND,
                PROP_UNBIND
            };

            return string.Join(",", parameters);
        }
    }
    #endregion

    #region Archive parameters
    internal class VolumeInitInformation
    {
        /// <summary>
        /// Expects "volume|size|needFormat"; for example, "D:|10.5|true" gives D:, 10.5 and true.
        /// Fewer than three fields or an unparsable size returns null instead of throwing.
        /// </summary>
        public static VolumeInitInformation Parse(string volumeInfo)
        {
            var data = volumeInfo.Split('|');
            if (data.Length < 3)
            {
                return null;
            }

            double size;
            // NumberStyles.Number with the invariant culture accepts '.' decimals and ','
            // thousands separators, such as "1,000.5".
            if (!double.TryParse(data[1], NumberStyles.Number, CultureInfo.InvariantCulture, out size))
            {
                return null;
            }

            // Only "true", in any letter case, sets NeedFormat; every other text gives false.
            return new VolumeInitInformation(data[0], size, data[2].Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        private VolumeInitInformation(string volume, double size, bool needFormat)
        {
            Volume = volume;
            Size = size;
            NeedFormat = needFormat;
        }

        public string Volume
        {
            get;
            private set;
        }

        public double Size
        {
            get;
            private set;
        }

        public bool NeedFormat
        {
            get;
            private set;
        }
    }

    internal class ArchiveCreateParameters
    {
        private const string PROP_VOLUMES = "Volumes";

        public static ArchiveCreateParameters Parse(Dictionary<string, string> parameters)
        {
            // Name and Color are checked for presence only; their values are not validated here.
            if (!parameters.ContainsKey("Name") || !parameters.ContainsKey("Color"))
            {
                return null;
            }

            string volumes;
            if(!parameters.TryGetValue(PROP_VOLUMES, out volumes))
            {
                return null;
            }

            // The comma list is split into volume specs, and entries that fail to parse become
            // null and are dropped, so the result can be empty without any error.
            var vol = (from volume in volumes.Split(',') select VolumeInitInformation.Parse(volume)).ToList();
            vol.RemoveAll((volume) => volume == null);
            return new ArchiveCreateParameters(vol, parameters);
        }

        private ArchiveCreateParameters(IEnumerable<VolumeInitInformation> volumes, Dictionary<string, string> parameters)
        {
            Volumes = volumes;
            // The whole input dictionary is kept, including the Name, Color and Volumes entries.
            CommonParameters = parameters;
        }

        public IEnumerable<VolumeInitInformation> Volumes
        {
            get;
            private set;
        }

        public Dictionary<string, string> CommonParameters
        {
            get;
            private set;
        }
    }
    #endregion

    public static class ParameterUtility
    {
        public delegate void SetterDelegate(string value);

        /// <summary>
        /// Returns whether the key was present; a setter that throws is silenced and makes the
        /// result false.
        /// </summary>
        public static bool SetValue(Dictionary<string, string> parameters, string propertyName, SetterDelegate setter)
        {
            string value;
            var isSpecified = parameters.TryGetValue(propertyName, out value);

            try
            {
                // An absent key still invokes the setter with an empty string, so callers always
                // get a value assigned.
                setter(isSpecified ? value : "");
            }
            catch
            {
                return false;
            }
            return isSpecified;
        }
    }
}
