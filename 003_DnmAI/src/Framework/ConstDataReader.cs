// Constant data: the game's tables (cards, stages, items...) and its text tables (UI text, names,
// tips) are read from data files into DataTables of rows.
//
// DATA FILE FORMAT (plain UTF-8 text, a BOM is allowed, tab-separated):
//   # comment                 a line starting with '#' is skipped
//   @<tableId>                starts a table; tableId is the ConstDataTables number (e.g. @2 for CARD_DATA)
//   n_ID<TAB>s_MODEL<TAB>...  the next line names the columns: the row class's public field names
//   1001<TAB>MODEL_A<TAB>...  every following non-empty line is one row, values in column order
//                             an empty line or the next '@' line ends the table
// - The first column is the row id (a "half" id below 100000, see below).
// - Rows of a table whose type is registered (RegisterTableType) are made as that type, and its
//   public fields are filled by column name (int, float, string, long, bool (1/0/true/false),
//   short, byte and enums, parsed invariantly); a column with no field is still kept for
//   DataRow.Field, a field with no column keeps its default.
// - A table with no registered type is kept as plain DataRows when useUnregistedTables is true,
//   else dropped. Tables 499 (TABLE_LIST) and 500 (TEXT_TABLE_LIST) are always kept: their rows
//   (n_ID, s_NAME) give each table id its name, for GetTable("LEVEL_DATA") and the like.
// - ReadData may be called several times (text data, then constant data): tables add up, and a
//   table read again replaces the earlier one.
// - Text in a cell cannot hold a tab or a line break; StringParseUtil turns "\n" into a new line.
//
// FULL IDS: a full id is tableId * 100000 + rowId (e.g. 200345 is row 345 of table 2,
// CARD_DATA); GetRowByFullID splits it that way (ConstDataUtil.FullToHalf/HalfToFull agree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Galnevia.Common
{
	public class ConstDataReader
	{
		public const int FULL_ID_BASE = 100000;
		private const int TABLE_LIST_ID = 499;
		private const int TEXT_TABLE_LIST_ID = 500;
		/// <summary>Lines parsed between two yields of ReadDataAsync.</summary>
		private const int LINES_PER_FRAME = 2000;

		private static ConstDataReader instance;

		public static ConstDataReader Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ConstDataReader();
				}
				return instance;
			}
		}

		/// <summary>Keep tables that have no registered row type (as plain DataRows).</summary>
		public bool useUnregistedTables = true;

		/// <summary>Keep the lines of each table and make its rows on first use.</summary>
		public bool isLazyMode;

		private readonly Dictionary<int, Type> registered = new Dictionary<int, Type>();
		private readonly Dictionary<int, DataTable> tables = new Dictionary<int, DataTable>();

		public bool HaveReadData
		{
			get { return tables.Count > 0; }
		}

		public void RegisterTableType<T>(int tableId) where T : DataRow
		{
			registered[tableId] = typeof(T);
		}

		public void CleanRegistedTables()
		{
			registered.Clear();
		}

		/// <summary>Drops every table read so far; registrations stay.</summary>
		public void Clear()
		{
			tables.Clear();
		}

		public void ReadData(string path)
		{
			if (!File.Exists(path))
			{
				UnityEngine.Debug.LogWarning("ConstDataReader: no data file " + path);
				return;
			}
			ReadData(File.ReadAllBytes(path));
		}

		public void ReadData(byte[] bytes)
		{
			IEnumerator e = Parse(bytes, int.MaxValue);
			while (e.MoveNext())
			{
			}
		}

		/// <summary>
		/// The same as ReadData, spread over frames as a coroutine; calls back when done.
		/// </summary>
		public IEnumerator ReadDataAsync(byte[] bytes, Action callback)
		{
			IEnumerator e = Parse(bytes, LINES_PER_FRAME);
			while (e.MoveNext())
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		private IEnumerator Parse(byte[] bytes, int linesPerStep)
		{
			if (bytes == null)
			{
				yield break;
			}
			string text = Encoding.UTF8.GetString(bytes);
			if (text.Length > 0 && text[0] == '\uFEFF')
			{
				text = text.Substring(1);
			}
			string[] lines = text.Split('\n');
			DataTable current = null;
			int count = 0;
			foreach (string raw in lines)
			{
				string line = raw.TrimEnd('\r');
				if (line.StartsWith("#"))
				{
					continue;
				}
				if (line.StartsWith("@"))
				{
					Finish(current);
					current = null;
					int id;
					if (int.TryParse(line.Substring(1).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
					{
						current = new DataTable(id, RowTypeOf(id));
					}
				}
				else if (line.Trim().Length == 0)
				{
					Finish(current);
					current = null;
				}
				else if (current != null)
				{
					if (current.Columns == null)
					{
						current.SetColumns(line.Split('\t'));
					}
					else
					{
						current.AddLine(line.Split('\t'));
					}
				}
				if (++count % linesPerStep == 0)
				{
					yield return null;
				}
			}
			Finish(current);
		}

		private Type RowTypeOf(int id)
		{
			Type type;
			if (registered.TryGetValue(id, out type))
			{
				return type;
			}
			return typeof(DataRow);
		}

		private void Finish(DataTable table)
		{
			if (table == null || table.Columns == null)
			{
				return;
			}
			bool keep = registered.ContainsKey(table.ID) || useUnregistedTables
				|| table.ID == TABLE_LIST_ID || table.ID == TEXT_TABLE_LIST_ID;
			if (!keep)
			{
				return;
			}
			if (!isLazyMode)
			{
				table.Build();
			}
			tables[table.ID] = table;
		}

		public DataTable GetTable(int tableId)
		{
			DataTable table;
			return tables.TryGetValue(tableId, out table) ? table : null;
		}

		public DataTable GetTable(Enum tableId)
		{
			return GetTable(Convert.ToInt32(tableId, CultureInfo.InvariantCulture));
		}

		/// <summary>By the name that table 499 or 500 gives the table id.</summary>
		public DataTable GetTable(string tableName)
		{
			foreach (int listId in new int[] { TABLE_LIST_ID, TEXT_TABLE_LIST_ID })
			{
				DataTable list = GetTable(listId);
				if (list == null)
				{
					continue;
				}
				foreach (DataRow row in list)
				{
					if (row.Field<string>("s_NAME") == tableName)
					{
						return GetTable(row.Field<int>("n_ID"));
					}
				}
			}
			return null;
		}

		public DataRow GetRow(int tableId, int rowId)
		{
			return GetRow<DataRow>(tableId, rowId);
		}

		public DataRow GetRow(string tableName, int rowId)
		{
			return GetRow<DataRow>(tableName, rowId);
		}

		public DataRow GetRow(int tableId, string column, object value)
		{
			return GetRow<DataRow>(tableId, column, value);
		}

		public T GetRow<T>(int tableId, int rowId) where T : DataRow
		{
			DataTable table = GetTable(tableId);
			return table != null ? table.GetRow<T>(rowId) : null;
		}

		public T GetRow<T>(string tableName, int rowId) where T : DataRow
		{
			DataTable table = GetTable(tableName);
			return table != null ? table.GetRow<T>(rowId) : null;
		}

		/// <summary>The first row whose column holds the value.</summary>
		public T GetRow<T>(int tableId, string column, object value) where T : DataRow
		{
			return GetRow<T>(tableId, new string[] { column }, value);
		}

		/// <summary>The first row whose columns hold the values, pair by pair.</summary>
		public T GetRow<T>(int tableId, string[] columns, params object[] values) where T : DataRow
		{
			T[] rows = Find<T>(tableId, columns, values, true);
			return rows.Length > 0 ? rows[0] : null;
		}

		public T[] GetRows<T>(int tableId, string column, object value) where T : DataRow
		{
			return Find<T>(tableId, new string[] { column }, new object[] { value }, false);
		}

		public T[] GetRows<T>(int tableId, string[] columns, params object[] values) where T : DataRow
		{
			return Find<T>(tableId, columns, values, false);
		}

		private T[] Find<T>(int tableId, string[] columns, object[] values, bool firstOnly) where T : DataRow
		{
			List<T> found = new List<T>();
			DataTable table = GetTable(tableId);
			if (table == null)
			{
				return found.ToArray();
			}
			foreach (DataRow row in table)
			{
				T typed = row as T;
				if (typed == null)
				{
					continue;
				}
				bool match = true;
				for (int i = 0; i < columns.Length && match; i++)
				{
					object value = i < values.Length ? values[i] : null;
					match = value != null && Equals(DataRow.Parse(row.Raw(columns[i]), value.GetType()), value);
				}
				if (match)
				{
					found.Add(typed);
					if (firstOnly)
					{
						break;
					}
				}
			}
			return found.ToArray();
		}

		/// <summary>Row (fullId % 100000) of table (fullId / 100000).</summary>
		public T GetRowByFullID<T>(int fullId) where T : DataRow
		{
			return GetRow<T>(fullId / FULL_ID_BASE, fullId % FULL_ID_BASE);
		}

		public DataRow GetRowByFullID(int fullId)
		{
			return GetRowByFullID<DataRow>(fullId);
		}
	}
}
