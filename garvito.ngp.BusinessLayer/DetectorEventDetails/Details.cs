/*
 * Detector event details that 044 (EventTypes.cs, EventMapper.cs, ReadAlertsConverter.cs) builds from the
 * events it receives and 043's face lists name.
 */
using System;

namespace garvito.ngp.BusinessLayer.DetectorEventDetails
{
    public enum EGender
    {
        GenderUnknown = 0, eUnknown = GenderUnknown, EG_Unknown = GenderUnknown,
        Male = 1, eMale = Male,
        Female = 2, eFemale = Female
    }

    /// <summary>A frame's rectangle, in parts of the frame, with the index of the object it bounds.</summary>
    public class Rectangle : Detail
    {
        public Rectangle(double left, double top, double right, double bottom) : this(0, left, top, right, bottom) { }

        public Rectangle(int index, double left, double top, double right, double bottom)
        {
            Index = index;
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Index { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public class FaceRecognitionResult : Detail
    {
        public FaceRecognitionResult() { }
        public FaceRecognitionResult(Guid faceId) { FaceId = faceId; }

        public Guid FaceId { get; set; }
        public int Age { get; set; }
        public EGender Gender { get; set; }
        public garvito.ngp.Common.Temperature FaceTemperature { get; set; }
    }

    /// <summary>A face found in a face list (its list, listed face and matched face).</summary>
    public class ListedFaceDetectedInfo : Detail
    {
        public ListedFaceDetectedInfo(Guid listId, Guid listedFaceId, Guid matchedFaceId, float score, string originId, DateTime faceAppearedTime)
        {
            ListId = listId; ListedFaceId = listedFaceId; MatchedFaceId = matchedFaceId; Score = score; OriginId = originId; FaceAppearedTime = faceAppearedTime;
        }

        public Guid ListId { get; private set; }
        public Guid ListedFaceId { get; private set; }
        public Guid MatchedFaceId { get; private set; }
        public float Score { get; private set; }
        public string OriginId { get; private set; }
        public DateTime FaceAppearedTime { get; private set; }
    }

    /// <summary>A face found in a list of an outside recognition system, whose ids are its own.</summary>
    public class ExternalListedFaceDetectedInfo : Detail
    {
        public ExternalListedFaceDetectedInfo(string listId, string listedFaceId, string matchedFaceId, float score, string originId, DateTime faceAppearedTime, string externalSystemTypeName)
        {
            ListId = listId; ListedFaceId = listedFaceId; MatchedFaceId = matchedFaceId; Score = score; OriginId = originId;
            FaceAppearedTime = faceAppearedTime; ExternalSystemTypeName = externalSystemTypeName;
        }

        public string ListId { get; private set; }
        public string ListedFaceId { get; private set; }
        public string MatchedFaceId { get; private set; }
        public float Score { get; private set; }
        public string OriginId { get; private set; }
        public DateTime FaceAppearedTime { get; private set; }
        public string ExternalSystemTypeName { get; private set; }
    }

    /// <summary>A plate found in a plate list.</summary>
    public class ListedLPRDetectedInfo : Detail
    {
        public ListedLPRDetectedInfo(Guid listId, Guid listedLprId, Guid matchedLprId, string originId, DateTime plateAppearedTime)
        {
            ListId = listId; ListedLprId = listedLprId; MatchedLprId = matchedLprId; OriginId = originId; PlateAppearedTime = plateAppearedTime;
        }

        public Guid ListId { get; private set; }
        public Guid ListedLprId { get; private set; }
        public Guid MatchedLprId { get; private set; }
        public string OriginId { get; private set; }
        public DateTime PlateAppearedTime { get; private set; }
    }

    /// <summary>The least and the most people a queue detector counted.</summary>
    public class QueuedDetectorInfo : Detail
    {
        public QueuedDetectorInfo(int min, int max) { Min = min; Max = max; }

        public int Min { get; private set; }
        public int Max { get; private set; }
    }

    /// <summary>A ray's (sensor's) reading: its label, level and range.</summary>
    public class RayInfo : Detail
    {
        public RayInfo(string label, double level, double max, double min) { Label = label; Level = level; Max = max; Min = min; }

        public string Label { get; private set; }
        public double Level { get; private set; }
        public double Max { get; private set; }
        public double Min { get; private set; }
    }

    public class GeoPositionInfo : Detail
    {
        public GeoPositionInfo(float latitude, float longitude) { Latitude = latitude; Longitude = longitude; }

        public float Latitude { get; private set; }
        public float Longitude { get; private set; }
    }
}
