namespace garvito.ngp.BusinessLayer
{
	public enum EMaskedEventType
	{
		EMET_Unclassified		= 0,

		EMET_MotionMask,
		EMET_MotionDetectorSettings,
		
		EMET_SmokeDetectorSettings,
		
		EMET_QueueDetectorSettings,
		
		EMET_ColorMask,
		
		EMET_WaterLevelDetectorSettings,
	}

	public enum ERequestFirmwareOperationState // Результат выполнения запроса на выполнение операции обновления прошивки
	{
		Failed,		// Установка прошивки прервана из-за ошибки
		Busy,		// Идёт процесс установки прошивки
		Succeeded,	// Готово к перезагрузке
		Success = Succeeded,	// the name 044's IpDevice uses
		None					// no firmware operation result (044's IpDevice)
	}

	public enum ERequestRemoteSettingsResult
	{
		Failed,					// Ошибка при запросе
		ProviderDoesNotExist,	// Не удалось найти провайдер для данной камеры. Это происходит, когда для камеры не используется провайдер удалённых настроек
		NotSupported,			// Провайдер не поддерживает запрошенную операцию
		Succeeded, // Всё хорошо
		BadOperation,
		Disconnected,
		Error,
		Fail,
		InputInvalid,
		InvalidArgumentValue,
		JobFailed,
		RequestNotPerformed,
		Success,
		Successful,
		UnexpectedError,
		rsComponentDoesNotExist
	}
}
