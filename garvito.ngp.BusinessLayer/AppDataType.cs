namespace garvito.ngp.BusinessLayer
{
    public enum AppDataType
    {
        Vmda,
        Volume,
        HumanBone,
        Mask,
        VMDA = Vmda, SVOV = Volume, HBON = HumanBone, MASK = Mask,
        // kinds 044's detectors take: fragment descriptions, human skeletons, agent affects
        FRAGMENT_DESCRIPTION, HUMAN_SKELETON, AGENT_AFFECT, HUMANBONE = HumanBone,
    }
     
}//ns
