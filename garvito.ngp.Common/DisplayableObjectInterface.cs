/*
 * Shared declarations: a disposal callback, the kinds of application data, temperature units with
 * alternate names mapping to the same values, and a root interface exposing a handle.
 */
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
        ET_Kelvin,
        ETU_Celsius = ET_Celsius, ETU_Fahrenheit = ET_Fahrenheit, ETU_Kelvin = ET_Kelvin // the names 044's EventTypes uses
    }

    public interface ICorbaRoot
    {
        IntPtr Handle { get;}
    }

}
