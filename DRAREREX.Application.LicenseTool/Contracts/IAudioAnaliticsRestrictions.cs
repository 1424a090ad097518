/*
 * Contract for four integer audio analytics limits plus a check for whether it is empty.
 */
namespace DRAREREX.Application.LicenseTool.Contracts
{
	public interface IAudioAnaliticsRestrictions
	{
		int GlassBreakageDetector { get; set; }

		int CarAlarmsDetector { get; set; }

		int AggressionEngineDetector { get; set; }

		int AudioAnaliticsEngines { get; set; }

		bool IsEmpty();
	}
}
