/*
 * A named long value. The default instance has a null Name and a Value of 0.
 */
namespace garvito.ngp.BusinessLayer
{

	public struct Limit
	{
		public string Name;
		public long Value;
	}

}
