namespace garvito.ngp.BusinessLayer
{
	public enum ETourState
	{
		EIdle,
		ETouring,
		EPaused, // Временная пауза. Через какое-то время туринг сам запустится дальше.
		EExtended, // Продлённая пауза. Тур можно запустить дальше только ручками.
		Started = ETouring // the name 044's TelemetryControlSession uses
	}
}
