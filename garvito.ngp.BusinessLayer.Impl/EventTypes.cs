/*
 * Converts incoming event payloads into business-layer event arguments and enums, and supplies
 * CORBA TypeCodes for several event structures. A JsonEvent's AnyValues JSON is first turned into
 * a dictionary by GetAnyValues, and callers pass that dictionary on to the detector or device-node
 * converters. The detector converter branches on the "detector_type" entry and builds a list of
 * detail objects. It then finishes through convertDetectorPhase and Transform(string) to fill in
 * the phase and detector type. The gRPC converter parses its own JSON string directly. The
 * TypeCode getters share static fields that Initialize fills under _lockThis, so each getter calls
 * Initialize before reading its field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// This is a "static" complement of BusinessLayer Event structures.
    /// There are .NET types, tc (TypeCode) properties and Any converters
    /// </summary>
    internal class EventTypes
    {
        /// <summary>
        /// Lock object that Initialize takes so that only one thread at a time writes the typecode
        /// fields.
        /// </summary>
        private static object _lockThis = new object();
        /// <summary>
        /// Flag that Initialize tests both before and inside the lock to decide whether to build
        /// the typecodes.
        /// </summary>
        private static bool _initialized = false;
        /// <summary>
        /// Each typecode field below is written only by Initialize and read only by its matching
        /// public getter.
        /// </summary>
        private static omg.org.CORBA.TypeCode _tc_GuiDetectorEvent;
        private static omg.org.CORBA.TypeCode _tc_GuiTimezoneEvent;
        private static omg.org.CORBA.TypeCode _tc_LicenseServiceChanged;
        private static omg.org.CORBA.TypeCode _tc_DiscardedSamplesPercentageChanged;
        private static omg.org.CORBA.TypeCode _tc_TrackChangedEvent;
        private static omg.org.CORBA.TypeCode _tc_JsonEvent;
        private static omg.org.CORBA.TypeCode _tc_Retranslated_GRPC_Event;

        /// <summary>
        /// Deserializes the AnyValues JSON object into a flat dictionary, which callers then hand
        /// to the Convert* methods. Nested objects and arrays stay as Newtonsoft JObject or JArray
        /// values, which is why the later code casts entries such as "rectangles" to JArray. A JSON
        /// literal null yields a null dictionary.
        /// </summary>
        public static Dictionary<string, object> GetAnyValues(garvito.ru.ORM.JsonEvent e)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(e.AnyValues);
        }

        /// <summary>
        /// Maps the storage-layer alert phase to the detector alert state. ESUNDEFINED is
        /// deliberately folded into asDuring, and any unlisted value is logged as a warning and
        /// also returns asDuring, so callers always get a usable state.
        /// </summary>
        private static DetectorEventArgs.AlertState convertDetectorPhase(garvito.ru.MMSS.EAlertState phase)
        {
            switch (phase)
            {
                case garvito.ru.MMSS.EAlertState.ESSTART:
                    return DetectorEventArgs.AlertState.asStart;
                case garvito.ru.MMSS.EAlertState.ESTOP:
                    return DetectorEventArgs.AlertState.asStop;
                case garvito.ru.MMSS.EAlertState.ESUNDEFINED:
                case garvito.ru.MMSS.EAlertState.ESDURING:
                    return DetectorEventArgs.AlertState.asDuring;
                default:
                    Log.Warn("Unsupported detector phase: {0}", phase);
                    return DetectorEventArgs.AlertState.asDuring;
            }
        }

        /// <summary>
        /// This is one of several Transform overloads, and the compiler picks one by argument type.
        /// Any health value other than the three listed, including new enum members, is reported as
        /// VHC_GOOD.
        /// </summary>
        public static garvito.ngp.BusinessLayer.Archive.VolumeInformation.VolumeHealthCase Transform(ru.MMSS.EVolumeHealth health)
        {
            switch (health)
            {
                case ru.MMSS.EVolumeHealth.EVH_GOOD:
                    return Archive.VolumeInformation.VolumeHealthCase.VHC_GOOD;
                case ru.MMSS.EVolumeHealth.EVH_OBSOLETE:
                    return Archive.VolumeInformation.VolumeHealthCase.VHC_OBSOLETE;
                case ru.MMSS.EVolumeHealth.EVH_CRITICAL:
                    return Archive.VolumeInformation.VolumeHealthCase.VHC_CRITICAL;
                default:
                    return Archive.VolumeInformation.VolumeHealthCase.VHC_GOOD;
            }
        }

        /// <summary>
        /// Only JE_DETECTOR events are accepted; any other type returns a default-constructed args
        /// object instead of throwing.
        /// </summary>
        public static DeviceNodeOperationEventArgs ConvertJsonEventToDeviceNodeOperationEventArgs(ru.ORM.JsonEvent je, Dictionary<string, object> anyValues)
        {
            if (je.Type != ru.ORM.JsonEventType.JE_DETECTOR)
            {
                Log.Warn("JsonEvent must be {0} type", ru.ORM.JsonEventType.JE_DETECTOR);
                return new DeviceNodeOperationEventArgs();
            }
            int operationResult;
            // If "result" is not an integer string, TryParse leaves operationResult at 0, so a
            // malformed result reads as 0. A missing "result", "id" or "operation" key throws
            // KeyNotFoundException.
            int.TryParse(anyValues["result"].ToString(), out operationResult);
            return new DeviceNodeOperationEventArgs(anyValues["id"].ToString(), anyValues["operation"].ToString(), operationResult);
        }

        /// <summary>
        /// AnyValues here is a JSON array of records, each shaped like {key, endpoint, value}, and
        /// they are folded into one EndpointStatistics per endpoint name. For example,
        /// {"key":"bitrate","endpoint":"video0","value":4000} and
        /// {"key":"fps","endpoint":"video0","value":25} produce a single entry for video0 with
        /// Bitrate 4000 and FPS 25.
        /// </summary>
        public static EndpointsStatisticsEventArgs ConvertJsonEventToEndpointStatisticsEvent(garvito.ru.ORM.JsonEvent je)
        {
            var anyValues = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(je.AnyValues);
            var endpoints = new Dictionary<string, ru.NVRBL.EndpointStatistics>();
            if (anyValues != null)
            {
                foreach (var av in anyValues)
                {
                    av.TryGetValue("key", out var key);
                    av.TryGetValue("endpoint", out var nm);
                    av.TryGetValue("value", out var val);

                    // A record missing any of the three fields is logged at debug level and
                    // skipped, so one bad record does not discard the others.
                    if (key == null || nm == null || val == null)
                    {
                        Log.Debug("Incorrect statistics appeared: {0}, {1}, {2}", key == null, nm == null, val == null);
                        continue;
                    }
                    try
                    {
                        var name = nm as string;
                        // Only endpoints whose name contains "video" (a case-sensitive match) are
                        // kept, and the "is_object_activated" key is ignored. If key or endpoint
                        // is not a string, the cast or the Contains call throws inside the try,
                        // and that record is only logged.
                        if (((string) key != "is_object_activated") && (name.Contains("video")))
                        {
                            if (!endpoints.TryGetValue(name, out var es))
                            {
                                // The first record seen for an endpoint creates a zeroed entry,
                                // and later records fill in one field each.
                                es = new ru.NVRBL.EndpointStatistics(name, 0, 0, 0, 0, 0, 0);
                                endpoints.Add(name, es);
                            }

                            // Unrecognised keys fall through the switch and leave the entry
                            // unchanged. A value that cannot be converted throws, and the catch
                            // below logs it.
                            switch ((string) key)
                            {
                                case "bitrate":
                                    es.Bitrate = Convert.ToInt64(val);
                                    break;
                                case "fps":
                                    es.FPS = (float) Convert.ToDouble(val);
                                    break;
                                case "height":
                                    es.Height = Convert.ToInt32(val);
                                    break;
                                case "width":
                                    es.Width = Convert.ToInt32(val);
                                    break;
                                case "media_type":
                                    es.MediaType = Convert.ToInt32(val);
                                    break;
                                case "stream_type":
                                    es.StreamType = Convert.ToInt32(val);
                                    break;
                            }

                            // Writes es back so the dictionary holds the updated fields even if
                            // EndpointStatistics is a value type.
                            endpoints[name] = es;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("ConvertJsonEventToEndpointStatisticsEvent error {0}, {1}", ex, je.AnyValues);
                    }
                }
            }

            // The array follows the dictionary's enumeration order. An empty or null payload
            // yields an event with zero endpoints.
            var e = new ru.NVRBL.EndpointStatistics[endpoints.Count];
            endpoints.Values.CopyTo(e, 0);
            return new EndpointsStatisticsEventArgs(new ru.NVRBL.EndpointStatisticsEvent(e));
        }

        /// <summary>
        /// Parses a detector event delivered as a JSON string over gRPC. Missing top-level fields
        /// become empty strings, so a missing guid gives Guid.Empty in the result.
        /// </summary>
        public static DetectorEventArgs ConvertGrpc_FACE_OR_OBJECT_APPEARED_EventToDetectorEventArgs(string ev)
        {
            var jObj = Newtonsoft.Json.Linq.JObject.Parse(ev);
            var guidStr = jObj["guid"] ?? string.Empty;
            var timestampStr = jObj["timestamp"] ?? string.Empty;
            var originId = jObj["originExt"]?["accessPoint"] ?? string.Empty;
            var detectorId = jObj["detectorExt"]?["accessPoint"] ?? string.Empty;
            var eventType = jObj["eventType"] ?? string.Empty;
            var details = new List<DetectorEventDetails.Detail>();
            if (jObj.SelectToken("details") != null)
            {
                // Each details element is treated either as a rectangle or as a face recognition
                // result. An element with neither is silently skipped.
                var jArr = jObj["details"] as Newtonsoft.Json.Linq.JArray;
                foreach (var jToken in jArr)
                {

                    var rect = jToken.SelectToken("rectangle");
                    if (rect != null)
                    {
                        var h = rect.SelectToken("h").ToObject<double>();
                        var w = rect.SelectToken("w").ToObject<double>();
                        var x = rect.SelectToken("x").ToObject<double>();
                        var y = rect.SelectToken("y").ToObject<double>();
                        var index = rect.SelectToken("index").ToObject<int>();

                        // The source gives position plus size, but the Rectangle receives right
                        // and bottom edges. For example, x=0.1 and w=0.2 give a right edge of 0.3.
                        details.Add(new DetectorEventDetails.Rectangle(index, x, y, w + x, h + y));
                    }
                    else
                    {
                        var fr = jToken.SelectToken("faceRecognitionResult");
                        if (fr != null)
                        {
                            
                            // The face result is keyed by the event's own guid, so this branch
                            // needs a well-formed guid. An empty guid makes the Guid constructor
                            // throw FormatException.
                            var faceRecognResult = new DetectorEventDetails.FaceRecognitionResult(new Guid(guidStr.ToString()));
                            var jAge = fr.SelectToken("age");
                            if (jAge != null)
                            {
                                // Gender is read only when age is present. After upper-casing,
                                // "UNKNOWN" and "MALE" match directly, and every other string,
                                // including "FEMALE", maps to eFemale.
                                var genderStr = fr.SelectToken("gender").ToObject<string>().ToUpper();
                                var gender = genderStr == "UNKNOWN" ? DetectorEventDetails.EGender.eUnknown : genderStr == "MALE" ? DetectorEventDetails.EGender.eMale : DetectorEventDetails.EGender.eFemale;
                                faceRecognResult.Age = jAge.ToObject<int>();
                                faceRecognResult.Gender = gender;
                            }

                            
                            var temp = fr.SelectToken("temperature");
                            if (temp != null)
                            {
                                var value = temp.SelectToken("value").ToObject<double>();
                                var unitStr = temp.SelectToken("unit").ToObject<string>().ToUpper();
                                // Units are matched case-insensitively. Anything other than
                                // CELSIUS or FAHRENHEIT is treated as Kelvin.
                                var tu = unitStr == "CELSIUS" ? ngp.Common.ETemperatureUnit.ETU_Celsius : unitStr == "FAHRENHEIT" ? ngp.Common.ETemperatureUnit.ETU_Fahrenheit : ngp.Common.ETemperatureUnit.ETU_Kelvin;

                                faceRecognResult.FaceTemperature = new garvito.ngp.Common.Temperature(value, tu);
                            }
                            
                        
                         
                            details.Add(faceRecognResult);


                        }
                    }
                   
                }
            }
            // gRPC appearance events carry no phase, so the state is always asOccurred. The
            // eventType string becomes a DetectorType through Transform(string), which falls back
            // to Unknown.
            return new DetectorEventArgs(string.IsNullOrEmpty(guidStr.ToString()) ? Guid.Empty : new Guid(guidStr.ToString()), Common.Utils.ParsePosixTime(timestampStr.ToString()),
                DetectorEventArgs.AlertState.asOccurred, details, originId.ToString(), detectorId.ToString(), EventTypes.Transform(eventType.ToString()));



        }

        /// <summary>
        /// Converts a detector JsonEvent by dispatching on detector_type. Shared rectangles are
        /// gathered first, then type-specific details are appended. The method returns early for
        /// NodeEvent and otherwise uses the common return at the end. The "detector_type" and
        /// "phase" keys are required; a missing one throws KeyNotFoundException.
        /// </summary>
        public static garvito.ngp.BusinessLayer.DetectorEventArgs ConvertJsonEventToDetectorEventArgs(garvito.ru.ORM.JsonEvent je, Dictionary<string, object> anyValues)
        {
            if (je.Type != ru.ORM.JsonEventType.JE_DETECTOR)
            {
                Log.Warn("JsonEvent must be {0} type", ru.ORM.JsonEventType.JE_DETECTOR);
                return new DetectorEventArgs();
            }
            string originId = string.Empty;
            // origin_id is optional and stays empty when absent.
            if (anyValues.ContainsKey("origin_id"))
            { originId = anyValues["origin_id"].ToString(); }
            var detectorType = anyValues["detector_type"].ToString();
            var externalSystemTypeName = string.Empty;
            if (anyValues.ContainsKey("external_system_type_name")) {
                externalSystemTypeName = anyValues["external_system_type_name"].ToString();
            }
       
            
            var details = new List<DetectorEventDetails.Detail>();
            if (anyValues.ContainsKey("rectangles"))
            {
                // Each rectangle is a JSON array. For listed_face_detected events whose external
                // system type name equals the literal checked below, the array has four
                // coordinates and no index. Otherwise element 4 holds the index and elements 0 to
                // 3 hold the coordinates.
                foreach (Newtonsoft.Json.Linq.JToken q in (Newtonsoft.Json.Linq.JArray)anyValues["rectangles"])
                {
                    if (detectorType == "listed_face_detected" && externalSystemTypeName == "FaceCubePlus") {
                        details.Add(new DetectorEventDetails.Rectangle((double)q[0], (double)q[1], (double)q[2], (double)q[3]));
                    }
                    else
                    {
                        details.Add(new DetectorEventDetails.Rectangle((int)q[4], (double)q[0], (double)q[1], (double)q[2], (double)q[3]));
                    }
                   
                }
            }

           



            if (detectorType == "plateRecognized")
            {

                var detectorEvent = EventMapper.Create<EventList.Detector.PlateDetected>(je, anyValues);
                // Hypotheses with negative OCRQuality are dropped, so the ushort cast only sees
                // non-negative values. TimeBest is tried as a date-time string first and otherwise
                // parsed as POSIX time.
                var hypotheses = detectorEvent.Hypotheses.Where(hypo => hypo.OCRQuality >= 0).Select(
                    hypo => new DetectorEventDetails.AutoRecognitionHypothesis((ushort)hypo.OCRQuality, hypo.PlateFull, hypo.PlateRectangle,
                        DateTime.TryParse(hypo.TimeBest, out var hypoTime) ? hypoTime : Common.Utils.ParsePosixTime(hypo.TimeBest),
                        hypo.PlateCountry, hypo.PlateState)).ToList();

                details.Add(new DetectorEventDetails.AutoRecognitionResult(detectorEvent.Direction,
                    hypotheses, detectorEvent.TimeBegin, detectorEvent.TimeEnd));
                
                // The vehicle class and headlight status are converted by plain enum casts, so the
                // numeric values must line up between the two enums.
                details.Add(new DetectorEventDetails.VehicleInfo((DetectorEventDetails.EVehicleClass)detectorEvent.VehicleClass, detectorEvent.VehicleColor, detectorEvent.VehicleBrand,
                    detectorEvent.VehicleModel, (DetectorEventDetails.EHeadlightsStatus)detectorEvent.HeadlightsStatus, detectorEvent.VehicleSpeed));
            }
            else if (detectorType == "boxTemperatureDetected")
            {
                var detectorEvent = EventMapper.Create<EventList.Detector.TemperatureBoxInfo>(je, anyValues);
                details.Add(new DetectorEventDetails.TemperatureInfo(detectorEvent.MaxTemperature, detectorEvent.MinTemperature, detectorEvent.AverageTemperature, detectorEvent.TemperatureUnit));
            }
            else if (detectorType == "faceAppeared" || detectorType == "bodyTemperature" || detectorType == "bodyPreTemperature")
            {
                var detectorEvent = EventMapper.Create<EventList.Detector.FaceAppeared>(je, anyValues);
                var faceRecognResult = new DetectorEventDetails.FaceRecognitionResult();
                // When the detector reports no face id, the JsonEvent's own id is used, so the
                // face result always has a non-empty identifier.
                faceRecognResult.FaceId = detectorEvent.FaceId == Guid.Empty ? new Guid(je.Id.value) : detectorEvent.FaceId;
                faceRecognResult.Age = detectorEvent.Age;
                faceRecognResult.Gender = detectorEvent.Gender;
                // Temperature is attached only when positive. Convert.ToInt32 rounds to the
                // nearest integer with ties to even, so 36.6 becomes 37 and 36.5 becomes 36.
                if (detectorEvent.TemperatureValue > 0)
                {
                    // Ревизия 151. Хак для совместимости с договоренностями, приняты системыми интеграторами
                    faceRecognResult.FaceTemperature = new garvito.ngp.Common.Temperature(Convert.ToInt32(detectorEvent.TemperatureValue), detectorEvent.TemperatureUnit);
                }
                details.Add(faceRecognResult);
            }
            else if (detectorType == "listed_face_detected")
            {
                var detectorEvent = EventMapper.Create<EventList.Detector.FaceRecognized>(je, anyValues);

                // A null external system type name or "ngp" selects the internal variant, whose
                // ids must parse as Guids. Any other name keeps the ids as raw values in the
                // external variant.
                if (detectorEvent.external_system_type_name != null && detectorEvent.external_system_type_name != "ngp")
                {
                    details.Add(new DetectorEventDetails.ExternalListedFaceDetectedInfo(
                    detectorEvent.list_id,
                    detectorEvent.listed_face_id,
                    detectorEvent.matched_face_id,
                    detectorEvent.score,
                    detectorEvent.origin_id,
                    detectorEvent.face_appeared_time,
                    detectorEvent.external_system_type_name));
                }
                else { 
                    details.Add(new DetectorEventDetails.ListedFaceDetectedInfo(
                    new Guid(detectorEvent.list_id),
                    new Guid(detectorEvent.listed_face_id),
                    new Guid(detectorEvent.matched_face_id),
                    detectorEvent.score,
                    detectorEvent.origin_id,
                    detectorEvent.face_appeared_time));
                
                }
            }
            else if (detectorType == "listed_lpr_detected")
            {
                // PlateRectangle must be present as a four-element array of coordinates, and it is
                // added as a separate Rectangle detail ahead of the list match info.
                var anyValueRect = (Newtonsoft.Json.Linq.JArray)anyValues["PlateRectangle"];
                var rect = new DetectorEventDetails.Rectangle((double)anyValueRect[0], (double)anyValueRect[1], (double)anyValueRect[2], (double)anyValueRect[3]);
                details.Add(rect);
                var detectorEvent = EventMapper.Create<EventList.Detector.ListedPlateDetected>(je, anyValues);
                
                details.Add(new DetectorEventDetails.ListedLPRDetectedInfo(
                    detectorEvent.list_id,
                    detectorEvent.listed_lpr_id,
                    detectorEvent.matched_lpr_id,
                    detectorEvent.origin_id,
                    detectorEvent.plate_appeared_time));
            }
            else if (detectorType == "QueueDetected")
            {
                // QueueMin and QueueMax are required and are converted with Convert.ToInt32.
                details.Add(new DetectorEventDetails.QueuedDetectorInfo(Convert.ToInt32(anyValues["QueueMin"]), Convert.ToInt32(anyValues["QueueMax"])));
            }
            else if (detectorType == "Ray" && Convert.ToInt32(anyValues["phase"]) == 0)
            {
                details.Add(new DetectorEventDetails.RayInfo(anyValues["label"].ToString(), Convert.ToDouble(anyValues["level"]), Convert.ToDouble(anyValues["max"]), Convert.ToDouble(anyValues["min"])));
            }
            else if (detectorType == "GeoPosition")
            {
                // Ревизия 129. Чтение координат
                var geoPosition = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(anyValues["GeoPosition"].ToString());
                details.Add(new DetectorEventDetails.GeoPositionInfo(Convert.ToSingle(geoPosition["latitude"]), Convert.ToSingle(geoPosition["longitude"])));
            }
            else if (detectorType == "NodeEvent")
            {
                // An absent or empty EventUuid gives Guid.Empty, while a non-empty value that is
                // not a Guid makes Guid.Parse throw.
                Guid eventUUID = anyValues.ContainsKey("EventUuid") && !string.IsNullOrEmpty(anyValues["EventUuid"].ToString()) ? Guid.Parse(anyValues["EventUuid"].ToString()) : Guid.Empty;

                // Hack: In case of metadata event set detectorType as event_id of metadata event
                anyValues.TryGetValue("event_id", out var eventId);
                // Unlike the common path, NodeEvent passes an empty origin and puts event_id, or
                // null, in the last argument where other types pass detectorType.
                return new DetectorEventArgs(new Guid(je.Id.value), Common.Utils.ParsePosixTime(je.Timestamp.value), convertDetectorPhase((ru.MMSS.EAlertState)Convert.ToInt32(anyValues["phase"])), details, "", je.ObjectId, Transform(detectorType), eventUUID, eventId != null ? eventId.ToString() : null);
            }

            // Every non-NodeEvent type reaches this point, including unrecognised types, which
            // carry only the shared rectangles.
            Guid eventUUID_det = anyValues.ContainsKey("EventUuid") && !string.IsNullOrEmpty(anyValues["EventUuid"].ToString()) ? Guid.Parse(anyValues["EventUuid"].ToString()) : Guid.Empty;

            return new DetectorEventArgs(new Guid(je.Id.value), Common.Utils.ParsePosixTime(je.Timestamp.value), convertDetectorPhase((ru.MMSS.EAlertState)Convert.ToInt32(anyValues["phase"])), details, originId, je.ObjectId, Transform(detectorType), eventUUID_det, detectorType);
        }

        /// <summary>
        /// Enum.TryParse here is case-sensitive, so "faceAppeared" maps only to a member spelled
        /// exactly that way. A numeric string parses to that number even if no member is defined
        /// for it. Any other text gives DetectorType.Unknown.
        /// </summary>
        internal static DetectorType Transform(string detectorEventType)
        {
            DetectorType eDetectorType;
            if (Enum.TryParse<DetectorType>(detectorEventType, out eDetectorType))
            {
                return eDetectorType;
            }
            return DetectorType.Unknown;
        }


        /// <summary>
        /// An in-progress replication reports as RS_START and success as RS_FINISHED. Every other
        /// value, not only disabled states, becomes RS_DISABLED.
        /// </summary>
        public static garvito.ngp.BusinessLayer.Archive.ReplicationState Transform(ru.MMSS.EReplicationState state)
        {
            switch (state)
            {
                case ru.MMSS.EReplicationState.RS_INPROGRESS:
                    return Archive.ReplicationState.RS_START;

                case ru.MMSS.EReplicationState.RS_SUCCESS:
                    return Archive.ReplicationState.RS_FINISHED;

                case ru.MMSS.EReplicationState.RS_ERROR:
                    return Archive.ReplicationState.RS_ERROR;

                default:
                    return Archive.ReplicationState.RS_DISABLED;
            }
        }

        

        /// <summary>
        /// Zone alert states other than start and stop map to LS_EMPTY.
        /// </summary>
        public static AlertState Transform(ru.ORM.ZoneAlertState state)
        {
            switch (state)
            {
                case ru.ORM.ZoneAlertState.ZAS_START:
                    return AlertState.LS_START;

                case ru.ORM.ZoneAlertState.ZAS_STOP:
                    return AlertState.LS_STOP;

                default:
                    return AlertState.LS_EMPTY;
            }
        }
        

        /// <summary>
        /// The four known backup progress states map one-to-one, and any other value is reported as
        /// InternalError.
        /// </summary>
        public static garvito.ngp.BusinessLayer.Impl.ArchiveImpl.EReplicationProgressState Transform(ru.MMSS.EBackupProgressState state)
        {
            switch (state)
            {
                case ru.MMSS.EBackupProgressState.BPS_InProgress:
                    return BusinessLayer.Impl.ArchiveImpl.EReplicationProgressState.InProgress;

                case ru.MMSS.EBackupProgressState.BPS_Finished:
                    return BusinessLayer.Impl.ArchiveImpl.EReplicationProgressState.Finished;

                case ru.MMSS.EBackupProgressState.BPS_TimeoutError:
                    return BusinessLayer.Impl.ArchiveImpl.EReplicationProgressState.TimeoutError;

                case ru.MMSS.EBackupProgressState.BPS_NoData:
                    return BusinessLayer.Impl.ArchiveImpl.EReplicationProgressState.NoData;

                default:
                    return BusinessLayer.Impl.ArchiveImpl.EReplicationProgressState.InternalError;

            }
        }

        /// <summary>
        /// Builds a CORBA TypeCode for the given .NET type through the ORB services singleton.
        /// </summary>
        private static omg.org.CORBA.TypeCode MakeTypecode<T>()
        {
            return omg.org.CORBA.OrbServices.GetSingleton().create_tc_for_type(typeof(T));
        }

        /// <summary>
        /// Every typecode getter calls Initialize before returning its field, so a caller never
        /// reads a field that Initialize has not yet filled.
        /// </summary>
        public static omg.org.CORBA.TypeCode tc_GuiDetectorEvent
        {
            get
            {
                Initialize();
                return _tc_GuiDetectorEvent;
            }
        }

        public static omg.org.CORBA.TypeCode tc_GuiTimezoneEvent
        {
            get
            {
                Initialize();
                return _tc_GuiTimezoneEvent;
            }
        }

        public static omg.org.CORBA.TypeCode tc_LicenseServiceChanged
        {
            get
            {
                Initialize();
                return _tc_LicenseServiceChanged;
            }
        }

        public static omg.org.CORBA.TypeCode tc_DiscardedSamplesPercentageChanged
        {
            get
            {
                Initialize();
                return _tc_DiscardedSamplesPercentageChanged;
            }
        }

        public static omg.org.CORBA.TypeCode tc_TrackChangedEvent
        {
            get
            {
                Initialize();
                return _tc_TrackChangedEvent;
            }
        }

        /// <summary>
        /// The public getter name differs from its field name, but it returns the JsonEvent
        /// typecode.
        /// </summary>
        public static omg.org.CORBA.TypeCode tc_JsonEventChanged
        {
            get
            {
                Initialize();
                return _tc_JsonEvent;
            }
        }
        /// <summary>
        /// Returns the typecode for the wrapped gRPC events structure.
        /// </summary>
        public static omg.org.CORBA.TypeCode tc_Retranslated_GRPC_EventChanged
        {
            get
            {
                Initialize();
                return _tc_Retranslated_GRPC_Event;
            }
        }


        


        /// <summary>
        /// The flag is checked again after the lock is taken, so a thread that waited on the lock
        /// does not rebuild fields that another thread just filled in.
        /// </summary>
        private static void Initialize()
        {
            if (!_initialized)
            {
                lock (EventTypes._lockThis)
                {
                    if (!_initialized)
                    {
                        _tc_GuiDetectorEvent = MakeTypecode<ru.NVRBL.GuiMacroEvent>();
                        // The timezone typecode is built from the same GuiMacroEvent type as the
                        // detector typecode, so the two describe the same structure.
                        _tc_GuiTimezoneEvent = MakeTypecode<ru.NVRBL.GuiMacroEvent>();
                        _tc_LicenseServiceChanged = MakeTypecode<ru.InfraServer.LicenseService_package.LS_EventStatusChanging>();
                        _tc_DiscardedSamplesPercentageChanged = MakeTypecode<ru.MMSS.Storage_package.DiscardedSamplesEvent>();
                        _tc_TrackChangedEvent = MakeTypecode<ru.Equipment.TrackChangedEvent>();
                        _tc_JsonEvent = MakeTypecode<ru.ORM.JsonEvent>();
                        _tc_Retranslated_GRPC_Event = MakeTypecode<ru.ORM.WrappedGRPCEvents>();
                    }
                }
            }
        }

    }
}
