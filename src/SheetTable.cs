using System;
using System.Collections.Generic;

/// <summary>
/// A sheet of values: one row per name, one column per name. values holds the rows one after
/// another, columnNames.Count values each.
/// </summary>
[Serializable]
public class SheetTable<T>
{
	public List<string> rowNames = new List<string>();
	public List<string> columnNames = new List<string>();
	public List<T> values = new List<T>();

	/// <summary>
	/// Column name to value for the row, in column order; null for an unknown row.
	/// </summary>
	public Dictionary<string, T> GetRow(string rowName)
	{
		int row = rowNames.IndexOf(rowName);

		if (row < 0)
			return null;

		Dictionary<string, T> result = new Dictionary<string, T>();

		for (int i = 0; i < columnNames.Count; i++)
		{
			result.Add(columnNames[i], values[row * columnNames.Count + i]);
		}

		return result;
	}
}
