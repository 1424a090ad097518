/*
 * A System.ComponentModel component that also exposes a read-only name.
 */
using System.ComponentModel;
namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

	public interface INamedComponent : IComponent
	{
		string Name { get; }
	}
}
