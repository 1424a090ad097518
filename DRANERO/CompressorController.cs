/*
 * Wraps one time-compressor object that ICamera.CreateTimeCompressor returns, and puts every call
 * on it behind one lock, so resets, playback commands and property reads never interleave. Reset
 * must run before ResetRenderingParams or VmdaPort, because both read _compressed directly. Play,
 * Pause and NextFrame quietly do nothing until a compressor exists. Frames are rendered into the
 * texture that the Drawer returns for the compressor's video port, at the size of the GL control.
 */
using System;
using garvito.ngp.mmss.Monitor;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Archive;

namespace DRANERO
{
	class CompressorController : IDisposable
	{
		private MonitorContainer _monitor;
		private GlMonitorControl _glMonitor;
		private Drawer _drawer;
	
		private ICamera _source;
		private ITimeCompressorController _compressed;
		private bool _isRunning;
		private object _lockThis = new object();
	
		public CompressorController(MonitorContainer monitor, GlMonitorControl glMonitor, Drawer drawer)
		{
			this._monitor = monitor;
			this._glMonitor = glMonitor;
			this._drawer = drawer;
			this._drawer.Layout = 0;
		}
	
		/// <summary>
		/// A null source keeps the current compressor. Otherwise the old one is disposed before it
		/// is replaced. The first volume source whose supplier name contains "SituationDetector" is
		/// used, or null if there is none.
		/// </summary>
		public void Reset(ICamera source, DateTime startingPoint, uint maxObjects)
		{
			lock(_lockThis)
			{
				if(source == null) return;
	
				if(_compressed != null) _compressed.Dispose();
	
				_source = source;
	
				// get any VMDA detector
				IVmdaSource vmdaDetector = null;
				foreach (IVmdaSource obj in source.VolumeSources)
				{
					if(obj.SupplierServiceName.Contains("SituationDetector"))
					{
						vmdaDetector = obj;
						break;
					}
				}
	
				_compressed = source.CreateTimeCompressor(
					_monitor, 
					startingPoint, // starting point
					DateTime.MaxValue, // end point
					maxObjects,
					source.DefaultArchive as IArchiveDataSource,
					vmdaDetector,
					null	// no need to track anything
					);
	
				// now config the rendering part
				this.ResetRenderingParams();
			}
		}
	
		public void ResetRenderingParams(short width, short height)
		{
			lock(_lockThis)
			{
				_compressed.SetRenderingParams(width, height, _drawer.GetTexture(_compressed.VideoPort));
			}
		}
	
		public void ResetRenderingParams()
		{
			ResetRenderingParams((short)this._glMonitor.Width, (short)this._glMonitor.Height);
		}
	
		public ICamera Source
		{
			get
			{
				lock(_lockThis)
				{
					return _source;
				}
			}
		}
	
		public void Play()
		{
			lock(_lockThis)
			{
				if(_compressed == null) return;
				_compressed.Resume();
				_isRunning = true;
			}
		}
	
		public void Pause()
		{
			lock(_lockThis)
			{
				if(_compressed == null) return;
				_compressed.Pause();
				_isRunning = false;
			}
		}
	
		public void NextFrame()
		{
			lock(_lockThis)
			{
				if(_compressed == null) return;
				_compressed.AdvanceFrame();
				// Stepping one frame leaves playback in the paused state.
				_isRunning = false;
			}
		}
	
		public bool IsRunning
		{
			get
			{
				lock(_lockThis)
				{
					return _isRunning;
				}
			}
		}
	
		public int VmdaPort
		{
			get
			{
				lock(_lockThis)
				{
					return _compressed.VmdaPort;
				}
			}
		}
	
		public void Dispose()
		{
			lock(_lockThis)
			{
				if(_compressed != null)
				{
					_compressed.Dispose();
					// Clearing the field makes later Play, Pause and NextFrame calls do nothing
					// until Reset builds a new compressor.
					_compressed = null;
				}
				_isRunning = false;
			}
		}
	}

}
