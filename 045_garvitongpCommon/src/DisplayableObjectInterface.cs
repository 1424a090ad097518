using System;

namespace garvito.ngp.Common
{
    public delegate void DisposeDelegate(DisposableImpl obj);

    public enum AppDataType
    {
        Vmda,
        Volume,
        HumanBone,
        Mask,
        TemperatureMatrix,
        DepthMask
    }

    public enum ETemperatureUnit
    {
        ET_Celsius,
        ET_Fahrenheit,
        ET_Kelvin
    }

    public interface ICorbaRoot
    {
        IntPtr Handle { get;}
    }

}
