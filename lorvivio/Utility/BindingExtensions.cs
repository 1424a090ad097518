/*
 * Copies only those binding parameters that were given onto an archive binding; parameters left
 * unset keep the binding's current values.
 */
using garvito.ngp.BusinessLayer.Archive;

namespace lorvivio.Utility
{
	static class BindingExtensions
	{
		public static void ApplySettings(this IArchiveBinding binding, Domain.Bindings.BindingParameters parameters)
		{
			if (parameters.MaximumFramerate.HasValue)
			{
				// A negative framerate, such as -1, asks for key frames only; in that case
				// MaximumFramerate itself is left unchanged.
				if (parameters.MaximumFramerate.Value >= 0)
				{
					binding.MaximumFramerate = (uint)parameters.MaximumFramerate.Value;
				}
				else
				{
					binding.UseKeyFramesOnly = true;
				}
			}

			if (parameters.PermanentWrite.HasValue)
			{
				// true selects permanent writing; false returns the binding to the normal write
				// mode.
				binding.WriteMode = parameters.PermanentWrite.Value ? ArchiveWriteMode.Permanent : ArchiveWriteMode.Normal;
			}

			if (parameters.BufferingTime.HasValue)
			{
				binding.BufferingTime = parameters.BufferingTime.Value;
			}
		}
	}
}
