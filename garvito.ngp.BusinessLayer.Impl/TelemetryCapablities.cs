/*
 * Turns a trading-service Offer into a read-only description of what a camera's pan, tilt, zoom,
 * focus and iris controls can do. The constructor reads each named offer property once into
 * private integer fields and auto-properties, and nothing in the class changes them afterwards.
 * The Is...Supported methods test per-axis bit flags against a mask chosen by telemetryModeToMask.
 * The Get...Limits methods build a ValueRange whose shape depends on the same mode. A property the
 * offer lacks leaves its value at 0 or false, so its flag tests report false and its limits come
 * back as 0 to 0.
 */
using System;
using omg.org.CosTrading;
using garvito.ngp.Common.Logging;


namespace garvito.ngp.BusinessLayer.Impl
{
	internal class TelemetryCapablities : ITelemetryCapabilities
	{
		#region Offer properties

		/// <summary>
		/// Offer property names that the constructor's switch matches exactly and case-sensitively;
		/// a name spelled any other way in the offer is silently ignored.
		/// </summary>
		private const String SUPPORTS_MOVE_FLAGS = "supportsMoveFlags";
		private const String SUPPORTS_ZOOM_FLAGS = "supportsZoomFlags";
		private const String SUPPORTS_FOCUS_FLAGS = "supportsFocusFlags";
		private const String SUPPORTS_IRIS_FLAGS = "supportsIrisFlags";
		private const String SUPPORTS_PRESET_TOUR = "supportsPresetTour";
		private const String PAN_SPEED = "panSpeed";
		private const String TILT_SPEED = "tiltSpeed";
		private const String PAN_STEP = "panStep";
		private const String TILT_STEP = "tiltStep";
		private const String DIRECT_PAN_MIN_POSITION = "directPanMinPosition";
		private const String DIRECT_PAN_MAX_POSITION = "directPanMaxPosition";
		private const String DIRECT_TILT_MIN_POSITION = "directTiltMinPosition";
		private const String DIRECT_TILT_MAX_POSITION = "directTiltMaxPosition";
		private const String ZOOM_SPEED = "zoomSpeed";
		private const String DIRECT_ZOOM_MIN_POSITION = "directZoomMinPosition";
		private const String DIRECT_ZOOM_MAX_POSITION = "directZoomMaxPosition";
		private const String ZOOM_STEP = "zoomStep";
		private const String FOCUS_SPEED = "focusSpeed";
		private const String DIRECT_FOCUS_MIN_POSITION = "directFocusMinPosition";
		private const String DIRECT_FOCUS_MAX_POSITION = "directFocusMaxPosition";
		private const String FOCUS_STEP = "focusStep";
		private const String IRIS_SPEED = "irisSpeed";
		private const String DIRECT_IRIS_MIN_POSITION = "directIrisMinPosition";
		private const String DIRECT_IRIS_MAX_POSITION = "directIrisMaxPosition";
		private const String IRIS_STEP = "irisStep";
		private const String SUPPORTS_AREA_ZOOM = "supportsAreaZoom";
		private const String SUPPORTS_POINT_MOVE = "supportsPointMove";
		private const String MAXIMUM_PRESET_COUNT = "maximumPresetCount";
		#endregion

		/// <summary>
		/// Bit sets per axis, one bit per TelemetryParamMode as laid out in telemetryModeToMask; 0
		/// means no mode is supported.
		/// </summary>
		private Int32 _supportsMoveFlags = 0;
		private Int32 _supportsZoomFlags = 0;
		private Int32 _supportsFocusFlags = 0;
		private Int32 _supportsIrisFlags = 0;

		/// <summary>
		/// Upper bounds for speed-mode and step-mode requests; the Get...Limits methods fix the
		/// lower bound at 0.
		/// </summary>
		private Int32 _panSpeed = 0;
		private Int32 _tiltSpeed = 0;
		private Int32 _panStep = 0;
		private Int32 _tiltStep = 0;

		/// <summary>
		/// Absolute position bounds, returned only for continuous mode.
		/// </summary>
		private Int32 _directPanMinPosition = 0;
		private Int32 _directPanMaxPosition = 0;
		private Int32 _directTiltMinPosition = 0;
		private Int32 _directTiltMaxPosition = 0;

		private Int32 _zoomSpeed = 0;
		private Int32 _directZoomMinPosition = 0;
		private Int32 _directZoomMaxPosition = 0;
		private Int32 _zoomStep = 0;

		private Int32 _focusSpeed = 0;
		private Int32 _directFocusMinPosition = 0;
		private Int32 _directFocusMaxPosition = 0;
		private Int32 _focusStep = 0;

		private Int32 _irisSpeed = 0;
		private Int32 _directIrisMinPosition = 0;
		private Int32 _directIrisMaxPosition = 0;
		private Int32 _irisStep = 0;

