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
}
