/*
 * Builds an iTextSharp PdfPTable whose cell borders depend on which Formatting class each cell
 * carries: TableFormatting, ColumnFormatting, RowFormatting or CellFormatting. Each AddCell
 * variant wraps its content (a text phrase, a destination or link chunk, an anchor, an image or
 * another builder's table) in a PdfPCell and passes it to FormatCell. FormatCell works out the
 * cell's row and column from the column slots used so far and sets padding, height, span,
 * alignment and borders. When a cell begins a new row, FormatCell also revisits the finished row
 * and uses the Formatting list recorded alongside the cells to replace those cells' bottom
 * borders. The byte[] overloads decode UTF-16 first and then defer to the string versions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Torvavo.CustomPdfGenerator
{

    /// <summary>
    /// Builds one PdfPTable cell by cell, left to right and row by row. Each AddCell variant
    /// follows the same order: format the cell, add it to the table, record its Formatting, then
    /// advance the column count by its span.
    /// </summary>
    public class TableBuilder
    {
        // Table
        private PdfPTable _table;
        /// <summary>
        /// Exposes the table being built, for adding to a document or nesting through another
        /// builder's AddCell_Table. The same object is returned every time, because _table is never
        /// reassigned.
        /// </summary>
        public PdfPTable Table
        {
            get { return _table; }
        }

        /// <summary>
        /// Used for its NumberOfColumns, which FormatCell needs to turn the slot count into a row
        /// and column and to bound column spans. Each cell's own Formatting supplies that cell's
        /// borders.
        /// </summary>
        private TableFormatting _tableFormatting;
        /// <summary>
        /// Holds one entry per added cell, in the order added, so it runs parallel to the non-null
        /// cells in the table's rows. FormatCell indexes back into it to find the Formatting of
        /// each cell in the previous row.
        /// </summary>
        private List<Formatting> _cellFormats = new List<Formatting>();
        /// <summary>
        /// Counts column slots, not cells, so a cell spanning 3 columns adds 3. Example with 4
        /// columns: after cells with spans 1, 3 and 2 the count is 6, so the next cell lands at
        /// column 6 % 4 = 2 of row 6 / 4 = 1.
        /// </summary>
        private int _cellCount;


        /// <summary>
        /// Applies the whole-table settings once. SetWidths expects RelativeWidths to hold one
        /// entry per column, and HeaderRows is the number of leading rows that iTextSharp repeats
        /// when the table breaks across pages.
        /// </summary>
        public TableBuilder(TableFormatting tableFormatting)
        {
            _tableFormatting = tableFormatting;

            _table = new PdfPTable(tableFormatting.NumberOfColumns);

            _table.HorizontalAlignment = EnumConverters.ToElementInt(tableFormatting.TableHorizontalAlign);
            _table.WidthPercentage = tableFormatting.WidthPercentage;
            // Only a positive TotalWidth is passed on. Zero or a negative value leaves the table's
            // TotalWidth at its default.
            if (tableFormatting.TotalWidth > 0)
            {
                _table.TotalWidth = tableFormatting.TotalWidth;
            }
            _table.SetWidths(tableFormatting.RelativeWidths);
            _table.HeaderRows = tableFormatting.HeaderRows;

        }

        /// <summary>
        /// Creates a plain text cell whose Phrase carries the cell's font. FormatCell must run
        /// before _table.AddCell, because it reads _cellCount as this cell's position and may edit
        /// cells already in the table. The count is advanced only after the cell is added.
        /// </summary>
        public TableBuilder AddCell(Formatting cellFormatting, string text)
        {
            PdfPCell cell = new PdfPCell(new Phrase(text, cellFormatting.Font));
            cell = FormatCell(cell, cellFormatting);
            _table.AddCell(cell);

            _cellFormats.Add(cellFormatting);
            // Advancing by the span keeps later positions correct: a span-2 cell at column 0 of a
            // 3-column table makes the next cell column 2.
            _cellCount += cellFormatting.ColumnSpan;

            return this;
        }

        /// <summary>
        /// Decodes the bytes as little-endian UTF-16 (Encoding.Unicode), two bytes per character,
        /// then defers to the plain text overload.
        /// </summary>
        public TableBuilder AddCell_UTF16(Formatting cellFormatting, byte[] text)
        {
            this.AddCell(cellFormatting, Encoding.Unicode.GetString(text));
            return this;
        }

        /// <summary>
        /// When link is non-null, CreateTextChunk makes the text a named destination, so an
        /// AddCell_InternalLink cell with a matching linkName can jump here. With a null link the
        /// result is plain text.
        /// </summary>
        public TableBuilder AddCell(Formatting cellFormatting, string text, string link)
        {
            PdfPCell cell = new PdfPCell(new Phrase(CreateTextChunk(text, link, cellFormatting.Font)));
            cell = FormatCell(cell, cellFormatting);
            _table.AddCell(cell);

            _cellFormats.Add(cellFormatting);
            _cellCount += cellFormatting.ColumnSpan;

            return this;
        }

        /// <summary>
        /// Both arrays are decoded as little-endian UTF-16 before the string overload runs.
        /// </summary>
        public TableBuilder AddCell_UTF16(Formatting cellFormatting, byte[] text, byte[] link)
        {
            string textStr = Encoding.Unicode.GetString(text);
            string linkStr = Encoding.Unicode.GetString(link);
            return this.AddCell(cellFormatting, textStr, linkStr);
        }

        /// <summary>
        /// SetLocalGoto makes the text jump to the destination named linkName inside the same PDF,
        /// for example one created by the three-argument AddCell.
        /// </summary>
        public TableBuilder AddCell_InternalLink(Formatting cellFormatting, string text, string linkName)
        {
            PdfPCell cell = new PdfPCell(new Phrase(new Chunk(text, cellFormatting.Font).SetLocalGoto(linkName)));

            cell = FormatCell(cell, cellFormatting);
            _table.AddCell(cell);

            _cellFormats.Add(cellFormatting);
            _cellCount += cellFormatting.ColumnSpan;

            return this;
        }

        /// <summary>
        /// Works like the string version after decoding both text and name from UTF-16 bytes.
        /// </summary>
        public TableBuilder AddCell_InternalLink(Formatting cellFormatting, byte[] text, byte[] linkName)
        {
            string textStr = Encoding.Unicode.GetString(text);
            string linkStr = Encoding.Unicode.GetString(linkName);
            return this.AddCell_InternalLink(cellFormatting, textStr, linkStr);
        }

        /// <summary>
        /// Because its Reference is set, the Anchor becomes a URI link, so clicking the text opens
        /// linkURL.
        /// </summary>
        public TableBuilder AddCell_ExternalLink(Formatting cellFormatting, string text, string linkURL)
        {
            PdfPCell cell = new PdfPCell(new Anchor(text, cellFormatting.Font) { Reference = linkURL });
            cell = FormatCell(cell, cellFormatting);
            _table.AddCell(cell);

            _cellFormats.Add(cellFormatting);
            _cellCount += cellFormatting.ColumnSpan;

            return this;
        }

        /// <summary>
        /// Uses the same UTF-16 decoding as the other byte overloads, applied to both the text and
        /// the URL before delegating.
        /// </summary>
        public TableBuilder AddCell_ExternalLink_UTF16(Formatting cellFormatting, byte[] text, byte[] linkURL)
        {
            string textStr = Encoding.Unicode.GetString(text);
            string linkStr = Encoding.Unicode.GetString(linkURL);
            return this.AddCell_ExternalLink(cellFormatting, textStr, linkStr);
        }

        /// <summary>
        /// Loads the image from filePath and scales it by scalePercent: 100 keeps the natural size
        /// and 50 halves both width and height. This constructor does not pass the fit flag, so the
        /// scaled size is what gets placed.
        /// </summary>
        public TableBuilder AddCell_Image(Formatting cellFormatting, string filePath, float scalePercent)
        {
            Image image = Image.GetInstance(filePath);
            image.ScalePercent(scalePercent);
            PdfPCell cell = new PdfPCell(image);
            cell = FormatCell(cell, cellFormatting);
            _table.AddCell(cell);

            _cellFormats.Add(cellFormatting);
            _cellCount += cellFormatting.ColumnSpan;

            return this;

        }

        /// <summary>
        /// Applies no explicit scale. The true flag lets iTextSharp resize the image to the cell,
        /// so the column widths set in the constructor decide its displayed size.
        /// </summary>
        public TableBuilder AddCell_Image(Formatting cellFormatting, string filePath)
        {
            PdfPCell cell = new PdfPCell(Image.GetInstance(filePath), true); // fits the cell
            cell = FormatCell(cell, cellFormatting);
            _table.AddCell(cell);

            _cellFormats.Add(cellFormatting);
            _cellCount += cellFormatting.ColumnSpan;

            return this;
        }

        public TableBuilder AddCell_Table(Formatting cellFormatting, TableBuilder table)
        {
            PdfPCell cell = new PdfPCell(table.Table);
            cell = FormatCell(cell, cellFormatting);
            // Padding is zeroed after FormatCell because FormatCell writes all four paddings from
            // cellFormatting; setting it earlier would be overwritten.
            cell.Padding = 0; // a Table has inbuilt padding applied to each Cell
            _table.AddCell(cell);

            _cellFormats.Add(cellFormatting);
            _cellCount += cellFormatting.ColumnSpan;

            return this;
        }


        // Private methods

        private PdfPCell FormatCell(PdfPCell cell, Formatting cellFormatting)
        {

            // The position comes from the slots used before this cell. Example: with 3 columns and
            // _cellCount 7, the column is 7 % 3 = 1 and the row is 7 / 3 = 2.
            int cellColumn = _cellCount % _tableFormatting.NumberOfColumns;
            int cellRow = _cellCount / _tableFormatting.NumberOfColumns;

            cell.BackgroundColor = GetColor(cellFormatting.BackgroundColor);

            cell.PaddingLeft = cellFormatting.PaddingLeft;
            cell.PaddingTop = cellFormatting.PaddingTop;
            cell.PaddingRight = cellFormatting.PaddingRight;
            cell.PaddingBottom = cellFormatting.PaddingBottom;

            // The minimum height wins only when it is strictly larger than the fixed height.
            // Minimum 20 with fixed 0 sets MinimumHeight to 20, while minimum 20 with fixed 20, or
            // minimum 0 with fixed 15, sets FixedHeight to the fixed value.
            if (cellFormatting.MinimumCellHeight > cellFormatting.FixedCellHeight)
            {
                cell.MinimumHeight = cellFormatting.MinimumCellHeight;
            }
            else
            {
                cell.FixedHeight = cellFormatting.FixedCellHeight;
            }

            // The span is checked here, before the caller adds the cell, so an overly wide span
            // throws without the cell entering the table, its Formatting being recorded or the
            // count moving.
            if (cellFormatting.ColumnSpan > _tableFormatting.NumberOfColumns)
            {
                throw new System.InvalidOperationException("Cell ColumnSpan larger than Table NumberOfColumns");
            }
            else
            {
                cell.Colspan = cellFormatting.ColumnSpan;
            }

            cell.HorizontalAlignment = EnumConverters.ToElementInt(cellFormatting.HorizontalAlign);
            cell.VerticalAlignment = EnumConverters.ToElementInt(cellFormatting.VerticalAlign);

            // borders and Cell/Row/Column/Table border styling
            switch (cellFormatting.GetType().Name)
            {
                // Matching on the short runtime type name accepts only these four exact classes; a
                // class derived from one of them has a different Name and reaches the default
                // throw. For TableFormatting, the top is the outer border in row 0 and the middle
                // horizontal line in every other row.
                case "TableFormatting":
                    if (cellRow == 0)
                    {
                        SetBorderFormatting(cell, BorderSide.Top, cellFormatting.BorderTop);
                    }
                    else
                    {
                        SetBorderFormatting(cell, BorderSide.Top, ((TableFormatting)cellFormatting).BorderMiddleHorizontal);
                    }
                    // Every cell starts with the outer bottom border. If a later cell starts a new
                    // row, the pass at the end of FormatCell replaces it with
                    // BorderMiddleHorizontal, so only the last row keeps the outer bottom.
                    SetBorderFormatting(cell, BorderSide.Bottom, cellFormatting.BorderBottom);
                    // A cell spanning from the first to the last column, such as any cell of a
                    // single column, gets both outer side borders.
                    if (cellColumn == 0 && cell.Colspan == _tableFormatting.NumberOfColumns)
                    {
                        SetBorderFormatting(cell, BorderSide.Left, cellFormatting.BorderLeft);
                        SetBorderFormatting(cell, BorderSide.Right, cellFormatting.BorderRight);
                    }
                    else if (cellColumn == 0)
                    {
                        SetBorderFormatting(cell, BorderSide.Left, cellFormatting.BorderLeft);
                        SetBorderFormatting(cell, BorderSide.Right, ((TableFormatting)cellFormatting).BorderMiddleVertical);
                    }
                    else if (cellColumn + cell.Colspan >= _tableFormatting.NumberOfColumns)
                    {
                        // Whether a cell reaches the last column is decided by start column plus
                        // span: in a 4-column table, a cell at column 2 with span 2 gives 2 + 2 =
                        // 4, so it takes the outer right border.
                        SetBorderFormatting(cell, BorderSide.Left, ((TableFormatting)cellFormatting).BorderMiddleVertical);
                        SetBorderFormatting(cell, BorderSide.Right, cellFormatting.BorderRight);
                    }
                    else
                    {
                        // Cells between the first and last columns use the middle vertical line on
                        // both sides.
                        SetBorderFormatting(cell, BorderSide.Left, ((TableFormatting)cellFormatting).BorderMiddleVertical);
                        SetBorderFormatting(cell, BorderSide.Right, ((TableFormatting)cellFormatting).BorderMiddleVertical);
                    }
                    break;
                case "ColumnFormatting":
                    // For ColumnFormatting, the cells always take the outer left and right
                    // borders, and a middle horizontal line separates rows.
                    SetBorderFormatting(cell, BorderSide.Left, cellFormatting.BorderLeft);
                    SetBorderFormatting(cell, BorderSide.Right, cellFormatting.BorderRight);
                    if (cellRow != 0)
                    {
                        SetBorderFormatting(cell, BorderSide.Top, ((ColumnFormatting)cellFormatting).BorderMiddleHorizontal);
                        SetBorderFormatting(cell, BorderSide.Bottom, cellFormatting.BorderBottom);
                    }
                    else
                    {
                        SetBorderFormatting(cell, BorderSide.Top, cellFormatting.BorderTop);
                        SetBorderFormatting(cell, BorderSide.Bottom, cellFormatting.BorderBottom);
                        // if it is the first row the BorderMiddleHorizontal is applied as top edge of cells by FormatCell() in the next iteration
                    }
                    break;
                case "RowFormatting":
                    // For RowFormatting, the top and bottom are always the outer borders and the
                    // later pass leaves the bottom unchanged. The sides follow the same first and
                    // last column rule as TableFormatting.
                    SetBorderFormatting(cell, BorderSide.Top, cellFormatting.BorderTop);
                    SetBorderFormatting(cell, BorderSide.Bottom, cellFormatting.BorderBottom);
                    if (cellColumn == 0 && cell.Colspan == _tableFormatting.NumberOfColumns)
                    {
                        SetBorderFormatting(cell, BorderSide.Left, cellFormatting.BorderLeft);
                        SetBorderFormatting(cell, BorderSide.Right, cellFormatting.BorderRight);
                    }
                    else if (cellColumn == 0)
                    {
                        SetBorderFormatting(cell, BorderSide.Left, cellFormatting.BorderLeft);
                        SetBorderFormatting(cell, BorderSide.Right, ((RowFormatting)cellFormatting).BorderMiddleVertical);
                    }
                    else if (cellColumn + cell.Colspan >= _tableFormatting.NumberOfColumns)
                    {
                        SetBorderFormatting(cell, BorderSide.Left, ((RowFormatting)cellFormatting).BorderMiddleVertical);
                        SetBorderFormatting(cell, BorderSide.Right, cellFormatting.BorderRight);
                    }
                    else
                    {
                        SetBorderFormatting(cell, BorderSide.Left, ((RowFormatting)cellFormatting).BorderMiddleVertical);
                        SetBorderFormatting(cell, BorderSide.Right, ((RowFormatting)cellFormatting).BorderMiddleVertical);
                    }
                    break;
                case "CellFormatting":
                    // For CellFormatting, each side comes straight from the cell's own borders,
                    // whatever its position.
                    SetBorderFormatting(cell, BorderSide.Left, cellFormatting.BorderLeft);
                    SetBorderFormatting(cell, BorderSide.Top, cellFormatting.BorderTop);
                    SetBorderFormatting(cell, BorderSide.Right, cellFormatting.BorderRight);
                    SetBorderFormatting(cell, BorderSide.Bottom, cellFormatting.BorderBottom);
                    break;
                default:
                    throw new System.InvalidOperationException("Unsupported Formatting derived class");
            }

            // when a new row starts, the bottom borders of the previous row's cells must be formatted

            if (cellColumn == 0 && this._cellCount > 0) // but not on the first column of the first row
            {
                // This runs before the new cell is added, so the table's last row is the one just
                // finished. GetCells holds null in slots covered by another cell's column span,
                // which is why nulls are skipped and not counted.
                PdfPCell[] previousRowCells = _table.Rows[_table.Rows.Count - 1].GetCells();
                // The previous row's cells are the last ones added, in order, so the first of
                // them has this position in _cellFormats.
                int previousRowFormatIndex = _cellFormats.Count - previousRowCells.Count(x => x != null);
                // Example: with 9 recorded formats and a 4-column previous row holding 3 cells,
                // one of them spanning 2 columns, there is one null, so the count is 3 and the
                // index starts at 9 - 3 = 6.
                foreach (PdfPCell previousRowCell in previousRowCells)
                {
                    if (previousRowCell != null)
                    {
                        // Each finished cell's bottom is decided by its own recorded Formatting.
                        // Table and Column formats swap in their middle horizontal line, while Row
                        // and Cell formats keep what FormatCell gave them.
                        switch (this._cellFormats[previousRowFormatIndex].GetType().Name)
                        {
                            case "TableFormatting":
                                SetBorderFormatting(previousRowCell, BorderSide.Bottom, ((TableFormatting)_cellFormats[previousRowFormatIndex]).BorderMiddleHorizontal);
                                break;
                            case "ColumnFormatting":
                                SetBorderFormatting(previousRowCell, BorderSide.Bottom, ((ColumnFormatting)_cellFormats[previousRowFormatIndex]).BorderMiddleHorizontal);
                                break;
                            case "RowFormatting":
                                break; // no effect on middle Cell borders
                            case "CellFormatting":
                                break; // no effect on middle Cell borders
                            default:
                                throw new System.InvalidOperationException("Unsupported Formatting derived class");
                        }
                        // The index advances only for real cells, which keeps it aligned with
                        // _cellFormats.
                        previousRowFormatIndex++;
                    }
                }
            }

            return cell;


        }

        /// <summary>
        /// Reads the value as 0xRRGGBB and discards the top 8 bits. Example: 0x00336699 gives red
        /// 0x33 = 51, green 0x66 = 102 and blue 0x99 = 153.
        /// </summary>
        private BaseColor GetColor(uint lvColor)
        {
            byte red = (byte)((lvColor & 0x00FF0000) >> 16);
            byte green = (byte)((lvColor & 0x0000FF00) >> 8);
            byte blue = (byte)(lvColor & 0x000000FF);
            return new BaseColor(red, green, blue);
        }

        /// <summary>
        /// Applies one BorderLine to one side. An enabled line sets the side's flag, color and
        /// width. A disabled line only clears the flag, leaving any earlier color and width on the
        /// cell.
        /// </summary>
        private void SetBorderFormatting(PdfPCell cell, BorderSide borderSide, BorderLine borderLine)
        {
            switch (borderSide)
            {
                case BorderSide.Left:
                    if (borderLine.Enabled == true)
                    {
                        cell.EnableBorderSide(PdfPCell.LEFT_BORDER);
                        cell.BorderColorLeft = GetColor(borderLine.Color);
                        cell.BorderWidthLeft = borderLine.Width;
                    }
                    else
                    {
                        cell.DisableBorderSide(PdfPCell.LEFT_BORDER);
                    }
                    break;

                case BorderSide.Top:
                    if (borderLine.Enabled == true)
                    {
                        cell.EnableBorderSide(PdfPCell.TOP_BORDER);
                        cell.BorderColorTop = GetColor(borderLine.Color);
                        cell.BorderWidthTop = borderLine.Width;
                    }
                    else
                    {
                        cell.DisableBorderSide(PdfPCell.TOP_BORDER);
                    }
                    break;

                case BorderSide.Right:
                    if (borderLine.Enabled == true)
                    {
                        cell.EnableBorderSide(PdfPCell.RIGHT_BORDER);
                        cell.BorderColorRight = GetColor(borderLine.Color);
                        cell.BorderWidthRight = borderLine.Width;
                    }
                    else
                    {
                        cell.DisableBorderSide(PdfPCell.RIGHT_BORDER);
                    }
                    break;
                case BorderSide.Bottom:
                    if (borderLine.Enabled == true)
                    {
                        cell.EnableBorderSide(PdfPCell.BOTTOM_BORDER);
                        cell.BorderColorBottom = GetColor(borderLine.Color);
                        cell.BorderWidthBottom = borderLine.Width;
                    }
                    else
                    {
                        cell.DisableBorderSide(PdfPCell.BOTTOM_BORDER);
                    }
                    break;

                default:
                    // Reached only for a BorderSide value outside the four named sides, such as
                    // one cast from an integer.
                    throw new System.InvalidOperationException("Invalid BorderSide enum value");
            }
        }

        /// <summary>
        /// Returns a chunk in the given font. A non-null link names the chunk as a local
        /// destination, the kind of target that SetLocalGoto chunks point to. A null link leaves a
        /// plain chunk.
        /// </summary>
        private Chunk CreateTextChunk(string text, string link, Font font)
        {
            Chunk chunk = new Chunk(text, font);
            if (link != null)
            {
                chunk.SetLocalDestination(link);
            }

            return chunk;
        }

    }
}
