using garvito.ngp.Common;
using Drarerex.Logging;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.BaseTypes;
using garvito.ru.MMVIDEO;
using Drarerex.Execution;
using garvito.ngp.BusinessLayer.Archive;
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
