/*
 * Builds an ADO.NET DataSet schema from CORBA struct type codes, one table per event type, and
 * fills its rows from event objects. Expand registers each new struct: it takes an "id" member
 * whose type is an alias of long as the primary key, adds an "?EVENT?" column for the whole event,
 * maps members to columns through MakeColumn, then adds relations wherever a member's alias type
 * is another table's key. PutEvent finds the table by the event's type code id and copies matching
 * fields into a new row. Schema changes and table lookups lock the set, while row insertion locks
 * the table.
 */
using System;
using System.Data;
using System.Collections.Generic;
using CORBA = omg.org.CORBA;
using garvito.ru.Notification;
using Ch.Elca.Iiop.Idl;
using ExplicitSerializationOrderNr = Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNrAttribute;

namespace CommonNotification
{
	public partial class EventSet:DataSet
	{

		/// <summary>
		/// Registered type codes in registration order; Expand uses its current count as the index
		/// of the table it is about to add.
		/// </summary>
		List<CORBA.TypeCode> typeList;
		/// <summary>
		/// Maps a type code's repository id to the index of its table in Tables.
		/// </summary>
		Dictionary<string, int> tables = new Dictionary<string, int>();
		/// <summary>
		/// Maps the repository id of a key alias type to the index of the table keyed by it;
		/// MakeColumn and the relation pass use it to spot key and reference columns.
		/// </summary>
		Dictionary<string, int> keys = new Dictionary<string, int>();

		public EventSet(params CORBA.TypeCode[] typeList)
		{
			BeginInit();
			this.typeList = new List<CORBA.TypeCode>();
			Expand(typeList);
			EndInit();
		}

		/// <summary>
		/// Picks the first member named "id" in any letter case whose type is an alias of CORBA
		/// long; both outputs stay null when there is none, and the table then has no primary key.
		/// </summary>
		void GetTableKey(CORBA.TypeCode eventType,out CORBA.TypeCode keyType,out string keyName)
		{
			if (eventType.kind() != omg.org.CORBA.TCKind.tk_struct) throw new ArgumentException("typeList[i].kind()!=CORBA.TCKind.tk_struct");
			keyType = null;
			keyName = null;
			for (int j = 0; j < eventType.member_count(); j++)
				if (eventType.member_name(j).ToLower() == "id")
				{
					CORBA.TypeCode type = eventType.member_type(j);
					// A plain long id does not count, because keys are matched by the alias's
					// repository id so that members of other structs using the same alias can be
					// joined.
					if ((type.kind() == omg.org.CORBA.TCKind.tk_alias) && (type.content_type().equal(long_tc)))
					{
						keyType = type;
						keyName = eventType.member_name(j);
						break;
					}
				}
		}

		static omg.org.CORBA.OrbServices orb = omg.org.CORBA.OrbServices.GetSingleton();

		/// <summary>
		/// Static initializers run in textual order, so orb is already set when this runs.
		/// </summary>
		static CORBA.TypeCode long_tc = orb.create_long_tc();
		/// <summary>
		/// Returns null and adds no column for tk_null and for unsupported structs; PutEvent then
		/// skips those fields because the column is absent.
		/// </summary>
		DataColumn MakeColumn(DataTable table, string name, CORBA.TypeCode tc)
		{
			// default
			Type type=orb.get_type_for_tc(tc);
			bool uniq=false;
			bool readOnly=false;
			switch (tc.kind())
			{
			// Aliases of a registered key become read-only int columns; any other alias recurses
			// on its underlying type under the same column name.
			case omg.org.CORBA.TCKind.tk_alias:
				if (keys.ContainsKey(tc.id()))
				{ // it's a key
					type = typeof(int);
					// Only the column named id is unique; a reference to another table's key may
					// repeat across rows.
					uniq = name.ToLower() == "id";
					readOnly = true;
				}
				else return MakeColumn(table, name, tc.content_type());
				break;
			case omg.org.CORBA.TCKind.tk_sequence:
			case omg.org.CORBA.TCKind.tk_array:
				type = typeof(string);
				readOnly = true;
				break;
			case omg.org.CORBA.TCKind.tk_null:
				return null; // no column at all
			case omg.org.CORBA.TCKind.tk_struct:
			case omg.org.CORBA.TCKind.tk_except:
				// Only these three structs, matched by repository id, map to .NET value types.
				switch (tc.id())
				{
				case "IDL:garvito.ru/Notification/DateTime:1.0":
					type = typeof(System.DateTime);
					break;
				case "IDL:garvito.ru/Notification/TimeSpan:1.0":
					type = typeof(System.TimeSpan);
					break;
				case "IDL:garvito.ru/Notification/Guid:1.0":
					type = typeof(System.Guid);
					break;
				default:
					return null;// non supported column type
				}
				break;
			}
			// new
			DataColumn res = table.Columns.Add(name, type);
			res.Unique = uniq;
			res.ReadOnly = readOnly;
			return res;
		}

