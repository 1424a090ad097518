/*
 * Contract that turns a sale service error key into an exception for the caller to throw.
 */
using System;

namespace DRAREREX.Application.LicenseTool.Contracts
{
	public interface ISaleServiceExceptionBuilder
	{
		Exception GetException(string errorMessage);
	}
}
