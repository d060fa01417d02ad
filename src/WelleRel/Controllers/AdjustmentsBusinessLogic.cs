/*
 * Builds a printable adjustment report and returns it as a memory stream. GenerateAdjustmentReport
 * loads one adjustment, with its header and detail lines, through AdjustmentsDataAccess. It then
 * drives a Reports builder strictly from top to bottom. Each AddTable call starts a new table, and
 * its column list sets the number and widths of the cells that every following AddRowContent call
 * fills, until the next AddTable. The office table of the database context supplies the certifier
 * and approver for the signature block, and GenerateReport is called last to turn the built layout
 * into the stream.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using WelleRel.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using DocumentObjectModel = MigraDocCore.DocumentObjectModel;

namespace WelleRel.Controllers
{
    /// <summary>
    /// Derives from the MVC Controller base, but the report builder is a plain public method that
    /// returns a stream rather than an action result.
    /// </summary>
    public class AdjustmentsBusinessLogic : Controller
    {
        /// <summary>
        /// Used only for the office lookup in the signature block; the adjustment itself comes
        /// through adjustmentsDA.
        /// </summary>
        private SIMSDBContext db = new SIMSDBContext();
        AdjustmentsDataAccess adjustmentsDA = new AdjustmentsDataAccess();
        /// <summary>
        /// The reference is passed straight to GetAdjustment, and the header and its FKProcessedBy
        /// user are then read without null checks, so the adjustment must exist and have a
        /// processor attached.
        /// </summary>
        public MemoryStream GenerateAdjustmentReport(string AdjustmentReference)
        {
            Reports Report = new Reports();
            AdjustmentVM adjustment = adjustmentsDA.GetAdjustment(AdjustmentReference);
            // Letter-size portrait page. Every table below has column widths that add up to 8, so
            // keep that total when adding or resizing a column to keep all tables the same width.
            Report.CreateDocument(8.5, 11, Orientation.Portrait, .25);

            // Two equal halves: the print timestamp on the left and an empty cell on the right.
            List<ContentColumn> columns = new List<ContentColumn>();
            columns.Add(new ContentColumn(4));
            columns.Add(new ContentColumn(4));
            Report.AddTable(columns);

            List<ContentCell> content = new List<ContentCell>();
            // The timestamp uses a 12-hour clock with the AM/PM marker right after the minutes.
            // ToUpper turns the month name and the marker into capitals, matching the other
            // uppercase headings.
            content.Add(new ContentCell("DATE PRINTED:\n" + DateTime.Now.ToString("dd MMMM yyyy hh:mmtt").ToUpper(), 0, 8));
            content.Add(new ContentCell("", 1, 12, false, true, alignment: ParagraphAlignment.Right, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center, bottomBorder: false));
            Report.AddRowContent(content);
            Report.AddNewLine();

            //Report Header
            Report.AddSingleColumnHeader();
            Report.AddColumnHeader(new HeaderLine { Content = "ADJUSTMENT REPORT", Bold = true, Italic = false, FontSize = 12, ParagraphAlignment = ParagraphAlignment.Center });
            Report.AddNewLine();

            //Adjustment Header
            columns = new List<ContentColumn>();
            // A narrow label column next to a wide value column: 1.25 + 6.75 = 8.
            columns.Add(new ContentColumn(1.25));
            columns.Add(new ContentColumn(6.75));

            Report.AddTable(columns);

            content = new List<ContentCell>();
            content.Add(new ContentCell("Entity Name: ", 0, 9, true));
            // The entity name is a fixed literal and is not read from the adjustment.
            content.Add(new ContentCell("NORTHWIND STATE COLLEGE", 1, 10, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Bottom, bottomBorder: true));

            Report.AddRowContent(content);

            columns = new List<ContentColumn>();
            // Two label/value pairs separated by a 0.25 spacer: 1.875 + 2 + 0.25 + 1.875 + 2 = 8.
            // The rows below fill cell index 2 with an empty string, so each row still supplies
            // one cell per column.
            columns.Add(new ContentColumn(1.875));
            columns.Add(new ContentColumn(2));
            columns.Add(new ContentColumn(.25));
            columns.Add(new ContentColumn(1.875));
            columns.Add(new ContentColumn(2));

            Report.AddTable(columns);

            content = new List<ContentCell>();
            content.Add(new ContentCell("Reference No.: ", 0, 9, true));
            // Reference No. shows Header.local, while the Transaction References row below shows
            // Header.reference; they are two separate header fields.
            content.Add(new ContentCell(adjustment.Header.local, 1, 10, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Bottom, bottomBorder: true));
            content.Add(new ContentCell("", 2, 9, false, true));
            content.Add(new ContentCell("Report Processed By: ", 3, 9, true));
            // The processor's name is first name, a space, then last name. The same user appears
            // again in upper case in the signature block.
            content.Add(new ContentCell(adjustment.Header.FKProcessedBy.firstname + " " + adjustment.Header.FKProcessedBy.lastname, 4, 9, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Bottom, bottomBorder: true));
            Report.AddRowContent(content);

            content = new List<ContentCell>();
            content.Add(new ContentCell("Transaction References: ", 0, 9, true));
            content.Add(new ContentCell(adjustment.Header.reference, 1, 10, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Bottom, bottomBorder: true));
            content.Add(new ContentCell("", 2, 9, false, true));
            content.Add(new ContentCell("Date Processed:", 3, 9, true));
            // Only the date part of created_at is printed, whereas the print timestamp at the top
            // also shows the time.
            content.Add(new ContentCell(adjustment.Header.created_at.ToString("dd MMMM yyyy"), 4, 9, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Bottom, bottomBorder: true));
            Report.AddRowContent(content);

            columns = new List<ContentColumn>();
            // A wider label column (3 of 8) because these labels are longer; reasons and details
            // each get their own row.
            columns.Add(new ContentColumn(3));
            columns.Add(new ContentColumn(5));

            Report.AddTable(columns);

            content = new List<ContentCell>();
            content.Add(new ContentCell("Reason(s) leading to this adjustment: ", 0, 9, true));
            content.Add(new ContentCell(adjustment.Header.reasonLeadingTo, 1, 10, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Bottom, bottomBorder: true));
            Report.AddRowContent(content);

            content = new List<ContentCell>();
            content.Add(new ContentCell("Other important details: ", 0, 9, true));
            content.Add(new ContentCell(adjustment.Header.details, 1, 10, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Bottom, bottomBorder: true));
            Report.AddRowContent(content);

            Report.AddNewLine();
            Report.AddNewLine();

            columns = new List<ContentColumn>();
            // Item grid columns are Stock No., Description, Quantity, Unit Cost and Total Cost,
            // with Description taking 4 of the 8. This table and the later grid tables pass true
            // to AddTable, unlike the header tables above.
            columns.Add(new ContentColumn(1));
            columns.Add(new ContentColumn(4));
            columns.Add(new ContentColumn(1));
            columns.Add(new ContentColumn(1));
            columns.Add(new ContentColumn(1));

            //Supply Header
            Report.AddTable(columns, true);
            content = new List<ContentCell>();
            content.Add(new ContentCell("Stock No.", 0, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell("Description", 1, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell("Quantity", 2, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell("Unit Cost", 3, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell("Total Cost", 4, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            // The same 0.25 is passed for the header, item, marker and blank rows, so the whole
            // grid shares one row setting.
            Report.AddRowContent(content, 0.25);

            //Supply list
            foreach (AdjustmentDetails adjustmentdetail in adjustment.Details)
            {
                content = new List<ContentCell>();
                // Adds one row per detail line, in the order adjustment.Details yields them. Stock
                // number and description come from the linked supply.
                content.Add(new ContentCell(adjustmentdetail.FKSupply.stocknumber, 0, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                content.Add(new ContentCell(adjustmentdetail.FKSupply.details, 1, 8, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                // Quantity and the two costs use the default ToString with no number format, so
                // their printed form depends on the current culture. total_cost is printed as
                // stored, not recomputed from quantity times unit cost.
                content.Add(new ContentCell(adjustmentdetail.quantity.ToString(), 2, 8, alignment: ParagraphAlignment.Right, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                content.Add(new ContentCell(adjustmentdetail.unit_cost.ToString(), 3, 8, alignment: ParagraphAlignment.Right, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                content.Add(new ContentCell(adjustmentdetail.total_cost.ToString(), 4, 8, alignment: ParagraphAlignment.Right, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                Report.AddRowContent(content, 0.25);
            }

            //Insert Nothing Follows
            columns = new List<ContentColumn>();
            // The marker row spans the full width of 8 in a one-column table. It sits between the
            // item rows and the blank padding rows.
            columns.Add(new ContentColumn(8));

            Report.AddTable(columns, true);
            content = new List<ContentCell>();
            content.Add(new ContentCell("*** NOTHING FOLLOWS ***", 0, 8, true, true, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            Report.AddRowContent(content, .25);

            columns = new List<ContentColumn>();
            // Uses the same five widths as the item grid, so the blank rows line up under it.
            columns.Add(new ContentColumn(1));
            columns.Add(new ContentColumn(4));
            columns.Add(new ContentColumn(1));
            columns.Add(new ContentColumn(1));
            columns.Add(new ContentColumn(1));

            //Insert empty lines
            Report.AddTable(columns, true);
            // Pads the grid to 15 rows of items plus blanks. With 3 detail lines, i runs from 4 to
            // 15 and adds 12 empty rows. With 15 or more detail lines the condition fails at once
            // and no blank rows are added.
            for (int i = adjustment.Details.Count + 1; i <= 15; i++)
            {
                content = new List<ContentCell>();
                content.Add(new ContentCell(string.Empty, 0, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                content.Add(new ContentCell(string.Empty, 1, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                content.Add(new ContentCell(string.Empty, 2, 8, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                content.Add(new ContentCell(string.Empty, 3, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                content.Add(new ContentCell(string.Empty, 4, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
                Report.AddRowContent(content, 0.25);
            }

            columns = new List<ContentColumn>();
            // Signature block: a label column of width 1, then columns of 2, 2.5 and 2.5 for
            // processor, certifier and approver (1 + 2 + 2.5 + 2.5 = 8).
            columns.Add(new ContentColumn(1));
            columns.Add(new ContentColumn(2));
            columns.Add(new ContentColumn(2.5));
            columns.Add(new ContentColumn(2.5));

            Report.AddTable(columns, true);
            content = new List<ContentCell>();
            content.Add(new ContentCell(string.Empty, 0, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell("Processed By:".ToUpper(), 1, 7, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell("Certified By:".ToUpper(), 2, 7, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell("Approved By:".ToUpper(), 3, 7, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            Report.AddRowContent(content, .2);

            content = new List<ContentCell>();
            content.Add(new ContentCell("Signature:", 0, 8, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Bottom));
            content.Add(new ContentCell(string.Empty, 1, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell(string.Empty, 2, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell(string.Empty, 3, 8, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            // The row height of 0.5 is twice that of the other rows, leaving room for handwritten
            // signatures.
            Report.AddRowContent(content, .5);

            // Finds the office whose code equals the processor's Office value. FirstOrDefault
            // returns null when none matches, and every later use of ProcessorOffice tests for
            // null and passes a null cell text instead.
            Offices ProcessorOffice = db.Offices.Where(d => d.code == adjustment.Header.FKProcessedBy.Office).FirstOrDefault();
            content = new List<ContentCell>();
            content.Add(new ContentCell("Name:", 0, 8, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell((adjustment.Header.FKProcessedBy.firstname + " " + adjustment.Header.FKProcessedBy.lastname).ToUpper(), 1, 8, true, false, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            // The certifier is the head of the matched office; the approver in the next cell is
            // the head of the office reached through its FKOffice.
            content.Add(new ContentCell(ProcessorOffice == null ? null : ProcessorOffice.head.ToUpper(), 2, 8, bold: true, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell(ProcessorOffice == null ? null : ProcessorOffice.FKOffice.head.ToUpper(), 3, 8, bold: true, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            Report.AddRowContent(content, .25);

            content = new List<ContentCell>();
            content.Add(new ContentCell("Designation:", 0, 8, false, true, alignment: ParagraphAlignment.Left, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            // Because the null test is in parentheses, a missing office still prints the position
            // followed by ", " and nothing after it; for example, a position of Clerk gives
            // "Clerk, ".
            content.Add(new ContentCell(adjustment.Header.FKProcessedBy.position + ", " + (ProcessorOffice == null ? null : ProcessorOffice.code), 1, 8, underline: true, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            // Here the null test covers the whole concatenation, so a missing office leaves the
            // cell null instead of printing a trailing comma.
            content.Add(new ContentCell(ProcessorOffice == null ? null : ProcessorOffice.head_title + ", " + ProcessorOffice.code, 2, 8, underline: true, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            content.Add(new ContentCell(ProcessorOffice == null ? null : ProcessorOffice.FKOffice.head_title, 3, 8, underline: true, alignment: ParagraphAlignment.Center, verticalAlignment: DocumentObjectModel.Tables.VerticalAlignment.Center));
            Report.AddRowContent(content, .25);

            // Called after every row has been added; the layout built above becomes the returned
            // stream.
            return Report.GenerateReport();
        }
    }
}
