namespace garvito.ngp.BusinessLayer
{
	#region Constities

	public enum EPlayModeFlags
	{
		NONE = 0x00,			// Ничего
		REVERSE = 0x01,			// Двигаться назад в поиске.
		KEYFRAMES = 0x02,		// Показывать только киекадры.
		IGNORE_POSITION = 0x04, // Отобразить любой первый кадр из доступного буфера.
		EPlayModeFlagReverse,
		EPlayModeFlagsNone
	};

	#endregion
}
