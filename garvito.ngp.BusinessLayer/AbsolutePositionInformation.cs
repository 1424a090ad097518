/*
 * Holds immutable pan, tilt, zoom and mask values, set once by the constructor; PresetDescription
 * uses one as a preset's absolute position.
 */
namespace garvito.ngp.BusinessLayer
{
    public class AbsolutePositionInformation
    {
        public AbsolutePositionInformation(int pan, int tilt, int zoom, int mask)
        {
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
            Mask = mask;
        }

        public int Pan { get; private set; }

        public int Tilt { get; private set; }

        public int Zoom { get; private set; }

        public int Mask { get; private set; }
    }
}
