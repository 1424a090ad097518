namespace lorvivio.Domain.Bindings
{
    /// <summary>
    /// Optional settings shared by binding create and update. A null value leaves that setting
    /// unset.
    /// </summary>
    abstract class BindingParameters
    {
        public int? MaximumFramerate { get; set; }
        public bool? PermanentWrite { get; set; }
        public uint? BufferingTime { get; set; }
    }
}
