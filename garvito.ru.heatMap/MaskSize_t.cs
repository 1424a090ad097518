/*
 * Defines a two-dimensional size as an IDL struct that IIOP.NET marshals as two integers.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using omg.org.CORBA;
using garvito.ru.heatMap;

namespace garvito.ru.heatMap {
#region Type MaskSize_t
	[Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered(), IdlStructAttribute(), RepositoryIDAttribute("IDL:garvito.ru/heatMap/MaskSize_t:1.0")]
	public struct MaskSize_t : IIdlEntity {
		/// <summary>
		/// Order numbers 0 and 1 put width before height on the wire.
		/// </summary>
		[ExplicitSerializationOrderNr(0)] public int width;
		[ExplicitSerializationOrderNr(1)] public int height;

		/// <summary>
		/// No validation is done, so zero or negative sizes are stored unchanged.
		/// </summary>
		public MaskSize_t(int width, int height){
			this.width = width;
			this.height = height;
		}
#endregion
	} //MaskSize_t
}
