/*
 * Regex-based filters for object names and a walk over a host's detectors.
 */
using garvito.ngp.BusinessLayer;
using System;
using System.Text.RegularExpressions;

namespace lorvivio.Utility
{
	static class ObjectUtils
	{
		/// <summary>
		/// Returns true only when both the name and the pattern are non-empty and the pattern
		/// doesn't match, ignoring case. For example, "Cam1" with "^door" gives true (skip), and
		/// "Cam1" with "^cam" gives false.
		/// </summary>
		public static bool NeedSkipObject(string objectName, string regex)
		{
			return !string.IsNullOrEmpty(objectName) &&
			       !string.IsNullOrEmpty(regex) &&
			       !Regex.Match(objectName, regex, RegexOptions.IgnoreCase).Success;
		}

		/// <summary>
		/// Both ids are case-insensitive regexes matched anywhere in the name, and empty means no
		/// filter. Camera detectors are passed with their camera as parent, and sub-detectors with
		/// their detector as parent. Sub-detectors are visited even when their detector fails the
		/// id filter.
		/// </summary>
		public static void EnumerateDetectors(IHost host, 
			string objectId, 
			string parentId, 
			Action<IDetector2, INamedComponent> action)
		{
			Regex parentRegex = null;
			if(!string.IsNullOrEmpty(parentId))
			{
				parentRegex = new Regex(parentId, RegexOptions.IgnoreCase);
			}

			Regex idRegex = null;
			if (!string.IsNullOrEmpty(objectId))
			{
				idRegex = new Regex(objectId, RegexOptions.IgnoreCase);
			}

			foreach (var camera in host.Cameras)
			{
				if(parentRegex == null || parentRegex.Match(camera.Name).Success)
				{
					foreach (var detector in camera.Detectors)
					{
						if(idRegex == null || idRegex.Match(detector.Name).Success)
						{
							action(detector, camera);
						}

						foreach (var subDetector in detector.Detectors)
						{
							if(idRegex == null || idRegex.Match(subDetector.Name).Success)
							{
								action(subDetector, detector);
							}
						}
					}
				}
			}
		}
	}
}
