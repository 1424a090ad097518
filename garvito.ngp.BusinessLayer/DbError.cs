/*
 * Exception type that carries only a caller-supplied message, with no inner exception or extra
 * data.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class DbError : Exception
	{
		public DbError(string message)
			: base(message)
		{
		}
	}
}
