/*
 * A decorator in the add-on path chain: it takes the inner receiver's paths and strips a trailing
 * CodecPack1\ or CodecPack3\ folder, so C:\X\CodecPack1\ becomes C:\X\.
 */
using System.Collections.Generic;
using System.Linq;
using DRAREREX.Framework.Utility;
using Microsoft.Win32;
using DRAREREX.Framework.BaseUtils;

namespace DRAREREX.LanriNix.Support.FileInformationChecker.AddonPathReceiver
{
	public class CodecPackPathCorrector : IAddonPathReceiver
	{
		private const string CODECPACK1 = @"CodecPack1\";
		private const string CODECPACK3 = @"CodecPack3\";

		private readonly IAddonPathReceiver _receiver;

		public CodecPackPathCorrector(IAddonPathReceiver receiver)
		{
			_receiver = Guard.ArgumentNotNull(receiver, "receiver");
		}

		public IEnumerable<string> ReceiverForm(RegistryKey registryKey)
		{
			IEnumerable<string> paths = _receiver.ReceiverForm(registryKey);
			// A null result from the inner receiver is passed on unchanged.
			if (paths == null)
			{
				return paths;
			}
			List<string> fixedPaths = new List<string>(paths);
			correctPathsThatEndWith(fixedPaths, CODECPACK1);
			correctPathsThatEndWith(fixedPaths, CODECPACK3);
			return fixedPaths;
		}

		private static void correctPathsThatEndWith(ICollection<string> source, string pattern)
		{
			// Matching ignores case. Matched paths are removed and re-added, so they move to the
			// end of the list. The loop changes source while the query over it is still being
			// consumed through CollectionHelper.CreateBufferedIterator; a plain List enumeration
			// throws InvalidOperationException on such a change.
			foreach (
				var path in
					CollectionHelper.CreateBufferedIterator(
						source
							.Select(path => new { path, lowerPath = path.ToLower() })
							.Where(e => e.lowerPath.EndsWith(pattern, System.StringComparison.OrdinalIgnoreCase))
							.Select(e => e.path)))
			{
				if (!string.IsNullOrEmpty(path))
				{
					source.Remove(path);
					// Cutting pattern.Length characters works for any casing, because the match
					// ignores case but the length stays the same.
					string fixedPath = path.Substring(0, path.Length - pattern.Length);
					source.Add(fixedPath);
				}
			}
		}
	}
}
