/*
 * Declares the client-side contract for a remote CORBA object reached through IIOP.NET: two
 * read-only attributes and six operations, each tagged with the IDL name used on the wire. Callers
 * get a proxy that implements it, and each member call becomes a remote request.
 */
using System.Runtime.InteropServices;

namespace garvito.ru.MMSS
{
	#region interface Volume
	/// <summary>
	/// Interface Volume mapped to IDL interface garvito.ru.MMSS.Volume
	/// </summary>
	[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Volume:1.0")]
	[Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
	public interface Volume : Ch.Elca.Iiop.Idl.IIdlEntity {
		
		#region Get-/Setters for Attributes
		[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("FileName")]
		[Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
		[Ch.Elca.Iiop.Idl.StringValueAttribute()]
		string FileName {
			// Reading this attribute is sent as the IDL operation _get_FileName; WideChar and
			// StringValue map the value to a plain IDL wstring rather than a boxed value type.
			[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("_get_FileName")]
			[return: Ch.Elca.Iiop.Idl.WideCharAttribute(true)]
			[return: Ch.Elca.Iiop.Idl.StringValueAttribute()]
			get;
		}
		
		[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Handle")]
		int Handle {
			[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("_get_Handle")]
			get;
		}
		#endregion
		
		#region Operation Methods
		[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Reopen")]
		void Reopen();
		
		[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Mount")]
		void Mount();
		
		[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Unmount")]
		void Unmount();
		
		[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Format")]
		void Format(short nBlockSize, bool bWipe);
		
		[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetState")]
		garvito.ru.MMSS.Volume_package.EVolumeState GetState(out garvito.ru.MMSS.Volume_package.VolumeStatistics stats);
		
		[Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Dump")]
		void Dump([Ch.Elca.Iiop.Idl.StringValueAttribute()]
		[Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string sDumpFile);
		#endregion
		
	}
	#endregion
}
