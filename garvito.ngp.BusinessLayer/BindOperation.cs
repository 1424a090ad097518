namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Перечмсление, определяющее тип происходящей с архивом операции.
	/// </summary>
	public enum BindOperation
	{
		/// <summary>
		/// Идет операция по микширования архива.
		/// </summary>
		Bound,
		/// <summary>
		/// Идет операции по разрушению архива.
		/// </summary>
		Unbound
	}
}
