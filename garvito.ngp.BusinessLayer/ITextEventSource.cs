/*
 * An equipment event component whose text streams are kept in an ObservableList of ITextSource.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

	public interface ITextEventSource : IEquipmentEventComponent
    {
		ObservableList<ITextSource> Streams { get; }
	}
}
