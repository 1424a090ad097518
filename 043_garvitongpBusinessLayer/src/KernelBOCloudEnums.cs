namespace garvito.ngp.BusinessLayer
{
	public enum EHostStatus
	{
		HNone,				// Никакого статуса. Не вызывается.
		HStarted,			// Хост запущен. Меняется когда удается владание хостом с нацией.
		HStopped,			// Ошибка при запуске хоста. Меняется при закрытии.
		HCrashed,			// Сервис был остановлен. Меняется когда получен  STATUS_SERVICE_STOPPED.
		HAlien,				// Хост запущен, но с другой технологической нацией.
		HForbidden, // Запрещён. Проверка лицензии.
		AddingRetry,
		Crashed,
		Live,
		NotExist,
		Stranded,
		UnreachableFromHub
	}

	public enum EBindDomainResult		// Привязка домена к облаку
	{
		Ok,						// Домен успешно привязан
		Already,				// Домен уже привязан
		ConfigurationError,		// Сервер не был сконфигурирован должным образом
		ServerError				// Не удалось подключиться к облаку
	}

	public enum EDomainStatus			// Состояние привязки домена к облаку
	{
		Unbound,				// Домен отвязан
		Bound,					// Домену разрешен доступ через облако
		Unknown
	}

	public enum ECloudProxyType			// Proxy
	{
		None,
		Http,
		Https,
		Socks5
	}
}
