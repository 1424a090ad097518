/*
 * Runs a batch of operations one after another on a dedicated thread and reports progress through
 * four events. The events are raised on that worker thread, not on the caller's. The worker and
 * Stop share _currentOperation, so both touch it under _currentOperationLocker. As soon as an
 * operation reports Canceled, the batch ends without raising EndOfExecutingBatchOperations.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DRAREREX.LanriNix.Support.Contracts;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.LanriNix.Support.OperationExecuter
{
	public class OperationsExecuter
	{
		private readonly IEnumerable<IOperation> _operations;
		private readonly Thread _operationThread;
		private IOperation _currentOperation;
		private readonly object _currentOperationLocker;

		public OperationsExecuter(IEnumerable<IOperation> operations)
		{
			_operations = Guard.ArgumentNotNull(operations, "operations");
			_currentOperationLocker = new object();
			// The thread is created once, so Start can be called only once; a second Thread.Start
			// throws ThreadStateException.
			_operationThread = new Thread(start);
		}

		public event EventHandler StartOfExecutingBatchOperations;
		public event EventHandler<
			OperationStartedEventArgs
		> ExecutionOfOperationStarting;
		public event EventHandler<
			OperationCompletedEventArgs
		> ExecutionOfOperationCompleted;
		public event EventHandler EndOfExecutingBatchOperations;


		public void Start()
		{
			_operationThread.Start();
		}

		/// <summary>
		/// Cancels the running operation, then waits up to 2000 ms for the worker before aborting
		/// it. Join on a thread that was never started throws, so Start must come first.
		/// </summary>
		public void Stop()
		{
			lock (_currentOperationLocker)
			{
				if (_currentOperation != null)
				{
					_currentOperation.CancelExecution();
				}
			}
			if (!_operationThread.Join(2000))
			{
				_operationThread.Abort();
			}
		}

		private void start()
		{
			onStartOfExecutingBatchOperations();
			foreach (IOperation operation in _operations)
			{
				lock (_currentOperationLocker)
				{
					// If the previous operation reports Canceled, the batch stops here before the
					// next one begins.
					if ((_currentOperation != null) && (_currentOperation.Canceled))
					{
						return;
					}
					_currentOperation = operation;
				}

				// Hidden operations still run but raise neither the start nor the completion
				// event.
				if (!operation.IsHidden)
				{
					onOperationStarting(operation.Description);
				}

				KeyValuePair<bool, int> result = operation.Execute();

				lock (_currentOperationLocker)
				{
					if (_currentOperation.Canceled)
					{
						return;
					}
				}

				if (!operation.IsHidden)
				{
					// The result's Value is passed as the time in seconds, and a false Key becomes
					// withWarning = true. For example, (false, 12) reports 12 s with a warning.
					onOperationCompleted(
						result.Value,
						!result.Key);
				}
			}
			onEndOfExecutingBatchOperations();
		}

		private void onOperationStarting(string operationName)
		{
			var handler = ExecutionOfOperationStarting;
			if (handler != null)
			{
				handler(this, new OperationStartedEventArgs(operationName));
			}
		}

		private void onOperationCompleted(int operatinTimeInSec, bool withWarning)
		{
			var handler = ExecutionOfOperationCompleted;
			if (handler != null)
			{
				handler(this,
					new OperationCompletedEventArgs(operatinTimeInSec, withWarning));
			}
		}

		private void onStartOfExecutingBatchOperations()
		{
			var handler = StartOfExecutingBatchOperations;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void onEndOfExecutingBatchOperations()
		{
			var handler = EndOfExecutingBatchOperations;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
