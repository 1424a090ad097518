/*
 * Keeps one numbered control session on a pan-tilt-zoom telemetry device and turns business-layer
 * requests into device calls, each tagged with the session id and run through a Robust<Telemetry>
 * wrapper. The constructor subscribes to channel events, starts a keep-alive timer and takes
 * observer control, and Dispose undoes these. Device status codes pass through
 * checkTelemetryCommandResult. An unknown session id, a failed keep-alive, a disconnect or a
 * failing call all end in NotifySessionLostAndStopTimer, which stops the timer, raises SessionLost
 * and clears _isValid. Speed-mode values are compared with the last ones sent, and unchanged
 * values are not resent.
 */
using System;
using System.Drawing;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.Equipment;
using Telemetry_package = garvito.ru.Equipment.Telemetry_package;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class TelemetryControlSession : ITelemetryControlSession, IDisposable
	{
		/// <summary>
		/// Period of the keep-alive timer in milliseconds, and also the delay before its first
		/// tick.
		/// </summary>
		private const int KEEP_ALIVE_INTERVAL = 5000;

		private readonly TelemetryChannel _telemetry;

		/// <summary>
		/// Every device call goes through this wrapper as a delegate. Most calls also pass a
		/// handler that logs the exception and declares the session lost.
		/// </summary>
		private readonly Robust<Telemetry> _telemetryRobust;

		/// <summary>
		/// Null when the channel has no capabilities or has them as another type, because of the
		/// 'as' cast in the constructor. Move, Zoom, Iris and Focus read their limits from it
		/// before any device call.
		/// </summary>
		private readonly TelemetryCapablities _capabilityProvider;

		/// <summary>
		/// Set to null once disposed, so repeated calls to NotifySessionLostAndStopTimer dispose it
		/// only once.
		/// </summary>
		private System.Threading.Timer _keepAliveTimer;

		/// <summary>
		/// True from construction until the session is released or lost. Dispose asks the device to
		/// release the session id only while it is true, and ReleaseSession only sends its request
		/// while it is true.
		/// </summary>
		private bool _isValid;

		/// <summary>
		/// The channel's configuration unit, read lazily. The preset methods store device presets
		/// in it and save it.
		/// </summary>
		private readonly garvito.ngp.Common.Lazy<Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel.TelemetryUnit> _unit;

		private int _sessionId;

		/// <summary>
		/// Holds the last speed values sent for each axis, so a Speed-mode command that repeats
		/// them can be skipped.
		/// </summary>
		private TelemetryValueStorage _lastContinousValues = new TelemetryValueStorage();

		/// <summary>
		/// Raised by NotifySessionLostAndStopTimer, which can run on the timer thread, on a
		/// disconnect event, after a failing call or in Dispose. It fires once per call, so one
		/// session can raise it more than once.
		/// </summary>
		public event EventHandler SessionLost;

		public TelemetryControlSession(int sessionId, TelemetryChannel telemetryChannel, Robust<Telemetry> telemetryRobust)
		{
			Log.Debug("Create TelemetryControlSession {0}", sessionId);
			_sessionId = sessionId;
			_telemetry = telemetryChannel;
			_telemetry.EquipmentEvent += telemetryOnEquipmentEvent;
			_capabilityProvider = ((telemetryChannel.TelemetryCapablities == null) ? null : (telemetryChannel.TelemetryCapablities as TelemetryCapablities));
			_telemetryRobust = telemetryRobust;
			_unit = telemetryChannel.Unit;
			_isValid = true;
			// res starts false and only KeepAlive sets it, so every tick where KeepAlive does not
			// return true declares the session lost.
			_keepAliveTimer = new System.Threading.Timer(delegate
			{
				bool res = false;
				_telemetryRobust.ExecuteMethod((Telemetry telemetry) => res = telemetry.KeepAlive(_sessionId));
				if (!res)
				{
					NotifySessionLostAndStopTimer();
				}
			}, null, KEEP_ALIVE_INTERVAL, KEEP_ALIVE_INTERVAL);
			// Taken only after the session is fully set up; Dispose releases it before anything
			// else.
			TakeObserverControl();
		}

		/// <summary>
		/// Only DISCONNECTED is handled: once the channel reports a disconnect, the session is
		/// treated as lost.
		/// </summary>
		private void telemetryOnEquipmentEvent(object sender, EquipmentEventArgs equipmentEventArgs)
		{
			if (equipmentEventArgs.Type == EEquipmentEventType.DISCONNECTED)
			{
				Log.Debug("Telemetry was disconnected. Telemetry session is invalid");
				NotifySessionLostAndStopTimer();
			}
		}

		/// <summary>
		/// Returns true only when the device answers 0 to ReleaseSessionId. A nonzero answer or an
		/// exception leaves _isValid set, so Dispose will try the release again. The timer and the
		/// event subscription stay in place until Dispose.
		/// </summary>
		public bool ReleaseSession()
		{
			Log.Debug("ReleaseSession TelemetryControlSession {0}", _sessionId);
			bool ret = false;
			if (_isValid)
			{
				_telemetryRobust.ExecuteMethod(delegate(Telemetry telemetry)
				{
					ret = telemetry.ReleaseSessionId(_sessionId) == 0;
				}, delegate(Exception e)
				{
					Log.Error(e, "ReleaseSessionId failed");
				});
			}
			if (ret)
			{
				_isValid = false;
			}
			return ret;
		}

		/// <summary>
		/// Releases observer control and the event subscription first, then the session id if still
		/// valid, ignoring the returned code. It then stops the timer and raises SessionLost, so
		/// subscribers also see a lost session on a normal dispose.
		/// </summary>
		public void Dispose()
		{
			Log.Debug("Dispose TelemetryControlSession {0}", _sessionId);
			ReleaseObserverControl();
			_telemetry.EquipmentEvent -= telemetryOnEquipmentEvent;
			if (_isValid)
			{
				_telemetryRobust.ExecuteMethod(delegate(Telemetry telemetry)
				{
					telemetry.ReleaseSessionId(_sessionId);
				}, delegate(Exception e)
				{
					Log.Error(e, "ReleaseSessionId failed");
				});
			}
			NotifySessionLostAndStopTimer();
		}

		/// <summary>
		/// Disposes the timer at most once, but raises SessionLost and clears _isValid on every
		/// call.
		/// </summary>
		private void NotifySessionLostAndStopTimer()
		{
			if (_keepAliveTimer != null)
			{
				_keepAliveTimer.Dispose();
				_keepAliveTimer = null;
			}
			if (this.SessionLost != null)
			{
				this.SessionLost(this, new System.EventArgs());
			}
			_isValid = false;
		}

		/// <summary>
		/// NGP_R_OK gives true. NGP_R_NOSID means the device no longer knows this session id, so
		/// the session is declared lost. Any other code simply gives false.
		/// </summary>
		private bool checkTelemetryCommandResult(int value)
		{
			Telemetry_package.ErrorCode res = (Telemetry_package.ErrorCode) value;
			switch (res)
			{
			case Telemetry_package.ErrorCode.NGP_R_OK:
				return true;
			case Telemetry_package.ErrorCode.NGP_R_NOSID:
				NotifySessionLostAndStopTimer();
				break;
			}
			return false;
		}

		public bool AbsoluteMove(AbsolutePositionInformation position)
		{
			bool res = false;
			_telemetryRobust.ExecuteMethod(delegate(Telemetry telemetry)
			{
				// Unlike Move, these fields are copied as given, without toLimits scaling or a
				// range check.
				Telemetry_package.AbsolutePosition ap = new Telemetry_package.AbsolutePosition();
				ap.pan = position.Pan;
				ap.tilt = position.Tilt;
				ap.zoom = position.Zoom;
				ap.mask = position.Mask;
				res = checkTelemetryCommandResult(telemetry.AbsoluteMove(_sessionId, ap));
			}, delegate(Exception ex)
			{
				Log.Error(ex, "can't execute AbsoluteMove for telemetry: {0}", _telemetry.Name);
				NotifySessionLostAndStopTimer();
			});
			return res;
		}

		/// <summary>
		/// pan and tilt are fractions of the mode's range from -1 to 1, except in SpeedEx mode,
		/// where they are raw device values.
		/// </summary>
		public bool Move(TelemetryParamMode mode, double valPan, double valTilt)
		{
			ValueRange panLimits = _capabilityProvider.GetPanLimits(mode);
			ValueRange tiltLimits = _capabilityProvider.GetTiltLimits(mode);
			// No device call is made unless both ranges are present.
			if (panLimits == null || tiltLimits == null)
			{
				Log.Info("Can't perform telemetry command. Pan or tilt limits are empty");
				return false;
			}
			bool res = false;
			_telemetryRobust.ExecuteMethod(delegate(Telemetry telemetry)
			{
				int panValue = correctValue(mode, panLimits, valPan);
				int tiltValue = correctValue(mode, tiltLimits, valTilt);
				// In Speed mode an unchanged pan/tilt pair is not sent and the method returns
				// false. Every other mode always sends.
				if (mode != TelemetryParamMode.Speed || _lastContinousValues.IsPanTiltChanged(panValue, tiltValue))
				{
					res = checkTelemetryCommandResult(telemetry.Move(_sessionId, blModeToNgp(mode), panValue, tiltValue));
				}
			}, delegate(Exception ex)
			{
				Log.Error(ex, "can't execute Move for telemetry: {0}", _telemetry.Name);
				NotifySessionLostAndStopTimer();
			});
			return res;
		}

		/// <summary>
		/// Follows the same flow as Move for one axis: check the limits, scale with correctValue,
		/// and skip a repeated Speed value, returning false in that case.
		/// </summary>
		public bool Zoom(TelemetryParamMode mode, double val)
		{
			ValueRange zoomLimits = _capabilityProvider.GetZoomLimits(mode);
			if (zoomLimits == null)
			{
				Log.Info("Can't perform telemetry command. Zoom limits are empty");
				return false;
			}
			bool res = false;
			_telemetryRobust.ExecuteMethod(delegate(Telemetry telemetry)
			{
				int value = correctValue(mode, zoomLimits, val);
				if (mode != TelemetryParamMode.Speed || _lastContinousValues.IsZoomChanged(value))
				{
					res = checkTelemetryCommandResult(telemetry.Zoom(_sessionId, blModeToNgp(mode), value));
				}
			}, delegate(Exception e)
			{
				Log.Error(e, "can't perform Zoom command for telemetry: {0}", _telemetry.Name);
				NotifySessionLostAndStopTimer();
			});
			return res;
		}

		/// <summary>
		/// Same flow as Zoom, using the iris limits and the last iris speed.
		/// </summary>
		public bool Iris(TelemetryParamMode mode, double val)
		{
			ValueRange irisLimits = _capabilityProvider.GetIrisLimits(mode);
			if (irisLimits == null)
			{
				Log.Info("Can't perform telemetry command. Iris limits are empty");
				return false;
			}
			bool res = false;
			_telemetryRobust.ExecuteMethod(delegate(Telemetry telemetry)
			{
				int value = correctValue(mode, irisLimits, val);
				if (mode != TelemetryParamMode.Speed || _lastContinousValues.IsIrisChanged(value))
				{
					res = checkTelemetryCommandResult(telemetry.Iris(_sessionId, blModeToNgp(mode), value));
				}
			}, delegate(Exception e)
			{
				Log.Error(e, "can't perform Iris command for telemetry: {0}", _telemetry.Name);
				NotifySessionLostAndStopTimer();
			});
			return res;
		}

		/// <summary>
		/// Same flow as Zoom, using the focus limits and the last focus speed.
		/// </summary>
		public bool Focus(TelemetryParamMode mode, double val)
		{
			ValueRange focusLimits = _capabilityProvider.GetFocusLimits(mode);
			if (focusLimits == null)
			{
				Log.Info("Can't perform telemetry command. Focus limits are empty");
				return false;
			}
			bool res = false;
			_telemetryRobust.ExecuteMethod(delegate(Telemetry telemetry)
			{
				int value = correctValue(mode, focusLimits, val);
				if (mode != TelemetryParamMode.Speed || _lastContinousValues.IsFocusChanged(value))
				{
					res = checkTelemetryCommandResult(telemetry.Focus(_sessionId, blModeToNgp(mode), value));
				}
			}, delegate(Exception e)
			{
				Log.Error(e, "can't perform Focus command for telemetry: {0}", _telemetry.Name);
				NotifySessionLostAndStopTimer();
			});
			return res;
		}

		/// <summary>
		/// Returns false without a device call when auto focus is not reported as supported.
		/// </summary>
		public bool FocusAuto()
		{
			bool res = false;
			_telemetryRobust.ExecuteMethod(delegate(Telemetry telemetry)
			{
				res = performTelemetryCommand(telemetry.FocusAuto, _capabilityProvider.IsFocusSupported(TelemetryParamMode.Auto));
			}, delegate(Exception e)
			{
				Log.Error(e, "can't perform FocusAuto command for telemetry: {0}", _telemetry.Name);
				NotifySessionLostAndStopTimer();
			});
			return res;
		}

		/// <summary>
		/// Returns false without a device call when auto iris is not reported as supported.
		/// </summary>
		public bool IrisAuto()
		{
			bool res = false;
			_telemetryRobust.ExecuteMethod(delegate(Telemetry telemetry)
			{
				res = performTelemetryCommand(telemetry.IrisAuto, _capabilityProvider.IsIrisSupported(TelemetryParamMode.Auto));
			}, delegate(Exception e)
			{
				Log.Error(e, "can't perform IrisAuto command for telemetry: {0}", _telemetry.Name);
				NotifySessionLostAndStopTimer();
			});
			return res;
		}

		/// <summary>
		/// SpeedEx values are truncated to int and sent unchecked; every other mode is scaled by
		/// toLimits.
		/// </summary>
		private static int correctValue(TelemetryParamMode mode, ValueRange limits, double val)
		{
			if (mode == TelemetryParamMode.SpeedEx)
			{
				return (int)val;
			}
			return toLimits(limits, val);
		}

		/// <summary>
		/// Values outside -1 to 1 throw, and 0 returns 0. Any other value is multiplied by the
		/// width of the range and rounded. With Min 0 and Max 100, 0.5 gives 50. 0.004 rounds to 0,
		/// and the check below then returns 1, so a tiny nonzero request still gives one step in
		/// its direction.
		/// </summary>
		private static int toLimits(ValueRange limits, double val)
		{
			if (-1.0 > val || val > 1.0)
			{
				throw new Exception("Out of range");
			}
			if (val == 0.0)
			{
				return 0;
			}
			int res = (int)System.Math.Round((double)(limits.Max - limits.Min) * val);
			int sign = System.Math.Sign(val);
			if (sign * limits.Min + res == 0)
			{
				return sign;
			}
			return res;
		}

		/// <summary>
		/// Auto and every other mode not listed here fall back to FLAG_SPEEDEX.
		/// </summary>
		private static Telemetry_package.EValueFlag blModeToNgp(TelemetryParamMode flag)
		{
			switch (flag)
			{
			case TelemetryParamMode.SpeedEx:
				return Telemetry_package.EValueFlag.FLAG_SPEEDEX;
			case TelemetryParamMode.Absolute:
				return Telemetry_package.EValueFlag.FLAG_ABSOLUTE;
			case TelemetryParamMode.Speed:
				return Telemetry_package.EValueFlag.FLAG_SPEED;
			default:
				return Telemetry_package.EValueFlag.FLAG_SPEEDEX;
			}
		}

		/// <summary>
		/// Runs a parameterless device command with the session id, or returns false without a call
		/// when the caller reports the capability as unsupported.
		/// </summary>
		private bool performTelemetryCommand(TelemetryCommandWithoutParams telemetryCommand, bool isCommandSupported)
		{
			if (!isCommandSupported)
			{
				return false;
			}
			return checkTelemetryCommandResult(telemetryCommand(_sessionId));
		}

		/// <summary>
		/// When device presets are in use, only the label is added to the configuration and true is
		/// returned without contacting the device.
		/// </summary>
		public bool SetupPreset(int presetIndex, string label)
		{
			if (_unit.Value.UseDevicePresets)
			{
				// no need to change preset on device
				PresetDescription presetDescription = new PresetDescription
				{
					Label = label
				};
				_telemetry.AddPresetToConfiguration(presetIndex, presetDescription);
				return true;
			}

			// remove any preset if set on this index
			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					telemetry.RemovePreset(_sessionId, presetIndex);
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't remove preset for telemetry {0}", _telemetry.Name);
					NotifySessionLostAndStopTimer();
				});

			// A null label is sent as empty. The remove step's status code is ignored, so the set
			// is tried even when the remove failed; an exception there has already ended the
			// session.
			label = label ?? string.Empty;
			Telemetry_package.SPreset preset = default(Telemetry_package.SPreset);
			bool result = false;

			// set preset with specified index and label
			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					// The device returns the stored preset through preset: its label,
					// saved-on-device flag and absolute pan, tilt and zoom.
					result = checkTelemetryCommandResult(telemetry.SetPreset(_sessionId, presetIndex, label, out preset));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't set preset for telemetry {0}", _telemetry.Name);
					NotifySessionLostAndStopTimer();
					result = false;
				});

			// On failure the configuration is left untouched.
			if (!result)
			{
				return false;
			}

			// The device's preset is stored in the unit and the unit is saved. The cast throws if
			// the unit is not a BaseUnit.
			_unit.Value.SetPreset(presetIndex, ConvertPreset(preset));
			((Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.BaseUnit)_unit.Value).Save();

			return result;
		}

		/// <summary>
		/// Copies the device preset fields into the configuration's preset record.
		/// </summary>
		private static Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.DeviceConfiguration.PresetInfo ConvertPreset(Telemetry_package.SPreset preset)
		{
			return new Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.DeviceConfiguration.PresetInfo
			{
				label = preset.label,
				SavedOnDevice = preset.savedOnDevice,
				absolutePan = preset.absolutePan,
				absoluteTilt = preset.absoluteTilt,
				absoluteZoom = preset.absoluteZoom
			};
		}

		public bool RemovePreset(int presetIndex)
		{
			bool result = false;

			// remove any preset if set on this index
			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.RemovePreset(_sessionId, presetIndex));
					// The configuration entry is removed and saved whatever status code the device
					// returned; only an exception from the device call skips this.
					_unit.Value.RemovePreset(presetIndex);
					((Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.BaseUnit)_unit.Value).Save();
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't remove preset for telemetry {0}", _telemetry.Name);
					NotifySessionLostAndStopTimer();
				});

			return result;
		}

		/// <summary>
		/// speed is passed to GoPreset unchanged, with no range scaling.
		/// </summary>
		public bool RecallPreset(int presetIndex, double speed)
		{
			bool result = false;

			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.GoPreset(_sessionId, presetIndex, speed));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't go to preset for telemetry {0}", _telemetry.Name);
					NotifySessionLostAndStopTimer();
				});

			return result;
		}

		/// <summary>
		/// Returns nothing. The status code matters only when it is NGP_R_NOSID, which ends the
		/// session.
		/// </summary>
		public void PointMove(PointF point)
		{
			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					checkTelemetryCommandResult(telemetry.PointMove(_sessionId, new Telemetry_package.PointF(point.X, point.Y)));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't point to move for telemetry: {0}", _telemetry.Name);
					NotifySessionLostAndStopTimer();
				});
		}

		/// <summary>
		/// Like PointMove, the rectangle's coordinates are copied into the device type, and only
		/// NGP_R_NOSID has an effect.
		/// </summary>
		public void AreaZoom(RectangleF rectangle)
		{
			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					checkTelemetryCommandResult(telemetry.AreaZoom(_sessionId, new Telemetry_package.RectangleF(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height)));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't execute area zoom for telemetry: {0}", _telemetry.Name);
					NotifySessionLostAndStopTimer();
				});
		}

		/// <summary>
		/// Permission calls go straight to the channel and do not use the session id.
		/// </summary>
		public Tuple<Guid[], string[]> GetRolePermissions(Guid roleId)
		{
			return _telemetry.GetRolePermissions(roleId);
		}

		public void SetRolePermissions(Guid roleId, Guid[] permissionsList, string[] restrictions)
		{
			_telemetry.SetRolePermissions(roleId, permissionsList, restrictions);
		}

		/// <summary>
		/// A failure is logged at info level as no observers found and does not stop the session
		/// from being created.
		/// </summary>
		private void TakeObserverControl()
		{
			_telemetry.Observer.ExecuteMethod(delegate (Observer o)
			{
				o.TakeControl();
			},
			delegate (Exception e)
			{
				Log.Info("No observers found.");
			});
		}

		private void ReleaseObserverControl()
		{
			_telemetry.Observer.ExecuteMethod(delegate (Observer o)
			{
				o.ReleaseControl();
			},
			delegate (Exception e)
			{
				Log.Info("No observers found.");
			});
		}

		public bool PerformAuxiliaryOperation(string operation)
		{
			bool result = false;

			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.PerformAuxiliaryOperation(_sessionId, operation));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't performe auxiliary operaion {1} for telemetry {0}", _telemetry.Name, operation);
					NotifySessionLostAndStopTimer();
				});

			return result;
		}

		/// <summary>
		/// Works as a toggle: a tour already in the Started state is paused instead of played.
		/// </summary>
		public bool PlayTour(string tourName)
		{
			ETourState tourState = _telemetry.GetTourState(tourName);
			if (tourState == ETourState.Started)
			{
				return PauseTour(tourName);
			}

			bool result = false;
			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.PlayTour(_sessionId, tourName));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't play tour {1} for telemetry {0}", _telemetry.Name, tourName);
					NotifySessionLostAndStopTimer();
				});
			return result;
		}

		public bool PauseTour(string tourName)
		{
			bool result = false;

			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.PauseTour(_sessionId, tourName));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't pause tour {1} for telemetry {0}", _telemetry.Name, tourName);
					NotifySessionLostAndStopTimer();
				});

			return result;
		}

		public bool StopTour(string tourName)
		{
			bool result = false;

			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.StopTour(_sessionId, tourName));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't stop tour {1} for telemetry {0}", _telemetry.Name, tourName);
					NotifySessionLostAndStopTimer();
				});

			return result;
		}

		/// <summary>
		/// Tour-editing calls follow the same pattern: the status code is checked, and an exception
		/// ends the session.
		/// </summary>
		public bool StartFillTour(string tourName)
		{
			bool result = false;
			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.StartFillTour(_sessionId, tourName));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't start fill tour {1} for telemetry {0}", _telemetry.Name, tourName);
					NotifySessionLostAndStopTimer();
				});
			return result;
		}

		/// <summary>
		/// dwellTime and moveSpeed are passed to the device unchecked.
		/// </summary>
		public bool SetTourPoint(string presetName, int dwellTime, int moveSpeed)
		{
			bool result = false;

			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.SetTourPoint(_sessionId, presetName, dwellTime, moveSpeed));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't set tour preset {1} with dwell time {2} and move speed {3} for telemetry {0}", _telemetry.Name, presetName, dwellTime, moveSpeed);
					NotifySessionLostAndStopTimer();
				});

			return result;
		}

		public bool StopFillTour(string tourName)
		{
			bool result = false;
			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.StopFillTour(_sessionId, tourName));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't stop fill tour {1} for telemetry {0}", _telemetry.Name, tourName);
					NotifySessionLostAndStopTimer();
				});

			return result;
		}

		public bool RemoveTour(string tourName)
		{
			bool result = false;
			_telemetryRobust.ExecuteMethod(
				delegate (Telemetry telemetry)
				{
					result = checkTelemetryCommandResult(telemetry.RemoveTour(_sessionId, tourName));
				},
				delegate (Exception e)
				{
					Log.Error(e, "can't remove fill tour {1} for telemetry {0}", _telemetry.Name, tourName);
					NotifySessionLostAndStopTimer();
				});

			return result;
		}

		/// <summary>
		/// Shape of a device command that takes the session id, a value flag and a value, and
		/// returns a status code.
		/// </summary>
		private delegate int TelemetryCommand(int sessionId, Telemetry_package.EValueFlag flag, int value);

		/// <summary>
		/// Matches the method groups FocusAuto and IrisAuto that performTelemetryCommand receives:
		/// the session id in, a status code out.
		/// </summary>
		private delegate int TelemetryCommandWithoutParams(int sessionId);
	}
}
