/*
 * Declares internal setter-only interfaces for a camera back reference and a display name. It also
 * declares an internal extension of the video component that reports multi-stream availability and
 * updates its link to an archive for a given change action.
 */
using garvito.ngp.Common;
using Drarerex.Logging;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.BaseTypes;
using Drarerex.Execution;
using garvito.ngp.BusinessLayer.Archive;
using System.ComponentModel;
namespace garvito.ngp.BusinessLayer.Impl
{
    internal interface ICameraBackReferenceSetter
    {
        IVideoComponent Camera { set; }
    }

    internal interface IFriendlyNamedComponentSetter
    {
        string DisplayName { set; }
    }

    internal interface IVideoComponentInternal : IVideoComponent, IDeviceComponent, IFriendlyNamedComponent, INamedComponent, IComponent, IActivatedComponent, IConfigurable
    {
        bool IsMultiStreamAvailable { get; }

        void UpdateLinkToArchives(IArchive archive, ChangeAction changeAction);
    }
}
