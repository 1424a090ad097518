/*
 * Model of a PTZ preset that Build turns into a business-layer PresetDescription. The label is
 * always copied. An absolute position is attached only when SavedOnDevice is set, with a mask
 * recording which of pan, tilt and zoom were supplied.
 */
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using lorvivio.Attributes;
using lorvivio.Interfaces;
using IPAbsolutePositionMask = garvito.ngp.BusinessLayer.AbsolutePositionMask;
using IPPresetDescription = garvito.ngp.BusinessLayer.PresetDescription;
using IPAbsolutePositionInformation = garvito.ngp.BusinessLayer.AbsolutePositionInformation;

namespace lorvivio.Domain
{
	[ModelObjectType(typeof(DeviceConfiguration.PresetInfo))]
	class PresetInfoModel : BaseModelObject
	{
		public int PresetIndex { get; set; }

		public int? Pan { get; set; }

		public int? Tilt { get; set; }

		public int? Zoom { get; set; }

		public string Label { get; set; }

		public bool SavedOnDevice { get; set; }

		public override object Build()
		{
			IPPresetDescription presetDescription = new IPPresetDescription();
			presetDescription.Label = Label;
			
			if (SavedOnDevice)
			{
				// Each non-null axis adds its bit. For example, Pan and Zoom set with Tilt null
				// gives Pan|Zoom, and Tilt is then passed as 0 but excluded by the mask.
				IPAbsolutePositionMask mask = 0;
				if (Pan != null)
				{
	                mask |= IPAbsolutePositionMask.Pan;
				}
				if (Tilt != null)
				{
					mask |= IPAbsolutePositionMask.Tilt;
				}
				if (Zoom != null)
				{
					mask |= IPAbsolutePositionMask.Zoom;
				}
			
				presetDescription.AbsolutePosition = new IPAbsolutePositionInformation(
					safeGetValue(Pan),
					safeGetValue(Tilt),
					safeGetValue(Zoom),
					(int)mask);
			}
			return presetDescription;
		}
	    
		/// <summary>
		/// Null becomes 0; the mask, not this value, tells which axes carry a real position.
		/// </summary>
		private static int safeGetValue(int? value)
		{
		    return value ?? 0;
		}
	}
}
