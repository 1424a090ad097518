/*
 * Looks up a component by name and returns it as the requested type, which must implement
 * IComponent.
 */
using Drarerex.Logging;
using garvito.ngp.Common;
using garvito.ngp.Component;
using Drarerex.Localization;
using System.Runtime.CompilerServices;
using Drarerex.BaseTypes;
using System.ComponentModel;

namespace garvito.ngp.BusinessLayer
{
    public interface IEquipmentProvider
    {
        T FindComponent<T>(string name) where T : IComponent;
    }
}
