/*
 * Event data carrying one camera, set in the constructor and exposed read-only.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class CameraStoreEventArgs : EventArgs
	{
		private ICamera _camera;
	
		public CameraStoreEventArgs(ICamera camera)
		{
			_camera = camera;
		}
		public ICamera Camera 
		{
			get { return _camera; }
		}
	
	}
}
