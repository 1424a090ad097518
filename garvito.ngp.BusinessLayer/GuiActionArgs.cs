/*
 * Immutable event arguments pairing an identifier with a data string, both set once in the
 * constructor.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class GuiActionArgs : EventArgs
	{
		private readonly Guid   _id;
		private readonly String _data;

		public GuiActionArgs(Guid id, String data)
		{
			_id = id;
			_data = data;
		}

		public Guid Id
		{
			get { return _id; }
		}	

		public String Data
		{
			get { return _data; }
		}
	}
}
