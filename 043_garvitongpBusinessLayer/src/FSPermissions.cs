namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Методы доступа к файловой системе.
	/// </summary>
	public enum FSPermissions
	{
		None = 0,
		Read = 1,
		Write = 2,
		Both = Read | Write
	}
}
