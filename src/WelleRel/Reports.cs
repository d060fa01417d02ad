/*
 * Builds PDF reports with MigraDoc as a series of tables. ContentColumn, ContentCell and
 * HeaderLine describe column widths, the text and formatting of one cell, and one header row.
 * Reports holds one document and tracks the current section and table. CreateDocument must run
 * first, then AddTable or AddSingleColumnHeader, because every row method writes into the most
 * recent table. GenerateReport renders the whole document into a rewound MemoryStream of PDF
 * bytes. Widths, heights, paddings and margins are given in inches; border widths are in points.
 */
using System.Collections.Generic;
using System.IO;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;

namespace WelleRel
{
    /// <summary>
    /// Width is in inches and is converted when AddTable creates the column.
    /// </summary>
    public class ContentColumn
    {
        public double Width { get; set; }

        public ContentColumn(double width)
        {
            Width = width;
        }
    }

    /// <summary>
    /// Index is the zero-based column the cell fills, and cells left out of a row stay empty. A
    /// null padding or font colour leaves the existing setting unchanged.
    /// </summary>
    public class ContentCell
    {
        public string Content { get; set; }
        public int Index { get; set; }
        public double FontSize { get; set; }
        public bool Bold { get; set; }
        public bool Underline { get; set; }
        public ParagraphAlignment Alignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public double? PaddingLeft { get; set; }
        public double? PaddingRight { get; set; }
        public bool BottomBorder { get; set; }
        public Color? FontColor { get; set; }
        public bool RightBorder { get; set; }
        public bool TopBorder { get; set; }
        public bool LeftBorder { get; set; }

        public ContentCell(string content, int index, double fontSize, bool bold = false, bool underline = false,
            ParagraphAlignment alignment = ParagraphAlignment.Left, VerticalAlignment verticalAlignment = VerticalAlignment.Top,
            double? paddingLeft = null, double? paddingRight = null, bool bottomBorder = false, Color? fontColor = null,
            bool rightBorder = false, bool topBorder = false, bool leftBorder = false)
        {
            Content = content;
            Index = index;
            FontSize = fontSize;
            Bold = bold;
            Underline = underline;
            Alignment = alignment;
            VerticalAlignment = verticalAlignment;
            PaddingLeft = paddingLeft;
            PaddingRight = paddingRight;
            BottomBorder = bottomBorder;
            FontColor = fontColor;
            RightBorder = rightBorder;
            TopBorder = topBorder;
            LeftBorder = leftBorder;
        }
    }

    public class HeaderLine
    {
        public string Content { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public double FontSize { get; set; }
        public ParagraphAlignment ParagraphAlignment { get; set; }
    }

    public class Reports
    {
        /// <summary>
        /// Each Reports instance holds one document. Every CreateDocument call appends a section to
        /// it rather than starting a new document.
        /// </summary>
        private Document document = new Document();

        public Reports()
        {
            // Every paragraph inherits this font through the Normal style unless its own format
            // overrides it.
            document.Styles[StyleNames.Normal].Font.Name = "DejaVu Serif";
        }
        private Section section;
        private Table table;
        /// <summary>
        /// Page width minus both margins, in inches, which is zero until CreateDocument runs.
        /// Example: an 8.5-inch page with a 0.5-inch margin gives 7.5.
        /// </summary>
        private double contentWidth;

        public string ReportFilename { get; set; }

        /// <summary>
        /// One margin applies to all four sides. The new section becomes the target of every later
        /// table and blank line.
        /// </summary>
        public void CreateDocument(double pageWidth, double pageHeight, Orientation orientation, double margin)
        {
            section = document.AddSection();
            section.PageSetup.PageWidth = Unit.FromInch(pageWidth);
            section.PageSetup.PageHeight = Unit.FromInch(pageHeight);
            section.PageSetup.Orientation = orientation;
            section.PageSetup.TopMargin = Unit.FromInch(margin);
            section.PageSetup.BottomMargin = Unit.FromInch(margin);
            section.PageSetup.LeftMargin = Unit.FromInch(margin);
            section.PageSetup.RightMargin = Unit.FromInch(margin);
            contentWidth = pageWidth - 2 * margin;
        }

