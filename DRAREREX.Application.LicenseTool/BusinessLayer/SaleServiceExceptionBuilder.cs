/*
 * Maps error keys from the sale service to LocalizedException factories. GetException scans the
 * table for the first key equal to the message under invariant-culture, case-insensitive
 * comparison, and runs that factory. An unknown key produces a LocalizedException that carries the
 * raw message with the generic online-activation-error resource. Each factory pairs a fixed
 * English message with a StringResources entry and builds a new instance on each call, so no
 * exception object is shared between throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Application.LicenseTool.BusinessLayer
{
	public class SaleServiceExceptionBuilder : ISaleServiceExceptionBuilder
	{
		/// <summary>
		/// A list rather than a dictionary, so lookup is linear and the first match wins. A
		/// repeated key would be shadowed by its earlier entry.
		/// </summary>
		private readonly List<KeyValuePair<string, Func<Exception>>> _exceptions;

		public SaleServiceExceptionBuilder()
		{
			// Matching compares whole strings, so each key must keep its exact spelling, including
			// "configuriation", and may differ only in case.
			_exceptions = new List<KeyValuePair<string, Func<Exception>>>
			{
				new KeyValuePair<string, Func<Exception>>("computer.from.request.contains.less.module.quantity.than.expected", createNotEnoughModuleQuantityException),
				new KeyValuePair<string, Func<Exception>>("request.key.has.more.computers", createRequestKeyHasMoreComputersException),
				new KeyValuePair<string, Func<Exception>>("computer.from.request.not.found.in.configuration", createComputerFromRequestNotFoundInConfigurationException),
				new KeyValuePair<string, Func<Exception>>("request.file.has.module.which.not.in.order", createRequestFileHasModuleWhichNotInOrderException),
				new KeyValuePair<string, Func<Exception>>("request.file.has.more.modules.then.in.order", createRequestFileHasMoreModulesThanInOrderException),
				new KeyValuePair<string, Func<Exception>>("configuriation.not.found.by.serial.number", createConfiguriationNotFoundBySerialNumberException),
				new KeyValuePair<string, Func<Exception>>("serial.number.is.empty", createSerialNumberIsEmptyException),
				new KeyValuePair<string, Func<Exception>>("serial.number.not.found", createSerialNumberNotFoundException),
				new KeyValuePair<string, Func<Exception>>("serial.number.is.in.history", createSerialNumberIsNotInHistoryException),
				new KeyValuePair<string, Func<Exception>>("serial.number.is.expired", createSerialNumberIsExpiredException),
				new KeyValuePair<string, Func<Exception>>("serial.number.is.not.active.yet", createSerialNumberIsNotActiveYetException),
				new KeyValuePair<string, Func<Exception>>("ngp.error.exceeded.module.quantity.in.configuration", createExceededModuleQuantityInConfigurationException),
				new KeyValuePair<string, Func<Exception>>("error.computer.not.found.by.hid", createComputerNotFoundByHIDException),
				new KeyValuePair<string, Func<Exception>>("not.unique.computers.in.file.request", createNotUniqueComputersInRequest),
                new KeyValuePair<string, Func<Exception>>("cant.increase.module.quantity.more.than.in.system", createCantIncreaseModuleQuantityMoreThanInSystem)
			};
		}

		/// <summary>
		/// Example: "SERIAL.NUMBER.IS.EXPIRED" matches and yields the expired-serial exception. For
		/// "unknown.key", FirstOrDefault gives null and the second lambda builds
		/// LocalizedException("unknown.key", OnlineActivationError). A null message equals no key,
		/// so it also takes that fallback.
		/// </summary>
		public Exception GetException(string errorMessage)
		{
			return _exceptions.Where(exception => string.Equals(exception.Key, errorMessage, StringComparison.InvariantCultureIgnoreCase))
							  .Select(exception => exception.Value)
							  .FirstOrDefault()
							  .IfNotNullWithElse(func => func(),
												 () => new LocalizedException(errorMessage,
																			  StringResources.LicenseTool_OnlineActivationError));
		}

		private static Exception createNotEnoughModuleQuantityException()
		{
			return new LocalizedException("Computer from request contains less module quantity than expected.", 
										   StringResources.LicenseTool_NotEnoughModuleQuantityError);
		}

		private static Exception createRequestKeyHasMoreComputersException()
		{
			return new LocalizedException("Request key has more computers.", 
										   StringResources.LicenseTool_RequestKeyHasMoreComputers);
		}

		private static Exception createComputerFromRequestNotFoundInConfigurationException()
		{
			return new LocalizedException("Computer from request not found in configuration.", 
										   StringResources.LicenseTool_ComputerFromRequestNotFoundInConfiguration);
		}

		private static Exception createRequestFileHasModuleWhichNotInOrderException()
		{
			return new LocalizedException("Request file has module which is not in order.", 
										   StringResources.LicenseTool_RequestFileHasModuleWhichNotInOrder);
		}

        /// <summary>
        /// Registered for "cant.increase.module.quantity.more.than.in.system", the last entry in
        /// the table.
        /// </summary>
        private static Exception createCantIncreaseModuleQuantityMoreThanInSystem()
		{
            return new LocalizedException("Cant increase module quantity more than in system",
                                           StringResources.LicenseTool_CantIncreaseModuleQuantityMoreThanInSystem);
		}

		private static Exception createRequestFileHasMoreModulesThanInOrderException()
		{
			return new LocalizedException("Request file has more modules than in order.",
										   StringResources.LicenseTool_RequestFileHasMoreModulesThenInOrder);
		}

		private static Exception createConfiguriationNotFoundBySerialNumberException()
		{
			return new LocalizedException("Configuriation not found by serial number.", 
										   StringResources.LicenseTool_ConfiguriationNotFoundBySerialNumber	);
		}

		private static Exception createSerialNumberIsEmptyException()
		{
			return new LocalizedException("Serial number is empty.",
										   StringResources.LicenseTool_SerialNumberIsEmpty);
		}

		private static Exception createSerialNumberNotFoundException()
		{
			return new LocalizedException("Serial number not found.", 
										   StringResources.LicenseTool_SerialNumberNotFound);
		}

		/// <summary>
		/// Whatever the method name says, it builds the "is in history" exception, the one
		/// registered for "serial.number.is.in.history".
		/// </summary>
		private static Exception createSerialNumberIsNotInHistoryException()
		{
			return new LocalizedException("Serial number is in history.",
										   StringResources.LicenseTool_SerialNumberIsInHistory);
		}

		private static Exception createSerialNumberIsExpiredException()
		{
			return new LocalizedException("Serial number is expired.", 
										   StringResources.LicenseTool_SerialNumberIsExpired);
		}

		private static Exception createSerialNumberIsNotActiveYetException()
		{
			return new LocalizedException("Serial number is not active yet.", 
										   StringResources.LicenseTool_SerialNumberIsNotActiveYet);
		}

		/// <summary>
		/// Its key carries the "ngp.error." prefix, and the message repeats that prefix as "NGP
		/// error:".
		/// </summary>
		private static Exception createExceededModuleQuantityInConfigurationException()
		{
			return new LocalizedException("NGP error: exceeded module quantity in configuration.", 
										   StringResources.LicenseTool_ExceededModuleQuantityInConfiguration);
		}

		private static Exception createComputerNotFoundByHIDException()
		{
			return new LocalizedException("Computer not found by HID.", 
										   StringResources.LicenseTool_ComputerNotFoundByHID);
		}

		/// <summary>
		/// Registered for "not.unique.computers.in.file.request".
		/// </summary>
		private static Exception createNotUniqueComputersInRequest()
		{
			return new LocalizedException("Cumputers in request are not unique",
										   StringResources.LicenseTool_NotUniqueComputersInRequest);
		}
		
	}
}
