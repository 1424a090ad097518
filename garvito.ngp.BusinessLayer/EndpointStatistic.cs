namespace garvito.ngp.BusinessLayer
{
    /// <summary>
    /// Contains statistics for some client connection to an endpoint
    /// </summary>
    public struct EndpointStatistic
    {
        private long _bitrate;

        /// <summary>
        /// Amount of traffic sent to the client in a second
        /// </summary>
        public long Bitrate
        {
            get { return _bitrate; }
            set { _bitrate = value; }
        }

        private float _fps;

        /// <summary>
        /// Amount of video frames sent per second
        /// </summary>
        public float FPS
        {
            get { return _fps; }
            set { _fps = value; }
        }
    }
}