        /// <summary>
        /// Replaces the current table, so rows added from now on go to this one. Bordered tables
        /// draw 0.5-point lines around every cell; otherwise lines come only from each
        /// ContentCell's border flags.
        /// </summary>
        public void AddTable(List<ContentColumn> columns, bool bordered = false)
        {
            table = section.AddTable();
            if (bordered)
            {
                table.Borders.Width = 0.5;
            }
            foreach (ContentColumn column in columns)
            {
                table.AddColumn(Unit.FromInch(column.Width));
            }
        }

        /// <summary>
        /// A positive height is a minimum under the AtLeast rule, so taller text still grows the
        /// row. Zero or a negative value leaves the height automatic.
        /// </summary>
        public void AddRowContent(List<ContentCell> cells, double heightToSet = 0)
        {
            Row row = table.AddRow();
            if (heightToSet > 0)
            {
                row.Height = Unit.FromInch(heightToSet);
                row.HeightRule = RowHeightRule.AtLeast;
            }
            foreach (ContentCell content in cells)
            {
                // Index must be below the table's column count. Two cells with the same Index both
                // add paragraphs to that one cell, stacking their texts.
                Cell cell = row.Cells[content.Index];
                // A null text still produces an empty paragraph, which carries the font size and
                // alignment.
                Paragraph paragraph = cell.AddParagraph(content.Content ?? string.Empty);
                paragraph.Format.Font.Size = content.FontSize;
                paragraph.Format.Font.Bold = content.Bold;
                paragraph.Format.Font.Underline = content.Underline ? Underline.Single : Underline.None;
                paragraph.Format.Alignment = content.Alignment;
                if (content.FontColor.HasValue)
                {
                    paragraph.Format.Font.Color = content.FontColor.Value;
                }
                cell.VerticalAlignment = content.VerticalAlignment;
                if (content.PaddingLeft.HasValue)
                {
                    // Padding is set on the whole column, not the cell, so it affects every row of
                    // that column, including rows added earlier. The last value given wins.
                    cell.Column.LeftPadding = Unit.FromInch(content.PaddingLeft.Value);
                }
                if (content.PaddingRight.HasValue)
                {
                    cell.Column.RightPadding = Unit.FromInch(content.PaddingRight.Value);
                }
                // Each flag draws a 0.5-point line on that side of this cell only.
                if (content.TopBorder) cell.Borders.Top.Width = 0.5;
                if (content.BottomBorder) cell.Borders.Bottom.Width = 0.5;
                if (content.LeftBorder) cell.Borders.Left.Width = 0.5;
                if (content.RightBorder) cell.Borders.Right.Width = 0.5;
            }
        }

        public void AddNewLine()
        {
            // Adds an empty paragraph to the section, which leaves a line of space between the
            // previous table and whatever follows.
            section.AddParagraph();
        }

        public void AddSingleColumnHeader()
        {
            // The single column spans exactly the printable width from contentWidth, so
            // CreateDocument must run before this.
            AddTable(new List<ContentColumn> { new ContentColumn(contentWidth) });
        }

        /// <summary>
        /// Writes only into the first cell of a new row in the current table. If that table has
        /// more columns, the rest of the row stays empty.
        /// </summary>
        public void AddColumnHeader(HeaderLine header)
        {
            Paragraph paragraph = table.AddRow().Cells[0].AddParagraph(header.Content ?? string.Empty);
            paragraph.Format.Font.Size = header.FontSize;
            paragraph.Format.Font.Bold = header.Bold;
            paragraph.Format.Font.Italic = header.Italic;
            paragraph.Format.Alignment = header.ParagraphAlignment;
        }

        public MemoryStream GenerateReport()
        {
            // The title metadata stays unset while ReportFilename is null.
            document.Info.Title = ReportFilename;
            // True asks the renderer to encode text as Unicode.
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
            renderer.Document = document;
            renderer.RenderDocument();
            MemoryStream stream = new MemoryStream();
            // False keeps the stream open so it can be rewound and returned.
            renderer.PdfDocument.Save(stream, false);
            // Without rewinding, a reader would start at the end and see no bytes.
            stream.Position = 0;
            return stream;
        }
    }
}
