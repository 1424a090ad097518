/*
 * Record carries a key, its byte value and a revision string, while RecordInfo holds just the key
 * and revision without the value.
 */
using System;

namespace garvito.ngp.BusinessLayer.SharedKeyValue
{
	public class Record
	{
		public String Key { get; set; }
		public Byte[] Value { get; set; }
		public String Revision { get; set; }

		public Record() { }

		public Record(String key, Byte[] value, String revision)
		{
			Key = key;
			Value = value;
			Revision = revision;
		}

	}

	public class RecordInfo
	{
		public String Key { get; set; }

		public String Revision { get; set; }

		public RecordInfo() { }
	}
}
