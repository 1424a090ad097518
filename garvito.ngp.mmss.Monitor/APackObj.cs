/*
 * Plain value types and enumerations for analytics data: an HSV color triple, mask kinds and a
 * mask record, detected object classes, value type codes and a skeleton record. None carry
 * behavior. Enum members have explicit numbers, so adding members does not shift the values of
 * existing ones.
 */
using System;
using System.Collections.Generic;
using System.Collections;


namespace garvito.ngp.mmss.Monitor
{
    #region HSVHue
    public struct HSV
    {
        public double H;
        public double S;
        public double V;
    }
    #endregion HSVHue

    #region MaskObject
    public enum EMaskType
    {
        EMT_MotionMask = 0,
        EMT_ColorMask = 1,
        EMT_PrivateMask = 2,   /* свою маску, формат - на усмотрение разработчика анализаторов */
        EMT_BinaryMask = 3,   /* бинарная маска, в которой элемент 1 - выход за пределы маски */
        EMT_SmokeMask = 4,  /* бинарная маска, в которой элемент 1 - задымленность */
        EMT_QueueMask = 5,  /* бинарная маска, в которой элемент 1 - площадь очереди */
        EMT_WaterLevelMask = 6,  /* уровень жидкости */
        EMT_ObjectCountMask = 7 /* количество объектов */
    };

    /// <summary>
    /// Mask holds the raw bytes, with width and height beside them. timestamp is null when no time
    /// is attached, and data carries extra named values.
    /// </summary>
    public struct MaskObject
    {
        public EMaskType type;
        public byte[] Mask;
        public int width;
        public int height;
        public Nullable<DateTime> timestamp;
        public IDictionary<String, object> data;
    }
    #endregion MaskObject

    #region AppObject

    #region EObjectTypes
    #region EventsEnums
    public enum EObjectTypes
    {
        EOTUnknown = 0,
        EOTMan = 1,
        EOTCrowd = 2,
        EOTCar = 3,
        EOTUnattended = 4,
        EOTFace = 5,
        EOTAnimal = 6,
        EOTRobotDog = 7,
        EOTSmoke = 8,
        EOTFire = 9,
        EOTClassicCar = 10,
        EOTMotorcycle = 11,
        EOTBus = 12,
        EOTBicyclist = 13,
        EOTSack = 14,
        EOTBox = 15,
        EOTGasBottle = 16,
    }
    #endregion EventsEnums

    #endregion EObjectTypes

    public enum EValueType
    {
        /// <summary>
        /// Codes start at 1, so 0 matches no member.
        /// </summary>
        VT_INT8 = 1,
        VT_INT16 = 2,
        VT_INT32 = 3,
        VT_INT64 = 4,
        VT_DOUBLE = 5,
        VT_STRING = 6,
        VT_WSTRING = 7,
        VT_UINT32 = 8,
        VT_UINT64 = 9,
        VT_BINBUFF = 10,
    }

    /// <summary>
    /// id and timestamp identify one skeleton, and segments holds its bones.
    /// </summary>
    public struct HumanBoneObject
    {
        public int id;
        public IEnumerable<Segment> segments;
        public DateTime timestamp;
    }
    #endregion AppObject
}
