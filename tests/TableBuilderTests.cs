/*
 * These tests check how TableBuilder turns cells with table, column, row or cell formatting into a
 * PdfPTable with the right borders, spans and heights, and how AddTable renders every cell kind.
 * Most tests inspect builder.Table directly instead of writing a file. Each border kind gets its
 * own width, so a cell's four widths show which rule set each side. Widths 1 to 4 are the outer
 * left, top, right and bottom, 5 is the middle horizontal and 6 the middle vertical.
 */
using System;
using System.Linq;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Torvavo.CustomPdfGenerator;
using Xunit;

namespace CustomPdfGenerator.Tests;

public class TableBuilderTests : PdfTest
{
	/// <summary>
	/// An enabled black border whose width also marks which setting produced it.
	/// </summary>
	private static BorderLine Line(float width) => new BorderLine { Enabled = true, Color = 0x000000, Width = width };

	private static TableFormatting Table(int columns) => new TableFormatting
	{
		NumberOfColumns = columns, WidthPercentage = 100, RelativeWidths = Enumerable.Repeat(1f, columns).ToArray(),
		BorderLeft = Line(1), BorderTop = Line(2), BorderRight = Line(3), BorderBottom = Line(4),
		BorderMiddleHorizontal = Line(5), BorderMiddleVertical = Line(6)
	};

	/// <summary>
	/// Reads a cell back from the built table; a slot covered by a column span comes back null.
	/// </summary>
	private static PdfPCell Cell(TableBuilder builder, int row, int column) => builder.Table.Rows[row].GetCells()[column];

	/// <summary>
	/// Left, top, right and bottom border widths, 0 where the side is off.
	/// </summary>
	private static float[] Borders(PdfPCell cell) => new[]
	{
		cell.HasBorder(Rectangle.LEFT_BORDER) ? cell.BorderWidthLeft : 0, cell.HasBorder(Rectangle.TOP_BORDER) ? cell.BorderWidthTop : 0,
		cell.HasBorder(Rectangle.RIGHT_BORDER) ? cell.BorderWidthRight : 0, cell.HasBorder(Rectangle.BOTTOM_BORDER) ? cell.BorderWidthBottom : 0
	};

	[Fact]
	public void Job11_EveryCellKindThroughAddTable()
	{
		string image = Gif();
		TableBuilder inner = new TableBuilder(Table(1)).AddCell(new CellFormatting(), "nested");
		// Twelve column slots, made of ten single cells plus a nested table spanning two, fill
		// four rows of three.
		TableBuilder table = new TableBuilder(Table(3))
			.AddCell(Table(3), "text")
			.AddCell_UTF16(new ColumnFormatting(), Encoding.Unicode.GetBytes("utf16"))
			.AddCell(new RowFormatting(), "anchor", "spot")
			.AddCell_UTF16(new CellFormatting(), Encoding.Unicode.GetBytes("byteAnchor"), Encoding.Unicode.GetBytes("spot2"))
			.AddCell_InternalLink(new CellFormatting(), "jump", "spot")
			.AddCell_InternalLink(new CellFormatting(), Encoding.Unicode.GetBytes("jump2"), Encoding.Unicode.GetBytes("spot2"))
			.AddCell_ExternalLink(new CellFormatting(), "web", "http://example.com/")
			.AddCell_ExternalLink_UTF16(new CellFormatting(), Encoding.Unicode.GetBytes("web2"), Encoding.Unicode.GetBytes("http://example.org/"))
			.AddCell_Image(new CellFormatting(), image, 1000)
			.AddCell_Image(new CellFormatting { FixedCellHeight = 30 }, image)
			.AddCell_Table(new CellFormatting { ColumnSpan = 2 }, inner);

		PdfReader reader = Write((pdf, doc) => pdf.AddTable(doc, table));

		string text = Text(reader, 1);
		Assert.All(new[] { "text", "utf16", "anchor", "byteAnchor", "jump", "jump2", "web", "web2", "nested" }, cell => Assert.Contains("(" + cell + ")", text));
		// There are exactly two XObject Do operators, matching the two image cells.
		Assert.Equal(2, text.Split(" Do").Length - 1);
		// Four link annotations: two internal jumps and two external URLs.
		Assert.Equal(4, reader.GetPageN(1).GetAsArray(PdfName.Annots).Size);
		// The two anchor cells register the named destinations spot and spot2.
		Assert.Equal(2, reader.GetNamedDestination().Count);
	}

	[Fact]
	public void TableFormattingOuterAndMiddleBordersByPosition()
	{
		TableBuilder builder = new TableBuilder(Table(3));
		for (int i = 0; i < 6; i++)
			builder.AddCell(Table(3), "c" + i);

		// At row 0, column 0 the cell has outer left and top, middle vertical on its right, and
		// middle horizontal below because a second row follows.
		Assert.Equal(new float[] { 1, 2, 6, 5 }, Borders(Cell(builder, 0, 0)));
		Assert.Equal(new float[] { 6, 2, 6, 5 }, Borders(Cell(builder, 0, 1)));
		// The last cell of the last row has middle left and top and outer right and bottom.
		Assert.Equal(new float[] { 6, 5, 3, 4 }, Borders(Cell(builder, 1, 2)));

		TableBuilder single = new TableBuilder(Table(1)).AddCell(Table(1), "only");
		// A lone cell is first and last in both directions, so it gets all four outer borders.
		Assert.Equal(new float[] { 1, 2, 3, 4 }, Borders(Cell(single, 0, 0)));

		TableFormatting full = Table(3), rest = Table(3);
		full.ColumnSpan = 3;
		rest.ColumnSpan = 2;
		TableBuilder spans = new TableBuilder(Table(3)).AddCell(full, "header").AddCell(Table(3), "a").AddCell(rest, "rest");
		// A span of three reaches the last column, so its right side is outer (3), while its
		// bottom stays middle (5) because a row follows.
		Assert.Equal(new float[] { 1, 2, 3, 5 }, Borders(Cell(spans, 0, 0)));
		// In row 1, index 1 holds the two-column span that starts there. It ends in the last
		// column and last row, so its right and bottom are outer.
		Assert.Equal(new float[] { 6, 5, 3, 4 }, Borders(Cell(spans, 1, 1)));
	}

