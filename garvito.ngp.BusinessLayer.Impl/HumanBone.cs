/*
 * A named event type that adds nothing to its base detector event beyond implementing IHumanBone.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    internal class HumanBone : Detector2BaseEvent, IHumanBone
    {
        public HumanBone(string name)
            : base(name)
        {
        }
    }
}
