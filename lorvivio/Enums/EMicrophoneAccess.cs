/*
 * Flag set of microphone rights; FullAccess is 3, so it includes Monitoring (1) plus value 2,
 * which no member names.
 */
using System;
using lorvivio.Attributes;

namespace lorvivio.Enums
{
    [Flags]
    public enum EMicrophoneAccess
    {
        NoAccess = 0,
        [OperationId("{26B719BA-4D1F-486A-A8AF-7BBD68EADBB3}")]
        Monitoring = 1,
        [OperationId("{56A2494E-6B11-465B-919A-D08DF387AD5E}")]
        FullAccess = 3
    }
}
