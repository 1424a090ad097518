/*
 * Carries an operation's Description as the name announced by ExecutionOfOperationStarting. The
 * constructor passes it through Guard.ArgumentNotNull before storing it.
 */
using System;
using DRAREREX.Framework.BaseUtils;

namespace DRAREREX.LanriNix.Support.OperationExecuter
{
	public class OperationStartedEventArgs : EventArgs
	{
		private readonly string _operationName;

		public OperationStartedEventArgs(string operationName)
		{
			_operationName = Guard.ArgumentNotNull(operationName, "operationName");
		}

		public string OperationName
		{
			get { return _operationName; }
		}
	}
}
