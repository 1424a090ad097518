namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Тип отображения времени действия
	/// </summary>
	public enum ZoneOperationMode
	{
		Unknown,
		Simple,
		Extended
	}
}
