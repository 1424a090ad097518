namespace garvito.ngp.BusinessLayer
{
    public enum AppDataType
    {
        Vmda,
        Volume,
        HumanBone,
        Mask,
    }
     
}//ns
