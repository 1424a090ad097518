using System;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Типы platform тикета
	/// последовательность: TNone, TAdding [TAdded, TRemoving [TRemoved, TNone]]
	/// </summary>
	public enum ETicketType
	{
		TNone,
		TAdding,
		TAdded,
		TRemoving,
		TRemoved
	}

	/// <summary>
	/// Platform тикет
	/// </summary>
    public struct STicket
	{
		public string Domain;
		public string Host;
		public ETicketType Type;
		public DateTime Timestamp;
	}
}