		/// <summary>
		/// Each property is dispatched on its name and its value is unboxed, which throws
		/// InvalidCastException unless the boxed value is exactly the Int32 or Boolean expected.
		/// Names not listed are skipped, and if a name repeats, the later value overwrites the
		/// earlier one.
		/// </summary>
		public TelemetryCapablities(Offer offer)
		{
			// The try wraps the whole loop, so the first bad cast ends parsing: properties read
			// before it keep their values and all later ones stay at their defaults. Only
			// InvalidCastException is caught; any other exception leaves the constructor.
			try
			{
				foreach (_Property theProperty in offer.properties)
				{
					switch (theProperty.name)
					{
						case SUPPORTS_MOVE_FLAGS:
							_supportsMoveFlags = (Int32)theProperty.value.Value;
							break;
						case SUPPORTS_ZOOM_FLAGS:
							_supportsZoomFlags = (Int32)theProperty.value.Value;
							break;
						case SUPPORTS_FOCUS_FLAGS:
							_supportsFocusFlags = (Int32)theProperty.value.Value;
							break;
						case SUPPORTS_IRIS_FLAGS:
							_supportsIrisFlags = (Int32)theProperty.value.Value;
							break;
						case PAN_SPEED:
							_panSpeed = (Int32)theProperty.value.Value;
							break;
						case TILT_SPEED:
							_tiltSpeed = (Int32)theProperty.value.Value;
							break;
						case PAN_STEP:
							_panStep = (Int32)theProperty.value.Value;
							break;
						case TILT_STEP:
							_tiltStep = (Int32)theProperty.value.Value;
							break;
						case DIRECT_PAN_MIN_POSITION:
							_directPanMinPosition = (Int32)theProperty.value.Value;
							break;
						case DIRECT_PAN_MAX_POSITION:
							_directPanMaxPosition = (Int32)theProperty.value.Value;
							break;
						case DIRECT_TILT_MIN_POSITION:
							_directTiltMinPosition = (Int32)theProperty.value.Value;
							break;
						case DIRECT_TILT_MAX_POSITION:
							_directTiltMaxPosition = (Int32)theProperty.value.Value;
							break;
						case ZOOM_SPEED:
							_zoomSpeed = (Int32)theProperty.value.Value;
							break;
						case DIRECT_ZOOM_MIN_POSITION:
							_directZoomMinPosition = (Int32)theProperty.value.Value;
							break;
						case DIRECT_ZOOM_MAX_POSITION:
							_directZoomMaxPosition = (Int32)theProperty.value.Value;
							break;
						case ZOOM_STEP:
							_zoomStep = (Int32)theProperty.value.Value;
							break;
						case FOCUS_SPEED:
							_focusSpeed = (Int32)theProperty.value.Value;
							break;
						case DIRECT_FOCUS_MIN_POSITION:
							_directFocusMinPosition = (Int32)theProperty.value.Value;
							break;
						case DIRECT_FOCUS_MAX_POSITION:
							_directFocusMaxPosition = (Int32)theProperty.value.Value;
							break;
						case FOCUS_STEP:
							_focusStep = (Int32)theProperty.value.Value;
							break;
						case IRIS_SPEED:
							_irisSpeed = (Int32)theProperty.value.Value;
							break;
						case DIRECT_IRIS_MIN_POSITION:
							_directIrisMinPosition = (Int32)theProperty.value.Value;
							break;
						case DIRECT_IRIS_MAX_POSITION:
							_directIrisMaxPosition = (Int32)theProperty.value.Value;
							break;
						case IRIS_STEP:
							_irisStep = (Int32)theProperty.value.Value;
							break;
						case SUPPORTS_AREA_ZOOM:
							IsAreaZoomSupported = (Boolean)theProperty.value.Value;
							break;
						case SUPPORTS_POINT_MOVE:
							IsPointMoveSupported = (Boolean)theProperty.value.Value;
							break;
						case MAXIMUM_PRESET_COUNT:
							MaximumPresetCount = (Int32)theProperty.value.Value;
							break;
						case SUPPORTS_PRESET_TOUR:
							IsToursSupported = (Boolean)theProperty.value.Value;
							break;
					}
				}
			}
			catch (InvalidCastException ex)
			{
				// The error is logged and construction still completes, so the caller gets a
				// partly filled object rather than an exception.
				Log.Error(ex, "Error while parsing telemetry offer properties");
			}
		}
		/// <summary>
		/// Maps a mode to its bit: Speed 1, Step 2, Continuous 4, Tour 8. Any other mode gives 0,
		/// which makes every flag test in this class false for it.
		/// </summary>
		private static Int64 telemetryModeToMask(TelemetryParamMode mode)
		{
			switch (mode)
			{
				case TelemetryParamMode.TPM_Continuous:
					return (Int64)(1 << 2);
				case TelemetryParamMode.TPM_Tour:
					return (Int64)(1 << 3);
				case TelemetryParamMode.TPM_Step:
					return (Int64)(1 << 1);
				case TelemetryParamMode.TPM_Speed:
					return (Int64)(1 << 0);
				default:
					return 0;
			}
		}

