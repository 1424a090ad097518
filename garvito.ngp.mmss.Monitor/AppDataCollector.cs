/*
 * Decodes binary frames, handed over as an unmanaged pointer, into generic objects (id, class
 * name, named values), and typed collectors turn those into domain objects. Deserialize copies the
 * bytes into a reusable buffer and reads the frame header and class table through readSchema. It
 * then reads the object count and each object through ReadObject, which checks member ids and
 * types against the cached class table. The class table is parsed once per schema name and
 * version; later keyframes skip it using its remembered size, so frames must reach one
 * deserializer instance in stream order. Each collector owns its own deserializer and collected
 * state, clears that state on keyframes and merges or appends objects on other frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using garvito.ngp.Common;

namespace garvito.ngp.mmss.Monitor
{
	/// <summary>
	/// One decoded object. Values are keyed by member name and hold boxed sbyte, short, int, long,
	/// double, string, uint, ulong or byte[] depending on the member's schema type.
	/// </summary>
	public class SAppDataObject
	{
		public uint id;
		public string className;
		public Dictionary<string, object> values;
	}

	/// <summary>
	/// Stateful between calls: the class table read from one keyframe is reused to decode the
	/// objects of later frames with the same schema.
	/// </summary>
	public class CAppDataDeserializerImpl : IAppDataDeserializer
	{
		public void Deserialize(IntPtr buffer,
								int length,
								out List<SAppDataObject> objects,
								out EAppDataFrameType frameType)
		{
			// A non-positive length returns an empty list and reports a keyframe.
			objects = new List<SAppDataObject>();
			frameType = EAppDataFrameType.FT_Keyframe;

			if (length <= 0)
				return;
			// The buffer only grows. A 2,000,000-byte frame replaces the 1 MiB array with one of
			// exactly 2,000,000 bytes, which is then kept for later frames.
			if (_buffer.Length < length)
				_buffer = new byte[length];
			Marshal.Copy(buffer, _buffer, 0, length);
			// The stream is limited to length, so reading past the frame's end fails instead of
			// returning leftover bytes from an earlier, larger frame.
			using (var reader = new BinaryReader(new MemoryStream(_buffer, 0, length), Encoding.UTF8))
			{
				// The returned schema is ignored here; what matters is the side effect on _schema
				// and _classes.
				readSchema(reader, out frameType);
				// Without known classes, such as a delta frame arriving before any keyframe of the
				// current schema, the object section is not read.
				if (_schema.classes != null && _schema.classes.Count > 0)
				{
					// The count is 16-bit, so a frame holds at most 65535 objects.
					ushort numObjects = reader.ReadUInt16();
					for (int i = 0; i < numObjects; ++i)
						objects.Add(ReadObject(reader));
				}
			}
		}

		/// <summary>
		/// The 16-bit prefix counts bytes, not characters: a UTF-16 "ab" has a prefix of 4.
		/// </summary>
		private string readString(BinaryReader reader, Encoding encoding)
		{
			var length = reader.ReadUInt16();
			var bytes = reader.ReadBytes(length);
			return encoding.GetString(bytes);
		}

		/// <summary>
		/// Maps each schema type to the matching BinaryReader call and boxes the result. Binary
		/// buffers are handled in ReadObject before this is reached.
		/// </summary>
		private object readValue(BinaryReader reader, EValueType type)
		{
			switch (type)
			{
				case EValueType.VT_INT8:
					return reader.ReadSByte();
				case EValueType.VT_INT16:
					return reader.ReadInt16();
				case EValueType.VT_INT32:
					return reader.ReadInt32();
				case EValueType.VT_INT64:
					return reader.ReadInt64();
				case EValueType.VT_DOUBLE:
					return reader.ReadDouble();
				case EValueType.VT_STRING:
					return readString(reader, Encoding.UTF8);
				case EValueType.VT_WSTRING:
					return readString(reader, Encoding.Unicode);
				case EValueType.VT_UINT32:
					return reader.ReadUInt32();
				case EValueType.VT_UINT64:
					return reader.ReadUInt64();
				default:
					throw new Exception(string.Format("Unknown data type '{0}'", (int)type));
			}
		}

		/// <summary>
		/// Header layout: 16-bit size field, signed keyframe flag (nonzero means keyframe), UTF-8
		/// schema name, 64-bit version; keyframes may follow this with the class table.
		/// </summary>
		private SAppDataSchema readSchema(BinaryReader reader, out EAppDataFrameType frameType)
		{
			var schemaSize = reader.ReadUInt16();
			frameType = (reader.ReadSByte() != 0) ?
				EAppDataFrameType.FT_Keyframe :
				EAppDataFrameType.FT_Deltaframe;
			var schemaName = readString(reader, Encoding.UTF8);
			var version = reader.ReadUInt64();

			// A change of name or version discards every cached class. A _schemaSize of zero marks
			// that the next keyframe's table must be parsed.
			if (_schemaName != schemaName || _version != version)
			{
				// new schema => clear old one
				_schema = new SAppDataSchema();
				_schema.classes = new Dictionary<string, Dictionary<string, EValueType>>();
				_classes.Clear();
				_schema.schemaName = _schemaName = schemaName;
				_version = version;
				_schemaSize = 0;
			}

			// Only keyframes carry the class table; delta frames go straight to the objects.
			if (frameType == EAppDataFrameType.FT_Keyframe)
			{
				if (_schemaSize == 0)
				{
					// The bytes the table occupies are measured so that later keyframes of the
					// same schema can skip it. A 120-byte table gives _schemaSize 120, and the
					// next keyframe calls ReadBytes(120).
					long beforePos = reader.BaseStream.Position;
					ushort numClasses = reader.ReadUInt16();
					for (ushort i = 0; i < numClasses; ++i)
					{
						var classMembers = new Dictionary<string, EValueType>();
						SClassInfo classInfo = new SClassInfo();
						uint classId = reader.ReadUInt32();
						classInfo.name = readString(reader, Encoding.UTF8);

						ushort numMembers = reader.ReadUInt16();
						classInfo.members = new Dictionary<uint, SClassMemberInfo>();
						for (uint j = 0; j < numMembers; ++j)
						{
							SClassMemberInfo memberInfo = new SClassMemberInfo();
							uint memberId = reader.ReadUInt32();
							memberInfo.name = readString(reader, Encoding.UTF8);

							var valueType = reader.ReadByte();
							// The type byte is validated before the cast, so an unknown type fails
							// while the schema is read rather than when a value is decoded.
							if (!Enum.IsDefined(typeof(EValueType), (int)valueType))
								throw new Exception(string.Format(
									"Unknown data type {0} of '{1}'.'{2}' in schema '{3}'",
									valueType,
									classInfo.name,
									memberInfo.name,
									_schemaName));
							memberInfo.type = (EValueType)valueType;
							// Add throws on a duplicate member id here and on a duplicate member
							// name in classMembers; class ids and class names below behave the
							// same way.
							classInfo.members.Add(memberId, memberInfo);
							classMembers.Add(memberInfo.name, memberInfo.type);
						}

						_classes.Add(classId, classInfo);
						_schema.classes.Add(classInfo.name, classMembers);
					}
					_schemaSize = (int)(reader.BaseStream.Position - beforePos);
				}
				else
				{
					reader.ReadBytes(_schemaSize);
				}
			}

			return _schema;
		}

		/// <summary>
		/// Object layout: 32-bit object id, 32-bit class id, 16-bit member count, then for each
		/// member its 32-bit id, a type byte and the value. The count is read from the stream, so
		/// an object may carry only some of its class's members.
		/// </summary>
		private SAppDataObject ReadObject(BinaryReader reader)
		{
			SAppDataObject value = new SAppDataObject();
			value.id = reader.ReadUInt32();
			var classId = reader.ReadUInt32();
			SClassInfo classInfo;
			if (!_classes.TryGetValue(classId, out classInfo))
				throw new Exception(string.Format("ClassId={0} not found in scheme '{1}'",
					classId, _schemaName));
			value.className = classInfo.name;

			value.values = new Dictionary<string, object>();
			var numMembers = reader.ReadUInt16();
			for (ushort i = 0; i < numMembers; ++i)
			{
				var memberId = reader.ReadUInt32();
				SClassMemberInfo memberInfo;
				if (!classInfo.members.TryGetValue(memberId, out memberInfo))
					throw new Exception(string.Format("MemberId={0} not found for class '{1}'",
						memberId, classInfo.name));

				// The type is repeated with each value and must equal the type the schema declared
				// for that member.
				var valueType = (EValueType)reader.ReadByte();
				if (valueType != memberInfo.type)
					throw new Exception(string.Format(
						"Wrong data type {0} (must be {1}) for member '{2}' of class '{3}'",
						(int)valueType,
						(int)memberInfo.type,
						memberInfo.name,
						classInfo.name));

				// The 4 bytes after the type are skipped. The length comes from an already decoded
				// member named "<name>_size" of the same object, so it must appear earlier or the
				// indexer throws. With buf_size = 4096, buf reads 4096 bytes.
				if (valueType == EValueType.VT_BINBUFF)
				{
					reader.ReadBytes(4); // skip size in bytes
					value.values.Add(
						memberInfo.name,
						reader.ReadBytes(Convert.ToInt32(value.values[memberInfo.name + "_size"])));
				}
				else
				{
					value.values.Add(memberInfo.name, readValue(reader, valueType));
				}
			}
			return value;
		}

		private struct SClassMemberInfo
		{
			public string name;
			public EValueType type;
		};

		private struct SClassInfo
		{
			public string name;
			public Dictionary<uint, SClassMemberInfo> members;
		};

		/// <summary>
		/// Class table by id, used by ReadObject; _schema holds the same members by class name.
		/// </summary>
		private Dictionary<uint, SClassInfo> _classes = new Dictionary<uint, SClassInfo>();
		private string _schemaName = "";
		private ulong _version;
		private int _schemaSize;
		private SAppDataSchema _schema;
		/// <summary>
		/// Reused for every frame and enlarged only when a frame is bigger; initially 1 MiB.
		/// </summary>
		private byte[] _buffer = new byte[1024 * 1024];
	}

	/// <summary>
	/// Each call builds a new, independent instance.
	/// </summary>
	public class AppDataCollectorFactory
	{
		public static IAppDataCollector<ScalarObject> CreateScalarCollector()
		{
			return new ScalarCollector();
		}

		public static IAppDataCollector<VmdaObject> CreateVmdaCollector()
		{
			return new VmdaCollector();
		}

		public static IAppDataCollector<HumanBoneObject> CreateHumanBoneCollector()
		{
			return new HumanBoneCollector();
		}

		public static IAppDataCollector<MaskObject> CreateMaskCollector()
		{
			return new MaskCollector();
		}

		public static ISimpleDataCollector<TextObject> CreateTextCollector()
		{
			return new CTextCollector();
		}
	}

	/// <summary>
	/// Keeps the latest value of every "scalar_object", keyed by its objectId member.
	/// </summary>
	internal class ScalarCollector : IAppDataCollector<ScalarObject>
	{
		private CAppDataDeserializerImpl _deserializer = new CAppDataDeserializerImpl();
		private Dictionary<int, ScalarObject> _objects = new Dictionary<int, ScalarObject>();

		public void Update(IntPtr buf, int len)
		{
			List<SAppDataObject> schemaObjects = new List<SAppDataObject>();
			EAppDataFrameType frameType;
			_deserializer.Deserialize(buf, len, out schemaObjects, out frameType);

			// A keyframe replaces the whole set; other frames overwrite only the ids they contain.
			if (frameType == EAppDataFrameType.FT_Keyframe)
				_objects.Clear();

			foreach (var obj in schemaObjects)
			{
				if (obj.className != "scalar_object")
					continue;
				object objectIdObj, valueObj;
				if (!obj.values.TryGetValue("objectId", out objectIdObj))
					continue;
				if (!obj.values.TryGetValue("value", out valueObj))
					continue;
				var object_ = new ScalarObject();
				// Unboxing needs exact types: objectId must be a 32-bit int and value a double,
				// otherwise InvalidCastException.
				object_.id = (int)objectIdObj;
				object_.value = (double)valueObj;
				_objects[object_.id] = object_;
			}
		}

		/// <summary>
		/// Yields straight from the live dictionary, so Update should not run while an enumeration
		/// is in progress.
		/// </summary>
		public IEnumerable<ScalarObject> Objects
		{
			get
			{
				foreach (var value in _objects.Values)
					yield return value;
			}
		}
	}

	/// <summary>
	/// Tracks two classes in one dictionary. Highlights are keyed by the frame object id and VMDA
	/// objects by their objectId member, so equal ids replace each other.
	/// </summary>
	internal class VmdaCollector : IAppDataCollector<VmdaObject>
	{
		public void Update(IntPtr buf, int len)
		{
			List<SAppDataObject> schemaObjects = new List<SAppDataObject>();
			EAppDataFrameType frameType;
			_deserializer.Deserialize(buf, len, out schemaObjects, out frameType);

			if (frameType == EAppDataFrameType.FT_Keyframe)
				_objects.Clear();

			foreach (var obj in schemaObjects)
			{
				switch (obj.className)
				{
					case HIGHLIGHT_OBJECT:
						{
							var highlight = new VmdaObject();
							highlight.id = (int)obj.id;
							// Objects without all four coordinates are skipped; continue moves to
							// the next object.
							if (!ParseValues(ref highlight, obj.values))
								continue;
							_objects[highlight.id] = highlight;
							break;
						}
					case VMDA_OBJECT:
						object objectIdObj, appearedObj;
						if (obj.values.TryGetValue("objectId", out objectIdObj) &&
							obj.values.TryGetValue("appeared", out appearedObj))
						{
							var objectId = (int)objectIdObj;
							// Negative objectIds are ignored.
							if (objectId >= 0)
							{
								// The appeared flag must be an 8-bit value: nonzero adds or
								// replaces the object, zero removes it.
								if ((sbyte)appearedObj != 0)
								{
									var vmdaObject = new VmdaObject();
									vmdaObject.id = objectId;
									if (ParseValues(ref vmdaObject, obj.values))
										_objects[vmdaObject.id] = vmdaObject;
								}
								else
								{
									_objects.Remove(objectId);
								}
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Coordinates are required; the other fields are optional and get defaults when absent.
		/// </summary>
		private static bool ParseValues(ref VmdaObject obj, IDictionary<string, object> values)
		{
			bool result = false;
			if (ParseCoords(ref obj, values))
			{
				ParseObjectType(ref obj, values);
				ParseHSV(ref obj, values);
				ParseTimestamp(ref obj, values);
				ParseTemperature(ref obj, values);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// All four coordinates must be present and boxed as double; if any is missing, obj is left
		/// unchanged and false is returned.
		/// </summary>
		private static bool ParseCoords(ref VmdaObject obj, IDictionary<string, object> values)
		{
			bool result = false;
			object left, top, right, bottom;
			if (values.TryGetValue("left", out left) &&
				values.TryGetValue("top", out top) &&
				values.TryGetValue("right", out right) &&
				values.TryGetValue("bottom", out bottom))
			{
				obj.left = (double)left;
				obj.top = (double)top;
				obj.right = (double)right;
				obj.bottom = (double)bottom;
				result = true;
			}
			return result;
		}

		private static void ParseObjectType(ref VmdaObject obj, IDictionary<string, object> values)
		{
			object objectType;
			if (values.TryGetValue("objectType", out objectType))
			{
				// Unboxed as sbyte, so the member must be 8-bit.
				obj.objectType = (EObjectTypes)(sbyte)objectType;
			}
			else
			{
				// if objectType is missed - then it's unattended
				obj.objectType = EObjectTypes.EOTUnattended;
			}
		}

		private static void ParseTemperature(ref VmdaObject obj, IDictionary<string, object> values)
		{
			object temperatureValue, temperatureUnit;
			if (values.TryGetValue("temperatureValue", out temperatureValue) &&
				values.TryGetValue("temperatureUnit", out temperatureUnit))
			{
				// Both members are required; the unit is read from a 32-bit int.
				obj.temperature = new Temperature((double)temperatureValue, (ETemperatureUnit)(int)temperatureUnit);
			}
			else
			{
				obj.temperature = null;
			}
		}

		private static void ParseTimestamp(ref VmdaObject obj, IDictionary<string, object> values)
		{
			object timestamp;
			if (values.TryGetValue("timestamp", out timestamp))
			{
				obj.timestamp = TimestampQword.Convert((ulong)timestamp);
			}
			else
			{
				// A missing timestamp gives DateTime.MinValue.
				obj.timestamp = DateTime.MinValue;
			}
		}

		private static void ParseHSV(ref VmdaObject obj, IDictionary<string, object> values)
		{
			object hue, saturation, value;
			// All three components are required; otherwise hsv is null.
			if (values.TryGetValue("hsvH", out hue) &&
				values.TryGetValue("hsvS", out saturation) &&
				values.TryGetValue("hsvV", out value))
			{
				HSV hsv;
				hsv.H = (double)hue;
				hsv.S = (double)saturation;
				hsv.V = (double)value;
				obj.hsv = hsv;
			}
			else
			{
				obj.hsv = null;
			}
		}

		public IEnumerable<VmdaObject> Objects
		{
			get
			{
				foreach (var value in _objects.Values)
					yield return value;
			}
		}
		private const string HIGHLIGHT_OBJECT = "highlight_object";
		private const string VMDA_OBJECT = "vmda_object";

		private CAppDataDeserializerImpl _deserializer = new CAppDataDeserializerImpl();
		private Dictionary<int, VmdaObject> _objects = new Dictionary<int, VmdaObject>();
	}

	/// <summary>
	/// Collects masks in a list rather than by id, so every mask_object in a frame adds an entry.
	/// </summary>
	internal class MaskCollector : IAppDataCollector<MaskObject>
	{
		public void Update(IntPtr buf, int len)
		{
			List<SAppDataObject> schemaObjects;
			EAppDataFrameType frameType;
			_deserializer.Deserialize(buf, len, out schemaObjects, out frameType);

			if (frameType == EAppDataFrameType.FT_Keyframe)
				_maskObjects.Clear();

			foreach (var obj in schemaObjects)
			{
				if (obj.className != MASK_OBJECT)
					continue;

				MaskObject mask = new MaskObject();

				object maskTypeObj;
				// Convert accepts any numeric box here, unlike the exact unboxing casts used
				// elsewhere.
				if (obj.values.TryGetValue("mask_type", out maskTypeObj))
					mask.type = (EMaskType)Convert.ToSByte(maskTypeObj);

				object widthObj;
				if (obj.values.TryGetValue("width", out widthObj))
					mask.width = Convert.ToInt32(widthObj);

				object heightObj;
				if (obj.values.TryGetValue("height", out heightObj))
					mask.height = Convert.ToInt32(heightObj);

				object bufObj;
				if (obj.values.TryGetValue("buf", out bufObj))
					mask.Mask = (byte[])bufObj;

				object timestampObj;
				// The timestamp is read only for private masks.
				if (mask.type == EMaskType.EMT_PrivateMask &&
					obj.values.TryGetValue("timestamp", out timestampObj))
					mask.timestamp = TimestampQword.Convert((ulong)timestampObj);

				// Fill extra data for some types of mask
				var data = new Dictionary<string, object>();

				// Extra data starts right after the width*height mask bytes. A 4x3 smoke mask
				// reads ThOn, ThOff and Prob from bytes 12, 13 and 14.
				int extraDataOffset = mask.width * mask.height;
				switch (mask.type)
				{
					case EMaskType.EMT_MotionMask:
						data.Add("MIN", mask.Mask[extraDataOffset]);
						data.Add("CUR", mask.Mask[extraDataOffset + 1]);
						break;

					case EMaskType.EMT_SmokeMask:
						data.Add("ThOn", mask.Mask[extraDataOffset]);
						data.Add("ThOff", mask.Mask[extraDataOffset + 1]);
						data.Add("Prob", mask.Mask[extraDataOffset + 2]);
						break;

					case EMaskType.EMT_QueueMask:
						data.Add("QueueMin", EndianAwareConverter.ToUInt32(mask.Mask, extraDataOffset, true));
						data.Add("QueueMax", EndianAwareConverter.ToUInt32(mask.Mask, extraDataOffset + 4, true));
						break;

					case EMaskType.EMT_WaterLevelMask:
						// Levels are scaled by 1/1000: a raw 1500 becomes 1.5.
						data.Add("WarningThresholdLevel", EndianAwareConverter.ToInt32(mask.Mask, extraDataOffset, true)*1.0/1000.0);
						data.Add("AlertThresholdLevel", EndianAwareConverter.ToInt32(mask.Mask, extraDataOffset + 4, true) * 1.0 / 1000.0);
						data.Add("CurrentLevel", EndianAwareConverter.ToInt32(mask.Mask, extraDataOffset + 8, true) * 1.0 / 1000.0);
						break;

					case EMaskType.EMT_ObjectCountMask:
						data.Add("ObjectCount", EndianAwareConverter.ToUInt32(mask.Mask, extraDataOffset, true));
						break;
				}
				mask.data = data;

				// Appended without deduplication; a mask repeated in delta frames is listed again
				// until the next keyframe clears the list.
				_maskObjects.Add(mask);
			}
		}

		public IEnumerable<MaskObject> Objects
		{
			get
			{
				foreach (var maskObject in _maskObjects)
					yield return maskObject;
			}
		}

		private CAppDataDeserializerImpl _deserializer = new CAppDataDeserializerImpl();
		private List<MaskObject> _maskObjects = new List<MaskObject>();
		private const string MASK_OBJECT = "mask_object";
	}
}
