/*
 * Three-way control setting with the values Neutral, On and Off; Neutral is 0 and so is the
 * default.
 */
namespace garvito.ngp.BusinessLayer
{
	public enum StateControlSwitch
	{
		Neutral,
		On,
		Off
	}
}
