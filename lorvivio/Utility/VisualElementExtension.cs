/*
 * Applies shape-specific data and then generic settings to a visual element, and reports whether
 * anything was updated.
 */
using System;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
using garvito.ngp.Common.Logging;

namespace lorvivio.Utility
{
	static class VisualElementExtension
	{
		public static bool ApplySettings(this IVisualElement ve, VisualElementParameters parameters)
		{
			var anyPropertyUpdated = false;
			Log.Debug("Updating object {0}", ve.GetUid());
			// The empty callback means the wrapper triggers nothing extra; it is used below for
			// the generic parameters.
			var descriptorWrapper = new SettingsWrapper<IVisualElement>(ve, true, () => { });

			// Only the first branch whose type and parameter match runs.
			if (ve is IPolyline && parameters.Polyline != null)
			{
				var polyline = ve as IPolyline;
				polyline.Points = parameters.Polyline.Points;
				polyline.NormalDirection = parameters.Polyline.NormalDirection;
				anyPropertyUpdated = true;
			}
			else if (ve is IRectangle && parameters.Shape != null)
			{
				(ve as IRectangle).Shape = parameters.Shape.Value;
				anyPropertyUpdated = true;
			}
			else if (ve is IImageMask && !string.IsNullOrEmpty(parameters.ImageMask))
			{
				var mask = ve as IImageMask;
				// One hex number per row; bit col of that number sets Data[row, col], with the
				// least significant bit as column 0. For example, "5" sets columns 0 and 2. Extra
				// rows are ignored, and rows with no entry keep their old values.
				var masks = parameters.ImageMask.Split(',');

				for (int row = 0; row < mask.Data.GetLength(0) && row < masks.Count(); row++)
				{
					Int64 bitMap = Convert.ToInt64(masks[row], 16);
					for (int col = 0; col < mask.Data.GetLength(1); col++)
					{
						mask.Data[row, col] = ((bitMap >> col) & 1) == 1;
					}
				}
				anyPropertyUpdated=true;
			}

			// The generic parameters are applied in every case, and their result is ORed with the
			// shape update.
			anyPropertyUpdated |= descriptorWrapper.UpdateSettings(parameters.Parameters, false);
			return anyPropertyUpdated;
		}
	}
}