		public Boolean IsMoveSupported(TelemetryParamMode mode)
		{
			// Example: with _supportsMoveFlags of 5 (Speed and Continuous), Continuous gives 5 & 4
			// = 4, so true, while Step gives 5 & 2 = 0, so false. The Int32 field is widened to
			// Int64 for the AND.
			return (_supportsMoveFlags & telemetryModeToMask(mode)) > 0;
		}
		public Boolean IsFocusSupported(TelemetryParamMode mode)
		{
			return (_supportsFocusFlags & telemetryModeToMask(mode)) > 0;
		}
		// in any mode (TelemetryChannel asks so)
		public Boolean IsMoveSupported() { return _supportsMoveFlags != 0; }
		/// <summary>
		/// True when any bit is set, including bits no mode maps to, so this can be true while
		/// every mode-specific zoom test is false.
		/// </summary>
		public Boolean IsZoomSupported() { return _supportsZoomFlags != 0; }
		public Boolean IsZoomSupported(TelemetryParamMode mode)
		{
			return (_supportsZoomFlags & telemetryModeToMask(mode)) > 0;
		}
		public Boolean IsIrisSupported(TelemetryParamMode mode)
		{
			return (_supportsIrisFlags & telemetryModeToMask(mode)) > 0;
		}

		/// <summary>
		/// Continuous returns the absolute position range, while Speed and Step return 0 up to the
		/// configured maximum. Tour or any other mode returns null, which callers must check before
		/// use. Example: a panSpeed of 64 in Speed mode gives 0 to 64.
		/// </summary>
		public ValueRange GetPanLimits(TelemetryParamMode mode)
		{
			switch (mode)
			{
				case TelemetryParamMode.TPM_Continuous:
					return new ValueRange(_directPanMinPosition, _directPanMaxPosition);
				case TelemetryParamMode.TPM_Speed:
					return new ValueRange(0, _panSpeed);
				case TelemetryParamMode.TPM_Step:
					return new ValueRange(0, _panStep);
			}
			return null;
		}
		/// <summary>
		/// Same mode rules as GetPanLimits, applied to the tilt fields.
		/// </summary>
		public ValueRange GetTiltLimits(TelemetryParamMode mode)
		{
			switch (mode)
			{
				case TelemetryParamMode.TPM_Continuous:
					return new ValueRange(_directTiltMinPosition, _directTiltMaxPosition);
				case TelemetryParamMode.TPM_Speed:
					return new ValueRange(0, _tiltSpeed);
				case TelemetryParamMode.TPM_Step:
					return new ValueRange(0, _tiltStep);
			}
			return null;
		}
		/// <summary>
		/// Same mode rules as GetPanLimits, applied to the zoom fields.
		/// </summary>
		public ValueRange GetZoomLimits(TelemetryParamMode mode)
		{
			switch (mode)
			{
				case TelemetryParamMode.TPM_Continuous:
					return new ValueRange(_directZoomMinPosition, _directZoomMaxPosition);
				case TelemetryParamMode.TPM_Speed:
					return new ValueRange(0, _zoomSpeed);
				case TelemetryParamMode.TPM_Step:
					return new ValueRange(0, _zoomStep);
			}
			return null;
		}
		/// <summary>
		/// Same mode rules as GetPanLimits, applied to the focus fields.
		/// </summary>
		public ValueRange GetFocusLimits(TelemetryParamMode mode)
		{
			switch (mode)
			{
				case TelemetryParamMode.TPM_Continuous:
					return new ValueRange(_directFocusMinPosition, _directFocusMaxPosition);
				case TelemetryParamMode.TPM_Speed:
					return new ValueRange(0, _focusSpeed);
				case TelemetryParamMode.TPM_Step:
					return new ValueRange(0, _focusStep);
			}
			return null;
		}
		/// <summary>
		/// Limits are built without consulting the support flags, so a mode reported as unsupported
		/// still yields a range, 0 to 0 when the offer gave no values, rather than null.
		/// </summary>
		public ValueRange GetIrisLimits(TelemetryParamMode mode)
		{
			switch (mode)
			{
				case TelemetryParamMode.TPM_Continuous:
					return new ValueRange(_directIrisMinPosition, _directIrisMaxPosition);
				case TelemetryParamMode.TPM_Speed:
					return new ValueRange(0, _irisSpeed);
				case TelemetryParamMode.TPM_Step:
					return new ValueRange(0, _irisStep);
			}
			return null;
		}

		/// <summary>
		/// Settable only inside the class, so the constructor is its one writer; 0 when the offer
		/// has no maximumPresetCount.
		/// </summary>
		public Int32 MaximumPresetCount
		{
			get;
			private set;
		}
		/// <summary>
		/// Filled from supportsPointMove; false when that property is absent or parsing stopped
		/// before reaching it.
		/// </summary>
		public Boolean IsPointMoveSupported
		{
			get;
			private set;
		}
		public Boolean IsAreaZoomSupported
		{
			get;
			private set;
		}
		/// <summary>
		/// Filled from supportsPresetTour and independent of the Tour bit in the flag fields, which
		/// no limit method uses.
		/// </summary>
		public Boolean IsToursSupported
		{
			get;
			private set;
		}
	}
}
