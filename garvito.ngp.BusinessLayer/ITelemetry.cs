/*
 * Declares camera telemetry control. ITelemetry is an equipment event component with permissions.
 * It checks and acquires a control session by an int priority, and exposes capabilities, presets,
 * tours, tracking and absolute position. ITelemetryControlSession is disposable, raises
 * SessionLost, and carries the move, focus, zoom, iris, preset, tour and auxiliary commands.
 * ITelemetryCapabilities reports which of those commands and modes are supported, so callers can
 * query it before issuing them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using garvito.ru.Equipment;
using garvito.ru.Equipment.Observer_package;

namespace garvito.ngp.BusinessLayer
{
    ////////////////////////////////////////////////////////////////////////////////

    public interface ITelemetryControlSession : IDisposable
    {
        event EventHandler SessionLost;

        /// <summary>
        /// Returns a bool result; it is a separate member from Dispose, which comes from
        /// IDisposable.
        /// </summary>
        bool ReleaseSession();
        bool AbsoluteMove(AbsolutePositionInformation position);
        /// <summary>
        /// The TelemetryParamMode also appears in IsMoveSupported, which reports whether that mode
        /// is available.
        /// </summary>
        bool Move(TelemetryParamMode mode, double valPan, double valTilt);
        bool Focus(TelemetryParamMode mode, double val);
        bool FocusAuto();
        bool Zoom(TelemetryParamMode mode, double val);
        bool Iris(TelemetryParamMode mode, double val);
        bool IrisAuto();
        /// <summary>
        /// Presets are identified by an int index; the label is stored only when a preset is set
        /// up.
        /// </summary>
        bool SetupPreset(int presetIndex, string label);
        bool RemovePreset(int presetIndex);
        bool RecallPreset(int presetIndex, double speed);

        /// <summary>
        /// PointMove and AreaZoom return void, so no success flag comes back. IsPointMoveSupported
        /// and IsAreaZoomSupported report whether they are available.
        /// </summary>
        void PointMove(PointF point);
        void AreaZoom(RectangleF rectangle);

        bool PerformAuxiliaryOperation(string operation);
        bool PlayTour(string tourName);
        bool PauseTour(string tourName);
        bool StopTour(string tourName);
        bool StartFillTour(string tourName);
        /// <summary>
        /// Unlike the tour commands around it, this takes no tour name, only a preset name, a dwell
        /// time and a move speed.
        /// </summary>
        bool SetTourPoint(string presetName, int dwellTime, int moveSpeed);
        bool StopFillTour(string tourName);
        bool RemoveTour(string tourName);
    }

    public interface ITelemetryCapabilities
    {
        bool IsMoveSupported(TelemetryParamMode mode);
        bool IsFocusSupported(TelemetryParamMode mode);
        bool IsZoomSupported(TelemetryParamMode mode);
        bool IsIrisSupported(TelemetryParamMode mode);
        /// <summary>
        /// ITelemetry.GetMaxPresetsCount is a second member for the preset limit.
        /// </summary>
        int MaximumPresetCount { get; }
        bool IsPointMoveSupported {  get; }
        bool IsAreaZoomSupported {  get; }
        bool IsToursSupported { get; }
    }

    public interface ITelemetry : IPermissionsHolder, IEquipmentEventComponent
    {
        event EventHandler PresetCollectionUpdated;

        event EventHandler<TrackChangedEventArgs> TagTrackChanged;
        event EventHandler TourListChanged;
        event EventHandler<TourChangedEventArgs> TourChanged;
        /// <summary>
        /// Both members take the same int priority: one only checks availability, the other
        /// requests the session.
        /// </summary>
        TelemetrySessionAvailableResult IsSessionAvailable(int priority);
        AcquireTelemetrySessionResult AcquireSession(int priority);

        ITelemetryCapabilities TelemetryCapablities { get; }

        AbsolutePositionInformation GetAbsolutePositionInformation();

        IList<Tracker> TagTrackTrackers { get; set; }
        TagTrackPriority TagTrackPriority { get; }

        /// <summary>
        /// The tracker is named by a string and the track by an int id.
        /// </summary>
        void FollowTrack(string corbaName, int trackId);
        void MoveToCoords(string corbaName, float x, float y);

        int GetMaxPresetsCount();
        /// <summary>
        /// Presets come back keyed by the same int index used by SetupPreset and RecallPreset.
        /// </summary>
        IDictionary<int, string> GetPresets();

        IStateControl Patrol { get; }

        void AddPresetToConfiguration(int presetIndex, PresetDescription presetDescription);

        IList<string> GetAuxiliaryOperations();

        bool DiscreteOverContinous { get; }

        /// <summary>
        /// Tours are keyed by name and carry an ETourState; GetTourPoints returns a tour's points
        /// keyed by int.
        /// </summary>
        IDictionary<string, ETourState> GetTours();
        IDictionary<int, string> GetTourPoints(string tourName);
    }

    ////////////////////////////////////////////////////////////////////////////////
}
