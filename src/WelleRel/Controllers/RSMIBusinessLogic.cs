/*
 * Turns the released RIS rows for one month and year into a paged report and returns it as a
 * MemoryStream. GenerateRSMI fetches the rows once through RSMIDataAccess and then lays out two
 * sections on one Reports object. The first is a detail section with 15 rows per page. The second
 * is a recapitulation section that merges rows sharing stock number, item, unit and unit cost.
 * Each page of both sections calls CreateDocument first, then repeats the same header block,
 * entity table and signature block. Each AddTable call is followed by the AddRowContent calls
 * whose cell column indexes match that table's column count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using WelleRel.Models;

namespace WelleRel.Controllers
{
    /// <summary>
    /// GenerateRSMI is the only member with logic. All of its state is local, apart from the
    /// data-access field it reads from.
    /// </summary>
    public class RSMIBusinessLogic : Controller
    {
        private SIMSDBContext db = new SIMSDBContext();

        /// <summary>
        /// Created with each instance of this class. GenerateRSMI uses it only for the single
        /// GetReleasedRIS call, so both report sections are built from the same fetched rows.
        /// </summary>
        private RSMIDataAccess rsmiDA = new RSMIDataAccess();

        /// <summary>
        /// Month is used twice: it is passed to the data-access query, and it is copied as text
        /// into the report file name. Year is used the same way. Nothing here checks or parses
        /// either value, so any month spelling that GetReleasedRIS accepts also appears unchanged
        /// in the file name.
        /// </summary>
        public MemoryStream GenerateRSMI(string Month, int Year)
        {

            // One Reports instance collects every page of both sections. The stream returned at
            // the end therefore holds the detail pages followed by the recapitulation pages.
            Reports rept = new Reports();

            // data is read for each detail page and read again for the recapitulation grouping, so
            // it must support repeated enumeration. Count is read as a property, which means it is
            // a materialized collection and not a deferred query.
            var data = rsmiDA.GetReleasedRIS(Month, Year);
            int records = data.Count;

            // Produces "RSMI-" plus the month text, a comma and a space, and then the year.
            // Whatever text Month holds goes into the file name unchanged.
            rept.ReportFilename = "RSMI-" + Month + ", " + Year;
            // This page size controls both how many detail rows appear per page and the slice
            // arithmetic below. Changing it keeps the paging consistent, because count starts at
            // this same value.
            int recordPerPage = 15;
            // Ceiling division with a floor of one page. For example, 31 records give (31 + 14) /
            // 15 = 3 pages, and 30 records give 44 / 15 = 2. Zero records give 14 / 15 = 0, which
            // Math.Max raises to 1, so an empty month still produces one page with headers, an
            // empty table and signatures.
            int pages = Math.Max(1, (records + recordPerPage - 1) / recordPerPage);
            // count is one past the last record index of the current page. Starting at 15 means
            // page 1 covers records 0 to 14, and adding 15 after each page moves the window
            // forward.
            int count = recordPerPage;

            // Pages are numbered from 1 so the "Page i of pages" text can use i directly.
            for (int i = 1; i <= pages; i++)
            {
                // CreateDocument is called at the top of every page, before any table of that
                // page. All tables and rows added after it belong to that page.
                rept.CreateDocument(8.5, 13, Orientation.Portrait, 0.25);

                // The two 4.00 columns add up to 8.00. Every table in this method sums to 8.00 so
                // that their edges line up down the page.
                List<ContentColumn> conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(4.00));
                conCol_HEAD.Add(new ContentColumn(4.00));
                rept.AddTable(conCol_HEAD, false);

                List<ContentCell> conCell_HEAD = new List<ContentCell>();
                // DateTime.Now is read again on every page, with a 12-hour clock and an AM/PM
                // marker. ToUpper also upper-cases the month name. Pages built a minute apart can
                // therefore show different printed times.
                conCell_HEAD.Add(new ContentCell("DATE PRINTED:\n" + DateTime.Now.ToString("dd MMMM yyyy hh:mmtt").ToUpper(), 0, 8));
                conCell_HEAD.Add(new ContentCell("Appendix 64", 1, 12, false, true, ParagraphAlignment.Right));
                rept.AddRowContent(conCell_HEAD, 0);
                conCell_HEAD = new List<ContentCell>();
                // pages is fixed before the loop, so every page shows the same total.
                conCell_HEAD.Add(new ContentCell("Page " + i + " of " + pages, 0, 8));
                conCell_HEAD.Add(new ContentCell("", 1, 12, false, true, ParagraphAlignment.Right));
                rept.AddRowContent(conCell_HEAD, 0);

                // The title line sits between two AddNewLine calls, which separates it from the
                // page-number table above and the entity table below.
                rept.AddNewLine();
                rept.AddSingleColumnHeader();
                rept.AddColumnHeader(new HeaderLine() { Content = "REPORT OF SUPPLIES AND MATERIALS ISSUED ", Bold = true, Italic = false, FontSize = 12, ParagraphAlignment = ParagraphAlignment.Center });
                rept.AddNewLine();

                // Widths 1.25 + 3.75 + 0.25 + 1.25 + 1.50 = 8.00. The 0.25 column is an empty gap
                // that separates the left label/value pair from the right one.
                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(1.25));
                conCol_HEAD.Add(new ContentColumn(3.75));
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(1.25));
                conCol_HEAD.Add(new ContentColumn(1.50));
                rept.AddTable(conCol_HEAD, false);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("Entity Name: ", 0, 9, true));
                // The value cells in columns 1 and 4 pass extra trailing arguments that the label
                // cells do not pass. The value cells in the row below are built the same way.
                conCell_HEAD.Add(new ContentCell("RIVERBEND STATE COLLEGE", 1, 10, false, true, ParagraphAlignment.Left, VerticalAlignment.Bottom, 0, 0, true));
                conCell_HEAD.Add(new ContentCell("", 2, 9, false, true));
                conCell_HEAD.Add(new ContentCell("Serial No.: ", 3, 9, true));
                // The Serial No. value is deliberately an empty string, so the cell is printed
                // blank.
                conCell_HEAD.Add(new ContentCell("", 4, 9, false, true, ParagraphAlignment.Left, VerticalAlignment.Bottom, 0, 0, true));
                rept.AddRowContent(conCell_HEAD, 0.15);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("Fund Cluster: ", 0, 9, true));
                conCell_HEAD.Add(new ContentCell("", 1, 10, false, true, ParagraphAlignment.Left, VerticalAlignment.Bottom, 0, 0, true));
                conCell_HEAD.Add(new ContentCell("", 2, 9, false, true));
                conCell_HEAD.Add(new ContentCell("Date: ", 3, 9, true));
                // This Date value uses the same now-based clock as the printed stamp, but without
                // the time part.
                conCell_HEAD.Add(new ContentCell(DateTime.Now.ToString("dd MMMM yyyy"), 4, 9, false, true, ParagraphAlignment.Left, VerticalAlignment.Bottom, 0, 0, true));
                rept.AddRowContent(conCell_HEAD, 0.15);

                // A single full-width 8.00 table holding one small "\n" row. It only adds vertical
                // space before the division table.
                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(8.00));
                rept.AddTable(conCol_HEAD, false);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 5));
                rept.AddRowContent(conCell_HEAD, 0.0);

                // The 6.00 column matches the first six columns of the detail table below: 1.00 +
                // 1.00 + 0.75 + 1.75 + 0.75 + 0.75 = 6.00. The 2.00 column matches the last two:
                // 1.00 + 1.00. Each division heading therefore sits above the columns it names.
                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(6.00));
                conCol_HEAD.Add(new ContentColumn(2.00));
                rept.AddTable(conCol_HEAD, true);

                conCell_HEAD = new List<ContentCell>();
                // Changing any detail column width without also changing these two widths moves
                // the division boundary away from the column between "Quantity Issued" and "Unit
                // Cost".
                conCell_HEAD.Add(new ContentCell("To be filled up by the Supply and/or Property Division/Unit", 0, 7, false, true, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("To be filled up by the Accounting Division/Unit", 1, 7, false, true, ParagraphAlignment.Center, VerticalAlignment.Center));
                rept.AddRowContent(conCell_HEAD, 0);

                //TABLE------------------------
                conCol_HEAD = new List<ContentColumn>();
                // Eight columns that add up to 8.00. Their order has to match the column indexes 0
                // to 7 used in the header row and in each data row below.
                conCol_HEAD.Add(new ContentColumn(1.00));
                conCol_HEAD.Add(new ContentColumn(1.00));
                conCol_HEAD.Add(new ContentColumn(0.75));
                conCol_HEAD.Add(new ContentColumn(1.75));
                conCol_HEAD.Add(new ContentColumn(0.75));
                conCol_HEAD.Add(new ContentColumn(0.75));
                conCol_HEAD.Add(new ContentColumn(1.00));
                conCol_HEAD.Add(new ContentColumn(1.00));
                rept.AddTable(conCol_HEAD, true);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("RIS No.", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Responsibility\nCenter Code", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Stock No.", 2, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Item", 3, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Unit", 4, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Quantity\nIssued", 5, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Unit Cost", 6, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Amount", 7, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                rept.AddRowContent(conCell_HEAD, 0.5);

                // Picks this page's slice. On page 1, count is 15 and Take(15) gives records 0 to
                // 14. On page 2, count is 30, so Skip(15).Take(15) gives records 15 to 29. On the
                // last page of 31 records, count is 45, so Skip(30).Take(15) returns just record
                // 30, because Take stops at the end.
                var datalist = (count == recordPerPage) ? data.Take(recordPerPage) : (data.Skip(count - recordPerPage).Take(recordPerPage)).ToList();

                // Each record adds exactly one table row. A page therefore has at most 15 data
                // rows, and the last page has fewer when records is not a multiple of 15.
                foreach (var result in datalist)
                {
                    conCell_HEAD = new List<ContentCell>();
                    conCell_HEAD.Add(new ContentCell(result.RISNo, 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.ResponsibilityCenter, 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.StockNo, 2, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.Item, 3, 8, false, false, ParagraphAlignment.Left, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.Unit, 4, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                    // The three numeric fields are converted with ToString() and no format string,
                    // so the current culture's default number formatting applies and no fixed
                    // number of decimals is forced. They are right-aligned so the digits line up.
                    conCell_HEAD.Add(new ContentCell(result.QtyIssued.ToString(), 5, 8, false, false, ParagraphAlignment.Right, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.UnitCost.ToString(), 6, 8, false, false, ParagraphAlignment.Right, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.Amount.ToString(), 7, 8, false, false, ParagraphAlignment.Right, VerticalAlignment.Center));
                    rept.AddRowContent(conCell_HEAD, 0.5);
                }

                // The certification and "Posted by:" table is 4.50 + 3.50 = 8.00 wide. The 4.50
                // column is wider than the 4.00 used in the recapitulation section's matching
                // table, so the two sections' signature blocks are not identical.
                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(4.50));
                conCol_HEAD.Add(new ContentColumn(3.50));
                rept.AddTable(conCol_HEAD, false);

                conCell_HEAD = new List<ContentCell>();
                // Blank "\n" cells give the signature area its height. The trailing true/false
                // arguments vary from cell to cell and from row to row, so copying a row without
                // its exact argument pattern changes how the block is drawn.
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, true, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, true, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("I hereby certify to the correctness of the above information.", 0, 8, false, false, ParagraphAlignment.Left, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, true, true));
                conCell_HEAD.Add(new ContentCell("Posted by:", 1, 8, false, false, ParagraphAlignment.Left, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, true, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                // Eight columns: 0.25 + 4.00 + 0.25 + 0.25 + 2.00 + 0.25 + 0.75 + 0.25 = 8.00. The
                // narrow 0.25 columns act as spacers around the two signature columns (indexes 1
                // and 4) and the date column (index 6).
                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(4.00));
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(2.00));
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(0.75));
                conCol_HEAD.Add(new ContentColumn(0.25));
                rept.AddTable(conCol_HEAD, false);

                conCell_HEAD = new List<ContentCell>();
                // In this row, only the cells in columns 1, 4 and 6 pass true as the argument
                // after the two zeros. Those are the same columns that hold the signature and date
                // captions in the next row.
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), false, false, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 2, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 3, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 4, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 5, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 6, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 7, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), false, false, true));
                // The caption cells in this row use the short ContentCell overload without the
                // trailing arguments, unlike the spacer cells around them.
                conCell_HEAD.Add(new ContentCell("Signature over Printed Name of Supply and/or Property Custodian", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("\n", 2, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 3, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Signature over Printed Name of Designated Accounting Staff", 4, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("\n", 5, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Date", 6, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("\n", 7, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                // In this closing row, every cell passes true in the position after the two zeros.
                // Column 0 and column 7 also keep the distinct flag patterns they had in the rows
                // above.
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 2, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), true, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 3, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 4, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 5, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 6, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 7, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                // Moves the slice window forward by one page, so the next Skip call passes over
                // everything already printed.
                count += recordPerPage;
            }


            // Merges detail rows that share stock number, item, unit and unit cost, adding up
            // their quantities and amounts. For example, two rows for the same stock with
            // quantities 3 and 5 and amounts 30 and 50 become one row with quantity 8 and amount
            // 80. The same stock number at a different unit cost stays a separate row. The groups
            // are sorted by StockNo, and because GroupBy and OrderBy on an in-memory collection
            // keep source order, groups with equal stock numbers stay in the order they first
            // appeared.
            var grid = data.GroupBy(d => new { d.StockNo, d.Item, d.Unit, d.UnitCost })
                .Select(d => new { StockNo = d.Key.StockNo, Quantity = d.Sum(x => x.QtyIssued), Item = d.Key.Item, Unit = d.Key.Unit, UnitCost = d.Key.UnitCost, Amount = d.Sum(x => x.Amount) }).OrderBy(d => d.StockNo).ToList();

            // records is reused for the recapitulation section. From here on it counts groups, not
            // the original rows, so the page total below is usually smaller.
            records = grid.Count;

            recordPerPage = 15;
            // Same ceiling division as the detail section, applied to the group count. For
            // example, 16 groups give (16 + 14) / 15 = 2 pages, and zero groups still give one
            // page.
            pages = Math.Max(1, (records + recordPerPage - 1) / recordPerPage);
            // count has to be reset to the page size here. If it kept its value from the end of
            // the detail loop, the first recapitulation page would skip groups.
            count = recordPerPage;
            // Page numbering restarts at 1 for this section, so its pages read "Page 1 of n" even
            // though detail pages come before them in the same output.
            for (int i = 1; i <= pages; i++)
            {
                rept.CreateDocument(8.5, 13, Orientation.Portrait, 0.25);

                List<ContentColumn> conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(4.00));
                conCol_HEAD.Add(new ContentColumn(4.00));
                rept.AddTable(conCol_HEAD, false);

                List<ContentCell> conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("DATE PRINTED:\n" + DateTime.Now.ToString("dd MMMM yyyy hh:mmtt").ToUpper(), 0, 8));
                conCell_HEAD.Add(new ContentCell("Appendix 64", 1, 12, false, true, ParagraphAlignment.Right));
                rept.AddRowContent(conCell_HEAD, 0);
                conCell_HEAD = new List<ContentCell>();
                // Here pages is the recapitulation page count, not the combined total across both
                // sections.
                conCell_HEAD.Add(new ContentCell("Page " + i + " of " + pages, 0, 8));
                conCell_HEAD.Add(new ContentCell("", 1, 12, false, true, ParagraphAlignment.Right));
                rept.AddRowContent(conCell_HEAD, 0);

                rept.AddNewLine();
                rept.AddSingleColumnHeader();
                rept.AddColumnHeader(new HeaderLine() { Content = "REPORT OF SUPPLIES AND MATERIALS ISSUED ", Bold = true, Italic = false, FontSize = 12, ParagraphAlignment = ParagraphAlignment.Center });
                rept.AddNewLine();

                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(1.25));
                conCol_HEAD.Add(new ContentColumn(3.75));
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(1.25));
                conCol_HEAD.Add(new ContentColumn(1.50));
                rept.AddTable(conCol_HEAD, false);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("Entity Name: ", 0, 9, true));
                conCell_HEAD.Add(new ContentCell("RIVERBEND STATE COLLEGE", 1, 10, false, true, ParagraphAlignment.Left, VerticalAlignment.Bottom, 0, 0, true));
                conCell_HEAD.Add(new ContentCell("", 2, 9, false, true));
                conCell_HEAD.Add(new ContentCell("Serial No.: ", 3, 9, true));
                conCell_HEAD.Add(new ContentCell("", 4, 9, false, true, ParagraphAlignment.Left, VerticalAlignment.Bottom, 0, 0, true));
                rept.AddRowContent(conCell_HEAD, 0.15);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("Fund Cluster: ", 0, 9, true));
                conCell_HEAD.Add(new ContentCell("", 1, 10, false, true, ParagraphAlignment.Left, VerticalAlignment.Bottom, 0, 0, true));
                conCell_HEAD.Add(new ContentCell("", 2, 9, false, true));
                conCell_HEAD.Add(new ContentCell("Date: ", 3, 9, true));
                conCell_HEAD.Add(new ContentCell(DateTime.Now.ToString("dd MMMM yyyy"), 4, 9, false, true, ParagraphAlignment.Left, VerticalAlignment.Bottom, 0, 0, true));
                rept.AddRowContent(conCell_HEAD, 0.15);

                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(8.00));
                rept.AddTable(conCol_HEAD, false);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 5));
                rept.AddRowContent(conCell_HEAD, 0.0);

                // A single full-width column that holds only the "RECAPITULATION:" label. It takes
                // the place of the two-column division table used in the detail section.
                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(8.00));
                rept.AddTable(conCol_HEAD, true);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("RECAPITULATION:", 0, 10, true, false, ParagraphAlignment.Left, VerticalAlignment.Center));
                rept.AddRowContent(conCell_HEAD, 0);

                //TABLE------------------------
                conCol_HEAD = new List<ContentColumn>();
                // Seven columns: 1.00 + 1.00 + 2.00 + 1.00 + 1.00 + 1.00 + 1.00 = 8.00. The column
                // order differs from the detail table, with Quantity placed second, so the indexes
                // in the data row follow this order.
                conCol_HEAD.Add(new ContentColumn(1.00));
                conCol_HEAD.Add(new ContentColumn(1.00));
                conCol_HEAD.Add(new ContentColumn(2.00));
                conCol_HEAD.Add(new ContentColumn(1.00));
                conCol_HEAD.Add(new ContentColumn(1.00));
                conCol_HEAD.Add(new ContentColumn(1.00));
                conCol_HEAD.Add(new ContentColumn(1.00));
                rept.AddTable(conCol_HEAD, true);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("Stock No.", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Quantity", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Item", 2, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Unit", 3, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Unit Cost", 4, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Total Cost", 5, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("UACS Code", 6, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                rept.AddRowContent(conCell_HEAD, 0.5);



                // Same slicing rule as the detail section, but applied to the grouped list. Page 1
                // takes groups 0 to 14, and page 2 skips 15 groups.
                var datalist = (count == recordPerPage) ? grid.Take(recordPerPage) : (grid.Skip(count - recordPerPage).Take(recordPerPage)).ToList();

                foreach (var result in datalist)
                {
                    conCell_HEAD = new List<ContentCell>();
                    conCell_HEAD.Add(new ContentCell(result.StockNo, 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                    // Quantity and Amount are the per-group sums from the grouping step. UnitCost
                    // is the shared key value, not a sum.
                    conCell_HEAD.Add(new ContentCell(result.Quantity.ToString(), 1, 8, false, false, ParagraphAlignment.Right, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.Item, 2, 8, false, false, ParagraphAlignment.Left, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.Unit, 3, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.UnitCost.ToString(), 4, 8, false, false, ParagraphAlignment.Right, VerticalAlignment.Center));
                    conCell_HEAD.Add(new ContentCell(result.Amount.ToString(), 5, 8, false, false, ParagraphAlignment.Right, VerticalAlignment.Center));
                    // The UACS Code column is always written as an empty string, so it prints
                    // blank for every group.
                    conCell_HEAD.Add(new ContentCell("", 6, 8, false, false, ParagraphAlignment.Right, VerticalAlignment.Center));
                    rept.AddRowContent(conCell_HEAD, 0.5);
                }

                // Here the certification table is split evenly at 4.00 + 4.00 = 8.00, unlike the
                // 4.50 / 3.50 split in the detail section.
                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(4.00));
                conCol_HEAD.Add(new ContentColumn(4.00));
                rept.AddTable(conCol_HEAD, false);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, true, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, true, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("I hereby certify to the correctness of the above information.", 0, 8, false, false, ParagraphAlignment.Left, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, true, true));
                conCell_HEAD.Add(new ContentCell("Posted by:", 1, 8, false, false, ParagraphAlignment.Left, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, true, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                // Widths 0.25 + 3.50 + 0.25 + 0.25 + 1.75 + 0.25 + 1.50 + 0.25 = 8.00. The
                // signature and date columns differ from the detail section's 4.00, 2.00 and 0.75,
                // so the two sections' blocks do not line up.
                conCol_HEAD = new List<ContentColumn>();
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(3.50));
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(1.75));
                conCol_HEAD.Add(new ContentColumn(0.25));
                conCol_HEAD.Add(new ContentColumn(1.50));
                conCol_HEAD.Add(new ContentColumn(0.25));
                rept.AddTable(conCol_HEAD, false);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), false, false, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 2, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 3, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 4, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 5, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 6, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 7, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), false, false, true));
                conCell_HEAD.Add(new ContentCell("Signature over Printed Name of Supply and/or Property Custodian", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("\n", 2, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 3, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Signature over Printed Name of Designated Accounting Staff", 4, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("\n", 5, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("Date", 6, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center));
                conCell_HEAD.Add(new ContentCell("\n", 7, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, false, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                conCell_HEAD = new List<ContentCell>();
                conCell_HEAD.Add(new ContentCell("\n", 0, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, true));
                conCell_HEAD.Add(new ContentCell("\n", 1, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 2, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), true, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 3, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 4, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 5, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 6, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), false, false, false));
                conCell_HEAD.Add(new ContentCell("\n", 7, 8, false, false, ParagraphAlignment.Center, VerticalAlignment.Center, 0, 0, true, new Color(0, 0, 0), true, false, false));
                rept.AddRowContent(conCell_HEAD, 0);

                // Advances to the next page's group window, the same way the detail loop does.
                count += recordPerPage;
            }

            // Called only after both loops have finished, so the returned stream contains every
            // detail page followed by every recapitulation page.
            return rept.GenerateReport();
        }
    }
}
