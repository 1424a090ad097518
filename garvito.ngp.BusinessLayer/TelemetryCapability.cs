namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Возможности поворотного устройства
	/// </summary>
	public enum TelemetryCapability
	{
		Pan,
		Tilt,
		Zoom,
		Focus,
		Iris,
		Presets,
		PresetLabels,
		PointMove,
		AreaZoom
	}
}
