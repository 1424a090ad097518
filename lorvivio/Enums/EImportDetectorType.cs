/*
 * Detector kinds, with default values 0 to 2 in declared order.
 */
namespace lorvivio.Enums
{
    public enum EImportDetectorType
    {
        ObjectTracker,
        IntellivisionTracker,
        FaceDetector
    }
}
