/*
 * Turns an array of JSON alert documents into AlertFull records, with one output slot for each
 * input string. Each document's body is read for the alert itself, its latest state, that state's
 * bookmark as the user comment, the macro that raised it, and the detector event behind that
 * macro. Each sub-record that gets filled receives a GUID-based Id, a Timestamp, an ObjectId, a
 * zero-length BlobData and a Type tag. The remaining fields go into a dictionary that is
 * serialized to JSON text in AnyValues. Enum names found in the JSON become integers through
 * lookup tables built at the start of every call.
 */
using System;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer;
using garvito.ru.ORM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garvito.ngp.BusinessLayer.DetectorEventDetails;
using garvito.ngp.Common;
using Rectangle = garvito.ngp.BusinessLayer.DetectorEventDetails.Rectangle;
using Logging = garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
    using garvito.ru.AlertContract;
    using AlertState = garvito.ru.AlertContract.AlertState;
    /// <summary>
    /// Holds no fields; its only method builds all lookup tables locally, so separate calls share
    /// nothing.
    /// </summary>
    internal class ReadAlertsConverter
    {
        /// <summary>
        /// Returns an array the same length as fullAlertsStr. A slot whose document has no
        /// body.guid is left at its default value, so callers must expect gaps. A string that is
        /// not valid JSON, or a guid field that is not a GUID, throws and aborts the whole batch.
        /// </summary>
        public AlertFull[] ConvertReadAlertsResult(string[] fullAlertsStr)
        {
            // Maps state names from the JSON to integer EState values. The "default" key is the
            // fallback used when a state has no "state" field, and any name not listed here makes
            // the indexer throw KeyNotFoundException.
            Dictionary<string, int> state_types = new Dictionary<string, int>()
            {
                { "ST_NONE", (int)AlertState.Types.EState.ST_NONE },
                { "ST_WANT_REACTION",(int) AlertState.Types.EState.ST_WANT_REACTION },
                { "ST_WANT_PROCESSING",(int) AlertState.Types.EState.ST_WANT_PROCESSING },
                { "ST_CLOSED",(int) AlertState.Types.EState.ST_CLOSED },
                { "AlertState_EState_INT_MIN_SENTINEL_DO_NOT_USE_",(int) AlertState.Types.EState.AlertState_EState_INT_MIN_SENTINEL_DO_NOT_USE_ },
                { "AlertState_EState_INT_MAX_SENTINEL_DO_NOT_USE_",(int) AlertState.Types.EState.AlertState_EState_INT_MAX_SENTINEL_DO_NOT_USE_ },
                { "default",(int) AlertState.Types.EState.ST_NONE }
            };

            // Uses the same scheme for severity names: a missing "severity" is looked up as
            // "default" and becomes SV_UNCLASSIFIED, while an unlisted name throws.
            Dictionary<string, int> severities = new Dictionary<string, int>()
            {
                { "SV_UNCLASSIFIED", (int)AlertState.Types.ESeverity.SV_UNCLASSIFIED },
                { "SV_FALSE",(int) AlertState.Types.ESeverity.SV_FALSE },
                { "SV_NOTICE",(int) AlertState.Types.ESeverity.SV_NOTICE },
                { "SV_WARNING",(int) AlertState.Types.ESeverity.SV_WARNING },
                { "SV_ALARM",(int) AlertState.Types.ESeverity.SV_ALARM },
                { "AlertState_ESeverity_INT_MIN_SENTINEL_DO_NOT_USE_",(int) AlertState.Types.ESeverity.AlertState_ESeverity_INT_MIN_SENTINEL_DO_NOT_USE_ },
                { "AlertState_ESeverity_INT_MAX_SENTINEL_DO_NOT_USE_",(int) AlertState.Types.ESeverity.AlertState_ESeverity_INT_MAX_SENTINEL_DO_NOT_USE_ },
                { "default",(int) AlertState.Types.ESeverity.SV_UNCLASSIFIED }
            };

            // Maps macro initiatorType names to integers. There is no "default" key here; a
            // missing initiatorType is looked up as MIT_DETECTOR_EVENT instead.
            Dictionary<string, int> macro_event_types = new Dictionary<string, int>()
            {
                { "MIT_DETECTOR_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_DETECTOR_EVENT},
                { "MIT_TIMEZONE_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_TIMEZONE_EVENT},
                { "MIT_ALERT",(int) MacroEventInitiatorType.Types.Enum.MIT_ALERT},
                { "MIT_IP_DEVICE_STATE_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_IP_DEVICE_STATE_EVENT},
                { "MIT_WRITE_ARCHIVE_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_WRITE_ARCHIVE_EVENT},
                { "MIT_RELAY_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_RELAY_EVENT},
                { "MIT_PTZ_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_PTZ_EVENT},
                { "MIT_AUDIT_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_AUDIT_EVENT},
                { "MIT_VOLUME_HEALTH_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_VOLUME_HEALTH_EVENT},
                { "MIT_MANUAL",(int) MacroEventInitiatorType.Types.Enum.MIT_MANUAL},
                { "MIT_TIMEOUT",(int) MacroEventInitiatorType.Types.Enum.MIT_TIMEOUT},
                { "MIT_AUTO",(int) MacroEventInitiatorType.Types.Enum.MIT_AUTO},
                { "MIT_KEEP_ALIVE_ITERRUPT",(int) MacroEventInitiatorType.Types.Enum.MIT_KEEP_ALIVE_ITERRUPT},
                { "MIT_TEXT_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_TEXT_EVENT},
                { "MIT_HOST_STATUS",(int) MacroEventInitiatorType.Types.Enum.MIT_HOST_STATUS},
                { "MIT_ARM_STATE_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_ARM_STATE_EVENT},
                { "MIT_FACE_DETECTED_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_FACE_DETECTED_EVENT},
                { "MIT_PLATE_DETECTED_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_PLATE_DETECTED_EVENT},
                { "MIT_STATISTICS_EVENT",(int) MacroEventInitiatorType.Types.Enum.MIT_STATISTICS_EVENT},
                { "MIT_DETECTOR_INSTABILITY",(int) MacroEventInitiatorType.Types.Enum.MIT_DETECTOR_INSTABILITY},
                { "MIT_KEEPALIVE",(int) MacroEventInitiatorType.Types.Enum.MIT_KEEPALIVE},
                { "MIT_MACRO",(int) MacroEventInitiatorType.Types.Enum.MIT_MACRO},
                { "MIT_ALERT_REACTION",(int) MacroEventInitiatorType.Types.Enum.MIT_ALERT_REACTION},
                { "MIT_UNKNOWN",(int) MacroEventInitiatorType.Types.Enum.MIT_UNKNOWN},
            };

            // Maps plate direction names to Direction values; a missing direction is looked up as
            // "Unknown", and an unlisted name throws.
            Dictionary<string, int> plate_direction = new Dictionary<string, int>()
            {
                {"Unknown",(int)Direction.Unknown},
                {"Incoming",(int)Direction.Incoming},
                {"Outgoing",(int)Direction.Outgoing},
            };

            // Sized to the input up front, so output indices match input indices even when items
            // are skipped.
            AlertFull[] res = new AlertFull[fullAlertsStr.Length];
            for (int i = 0; i < fullAlertsStr.Length; i++)
            {
                // Each string must hold a JSON object; JObject.Parse throws otherwise.
                var item = JObject.Parse(fullAlertsStr[i]);
                AlertFull finalObj = new AlertFull();
                // ToString on a token that is present does not return null, so this only checks
                // that body.guid exists. An empty or malformed value still reaches the Guid
                // constructor below and throws there.
                if (item["body"]?["guid"]?.ToString() == null)
                {
                    Logging.Log.Error("Null alert guid");
                    // Skipping here leaves res[i] unassigned; this is the only path that does so.
                    continue;
                }
                // Id carries the Guid's byte array, not its text, and every sub-record below uses
                // the same layout.
                finalObj.Alert.Id.value = new Guid(item["body"]["guid"].ToString()).ToByteArray();
                finalObj.Alert.Type = JsonEventType.JET_ALERT;
                // Missing fields collapse to empty strings rather than null throughout, so
                // consumers never see a null Timestamp or ObjectId.
                finalObj.Alert.Timestamp.value = item["body"]?["timestamp"]?.ToString() ?? string.Empty;
                finalObj.Alert.ObjectId = item["body"]?["camera"]?["accessPoint"]?.ToString() ?? string.Empty;

                // находит индекс объекта из states с максимальным timestamp
                int last_state_id = -1;
                if (item["body"]?["states"] != null)
                {
                    int k = 0;
                    string max_time = string.Empty;
                    // Walks the states in array order, tracking the index of the best timestamp
                    // seen so far in last_state_id.
                    foreach (var list in item["body"]["states"])
                    {
                        // string.Compare is a culture-aware text comparison, so the chosen state
                        // is the newest only when all timestamps share one fixed-width format.
                        // Because max_time starts empty, the first non-empty timestamp always wins
                        // its round. A later entry must compare strictly greater, so on a tie the
                        // earlier index is kept. For example, with states [t1, t3, t2] where t3
                        // sorts highest, last_state_id ends as 1.
                        if (list["timestamp"] != null && string.Compare(list["timestamp"].ToString(), max_time) == 1)
                        {
                            last_state_id = k;
                            max_time = (list["timestamp"])?.ToString();
                        }
                        k++;
                    }
                }

                // Null when states is absent or empty, or when no entry has a timestamp; this
                // sends the state block to its warning branch.
                var added_state = last_state_id == -1 ? null : item["body"]["states"][last_state_id];

                // Alert extras. JToken values are serialized as their own JSON, so initiator,
                // reason_mask and archive may come out as objects or arrays, while absent ones
                // become "". initiator_type is 1 only when initiatorType is "AIT_MACRO"; any other
                // value, including a missing one, gives 0.
                Dictionary<string, object> dict_json_object = new Dictionary<string, object>
                {
                    { "initiator",item["body"]?["initiator"] ?? string.Empty },
                    { "initiator_id", item["body"]?["macro"]?["guid"] ?? string.Empty },
                    { "initiator_type",item["body"]?["initiatorType"]?.ToString() == "AIT_MACRO"?1:0 },
                    { "reason_mask", item["body"]?["reasonMask"] ?? string.Empty },
                    { "writing_archive_source", item["body"]?["archive"] ?? string.Empty }
                };
                finalObj.Alert.AnyValues = JsonConvert.SerializeObject(dict_json_object);
                // Every filled sub-record gets a zero-length BlobData; all extra data travels in
                // AnyValues.
                finalObj.Alert.BlobData = new byte[0];

                // state
                {
                    // JET_UNKNOWN marks a state that could not be read. It stays set when the
                    // latest state is missing or has no guid, and in that case UserComment is also
                    // left untouched.
                    finalObj.State.Type = JsonEventType.JET_UNKNOWN;
                    if (added_state != null)
                    {
                        if (added_state["guid"]?.ToString() != null)
                        {
                            finalObj.State.Id.value = new Guid(added_state["guid"].ToString()).ToByteArray();
                            finalObj.State.Type = JsonEventType.JET_ALERT_STATE;
                            finalObj.State.Timestamp.value = added_state?["timestamp"]?.ToString() ?? string.Empty;
                            finalObj.State.ObjectId = added_state?["camera"]?["accessPoint"]?.ToString() ?? string.Empty;

                            // alert_ts is taken from the alert body's timestamp, not from the
                            // state. alert_offset defaults to "00:00:00" when the state gives
                            // none.
                            Dictionary<string, object> dict = new Dictionary<string, object>
                            {
                                { "alert_id", added_state?["alertId"] ?? string.Empty },  // alert_id
                                { "alert_offset",added_state?["alertOffset"] ?? "00:00:00" },
                                { "alert_ts",item["body"]?["timestamp"] ?? string.Empty
                                },  // timestamp
                                { "severity", severities[added_state?["severity"]?.ToString()??"default"] },
                                { "state",
                                    state_types[added_state?["state"]?.ToString()??"default"]
                                },
                                { "changed_by", added_state?["reviewer"]?.ToString() ?? string.Empty }
                            };
                            // This must run before the user comment block, which clears and
                            // refills this same dict. Serializing any later would put bookmark
                            // fields into the state's AnyValues.
                            finalObj.State.AnyValues = JsonConvert.SerializeObject(dict);

                            // The bookmark attached to the latest state is the only source of the
                            // user comment.
                            var user_comment = added_state?["bookmark"];
                            // user_comment
                            {
                                if (user_comment?["guid"]?.ToString() != null)
                                {
                                    finalObj.UserComment.Id.value = new Guid(user_comment["guid"].ToString()).ToByteArray();
                                    finalObj.UserComment.Timestamp.value = user_comment?["timestamp"]?.ToString() ?? string.Empty;
                                    finalObj.UserComment.ObjectId = user_comment?["camera"]?["accessPoint"]?.ToString() ?? string.Empty;

                                    // Clearing drops the state keys, so the user comment JSON
                                    // holds only the keys set below.
                                    dict.Clear();
                                    // group_id is written only when non-empty, whereas the keys
                                    // after it are always written.
                                    if (!string.IsNullOrEmpty(user_comment?["groupId"]?.ToString()))
                                    {
                                        dict["group_id"] = user_comment["groupId"].ToString();
                                    }

                                    // Convert.ToBoolean on a missing token (null) yields false, so
                                    // an absent isProtected reads as unprotected.
                                    dict["is_protected"] = Convert.ToBoolean(user_comment["isProtected"]);
                                    dict["storage_id"] = user_comment?["archive"]?["accessPoint"]?.ToString() ?? string.Empty;
                                    dict["user_id"] = user_comment?["user"]?.ToString() ?? string.Empty;
                                    dict["comment"] = user_comment?["message"]?.ToString() ?? string.Empty;
                                    dict["begins_at"] = user_comment?["range"]?["beginTime"]?.ToString() ?? string.Empty;
                                    dict["ends_at"] = user_comment?["range"]?["endTime"]?.ToString() ?? string.Empty;

                                    // An absent or empty alertId is written as the Guid.Empty text
                                    // rather than left out, so alert_id is always present in the
                                    // comment JSON.
                                    if (!string.IsNullOrEmpty(user_comment?["alertId"]?.ToString()))
                                    {
                                        dict["alert_id"] = user_comment["alertId"].ToString();
                                    }
                                    else
                                    {
                                        dict["alert_id"] = Guid.Empty.ToString();
                                    } 

                                    // boundary and geometry come from the fields suffixed
                                    // Deprecated and fall back to "".
                                    dict["boundary"] = user_comment?["boundaryDeprecated"]?.ToString() ?? string.Empty;
                                    dict["geometry"] = user_comment?["geometryDeprecated"]?.ToString() ?? string.Empty;

                                    finalObj.UserComment.AnyValues = JsonConvert.SerializeObject(dict);
                                }
                                else
                                {
                                    // With no bookmark guid the comment still gets a record:
                                    // Guid.Empty bytes, empty strings and "{}" as AnyValues. Type
                                    // is set to JET_USER_COMMENT below in both branches, so an
                                    // empty comment is told apart only by these values.
                                    finalObj.UserComment.Id.value = Guid.Empty.ToByteArray();
                                    finalObj.UserComment.Timestamp.value = string.Empty;
                                    finalObj.UserComment.ObjectId = string.Empty;
                                    finalObj.UserComment.AnyValues = "{}";
                                }

                                finalObj.UserComment.Type = JsonEventType.JET_USER_COMMENT;
                                finalObj.UserComment.BlobData = new byte[0];
                            }

                            finalObj.State.BlobData = new byte[0];
                        }
                        else
                        {
                            // Reached when a latest state exists but has no guid.
                            Logging.Log.Warn("Null state guid");
                        }
                    }
                    else
                    {
                        // Reached when no state could be selected at all; it logs the same text as
                        // the branch above.
                        Logging.Log.Warn("Null state guid");
                    }
                }

                // Without a macro guid, the record is stored with only Alert and State (and
                // possibly UserComment) filled. Macro and Detector stay untouched, so a detector
                // is read only when a macro is present.
                if (item["body"]?["macro"]?["guid"]?.ToString() == null)
                {
                    res[i] = finalObj;
                    continue;
                }

                // The macro Id is the macro event's own guid, while ObjectId below is the guid of
                // the macro definition nested under macro.macro.
                finalObj.Macro.Id.value = new Guid(item["body"]["macro"]["guid"].ToString()).ToByteArray();
                finalObj.Macro.Type = JsonEventType.JET_MACRO;
                finalObj.Macro.Timestamp.value = item["body"]?["macro"]?["timestamp"]?.ToString() ?? string.Empty;
                finalObj.Macro.ObjectId = item["body"]?["macro"]?["macro"]?["guid"]?.ToString() ?? string.Empty;

                // action_type, macro_rule and phase are the same fixed values for every converted
                // alert. initiator_type defaults to MIT_DETECTOR_EVENT when missing, and an
                // unlisted name throws.
                Dictionary<string, object> mdict = new Dictionary<string, object>
                {
                    { "action_type",
                        1
                    },
                    { "camera_id",
                        item["body"]?["macro"]?["camera"]?["accessPoint"] ?? string.Empty
                    },
                    { "initiator_id", item["body"]?["macro"]?["eventId"] ?? string.Empty },
                    { "initiator_type",
                        macro_event_types[item["body"]?["macro"]?["initiatorType"]?.ToString() ?? "MIT_DETECTOR_EVENT"]
                    },
                    { "macro_name", item["body"]?["macro"]?["macro"]?["friendlyName"] ?? string.Empty },
                    { "macro_rule", "/E:0" },
                    { "phase",(int)MultiPhaseEventPhase.Types.Enum.MPEP_NONE }
                };

                finalObj.Macro.AnyValues = JsonConvert.SerializeObject(mdict);
                finalObj.Macro.BlobData = new byte[0];

                // The detector block runs only when body.detector.guid exists.
                if (item["body"]?["detector"]?["guid"]?.ToString() != null)
                {
                    var detector = item["body"].SelectToken("detector");
                    finalObj.Detector.Id.value = new Guid(detector["guid"].ToString()).ToByteArray();
                    finalObj.Detector.Type = JsonEventType.JET_DETECTOR;
                    finalObj.Detector.Timestamp.value = detector["timestamp"]?.ToString() ?? string.Empty;
                    finalObj.Detector.ObjectId = detector["detectorExt"]?["accessPoint"]?.ToString() ?? string.Empty;

                    // detector_type selects the branch below. A missing eventType becomes "",
                    // which falls through to the generic rectangle branch.
                    Dictionary<string, object> det_dict = new Dictionary<string, object>()
                    {
                        { "EventUuid", detector["multiPhaseId"] ?? string.Empty },
                        { "detector_type", detector["eventType"] ?? string.Empty },
                    };

                    if (det_dict["detector_type"].ToString() == "plateRecognized")
                    {
                        if (detector["details"] != null)
                        {
                            // Each detail with an autoRecognitionResult overwrites Direction,
                            // TimeBegin and TimeEnd, so with several such details the last one
                            // wins. Hypotheses likewise keeps only the last list that was present.
                            foreach (var detail in detector["details"])
                            {
                                if (detail["autoRecognitionResult"] != null)
                                {
                                    var dir = detail["autoRecognitionResult"].SelectToken("direction");
                                    det_dict["Direction"] = plate_direction[dir != null ? dir.ToString() : "Unknown"];
                                    det_dict["TimeBegin"] = (detail["autoRecognitionResult"]["timeBegin"])?.ToString() ?? string.Empty;
                                    det_dict["TimeEnd"] = (detail["autoRecognitionResult"]["timeEnd"])?.ToString() ?? string.Empty;
                                    if (detail["autoRecognitionResult"]["hypotheses"] != null)
                                    {
                                        List<AutoRecognitionHypothesis> hypotheses = new List<AutoRecognitionHypothesis>();
                                        int j = 0;
                                        foreach (var item1 in detail["autoRecognitionResult"]["hypotheses"])
                                        {
                                            // Hypotheses with a negative ocrQuality are dropped,
                                            // which also keeps the ushort cast below non-negative.
                                            if ((short)item1["ocrQuality"] >= 0)
                                            {
                                                double x = (double)   (item1["plateRectangle"]["x"]??0);
                                                double y = (double)  (item1["plateRectangle"]["y"] ?? 0);
                                                double bw = (double)  (item1["plateRectangle"]["w"] ?? 0);
                                                double bh = (double)  (item1["plateRectangle"]["h"] ?? 0);
                                                // Rectangle receives left, top, right and bottom,
                                                // because width and height are added to the origin;
                                                // for example, x=0.2 and w=0.3 give a right edge of
                                                // 0.5. j counts only kept hypotheses, so indices run
                                                // 0, 1, 2 without gaps. Missing x, y, w or h default
                                                // to 0.
                                                Rectangle rect = new Rectangle(j, x, y, bw+x, bh+y);
                                                // timeBest is converted by Utils.ParsePosixTime, and
                                                // PlateCountry and PlateState default to "".
                                                hypotheses.Add(new AutoRecognitionHypothesis((ushort)item1["ocrQuality"], item1["plateFull"].ToString(), rect, Utils.ParsePosixTime(item1["timeBest"].ToString()),
                                                item1["PlateCountry"]?.ToString() ?? "", item1["PlateState"]?.ToString() ?? ""));
                                                j++;
                                            }
                                        }
                                        det_dict["Hypotheses"] = hypotheses;
                                    }
                                }
                            }
                        }
                    }
                    else if (det_dict["detector_type"].ToString() == "listed_face_detected")
                    {
                        if (detector["details"] != null)
                        {
                            // As in the plate branch, when several details match, the last one's
                            // values remain.
                            foreach (var detail in detector["details"])
                            {
                                if (detail["listedItemDetectedResult"] != null)
                                {
                                    det_dict["list_id"] = (detail["listedItemDetectedResult"]["listId"])?.ToString() ?? string.Empty;
                                    det_dict["listed_face_id"] = (detail["listedItemDetectedResult"]["listedItemId"])?.ToString() ?? string.Empty;
                                    det_dict["matched_face_id"] = (detail["listedItemDetectedResult"]["matchedEventId"])?.ToString() ?? string.Empty;
                                    det_dict["face_appeared_time"] = (detail["listedItemDetectedResult"]["matchedEventTime"])?.ToString() ?? string.Empty;

                                    if (detail["listedItemDetectedResult"]["listedFaceInfo"] != null)
                                    {

                                        var lfi = detail["listedItemDetectedResult"].SelectToken("listedFaceInfo");

                                        // score is stored as a double when present and non-empty;
                                        // otherwise it is stored as the integer 0.
                                        if (lfi["score"] != null &&
                                        !string.IsNullOrEmpty(lfi["score"].ToString()))
                                        {
                                            det_dict["score"] = (double)lfi["score"];
                                        }
                                        else
                                        {
                                            det_dict["score"] = 0;
                                        }

                                        // When extraData is absent, external_system_type_name is
                                        // "".
                                        det_dict["external_system_type_name"] = (lfi["extraData"]?["externalSystemTypeName"])?.ToString() ?? string.Empty;
                                    }

                                }
                            }
                        }
                    }
                    else if (det_dict["detector_type"].ToString() == "listed_lpr_detected")
                    {
                        if (detector["details"] != null)
                        {
                            foreach (var detail in detector["details"])
                            {
                                // Details with a listedItemDetectedResult set the list fields,
                                // while other details that carry a rectangle set PlateRectangle
                                // instead.
                                if (detail["listedItemDetectedResult"] != null)
                                {
                                    det_dict["list_id"] = (detail["listedItemDetectedResult"]["listId"])?.ToString() ?? string.Empty;
                                    det_dict["listed_lpr_id"] = (detail["listedItemDetectedResult"]["listedItemId"])?.ToString() ?? string.Empty;
                                    det_dict["matched_lpr_id"] = (detail["listedItemDetectedResult"]["matchedEventId"])?.ToString() ?? string.Empty;
                                    det_dict["plate_appeared_time"] = (detail["listedItemDetectedResult"]["matchedEventTime"])?.ToString() ?? string.Empty;
                                }
                                else
                                {
                                    if (detail["rectangle"] != null)
                                    {

                                        // Unlike the generic branch, PlateRectangle keeps width
                                        // and height as given, in the order [x, y, w, h], with
                                        // missing or empty parts as 0. For example, x=10, y=20,
                                        // w=30, h=40 gives [10, 20, 30, 40].
                                        JArray rect_arr = new JArray();
                                        double doub_x = 0.0;
                                        double doub_y = 0.0;
                                        double doub_w = 0.0;
                                        double doub_h = 0.0;
                                        if (!string.IsNullOrEmpty(detail["rectangle"]["x"]?.ToString()))
                                        {
                                            doub_x = (double)detail["rectangle"]["x"];
                                        }
                                        if (!string.IsNullOrEmpty(detail["rectangle"]["y"]?.ToString()))
                                        {
                                            doub_y = (double)detail["rectangle"]["y"];
                                        }
                                        if (!string.IsNullOrEmpty(detail["rectangle"]["w"]?.ToString()))
                                        {
                                            doub_w = (double)detail["rectangle"]["w"];
                                        }
                                        if (!string.IsNullOrEmpty(detail["rectangle"]["h"]?.ToString()))
                                        {
                                            doub_h = (double)detail["rectangle"]["h"];
                                        }

                                        rect_arr.Add(doub_x);
                                        rect_arr.Add(doub_y);
                                        rect_arr.Add(doub_w);
                                        rect_arr.Add(doub_h);

                                        det_dict["PlateRectangle"] = rect_arr;
                                    }
                                }
                            }
                        }
                    }
                    else if (detector["details"]?.HasValues ?? false)
                    {
                        // Each detail adds either a rectangle or queue bounds. Because of the
                        // else-if, a detail that has both only adds its rectangle.
                        var rectangles = new List<JArray>();
                        foreach (var detail in detector["details"])
                        {
                            if (detail["rectangle"]?.HasValues ?? false)
                            {
                                JArray rect_arr = new JArray();

                                double doub_x = 0.0;
                                double doub_y = 0.0;
                                double doub_w = 0.0;
                                double doub_h = 0.0;
                                // index defaults to 0 when the rectangle has none.
                                int indexJsonPresentation = 0;
                                if (!string.IsNullOrEmpty(detail["rectangle"]["x"]?.ToString()))
                                {
                                    doub_x = (double)detail["rectangle"]["x"];
                                }

                                if (!string.IsNullOrEmpty(detail["rectangle"]["y"]?.ToString()))
                                {
                                    doub_y = (double)detail["rectangle"]["y"];
                                }

                                if (!string.IsNullOrEmpty(detail["rectangle"]["w"]?.ToString()))
                                {
                                    doub_w = (double)detail["rectangle"]["w"];
                                }

                                if (!string.IsNullOrEmpty(detail["rectangle"]["h"]?.ToString()))
                                {
                                    doub_h = (double)detail["rectangle"]["h"];
                                }
                                if (!string.IsNullOrEmpty(detail["rectangle"]["index"]?.ToString()))
                                {
                                    indexJsonPresentation = (int)(detail["rectangle"]["index"]);
                                }
                           

                                // Each entry is stored as [left, top, right, bottom, index]; for
                                // example, x=10, y=20, w=30, h=40 and index=2 give [10, 20, 40,
                                // 60, 2].
                                rect_arr.Add(doub_x);
                                rect_arr.Add(doub_y);
                                rect_arr.Add(doub_w + doub_x); // right edge  of rectangle should be the same as FaceIdentification system
                                rect_arr.Add(doub_h + doub_y);
                                rect_arr.Add(indexJsonPresentation);
                                rectangles.Add(rect_arr);
                            }
                            else if (detail["queueDetectedResult"]?.HasValues ?? false)
                            {
                                // QueueMax and QueueMin come from the last detail that has a queue
                                // result.
                                det_dict["QueueMax"] = (int)detail["queueDetectedResult"]["queueMax"];
                                det_dict["QueueMin"] = (int)detail["queueDetectedResult"]["queueMin"];
                            }
                        }
                        // Written whenever details has values, so rectangles can be an empty
                        // array.
                        det_dict["rectangles"] = rectangles;
                    }
                    // These three keys are added for every detector type, after the type-specific
                    // keys.
                    det_dict["origin_id"] = detector["originDeprecated"] ?? string.Empty;
                    det_dict["phase"] = (int)MultiPhaseEventPhase.Types.Enum.MPEP_INITIAL;
                    det_dict["ts_vector_body"] = string.Empty;

                    finalObj.Detector.AnyValues = JsonConvert.SerializeObject(det_dict);
                    finalObj.Detector.BlobData = new byte[0];
                }
                // Stores a record whose Alert, State, Macro and, when present, Detector have been
                // filled.
                res[i] = finalObj;
            }
            return res;
        }
    }
}
