namespace garvito.ngp.BusinessLayer
{
    public enum AppDataType
    {
        Vmda,
        Volume,
        HumanBone,
        Mask,
        VMDA = Vmda, SVOV = Volume, HBON = HumanBone, MASK = Mask,
    }
     
}//ns
