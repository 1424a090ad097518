/*
 * Counter operations plus two action contracts: one pairs a counter Guid with an operation, the
 * other holds object and request strings.
 */
namespace garvito.ngp.BusinessLayer.RuleAction
{
	public enum ECounterOperation
	{
		CO_START,
		CO_STOP,
		CO_CLEANUP,
		CO_START_WITH_CLEANUP,
		CO_STOP_WITH_CLEANUP
	}

	public interface IAcfaPerformAction
	{
		string Object { get; set; }
		string Request { get; set; }
	}

	public interface ICounterAction
	{
		System.Guid Counter { get; set; }
		ECounterOperation Operation { get; set; }
	}
}
