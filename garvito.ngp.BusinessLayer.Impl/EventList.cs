/*
 * Declares nested payload classes for events, made only of public fields and annotated with
 * attributes. Localized gives labels, EventType ties a class to one or more event type strings,
 * Map points at a source type and member path, Condition names a condition type, and Link marks a
 * field. EventList and Detector are static classes that hold only nested types.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    public static class EventList
    {
        /// <summary>
        /// ArmState sits directly under EventList with its own Condition type. The detector
        /// payloads share DetectorMacroCondition from their enclosing class.
        /// </summary>
        [Condition(typeof(ArmStateCondition))]
        public class ArmState
        {
            [Localized("ArmState")]
            [Localized("Disarm", "Arm", "ArmPrivate")]
            public EZoneState state;

            [Localized("Initiator")]
            public string initiator;
        }

        [Condition(typeof(DetectorMacroCondition))]
        public static class Detector
        {
            /// <summary>
            /// One class serves three event type names: faceAppeared, bodyTemperature and
            /// bodyPreTemperature. The same fields are used for all three, and the class-level Map
            /// names FaceRecognitionResult as the source type.
            /// </summary>
            [Map(typeof(DetectorEventDetails.FaceRecognitionResult))]
            [EventType("faceAppeared")]
            [EventType("bodyTemperature")]
            [EventType("bodyPreTemperature")]
            public class FaceAppeared
            {
                public Guid FaceId;

                [Localized("Age")]
                public int Age;

                [Localized("Gender")]
                [Localized("Unknown", "GenderFemale", "GenderMale")]
                public DetectorEventDetails.EGender Gender;
                
                /// <summary>
                /// The Map path is passed as strings. nameof keeps only the last identifier, so the
                /// arguments are the type plus "FaceTemperature" and "Value". Renaming those
                /// members updates the strings at compile time.
                /// </summary>
                [Map(typeof(DetectorEventDetails.FaceRecognitionResult), nameof(DetectorEventDetails.FaceRecognitionResult.FaceTemperature), nameof(DetectorEventDetails.FaceRecognitionResult.FaceTemperature.Value))]
                [Localized("Temperature")]
                public int TemperatureValue;
                
                [Map(typeof(DetectorEventDetails.FaceRecognitionResult), nameof(DetectorEventDetails.FaceRecognitionResult.FaceTemperature), nameof(DetectorEventDetails.FaceRecognitionResult.FaceTemperature.Unit))]
                public ETemperatureUnit TemperatureUnit;

                [Localized("Camera")]
                public String origin_id;

            }

            /// <summary>
            /// Adds FaceMacroCondition on top of the Condition on Detector. listed_face_id is the
            /// only field in this class marked Link.
            /// </summary>
            [EventType("listed_face_detected")]
            [Condition(typeof(FaceMacroCondition))]
            public class FaceRecognized
            {
                [Localized("List")]
                public string list_id;

                [Localized("FaceId")]
                [Link]
                public string listed_face_id;

                public string matched_face_id;
                
                [Localized("Similarity")]
                public float score;

                public DateTime face_appeared_time;

                public string external_system_type_name;

                [Localized("Camera")]
                public String origin_id;
            }

            /// <summary>
            /// Has no EventType of its own and is used here only as the element type of
            /// PlateDetected.Hypotheses.
            /// </summary>
            public class Hypothesis
            {
                public DetectorEventDetails.Rectangle PlateRectangle;

                public int OCRQuality;

                public string TimeBest;

                public string PlateState;

                public string PlateCountry;

                [Localized("Plate")]
                public string PlateFull;
            }

            /// <summary>
            /// Plate readings come as a list of Hypothesis entries, each with its own rectangle,
            /// OCR quality and plate text, rather than a single plate field.
            /// </summary>
            [EventType("plateRecognized")]
            public class PlateDetected
            {
                public DetectorEventDetails.EDirection Direction;

                public DateTime TimeBegin;

                public DateTime TimeEnd;

                public List<Hypothesis> Hypotheses;

                [Localized("Camera")]
                public String origin_id;

                public int VehicleClass;

                public string VehicleColor;

                public string VehicleBrand;

                public string VehicleModel;

                public int HeadlightsStatus;

                public double VehicleSpeed;
            }

            /// <summary>
            /// Min, max and average all reuse the Temperature label. Their Map paths resolve to
            /// "Max", "Min" or "Avg" followed by "Value". Unlike FaceAppeared, TemperatureUnit here
            /// has no Map attribute.
            /// </summary>
            [Map(typeof(DetectorEventDetails.TemperatureInfo))]
            [EventType("boxTemperatureDetected")]
            public class TemperatureBoxInfo
            {
                [Localized("Camera")]
                public String origin_id;

                [Map(typeof(DetectorEventDetails.TemperatureInfo), nameof(DetectorEventDetails.TemperatureInfo.Max), nameof(DetectorEventDetails.TemperatureInfo.Max.Value))]
                [Localized("Temperature")]
                public double MaxTemperature;
                 
                [Map(typeof(DetectorEventDetails.TemperatureInfo), nameof(DetectorEventDetails.TemperatureInfo.Min), nameof(DetectorEventDetails.TemperatureInfo.Min.Value))]
                [Localized("Temperature")]
                public double MinTemperature;
                
                [Map(typeof(DetectorEventDetails.TemperatureInfo), nameof(DetectorEventDetails.TemperatureInfo.Avg), nameof(DetectorEventDetails.TemperatureInfo.Avg.Value))]
                [Localized("Temperature")]
                public double AverageTemperature;

                public ETemperatureUnit TemperatureUnit;
            }

            /// <summary>
            /// Holds the list and item ids as Guid, whereas FaceRecognized holds them as strings.
            /// </summary>
            [EventType("listed_lpr_detected")]
            [Condition(typeof(PlateMacroCondition))]
            public class ListedPlateDetected
            {
                [Localized("List")]
                public Guid list_id;

                [Localized("PlateId")]
                [Link]
                public Guid listed_lpr_id;

                public Guid matched_lpr_id;

                public DateTime plate_appeared_time;

                [Localized("Camera")]
                public String origin_id;
            }
        }
    }
}
