namespace garvito.ngp.BusinessLayer.RuleAction
{
	/// <summary>
	/// Параметры опубликованного правила - переместиться на предустановку
	/// </summary>
	public struct GotoPreset
	{
		/// <summary>
		/// Объект, управляющий поворотным устройством камеры
		/// </summary>
		public ITelemetry Telemetry;

		/// <summary>
		/// Индекс предустановки
		/// </summary>
		public int PresetIndex;
	}
}
