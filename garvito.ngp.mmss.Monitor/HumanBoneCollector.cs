/*
 * Decodes raw application-data frames into skeletons, keeping the latest one for each object id.
 * Update deserializes a buffer and clears the stored set on a keyframe, so other frames merge into
 * what is already held. Each "human_bone_object" entry has its named keypoint coordinates turned
 * into line segments by parseValues, following a fixed table of joints. Keypoints that belong to
 * no complete pair become zero-length segments. The timestamp is read as milliseconds counted from
 * TimestampQword.Zero.
 */
using Ch.Elca.Iiop.Idl;
using NGPMMSSMonitor;
using NGPMMSSSDK;
using NGPMMSS_DATALib;
using garvito.ru.MMSS.MonitorR;
using garvito.ru.mmss.MonitorContainer;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace garvito.ngp.mmss.Monitor
{
    class HumanBoneCollector : IAppDataCollector<HumanBoneObject>
    {
        const string HUMAN_BONE_OBJECT = "human_bone_object";

        /// <summary>
        /// Order matters because CONNECTED_POINTS refers to these names by index: index 0 is "nose"
        /// and index 1 is "neck".
        /// </summary>
        static readonly string[] POINT_NAMES = {
            "nose", "neck",
            "rightShoulder", "rightElbow", "rightWrist",
            "leftShoulder", "leftElbow", "leftWrist",
            "rightHip", "rightKnee", "rightAnkle",
            "leftHip", "leftKnee", "leftAnkle",
            "rightEye", "leftEye", "rightEar", "leftEar"
        };

        /// <summary>
        /// Each pair gives two indices into POINT_NAMES to join; for example (2, 3) links
        /// rightShoulder to rightElbow.
        /// </summary>
        static readonly Tuple<int, int>[] CONNECTED_POINTS = {
            Tuple.Create(1, 2),
            Tuple.Create(1, 5),
            Tuple.Create(2, 3), Tuple.Create(3, 4),
            Tuple.Create(5, 6), Tuple.Create(6, 7),
            Tuple.Create(1, 8), Tuple.Create(8, 9), Tuple.Create(9, 10),
            Tuple.Create(1, 11), Tuple.Create(11, 12), Tuple.Create(12, 13),
            Tuple.Create(1, 0),
            Tuple.Create(0, 14), Tuple.Create(14, 16),
            Tuple.Create(0, 15), Tuple.Create(15, 17),
        };

        CAppDataDeserializerImpl _deserializer = new CAppDataDeserializerImpl();
        /// <summary>
        /// Keyed by objectId and kept between non-keyframe updates, so such a frame only adds or
        /// replaces the ids it contains.
        /// </summary>
        Dictionary<int, HumanBoneObject> _objects = new Dictionary<int, HumanBoneObject>();

        public void Update(IntPtr buf, int len)
        {
            List<SAppDataObject> objects;
            EAppDataFrameType frameType;
            _deserializer.Deserialize(buf, len, out objects, out frameType);
            if (EAppDataFrameType.FT_Keyframe == frameType)
                _objects.Clear();
            foreach (var obj in objects)
            {
                switch (obj.className)
                {
                    case HUMAN_BONE_OBJECT:
                        object oid;
                        if (obj.values.TryGetValue("objectId", out oid))
                        {
                            // Unboxing requires the stored value to be exactly an int; any other
                            // boxed type throws InvalidCastException.
                            int id = (int)oid;
                            // Negative ids are ignored.
                            if (0 <= id)
                            {
                                HumanBoneObject bones = default(HumanBoneObject);
                                bones.id = id;
                                // An entry with no usable coordinates is not stored, and it does
                                // not remove an earlier skeleton with the same id.
                                if (parseValues(ref bones, obj.values))
                                    _objects[bones.id] = bones;
                            }
                        }
                        break;
                }
            }
        }

        public IEnumerable<HumanBoneObject> Objects
        {
            get
            {
                // Enumeration is lazy over the live dictionary, so a call to Update while a caller
                // is still iterating makes the enumerator throw.
                foreach (var obj in _objects.Values)
                    yield return obj;
            }
        }

        static bool parseValues(ref HumanBoneObject obj, IDictionary<string, object> values)
        {
            var points = new Dictionary<string, PointF>();
            foreach (var name in POINT_NAMES)
            {
                object px, py;
                // A point counts only if both keys exist, for example "leftEye_X" and "leftEye_Y";
                // Convert.ToSingle accepts any convertible numeric value.
                if (values.TryGetValue(name + "_X", out px) && values.TryGetValue(name + "_Y", out py))
                    points[name] = new PointF(Convert.ToSingle(px), Convert.ToSingle(py));
            }
            if (0 == points.Count)
                return false;
            var segments = new List<Segment>();
            var usedPoints = new HashSet<int>();
            foreach (var cp in CONNECTED_POINTS)
            {
                Segment s;
                // A segment is added only when both ends are present; the endpoints that are used
                // are recorded for the lone-point pass below.
                if (points.TryGetValue(POINT_NAMES[cp.Item1], out s.start) && points.TryGetValue(POINT_NAMES[cp.Item2], out s.end))
                {
                    segments.Add(s);
                    usedPoints.Add(cp.Item1);
                    usedPoints.Add(cp.Item2);
                }
            }
            // Present points that joined no segment are kept as zero-length segments. For example,
            // a frame with only "nose" gives a single segment from nose to nose.
            for (int i = 0; i < POINT_NAMES.Length; ++i)
            {
                PointF p;
                if (!usedPoints.Contains(i) && points.TryGetValue(POINT_NAMES[i], out p))
                    segments.Add(new Segment { start = p, end = p });
            }
            // The list holds the connected pairs in table order, followed by the lone points in
            // index order.
            obj.segments = segments;
            parseTimestamp(ref obj, values);
            return true;
        }

        static void parseTimestamp(ref HumanBoneObject obj, IDictionary<string, object> values)
        {
            object val;
            if (values.TryGetValue("timestamp", out val))
                obj.timestamp = TimestampQword.Convert((ulong)val);
            else
                obj.timestamp = DateTime.MinValue;
        }
    }

    public class TimestampQword
    {
        public static DateTime Zero = new DateTime(1900, 1, 1);

        public static DateTime Convert(ulong timestampQword)
        {
            // Treats the value as milliseconds after Zero, so 1000 gives Zero plus one second.
            return Zero.Add(new TimeSpan((long)timestampQword * TimeSpan.TicksPerMillisecond));
        }

        public static ulong Convert(DateTime timestamp)
        {
            // The inverse conversion; integer division drops any part of a millisecond.
            return (ulong)((timestamp.Ticks - Zero.Ticks) / TimeSpan.TicksPerMillisecond);
        }
    }
}
