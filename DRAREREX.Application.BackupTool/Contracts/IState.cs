namespace DRAREREX.Application.BackupTool.Contracts
{
	using Framework.UI.WinFormControls.BackupTool.Contracts;

	/// <summary>
	/// The state contract
	/// </summary>
	public interface IState
	{
		/// <summary>
		/// Gets the page.
		/// </summary>
		IPage Page { get; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets the next state.
		/// </summary>
		/// <returns>The next state.</returns>
		IState GetNextState();

		/// <summary>
		/// Gets the previous state.
		/// </summary>
		/// <returns>The previous state.</returns>
		IState GetPreviousState();

		/// <summary>
		/// Processes the final page closing.
		/// </summary>
		void ProcessFinalPageClosing();
	}
}
