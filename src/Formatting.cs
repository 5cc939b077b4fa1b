using iTextSharp.text;

namespace Torvavo.CustomPdfGenerator
{
	/// <summary>
	/// How a cell of a <see cref="TableBuilder"/> looks. The derived class says which borders of
	/// the table, a column, a row or the cell alone it sets. A Formatting made with no settings
	/// gives a readable cell: the default font, a span of one and no borders.
	/// </summary>
	public abstract class Formatting
	{
		private Font _font = new Font();
		public Font Font
		{
			get { return _font; }
			set { _font = value; }
		}

		private int _columnSpan = 1;
		public int ColumnSpan
		{
			get { return _columnSpan; }
			set { _columnSpan = value; }
		}

		/// <summary>
		/// Colour as 0xRRGGBB.
		/// </summary>
		private uint _backgroundColor;
		public uint BackgroundColor
		{
			get { return _backgroundColor; }
			set { _backgroundColor = value; }
		}

		private float _paddingLeft;
		public float PaddingLeft
		{
			get { return _paddingLeft; }
			set { _paddingLeft = value; }
		}

		private float _paddingTop;
		public float PaddingTop
		{
			get { return _paddingTop; }
			set { _paddingTop = value; }
		}

		private float _paddingRight;
		public float PaddingRight
		{
			get { return _paddingRight; }
			set { _paddingRight = value; }
		}

		private float _paddingBottom;
		public float PaddingBottom
		{
			get { return _paddingBottom; }
			set { _paddingBottom = value; }
		}

		/// <summary>
		/// Used instead of FixedCellHeight only when it is larger.
		/// </summary>
		private float _minimumCellHeight;
		public float MinimumCellHeight
		{
			get { return _minimumCellHeight; }
			set { _minimumCellHeight = value; }
		}

		private float _fixedCellHeight;
		public float FixedCellHeight
		{
			get { return _fixedCellHeight; }
			set { _fixedCellHeight = value; }
		}

		private HorizontalAlign _horizontalAlign;
		public HorizontalAlign HorizontalAlign
		{
			get { return _horizontalAlign; }
			set { _horizontalAlign = value; }
		}

		private VerticalAlign _verticalAlign;
		public VerticalAlign VerticalAlign
		{
			get { return _verticalAlign; }
			set { _verticalAlign = value; }
		}

		private BorderLine _borderLeft = new BorderLine();
		public BorderLine BorderLeft
		{
			get { return _borderLeft; }
			set { _borderLeft = value; }
		}

		private BorderLine _borderTop = new BorderLine();
		public BorderLine BorderTop
		{
			get { return _borderTop; }
			set { _borderTop = value; }
		}

		private BorderLine _borderRight = new BorderLine();
		public BorderLine BorderRight
		{
			get { return _borderRight; }
			set { _borderRight = value; }
		}

		private BorderLine _borderBottom = new BorderLine();
		public BorderLine BorderBottom
		{
			get { return _borderBottom; }
			set { _borderBottom = value; }
		}
	}

	/// <summary>
	/// Formatting of a whole table: the outer borders go round the table and the middle borders
	/// between its rows and columns.
	/// </summary>
	public class TableFormatting : Formatting
	{
		private int _numberOfColumns;
		public int NumberOfColumns
		{
			get { return _numberOfColumns; }
			set { _numberOfColumns = value; }
		}

		private HorizontalAlign _tableHorizontalAlign;
		public HorizontalAlign TableHorizontalAlign
		{
			get { return _tableHorizontalAlign; }
			set { _tableHorizontalAlign = value; }
		}

		private float _widthPercentage;
		public float WidthPercentage
		{
			get { return _widthPercentage; }
			set { _widthPercentage = value; }
		}

		/// <summary>
		/// Used only when larger than zero.
		/// </summary>
		private float _totalWidth;
		public float TotalWidth
		{
			get { return _totalWidth; }
			set { _totalWidth = value; }
		}

		/// <summary>
		/// One width for each column.
		/// </summary>
		private float[] _relativeWidths;
		public float[] RelativeWidths
		{
			get { return _relativeWidths; }
			set { _relativeWidths = value; }
		}

		/// <summary>
		/// Rows repeated at the top of each page.
		/// </summary>
		private int _headerRows;
		public int HeaderRows
		{
			get { return _headerRows; }
			set { _headerRows = value; }
		}

		private BorderLine _borderMiddleHorizontal = new BorderLine();
		public BorderLine BorderMiddleHorizontal
		{
			get { return _borderMiddleHorizontal; }
			set { _borderMiddleHorizontal = value; }
		}

		private BorderLine _borderMiddleVertical = new BorderLine();
		public BorderLine BorderMiddleVertical
		{
			get { return _borderMiddleVertical; }
			set { _borderMiddleVertical = value; }
		}
	}

	/// <summary>
	/// Formatting of a column: the middle horizontal border runs between its cells.
	/// </summary>
	public class ColumnFormatting : Formatting
	{
		private BorderLine _borderMiddleHorizontal = new BorderLine();
		public BorderLine BorderMiddleHorizontal
		{
			get { return _borderMiddleHorizontal; }
			set { _borderMiddleHorizontal = value; }
		}
	}

	/// <summary>
	/// Formatting of a row: the middle vertical border runs between its cells.
	/// </summary>
	public class RowFormatting : Formatting
	{
		private BorderLine _borderMiddleVertical = new BorderLine();
		public BorderLine BorderMiddleVertical
		{
			get { return _borderMiddleVertical; }
			set { _borderMiddleVertical = value; }
		}
	}

	/// <summary>
	/// Formatting of a single cell: its own four borders.
	/// </summary>
	public class CellFormatting : Formatting
	{
	}

	/// <summary>
	/// One border line of a cell.
	/// </summary>
	public class BorderLine
	{
		private bool _enabled;
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// Colour as 0xRRGGBB.
		/// </summary>
		private uint _color;
		public uint Color
		{
			get { return _color; }
			set { _color = value; }
		}

		private float _width;
		public float Width
		{
			get { return _width; }
			set { _width = value; }
		}
	}
}
