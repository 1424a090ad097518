/*
 * Wraps ISettings with a save and an update from string pairs; ignoreErrors defaults to false.
 */
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace lorvivio.Utility
{
    interface ISettingsWrapper
    {
        ISettings Settings { get; }
        void Save();
        bool UpdateSettings( Dictionary<string, string> paramsForUpdate, bool ignoreErrors = false );
    }
}
