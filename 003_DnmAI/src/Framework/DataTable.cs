using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Galnevia.Common
{
	/// <summary>
	/// One table read by ConstDataReader: its columns and its rows in file order, looked up by id
	/// (the first column). In lazy mode the rows are made on first use.
	/// </summary>
	public class DataTable : IEnumerable<DataRow>
	{
		private readonly Type rowType;
		private Dictionary<string, int> columnIndex;
		private List<string[]> lines = new List<string[]>();
		private List<DataRow> rows;
		private Dictionary<int, DataRow> rowById;

		public DataTable(int id, Type rowType)
		{
			ID = id;
			this.rowType = rowType;
		}

		public int ID { get; private set; }

		public string[] Columns { get; private set; }

		/// <summary>The table was read with its column line, so its rows can be read.</summary>
		public bool IsReadable
		{
			get { return Columns != null; }
		}

		/// <summary>Rows in file order.</summary>
		public List<DataRow> Rows
		{
			get
			{
				Build();
				return rows;
			}
		}

		public List<DataRow> RowList
		{
			get { return Rows; }
		}

		internal void SetColumns(string[] columns)
		{
			Columns = columns;
			columnIndex = new Dictionary<string, int>(StringComparer.Ordinal);
			for (int i = 0; i < columns.Length; i++)
			{
				columns[i] = columns[i].Trim();
				columnIndex[columns[i]] = i;
			}
		}

		internal void AddLine(string[] values)
		{
			lines.Add(values);
		}

		internal int ColumnIndex(string column)
		{
			int index;
			return column != null && columnIndex != null && columnIndex.TryGetValue(column, out index) ? index : -1;
		}

		/// <summary>Makes the rows from the lines read, once.</summary>
		internal void Build()
		{
			if (rows != null)
			{
				return;
			}
			rows = new List<DataRow>(lines.Count);
			rowById = new Dictionary<int, DataRow>();
			foreach (string[] values in lines)
			{
				DataRow row = (DataRow)Activator.CreateInstance(rowType);
				row.SetValues(this, values);
				rows.Add(row);
				int id;
				if (values.Length > 0 && int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out id) && !rowById.ContainsKey(id))
				{
					rowById.Add(id, row);
				}
			}
			lines = null;
		}

		public DataRow GetRow(int id)
		{
			return GetRow<DataRow>(id);
		}

		public T GetRow<T>(int id) where T : DataRow
		{
			Build();
			DataRow row;
			return rowById.TryGetValue(id, out row) ? row as T : null;
		}

		public List<T> ListRows<T>() where T : DataRow
		{
			List<T> list = new List<T>();
			foreach (DataRow row in Rows)
			{
				T typed = row as T;
				if (typed != null)
				{
					list.Add(typed);
				}
			}
			return list;
		}

		public IEnumerator<DataRow> GetEnumerator()
		{
			return Rows.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// One row: the values read for each column, by column name.
	/// </summary>
	public class DataRow
	{
		private DataTable table;
		private string[] values;

		internal virtual void SetValues(DataTable table, string[] values)
		{
			this.table = table;
			this.values = values;
		}

		/// <summary>The text read for the column, or null if the table has no such column.</summary>
		internal string Raw(string column)
		{
			int index = table != null ? table.ColumnIndex(column) : -1;
			return index >= 0 && index < values.Length ? values[index] : null;
		}

		/// <summary>
		/// The row's field of that name (boxed as its own type), else the text read for the column,
		/// else null.
		/// </summary>
		public object this[string column]
		{
			get
			{
				FieldInfo field = column != null ? GetType().GetField(column, BindingFlags.Public | BindingFlags.Instance) : null;
				return field != null ? field.GetValue(this) : Raw(column);
			}
		}

		/// <summary>
		/// The column's value as T; a column the data lacks gives the row's field of that name,
		/// else the default.
		/// </summary>
		public T Field<T>(string column)
		{
			string raw = Raw(column);
			if (raw != null)
			{
				return (T)Parse(raw, typeof(T));
			}
			FieldInfo field = column != null ? GetType().GetField(column, BindingFlags.Public | BindingFlags.Instance) : null;
			if (field != null && typeof(T).IsAssignableFrom(field.FieldType))
			{
				return (T)field.GetValue(this);
			}
			return default(T);
		}

		/// <summary>
		/// Parses a cell invariantly; an empty or bad cell gives the type's default.
		/// </summary>
		internal static object Parse(string raw, Type type)
		{
			if (type == typeof(string) || type == typeof(object))
			{
				return raw;
			}
			raw = raw != null ? raw.Trim() : string.Empty;
			try
			{
				if (raw.Length > 0)
				{
					if (type.IsEnum)
					{
						return Enum.Parse(type, raw, true);
					}
					if (type == typeof(bool))
					{
						return raw == "1" || string.Equals(raw, "true", StringComparison.OrdinalIgnoreCase);
					}
					if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte))
					{
						// Integral cells written as "3.0" still read as 3.
						decimal d = decimal.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
						return Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
					}
					return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
				}
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}
			catch (ArgumentException)
			{
			}
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
	}

	/// <summary>
	/// Base of the typed row classes (CARD_DATA, ITEM_NAME...): on reading, each public field is
	/// set from the column of the same name.
	/// </summary>
	public class ConstDataRow<T> : DataRow where T : ConstDataRow<T>
	{
		private static Dictionary<string, FieldInfo> fields;

		internal override void SetValues(DataTable table, string[] values)
		{
			base.SetValues(table, values);
			if (fields == null)
			{
				Dictionary<string, FieldInfo> map = new Dictionary<string, FieldInfo>(StringComparer.Ordinal);
				foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					map[f.Name] = f;
				}
				fields = map;
			}
			string[] columns = table.Columns;
			for (int i = 0; i < columns.Length && i < values.Length; i++)
			{
				FieldInfo field;
				if (fields.TryGetValue(columns[i], out field))
				{
					field.SetValue(this, Parse(values[i], field.FieldType));
				}
			}
		}
	}
}
