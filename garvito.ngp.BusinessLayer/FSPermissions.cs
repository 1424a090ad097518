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
		Both = Read | Write,
		fsPermissions_None = None,
		fsPermissions_R = Read,
		fsPermissions_W = Write,
		fsPermissions_RW = Both,
		ReadWrite = Both,
		FSP_READ_ONLY = Read,
		FSP_NORMAL = Both
	}
}
