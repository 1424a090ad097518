
/*
 * Named event type built on Detector2BaseEvent that adds only the ISceneDescription interface.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    class SceneDescription : Detector2BaseEvent, ISceneDescription
    {
        public SceneDescription(string name) : base(name) { }
    }
}