		/// <summary>
		/// Throws KeyNotFoundException for a type that was never registered through Expand.
		/// </summary>
		public DataTable GetTable(CORBA.TypeCode tc)
		{
			lock (this)
				return this.Tables[tables[tc.id()]];
		}

		public void PutEvent(object theEvent)
		{
			CORBA.TypeCode tc = orb.create_tc_for(theEvent);
			DataTable table = GetTable(tc);
			lock (table)
			{
				DataRow row = table.NewRow();
				// get fields
				foreach (System.Reflection.FieldInfo fi in theEvent.GetType().GetFields())
				{
					object[] attrs = fi.GetCustomAttributes(typeof(ExplicitSerializationOrderNr), true);
					if (attrs.Length == 0) continue;
					// The attribute's order number serves as the member index into the type code,
					// which yields the column name.
					int nr = ((ExplicitSerializationOrderNr)attrs[0]).OrderNr;
					string fname = tc.member_name(nr);
					if (!table.Columns.Contains(fname)) continue; // type of this column is not supported
					object val = fi.GetValue(theEvent);
					// change type
					val = ConvertObject(val);
					// set value
					row[fname] = val;
				}
				// The whole event object is kept next to its flattened field values.
				row["?EVENT?"] = theEvent;
				table.Rows.Add(row);
			}
		}

		/// <summary>
		/// Provide strongly typed binding
		/// </summary>
		public IEnumerable<CORBA.TypeCode> GetTypeCodes()
		{
			foreach (CORBA.TypeCode tc in typeList)
				yield return tc;
		}

		/// <summary>
		/// Derives a type code from each event's Body and registers them as one batch.
		/// </summary>
		public bool Expand(_Event[] events)
		{
			CORBA.TypeCode[] tcs = new omg.org.CORBA.TypeCode[events.Length];
			for (int i = 0; i < events.Length; i++)
				tcs[i] = orb.create_tc_for(events[i].Body);
			return Expand(tcs);
		}

		private bool HasRelation(DataColumn parent, DataColumn child)
		{
			// Compares only the first parent and child column of each relation.
			foreach (DataRelation r in this.Relations)
				if (r.ParentColumns[0] == parent && r.ChildColumns[0] == child)
					return true;
			return false;
		}

		public bool Expand(CORBA.TypeCode[] typeCodes)
		{
			lock (this)
			{
				bool res = false;
				foreach (CORBA.TypeCode tc in typeCodes)
				{
					// A type is also skipped when a table with the same name already exists.
					if (!typeList.Contains(tc) && !this.Tables.Contains(tc.name()))
					{
						res = true;
						// register type
						int table_id = typeList.Count;
						typeList.Add(tc);
						// define table
						CORBA.TypeCode keyType;
						string keyName;
						GetTableKey(tc, out keyType, out keyName);
						// The key is registered before the columns are made, so the table's own id
						// member is recognised as a key alias and becomes a unique read-only int;
						// a second type using the same key alias makes keys.Add throw
						// ArgumentException.
						if (keyType != null) keys.Add(keyType.id(), table_id);
						DataTable table = this.Tables.Add(tc.name());
						table.Columns.Add("?EVENT?", orb.get_type_for_tc(tc));
						for (int j = 0; j < tc.member_count(); j++)
							MakeColumn(table, tc.member_name(j), tc.member_type(j));
						if (keyType != null)
							table.PrimaryKey = new DataColumn[] { table.Columns[keyName] };
						tables.Add(tc.id(), table_id);
					}
				}
				// Runs over every registered type, not only new ones, so a type added earlier with
				// a member of alias K is linked once a type whose id is of alias K arrives in a
				// later call; HasRelation stops duplicates.
				foreach (CORBA.TypeCode tc in typeList)// define relations
					for (int i = 0; i < tc.member_count(); i++)
					{
						CORBA.TypeCode fieldType = tc.member_type(i);
						if (fieldType.kind() == omg.org.CORBA.TCKind.tk_alias &&
							keys.ContainsKey(fieldType.id()) &&
							tc.member_name(i).ToLower() != "id" &&// special case: nested structure with named id those are not reference fields
							!HasRelation(Tables[keys[fieldType.id()]].PrimaryKey[0],
								Tables[tables[tc.id()]].Columns[tc.member_name(i)]))
							this.Relations.Add(
								Tables[keys[fieldType.id()]].PrimaryKey[0],
								Tables[tables[tc.id()]].Columns[tc.member_name(i)]);
					}
				// True when at least one new type was registered.
				return res;
			}
		}
	}
}
