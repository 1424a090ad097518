/*
 * Immutable payload of ExecutionOfOperationCompleted. OperationsExecuter fills the time from an
 * operation's result Value and sets WithWarning when the result Key is false.
 */
using System;

namespace DRAREREX.LanriNix.Support.OperationExecuter
{
	public sealed class OperationCompletedEventArgs : EventArgs
	{
		private readonly bool _withWarning;
		private readonly int _operationTimeInSec;

		public OperationCompletedEventArgs(int operationTimeInSec, bool withWarning)
		{
			_operationTimeInSec = operationTimeInSec;
			_withWarning = withWarning;
		}

		public bool WithWarning
		{
			get { return _withWarning; }
		}

		public int OperationTimeInSec
		{
			get { return _operationTimeInSec; }
		}
	}
}
