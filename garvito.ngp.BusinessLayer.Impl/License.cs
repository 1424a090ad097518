/*
 * Wraps the license key served by LicenseServiceClient, exposing its attributes, expiry, per-node
 * restrictions and hardware ids, and adds node restrictions up into global totals. The key, the
 * global restrictions and the vendor list are built lazily under one lock and then cached. A
 * status change from the service client clears all three, so the next read rebuilds them from the
 * client. Static helpers split feature names such as "IPCamera_Any" into a feature type and a
 * vendor, and map some licence names to enum values and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common.Logging;
using Newtonsoft.Json;

namespace garvito.ngp.BusinessLayer.Impl
{
    class License : ILicense
    {
        internal const string ATTRIBUTE_FORCE = "Force";
        internal const string ATTRIBUTE_ID = "ID";
        internal const string ATTRIBUTE_DEMO = "DEMO";
        internal const string ATTRIBUTE_SUPERVISOR = "SUPERVISOR";

        LicenseServiceClient _licenseServiceClient;
        LicenseKey _licenseKey;
        List<IRestriction> _restrictionsGlobal;
        List<string> _vendors;

        internal static char VENDORABLE_RESTRICTION_SPLITTER = '_';
        internal static string ANY_VENDOR_CONST = "Any";
        /// <summary>
        /// Evaluates to "IPCamera_Any": the feature name, the splitter and the any-vendor marker.
        /// </summary>
        internal static string DEVICE_IPINT_ANY = $"{LicensedFeatureType.IPCamera.ToString()}{VENDORABLE_RESTRICTION_SPLITTER}{ANY_VENDOR_CONST}";
        /// <summary>
        /// A name counts as vendor-specific only if it has an underscore and contains neither
        /// "_Space" nor "ACFA", so "IPCamera_Any" qualifies while any name holding "_Space" does
        /// not.
        /// </summary>
        internal static bool IsVendorableFeature(string fullFeatureType)
        {
            return fullFeatureType.Contains(VENDORABLE_RESTRICTION_SPLITTER) && 
                !fullFeatureType.Contains("_Space") && !fullFeatureType.Contains("ACFA");
        }

        /// <summary>
        /// Returns the second underscore-separated part, so "IPCamera_Any" gives "Any"; with more
        /// underscores, everything after that second part is dropped, and a name that is not
        /// vendor-specific gives an empty string.
        /// </summary>
        internal static string ParseLicensedFeatureVendor(string fullFeatureName)
        {
            if (!IsVendorableFeature(fullFeatureName))
            {
                return String.Empty;
            }

            string[] split = fullFeatureName.Split(VENDORABLE_RESTRICTION_SPLITTER);
            return split[1];
        }

        /// <summary>
        /// The switch tests the whole input, not the split prefix, so "VehicleDetector_Roadar" hits
        /// its own case. Only the default branch uses the prefix: "IPCamera_Any" parses as
        /// IPCamera. Enum.Parse throws for a name the enum lacks.
        /// </summary>
        internal static LicensedFeatureType ParseLicensedFeatureType(string fullFeatureType)
        {
            string featureStr = fullFeatureType;
            if (IsVendorableFeature(fullFeatureType))
            {
                string[] split = fullFeatureType.Split(VENDORABLE_RESTRICTION_SPLITTER);
                featureStr = split[0];
            }

            switch (fullFeatureType)
            {
                case "SceneDescription":
                    return LicensedFeatureType.SharedTrackAnalytics;
                case "LPRDetector":
                    return LicensedFeatureType.CarLicenseDetector;
                case "TvaFaceDetector":
                    return LicensedFeatureType.FaceDetector;
                case "NeuroCounter":
                    return LicensedFeatureType.NeuroInput;
                case "NeuroTracker":
                    return LicensedFeatureType.NeuroDetections;
                case "FaceEvasionDetector":
                    return LicensedFeatureType.MaskDetector;
                case "FaceTemperatureDetector":
                    return LicensedFeatureType.HotDetector;
                case "SelfMaskSegmentDetector":
                    return LicensedFeatureType.MaskSegmentDetector;
                case "VLFaceDetector":
                    return LicensedFeatureType.VLFaceDetector;
                case "VLPpeDetector":
                    return LicensedFeatureType.VLHelmetDetector;
                case "ObjectPresenceDetector":
                    return LicensedFeatureType.VideoAnalyticsAnalytics;
                case "VehicleDetector_Roadar":
                    return LicensedFeatureType.RoadarDetector;
                default:
                    return (LicensedFeatureType)Enum.Parse(typeof(LicensedFeatureType), featureStr);
            }
        }

        /// <summary>
        /// Reverses only the first three renamings of ParseLicensedFeatureType; every other
        /// feature, including the other aliased ones, is written as its enum name.
        /// </summary>
        internal static string LicensedFeatureTypeToString(LicensedFeatureType feature)
        {
            switch (feature)
            {
                case LicensedFeatureType.SharedTrackAnalytics:
                    return "SceneDescription";
                case LicensedFeatureType.CarLicenseDetector:
                    return "LPRDetector";
                case LicensedFeatureType.FaceDetector:
                    return "TvaFaceDetector";
                default:
                    return feature.ToString();
            }
        }

        /// <summary>
        /// Guards the three cached fields; Monitor locks are re-entrant, so Vendors can read
        /// RestrictionsGlobal while already holding this lock.
        /// </summary>
        object _lock = new object();

        /// <summary>
        /// The same handler is attached to both status events, so either change drops the cached
        /// key; Dispose detaches both.
        /// </summary>
        public License(LicenseServiceClient licenseServiceClient)
        {
            _licenseServiceClient = licenseServiceClient;
            _licenseServiceClient.LicenseServiceStatusChanged += licenseServiceStatusChanged;
            _licenseServiceClient.LicenseServerRemoteStatusChanged += licenseServiceStatusChanged;
        }

        #region ILicense Members

        public string LicenseKey
        {
            get
            {
                return licenseKey.KeyBase64;
            }
        }

        /// <summary>
        /// value starts as null, so the result for a missing attribute is whatever TryGetValue
        /// leaves there.
        /// </summary>
        public string GetKeyAttributeValue(string attribute)
        {
            string value = null;
            licenseKey.Xml.Attributes.TryGetValue(attribute, out value);

            return value;
        }

        public DateTime EndsAt
        {
            get { return licenseKey.Xml.EndsAt; }
        }

        /// <summary>
        /// Accepts "1" or "true" in any letter case; any other value, such as "yes", means false.
        /// </summary>
        public bool IsSupevisorMode
        {
            get
            {
                var value = GetKeyAttributeValue(ATTRIBUTE_SUPERVISOR);
                return (!string.IsNullOrEmpty(value) && (value == "1" || value.ToLower() == "true"));
            }
        }

        /// <summary>
        /// Only presence matters: any non-empty DEMO value, even "0", marks the key as a demo.
        /// </summary>
        public bool IsDemo
        {
            get
            {
                return !string.IsNullOrEmpty(GetKeyAttributeValue(ATTRIBUTE_DEMO));
            }
        }

        /// <summary>
        /// Builds a new dictionary on every read, keyed by node name; a duplicate node name makes
        /// ToDictionary throw.
        /// </summary>
        public IDictionary<string, List<IRestriction>> Restrictions
        {
            get
            {
                return licenseKey.Xml.Nodes.ToDictionary(n => n.Name, r => r.Restrictions.ToList());
            }
        }

        internal void FillWeightsHardware(ref List<HardwarePiece> hid)
        {
            licenseKey.Xml.ComputeLocalWeights(ref hid);
        }

        /// <summary>
        /// Scores each licensed node by summing the weights of its hardware pieces whose Info JSON
        /// matches any piece in hid. Both sides go through a Dictionary&lt;string,string&gt; round
        /// trip before comparing, so whitespace in the JSON does not matter. Malformed JSON is
        /// logged and counts as no match.
        /// </summary>
        public string NodeNameByHid(List<HardwarePiece> hid)
        {
            var nodeName = string.Empty;
            var maxScore = 0.0;
            Hid.ToList().ForEach(
                x =>
                {
                    double score = 0;
                    hid.ForEach(h =>
                    {
                        var hp = x.Value.Find(y =>
                        {
                            try
                            {
                                var a = JsonConvert.DeserializeObject<Dictionary<string, string>>(y.Info);
                                var b = JsonConvert.DeserializeObject<Dictionary<string, string>>(h.Info);
                                return JsonConvert.SerializeObject(a) == JsonConvert.SerializeObject(b);
                            }
                            catch(Exception e)
                            {
                                Log.Error("Exception \"{0}\" while trying to deserialize the one of strings {1}, {2} ",e.Message,y.Info,h.Info);
                                return false;
                            }
                        });
                        if (hp != null)
                            score += hp.Weight;
                    });
                    Log.Debug("NodeNameByHid: node: {0}, score: {1}", x.Key, score);
                    // maxScore rises even when the name is not taken. With nodes scoring 0.4 then
                    // 0.45 the result stays empty; with 0.7 then 0.6 the first node wins; ties
                    // keep the earlier node.
                    if (score > maxScore)
                    {
                        maxScore = score;
                        if (maxScore > 0.5)
                            nodeName = x.Key;
                    }
                }
            );
            return nodeName;
        }

        public IEnumerable<IRestriction> RestrictionsGlobal
        {
            get
            {
                lock (_lock)
                {
                    // An empty cached list is treated like a missing one, so it is rebuilt on
                    // every read.
                    if (_restrictionsGlobal == null || _restrictionsGlobal.Count == 0)
                    {
                        // A non-empty NorviVioLicenseServer attribute means the totals come from
                        // the service client instead of from the key.
                        if (!string.IsNullOrEmpty(GetKeyAttributeValue("NorviVioLicenseServer")))
                        {
                            _restrictionsGlobal = _licenseServiceClient.LicenseRestrictions;
                        }
                        else
                        {
                            List<Restriction> res =
                                licenseKey.Xml.GlobalRestrictions.ConvertAll<Restriction>(x => x as Restriction);
                            Restrictions.Values.ToList()
                                .ForEach(rList =>
                                    rList.ForEach(r =>
                                    {
                                        // Each node restriction is added to the global entries
                                        // with the same feature and vendor, or appended as a new
                                        // entry. For example, a global count of 4 plus nodes with
                                        // 2 and 3 gives 9. Entries already at 1000000 or more are
                                        // not increased.
                                        if (res.Exists(x => x.Feature == r.Feature && x.Vendor == r.Vendor))
                                        {
                                            res.ForEach(x =>
                                            {
                                                if (x.Feature == r.Feature && x.Vendor == r.Vendor && x.Count < 1000000)
                                                    x.Count += r.Count;
                                            });
                                        }
                                        else
                                            res.Add(new Restriction(r.Feature, r.Count, r.Vendor));
                                    }));
                            _restrictionsGlobal = res.ConvertAll(x => (IRestriction)x);
                        }
                    }
                }

                return _restrictionsGlobal;
            }
        }

        /// <summary>
        /// Lists each non-empty vendor of the global restrictions once, in first-seen order; cached
        /// until a status change.
        /// </summary>
        public List<string> Vendors
        {
            get
            {
                lock (_lock)
                {
                    if (_vendors == null)
                    {
                        _vendors = new List<string>();
                        RestrictionsGlobal.ToList().FindAll(r => !String.IsNullOrEmpty(r.Vendor)).ForEach(e =>
                        {
                            if (!_vendors.Contains(e.Vendor))
                                _vendors.Add(e.Vendor);
                        });
                    }
                }

                return _vendors;
            }
        }

        /// <summary>
        /// Extracted again from the key XML on every read.
        /// </summary>
        public IDictionary<string, List<HardwarePiece>> Hid
        {
            get
            {
                return LicenseKeyData.ExtractHid(licenseKey.Xml);
            }
        }
      
        #endregion

        /// <summary>
        /// Created from the client's current key on first use, and again after a status change has
        /// reset it.
        /// </summary>
        LicenseKey licenseKey
        {
            get
            {
                lock (_lock)
                {
                    if (_licenseKey == null)
                    {
                        _licenseKey = new LicenseKey(_licenseServiceClient.LicenseKey);
                    }
                }

                return _licenseKey;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            _licenseServiceClient.LicenseServerRemoteStatusChanged -= licenseServiceStatusChanged;
            _licenseServiceClient.LicenseServiceStatusChanged -= licenseServiceStatusChanged;
        }

        #endregion

        /// <summary>
        /// Dropping all three together makes the next reads rebuild the key, the global
        /// restrictions and the vendor list from the client.
        /// </summary>
        void licenseServiceStatusChanged(object sender, EventArgs e)
        {
            lock (_lock)
            {
                _licenseKey = null;
                _vendors = null;
                _restrictionsGlobal = null;
            }
        }
    }
}
