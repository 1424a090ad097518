using System;
using System.Drawing;
using System.Linq;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common
{
    /// <summary>
    /// Common utilities collection
    /// </summary>
    public static class Utils
    {
        #region IIOP services

        /// <summary>
        /// Default NGP port number
        /// </summary>
        public static ushort DEFAULT_NGP_PORT_BASE = 49999;

        /// <summary>
        /// NGP port number
        /// </summary>
        public static ushort NgpPortBase
        {
            get
            {
                var result = DEFAULT_NGP_PORT_BASE;
                if (Environment.GetEnvironmentVariable("NGP_PORT_BASE") is { } port && ushort.TryParse(port, out var parsed))
                    result = parsed;
                return result;
            }
        }

        /// <summary>
        /// NGP network node name
        /// </summary>
        public static string NgpNodeName
        {
            get
            {
                try
                {
                    var nodeName = Environment.GetEnvironmentVariable("NGP_NODE_NAME");
                    if (nodeName != null)
                        return nodeName;
                }
                catch
                {
                }
                return Environment.MachineName.ToUpperInvariant();
            }
        }

        /// <summary>
        /// NGP corbaloc exchange point 
        /// </summary>
        public static string NgpSponsorEndpoints => $"iiop:1.2@{NgpNodeName}:{NgpPortBase}";

        /// <summary>
        /// Is the usage of hardware video decoding forbidden? (May be used for low-power devices to fallback to CPU decoding)
        /// </summary>
        public static bool NgpDisableHardwareDecoding => Environment.GetEnvironmentVariable("NGP_DISABLE_HW_DECODING") == "1";

        /// <summary>
        /// The port of the host's main ORB (the naming service and the host agent listen on it)
        /// </summary>
        public static ushort TaoMainPort => NgpPortBase;

        #endregion

        #region Access point parse routines

        /// <summary>
        /// Convert access point to channel id
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        public static string AccessPointToChannelId(string accessPoint)
        {
            var objAccessPoint = ObjectName.Parse(accessPoint);
            var ids = objAccessPoint.AccessPointId.Split(':');
            return ids[1];
        }

        /// <summary>
        /// Convert access point to id.
        /// Really useful only for simple object access point (EventSupplier, Camera etc of
        /// one worker simple zone instance).
        /// In other cases use <see cref="ComplexAccessPoint2Id"/> instead.
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        public static string SimpleAccessPoint2Id(this string accessPoint)
        {
            return accessPointToId(accessPoint, '.');
        }

        /// <summary>
        /// Convert access point to id.
        /// Really useful only for simple object access point (recording etc
        /// in other applications) and complex object access point
        /// (EventSupplier.zone:security.worker:a10b02f1@1:camera:2).
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        public static string ComplexAccessPoint2Id(string accessPoint)
        {
            return accessPointToId(accessPoint, ':');
        }

        private static string accessPointToId(string accessPoint, char separator)
        {
            var objAccessPoint = ObjectName.Parse(accessPoint);
            var ids = objAccessPoint.AccessPointId.Split(separator);
            return ids.Length == 0 ? string.Empty : ids.Last();
        }

        /// <summary>
        /// Convert relay access point to io device access point
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        public static string RayAccessPoint2IODeviceId(this string accessPoint)
        {
            var objAccessPoint = ObjectName.Parse(accessPoint);
            if (objAccessPoint.AccessPoint.StartsWith("EventSupplier.ray"))
            {
                var ids = objAccessPoint.AccessPoint.Substring(17).Split(':');
                if (ids.Length >= 2)
                    return ids[0];
            }
            Logging.Log.Error(new Exception(), "incorrect access point format of the component: {0}", accessPoint);
            return string.Empty;
        }

        /// <summary>
        /// Convert relay access point to io device access point
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        public static string RelayAccessPoint2IODeviceId(this string accessPoint)
        {
            var objAccessPoint = ObjectName.Parse(accessPoint);
            if (objAccessPoint.AccessPoint.StartsWith("StateControl.relay"))
            {
                var ids = objAccessPoint.AccessPoint.Substring(18).Split(':');
                if (ids.Length >= 2)
                    return ids[0];
            }
            Logging.Log.Error(new Exception(), "incorrect access point format of the component: {0}", accessPoint);
            return string.Empty;
        }

        /// <summary>
        /// Generate application name from access point
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        public static string GenerateApplicationName(this string accessPoint)
        {
            var objAccessPoint = ObjectName.Parse(accessPoint);
            return objAccessPoint.FederalApplicationName;
        }

        /// <summary>
        /// Converts MediaSource access point to channel access point of derived video.
        /// @param[in] accessPoint MediaSource access point, as in EventSupplier.worker:503160a3-3f0c-4ef3-82ef-89d37151f1b6.0
        /// @param[in] derivedTypeId Camera type index for derived video, as in "1".
        /// @return Channel access point for derived video.
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <param name="derivedTypeId"></param>
        /// <returns></returns>
        private static string SourceAccessPoint2DerivedVideoChannelAccessPoint(string accessPoint, string derivedTypeId)
        {
            var srcObjAccessPoint = ObjectName.Parse(accessPoint);
            var connectorsId = srcObjAccessPoint.AccessPointId.Split(':');
            if (connectorsId.Length == 3 && connectorsId[2] == "0")
            {
                connectorsId[2] = derivedTypeId;
                var accParts = srcObjAccessPoint.AccessPoint.Split('.');
                if (accParts.Length == 2)
                {
                    srcObjAccessPoint = srcObjAccessPoint.ReplaceAccessPoint(String.Format("{0}.{1}", accParts[0], string.Join(":", connectorsId)));
                    return srcObjAccessPoint.ToString();
                }
            }
            return accessPoint;
        }

        /// <summary>
        /// Converts MediaSource access point to channel access point of low video quality (camerasets only).
        /// @param[in] accessPoint MediaSource access point, as in EventSupplier.worker:503160a3-3f0c-4ef3-82ef-89d37151f1b6.0
        /// @return Channel access point of low video quality.
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        public static string SourceAccessPoint2LowQualityChannelAccessPoint(string accessPoint)
        {
            return SourceAccessPoint2DerivedVideoChannelAccessPoint(accessPoint, "1");
        }

        /// <summary>
        /// Converts MediaSource access point to channel access point of auxillary high quality
        /// video (camerasets only).
        /// @param[in] accessPoint MediaSource access point, as in EventSupplier.worker:503160a3-3f0c-4ef3-82ef-89d37151f1b6.0
        /// @return Channel access point of auxillary high quality video.
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        public static string SourceAccessPoint2HighQualityAuxillaryRawChannelAccessPoint(string accessPoint)
        {
            return SourceAccessPoint2DerivedVideoChannelAccessPoint(accessPoint, "2");
        }

        /// <summary>
        /// Converts MediaSource access point to channel access point of auxillary low quality
        /// video (camerasets only).
        /// @param[in] accessPoint MediaSource access point, as in EventSupplier.worker:503160a3-3f0c-4ef3-82ef-89d37151f1b6.0
        /// @return Channel access point of auxillary low quality video.
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        public static string SourceAccessPoint2LowQualityAuxillaryRawChannelAccessPoint(string accessPoint)
        {
            return SourceAccessPoint2DerivedVideoChannelAccessPoint(accessPoint, "3");
        }

        #endregion

        #region Posix time conversion routines

        private const string DATE_FORMAT = @"yyyyMMddTHHmmss.fff";
        private const char ZERO_CHAR = '0';

        /// <summary>
        /// Convert DateTime to Posix Time format "YYYYmmaddThhnnss.fff" string compatible.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string ToPosixString(this DateTime time)
        {
            if (time == DateTime.MinValue)
                return "19010101T000000.000";
            if (time == DateTime.MaxValue)
                return "99991231T235959.999";

            return $"{time.Year:D4}{time.Month:D2}{time.Day:D2}T{time.Hour:D2}{time.Minute:D2}{time.Second:D2}.{time.Millisecond:D3}";
        }

        /// <summary>
        /// Parse Posix time given as a string.
        /// @see ToPosixString()
        /// @exception FormatException
        /// @return The parsed DateTime.
        /// </summary>
        /// <param name="srcDateTime"></param>
        /// <returns></returns>
        public static DateTime ParsePosixTime(this string srcDateTime)
        {
            if (string.IsNullOrEmpty(srcDateTime))
                return new DateTime(0);

            var year = 0;
            var month = 0;
            var day = 0;
            var hour = 0;
            var hour12 = 0;
            var minute = 0;
            var second = 0;
            var millisecond = 0;

            for (var pos = 0; pos < DATE_FORMAT.Length; ++pos)
            {
                char currentChar = ZERO_CHAR;

                if (pos <= srcDateTime.Length - 1)
                    currentChar = srcDateTime[pos];

                switch (DATE_FORMAT[pos])
                {
                    case 'y':
                        year = year * 10 + (currentChar - ZERO_CHAR);
                        break;
                    case 'M':
                        month = month * 10 + (currentChar - ZERO_CHAR);
                        break;
                    case 'd':
                        day = day * 10 + (currentChar - ZERO_CHAR);
                        break;
                    case 'T':
                        if (currentChar == 'p' || currentChar == 'P')
                            hour12 = 12;
                        break;
                    case 'h':
                        hour = hour * 10 + (currentChar - ZERO_CHAR);
                        if (hour == 12) hour = 0;
                        break;
                    case 'H':
                        hour = hour * 10 + (currentChar - ZERO_CHAR);
                        hour12 = 0;
                        break;
                    case 'm':
                        minute = minute * 10 + (currentChar - ZERO_CHAR);
                        break;
                    case 's':
                        second = second * 10 + (currentChar - ZERO_CHAR);
                        break;
                    case 'f':
                        millisecond = millisecond * 10 + (currentChar - ZERO_CHAR);
                        break;
                    default:
                        break;
                }
            }

            try
            {
                return new DateTime(year,
                    month,
                    day,
                    hour + hour12,
                    minute,
                    second,
                    millisecond);
            }
            catch (Exception ex)
            {
                Logging.Log.Error(ex);
                throw new FormatException($"PosixTime parse error: '{srcDateTime}'");
            }
        }

        #endregion

        #region Data Receiver stuff

        /// <summary>
        /// Converts .Net DateTime to UTC (milliseconds from Jan 1, 1900)
        /// </summary>
        /// <param name="time">Date/time to convert</param>
        /// <returns></returns>
        public static Int64 ToUTC(DateTime time)
        {
            if (time == DateTime.MinValue)
                return 0;
            var all = time.Ticks - new DateTime(1900, 1, 1).Ticks;
            return all / TimeSpan.TicksPerMillisecond;
        }

        #endregion

        #region Graphics routines


        /// <summary>
        /// Converts line ((X1;Y1);(X2;Y2)) to System.Drawing.Rectangle representation
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static RectangleF StringToRectangleF(string value)
        {
            try
            {
                var numbers = value.Split(';');
                for (int i = 0; i < numbers.Length; i++)
                    numbers[i] = numbers[i].Trim(new[] { '(', ')' });
                return new RectangleF((float)Convert.ToDouble(numbers[0]), (float)Convert.ToDouble(numbers[1]), (float)Convert.ToDouble(numbers[2]), (float)Convert.ToDouble(numbers[3]));
            }
            catch (Exception ex)
            {
                Logging.Log.Warn("Can't convert string to rectangle: {0}, message: {1}", value, ex.Message);
                return new RectangleF();
            }
        }

        #endregion

        #region Float routines

        /// <summary>
        /// Checks if floats are equal using the precision of 5.
        /// </summary>
        /// <param name="f1"></param>
        /// <param name="f2"></param>
        /// <returns>True if floats are equal.</returns>
        public static bool FloatEquals(float f1, float f2)
        {
            return FloatEquals(f1, f2, 5);
        }

        /// <summary>
        /// Checks if floats are equal using the specified precision.
        /// </summary>
        /// <param name="f1"></param>
        /// <param name="f2"></param>
        /// <param name="precision"></param>
        /// <returns>True if floats are equal.</returns>
        public static bool FloatEquals(float f1, float f2, Int16 precision)
        {
            return 0 == Math.Round(f1 - f2, precision);
        }
        #endregion

        #region FourCC stuff

        /// <summary>
        /// Generates integer FourCC identifier using in Fs2 dumps
        /// </summary>
        /// <param name="c0"></param>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <param name="c3"></param>
        /// <returns></returns>
        public static int MakeFourcc(char c0, char c1, char c2, char c3)
        {
            UInt32 result = ((UInt32) c3 << 24) | ((UInt32) c2 << 16) | ((UInt32) c1 << 8) | (UInt32) c0;
            return (int) result;
        }

        /// <summary>
        /// Check if FourCC identifier using in FS2 dumps equals to passed component
        /// </summary>
        /// <param name="c0"></param>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <param name="c3"></param>
        /// <param name="magic"></param>
        /// <returns></returns>
        public static bool FourccIsEqualToInt(char c0, char c1, char c2, char c3, int magic)
        {
            return magic == MakeFourcc(c0, c1, c2, c3);
        }

        #endregion

        #region Spideragents stuff

        public static bool IsOfflineAnalyticsSupported(string vendor, string drvName)
	    {
            if ((vendor == "NorviVio" || vendor == "Virtual") && drvName == "Virtual")
                return true;

            if (vendor == "ECHD" && drvName == "ECHD")
                return true;

            return false;
	    }
        #endregion

        /// <summary>
        /// Writes a message to the log
        /// </summary>
        public static void Log(string format, params object[] args)
        {
            Logging.Log.Info(format, args);
        }

        /// <summary>
        /// Writes an exception to the log
        /// </summary>
        public static void Log(Exception ex)
        {
            Logging.Log.Error(ex);
        }

        public static bool IsRunUnderUnix
        {
            get
            {
                int p = (int) Environment.OSVersion.Platform;
                return (p == (int) PlatformID.Unix) || (p == (int) PlatformID.MacOSX) || (p == 128);
            }
        }
    }    
}
