/*
 * Event data for detector mask and settings changes: the constructor reads the optional
 * "mask_type" entry into Type, removes it, and keeps the rest as Params.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
    public class MaskedEventArgs : EventArgs
    {
        public string DetectorName { get; private set; }
        public EMaskedEventType Type { get; private set; }
        public IDictionary<string, object> Params;

        public MaskedEventArgs(string detectorName, IDictionary<string, object> values)
        {
            // If the "mask_type" key is absent, Type keeps its default enum value and the
            // dictionary is stored unchanged.
            if (values.ContainsKey("mask_type"))
            {
                // The value is converted to a string and matched case-sensitively. Unknown names
                // map to EMET_Unclassified, and a null value throws NullReferenceException.
                string tp = values["mask_type"].ToString();
                switch (tp)                    
                {
                    case "MotionMask":
                        this.Type = EMaskedEventType.EMET_MotionMask;
                        break;
                    case "MotionDetectorSettings":
                        this.Type = EMaskedEventType.EMET_MotionDetectorSettings;
                        break;
                    case "SmokeDetectorSettings":
                        this.Type = EMaskedEventType.EMET_SmokeDetectorSettings;
                        break;
                    case "QueueDetectorSettings":
                        this.Type = EMaskedEventType.EMET_QueueDetectorSettings;
                        break;
                    case "ColorMask":
                        this.Type = EMaskedEventType.EMET_ColorMask;
                        break;
                    case "WaterLevelDetectorSettings":
                        this.Type = EMaskedEventType.EMET_WaterLevelDetectorSettings;
                        break;
                    default:
                        this.Type = EMaskedEventType.EMET_Unclassified;
                        break;
                }
                // This changes the caller's own dictionary, which is also the object kept as
                // Params. For example, {mask_type: ColorMask, x: 1} gives Type EMET_ColorMask and
                // Params {x: 1}.
                values.Remove("mask_type");
            }
            this.Params = values;
            this.DetectorName = detectorName;
        }
    }
}
