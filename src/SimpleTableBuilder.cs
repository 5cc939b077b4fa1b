using System.Collections.Generic;

namespace Torvavo.CustomPdfGenerator
{
	/// <summary>
	/// Collects the headers and rows of a simple table for <see cref="CustomPDF.AddSimpleTable(Context, SimpleTableBuilder, float[], bool, uint, bool, HorizontalAlign, VerticalAlign, float, float)"/>.
	/// </summary>
	public class SimpleTableBuilder
	{
		private string[] _headers = new string[0];
		private readonly List<string[]> _rows = new List<string[]>();

		public void SetHeaders(string[] headers)
		{
			_headers = headers;
		}

		public void AddRow(string[] row)
		{
			_rows.Add(row);
		}

		public string[] GetStringHeaders()
		{
			return _headers;
		}

		/// <summary>
		/// The rows as one table, as wide as the longest row; shorter rows are filled with "".
		/// </summary>
		public string[,] GetStringTable()
		{
			int width = 0;
			foreach (string[] row in _rows)
				width = System.Math.Max(width, row.Length);

			string[,] table = new string[_rows.Count, width];
			for (int row = 0; row < _rows.Count; row++)
			{
				for (int column = 0; column < width; column++)
					table[row, column] = column < _rows[row].Length ? _rows[row][column] : "";
			}
			return table;
		}
	}
}
