using System;


namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Аргументы обработчика завершения срабатывания пользовательских сценариев
	/// </summary>
	public sealed class EventsCleanupArgs : EventArgs
	{
		private readonly string _host;
		private readonly DateTime _timestamp;
		private readonly bool _isAuto;

		///<summary>Создание экземпляра класса аргументов события</summary>
		///<param name="host">TCP/IP address of the source where event cleanup was detected</param>
		///<return>Экземпляр класса</return>
		public EventsCleanupArgs(string host, DateTime timestamp, bool isAuto)
		{
			_host = host;
			_timestamp = timestamp;
			_isAuto = isAuto;
		}

		/// <summary> TCP/IP address of the source where event cleanup was detected</summary>
		public string Host
		{
			get { return _host; }
		}

		public DateTime Timestamp
		{
			get { return _timestamp; }
		}

		public bool IsAuto
		{
			get { return _isAuto; }
		}
	}
}
