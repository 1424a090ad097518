/*
 * Mutable value struct carrying five binding settings; as a struct it is copied whenever assigned
 * or passed.
 */
namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
	internal struct BindingParams
	{
		public float MaxFramerate { get; set; }
		public bool UseKeyFramesOnly { get; set; }
		public uint BufferingTime { get; set; }
		public bool PermanentWrite { get; set; }
		public ulong Depth { get; set; }
	}
}
