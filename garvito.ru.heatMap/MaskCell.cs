/*
 * Defines a single heat map cell as an IDL struct that IIOP.NET marshals with one integer count.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using omg.org.CORBA;
using garvito.ru.heatMap;

namespace garvito.ru.heatMap {
#region Type MaskCell
	[Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered(), IdlStructAttribute(), RepositoryIDAttribute("IDL:garvito.ru/heatMap/MaskCell:1.0")]
	public struct MaskCell : IIdlEntity {
		/// <summary>
		/// Order number 0 makes this the struct's first and only field on the wire.
		/// </summary>
		[ExplicitSerializationOrderNr(0)] public int count;

		public MaskCell(int count){
			this.count = count;
		}
#endregion
	} //MaskCell
}
