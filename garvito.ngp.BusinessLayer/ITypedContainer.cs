using System.ComponentModel;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.BusinessLayer.mmss;


namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////
	public interface ITypedContainer<T>: IComponentContainer, IEnumerable<T> where T: IComponent
	{
		/// <summary>
		/// Find component by identifier (name).
		/// </summary>
		/// <param name="name">component identifier</param>
		/// <returns>found component or null</returns>
		T Lookup(string name);
	}
	////////////////////////////////////////////////////////////////////////////////
}
