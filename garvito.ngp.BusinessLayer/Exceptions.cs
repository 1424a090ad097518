using System;

namespace garvito.ngp.BusinessLayer
{
	public class InvalidSponsorHostException : Exception
	{
		public InvalidSponsorHostException()
		{ }
		public InvalidSponsorHostException(string message) : base(message) { }
		public InvalidSponsorHostException(string message, Exception inner) : base(message, inner) { }
	}

	public class FriendlyNameNotSetException : Exception
	{
		public FriendlyNameNotSetException() :
			base()
		{ }
	}

	public class LicenseFailed : ApplicationException
	{
		public LicenseFailed() : base() { }
		public LicenseFailed(string message) : base(message) { }
	}

	public class LicenseOther : LicenseFailed
	{
		public LicenseOther() : base() { }
		public LicenseOther(string message) : base(message) { }
	}

	public class LicenseNotFound : LicenseFailed
	{
		public LicenseNotFound() : base("Лицензионный документ не найден") { }
	}

	public class LicenseInvalid : LicenseFailed
	{
		public LicenseInvalid() : base("Проверка подлинности лицензионного документа не прошла") { }
	}

	public class LicenseMismatch : LicenseFailed
	{
		public LicenseMismatch() : base("Лицензионный документ не подходит к данному хосту") { }
	}

	public class LicenseOutOfRange : LicenseFailed
	{
		public LicenseOutOfRange() : base("Текущий момент не попадает во временной интервал действия лицензионного документа") { }
	}

	public class LicenseLimitExceeded : LicenseFailed
	{
		public LicenseLimitExceeded() : base("Превышено количество экземпляров запрошенного приложения") { }
	}

	public class LicenseExpired : LicenseFailed
	{
		public LicenseExpired() : base() { }
	}
	// Written from 044's and 030's callers: a licence operation refused, with its reason
	public class LicenseFailedException : ApplicationException
	{
		public LicenseFailedReason Reason { get; private set; }
		public LicenseFailedException(LicenseFailedReason reason) : this(reason, reason.ToString()) { }
		public LicenseFailedException(LicenseFailedReason reason, string message) : base(message) { Reason = reason; }
	}

	// A storage configuration operation (create, change, delete) that the server refused
	public class StorageOperationException : ApplicationException
	{
		public StorageOperationException(string message, Exception inner) : base(message, inner) { }
	}

	// What was asked for is not there (a generic device's description)
	public class NotFoundException : ApplicationException
	{
		public NotFoundException(string message) : base(message) { }
	}

	// A remote file or folder could not be reached
	public class ConnectionFailedException : ApplicationException
	{
		public ConnectionFailedException(string message) : base(message) { }
	}
	// The server refused changes to the shared key-value storage (another change came first)
	public class XConflict : ApplicationException
	{
		public XConflict(string message, Exception inner) : base(message, inner) { }
	}
}
