/*
 * Plain holder for three settable media strings, with no behavior of its own.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    class AudioSource : IControlledMediaSource
    {
        #region IControlledMediaSource Members

        public string MediaEndpoint { get; set; }

        public string StateControl { get; set; }

        public string MediaFile { get; set; }

        #endregion
    }
}
