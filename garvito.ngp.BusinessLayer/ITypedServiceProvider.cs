using System.ComponentModel;
namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////
	public interface ITypedServiceProvider<T>: ITypedContainer<T>, IFactory<T> where T: IComponent
	{
		/// <summary>
		/// Get parent host.
		/// </summary>
		IHost ParentHost {get;}
	}
	////////////////////////////////////////////////////////////////////////////////
}