	[Fact]
	public void ColumnRowAndCellFormattingBorders()
	{
		// Column rules give outer left and right on every row and pick top and bottom by row. Row
		// rules do the reverse. Cell rules set only the sides given.
		ColumnFormatting column = new ColumnFormatting { BorderLeft = Line(1), BorderTop = Line(2), BorderRight = Line(3), BorderBottom = Line(4), BorderMiddleHorizontal = Line(5) };
		RowFormatting row = new RowFormatting { BorderLeft = Line(1), BorderTop = Line(2), BorderRight = Line(3), BorderBottom = Line(4), BorderMiddleVertical = Line(6) };
		CellFormatting cell = new CellFormatting { BorderLeft = Line(7), BorderBottom = Line(8) };
		TableBuilder builder = new TableBuilder(Table(3))
			.AddCell(column, "a").AddCell(row, "b").AddCell(cell, "c")
			.AddCell(column, "d").AddCell(row, "e").AddCell(row, "f");

		Assert.Equal(new float[] { 1, 2, 3, 5 }, Borders(Cell(builder, 0, 0)));
		Assert.Equal(new float[] { 6, 2, 6, 4 }, Borders(Cell(builder, 0, 1)));
		// Cell formatting sets only its own left and bottom; the unset top and right stay off and
		// read 0.
		Assert.Equal(new float[] { 7, 0, 0, 8 }, Borders(Cell(builder, 0, 2)));
		// In the second row under column rules, the top is the middle horizontal and the bottom is
		// outer because no row follows.
		Assert.Equal(new float[] { 1, 5, 3, 4 }, Borders(Cell(builder, 1, 0)));
		// Row rules in the last column give middle vertical on the left and outer right, with
		// outer top and bottom.
		Assert.Equal(new float[] { 6, 2, 3, 4 }, Borders(Cell(builder, 1, 2)));

		RowFormatting fullRow = new RowFormatting { BorderLeft = Line(1), BorderRight = Line(3), BorderMiddleVertical = Line(6), ColumnSpan = 3 };
		RowFormatting restRow = new RowFormatting { BorderLeft = Line(1), BorderRight = Line(3), BorderMiddleVertical = Line(6), ColumnSpan = 2 };
		TableBuilder spans = new TableBuilder(Table(3)).AddCell(fullRow, "all").AddCell(row, "a").AddCell(restRow, "rest");
		// Only left and right, at indices 0 and 2, are compared. A full-width row span takes both
		// outer sides, and a span starting at column 1 takes middle left and outer right.
		Assert.Equal(new float[] { 1, 3 }, Borders(Cell(spans, 0, 0)).Where((width, side) => side % 2 == 0));
		Assert.Equal(new float[] { 6, 3 }, Borders(Cell(spans, 1, 1)).Where((width, side) => side % 2 == 0));
	}

	[Fact]
	public void PreviousRowBottomIsFoundPastSpans()
	{
		TableFormatting wide = Table(3);
		wide.ColumnSpan = 2;
		ColumnFormatting column = new ColumnFormatting { BorderBottom = Line(4), BorderMiddleHorizontal = Line(9) };
		TableBuilder builder = new TableBuilder(Table(3))
			.AddCell(new RowFormatting(), "r").AddCell(new RowFormatting(), "r").AddCell(new RowFormatting(), "r")
			.AddCell(wide, "wide").AddCell(column, "narrow").AddCell(Table(3), "next");

		// Once next opens a third row, the wide span's bottom is the table middle horizontal (5)
		// and narrow's is its column middle horizontal (9), not the outer bottom 4. The null slot
		// at index 1, covered by the span, lies between them.
		Assert.Equal(5, Borders(Cell(builder, 1, 0))[3]);
		Assert.Null(Cell(builder, 1, 1));
		Assert.Equal(9, Borders(Cell(builder, 1, 2))[3]);
	}

	[Fact]
	public void SpanWiderThanTheTableThrows()
	{
		TableBuilder builder = new TableBuilder(Table(2));

		// Spans are checked against the column count when the cell is added, so three columns
		// cannot go into a two-column table.
		Assert.Throws<InvalidOperationException>(() => builder.AddCell(new CellFormatting { ColumnSpan = 3 }, "x"));
	}

	[Fact]
	public void MinimumHeightOnlyWhenLargerThanFixedHeight()
	{
		TableBuilder builder = new TableBuilder(Table(2))
			.AddCell(new CellFormatting { MinimumCellHeight = 30, FixedCellHeight = 10 }, "min")
			.AddCell(new CellFormatting { MinimumCellHeight = 20, FixedCellHeight = 20 }, "fixed");

		// A minimum of 30 above a fixed 10 wins: the cell gets minimum height 30 and no fixed
		// height.
		Assert.Equal((30f, false), (Cell(builder, 0, 0).MinimumHeight, Cell(builder, 0, 0).HasFixedHeight()));
		// With both at 20, the fixed height is kept and the minimum stays 0, so a minimum applies
		// only when it is strictly larger.
		Assert.Equal((0f, 20f), (Cell(builder, 0, 1).MinimumHeight, Cell(builder, 0, 1).FixedHeight));
	}
}
