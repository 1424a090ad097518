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
		ServerError,			// Не удалось подключиться к облаку
		// Names 044's CloudClient uses (the cloud's domain operation results)
		Success = Ok, AlreadyDone = Already, InvalidToken = ConfigurationError, Failed = ServerError
	}

	public enum EDomainStatus			// Состояние привязки домена к облаку
	{
		Unbound,				// Домен отвязан
		Bound,					// Домену разрешен доступ через облако
		Unknown,
		NotBound = Unbound		// the name 044's CloudClient uses
	}

	public enum ECloudProxyType			// Proxy
	{
		None,
		Http,
		Https,
		Socks5,
		// Names 044's CloudClient uses, as the cloud client's IDL has them (an undefined type goes as none)
		Static = Http, Web = Https, Undefined = None
	}
}
