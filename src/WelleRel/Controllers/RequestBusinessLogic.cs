/*
 * Builds a Requisition and Issue Slip as a PDF for one RIS number and returns it as a
 * MemoryStream. GenerateRIS loads a RequestVM through RequestsDataAccess and then runs a page
 * loop. On each pass it lays out the same header tables through the Reports helper and prints one
 * slice of the requested supplies. The slice size and page count both come from the item count. A
 * counter, advanced by one slice at the end of each pass, picks which items the next page shows.
 * The last page, or the single page when there are exactly 15 items, gets the purpose box,
 * signature block and notes; earlier pages end with a page marker. The order of the AddTable and
 * AddRowContent calls sets the layout.
 */
using WelleRel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Http;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Net.Mail;
using System.IO;
using System.Web.Security;
using System.Security.Principal;

using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace WelleRel.Controllers
{
    /// <summary>
    /// MVC controller subclass whose GenerateRIS turns stored request data into a printable slip;
    /// each instance creates its own SIMSDBContext and RequestsDataAccess.
    /// </summary>
    public class RequestBusinessLogic : System.Web.Mvc.Controller
    {
        SIMSDBContext db = new SIMSDBContext();
        /// <summary>
        /// Source of the slip data: GenerateRIS reads everything it prints from the RequestVM that
        /// GetRIS returns.
        /// </summary>
        RequestsDataAccess requestDA = new RequestsDataAccess();
        /// <summary>
        /// Returns the PDF produced by Reports.GenerateReport after every page has been laid out.
        /// RISNo goes straight to GetRIS and the result is read without a null check, so GetRIS
        /// must return a view model with a non-null RequestedSupplies list.
        /// </summary>
        public MemoryStream GenerateRIS(string RISNo)
        {
            Reports pdf = new Reports();
            RequestVM viewmodel = requestDA.GetRIS(RISNo);

            int MultiPagingModifier;
            // The total item count drives three choices: the per-page slice size, the page count,
            // and whether the 15-item footer branch below is taken.
            int requestedItemCount = viewmodel.RequestedSupplies.Count;
            
            // Sets the report name from the view model's RISNo, as RIS- followed by the number,
            // before any page is built.
            pdf.ReportFilename = @"RIS-" + viewmodel.RISNo;
            // Slice size per page: up to 15 items share one page with the footer, while longer
            // lists are split into chunks of 25. For 10 items the slice is 15; for 40 it is 25.
            MultiPagingModifier = requestedItemCount <= 15 ? 15 : 25;

            // Page count. Up to 15 items give 1 page and 16 to 24 give 2. From 25 on, it is the
            // integer quotient count / 25 plus 1. Worked: 40 items give 40 / 25 = 1, plus 1 = 2
            // pages; 60 items give 2 + 1 = 3 pages.
            int pageNumber = (requestedItemCount <= 15 ? 1 : (requestedItemCount > 15 && requestedItemCount <= 24 ? 2 : requestedItemCount / MultiPagingModifier + 1));
            // n marks the end of the current slice in items and starts at one slice size. The
            // first pass sees n equal to the slice size and reads from the start; each pass adds
            // one slice size at the bottom of the loop.
            int n = MultiPagingModifier;
            // index runs from 1 to pageNumber inclusive and is printed in the page labels, so it
            // must stay 1-based.
            for (int index = 1; index <= pageNumber; index++)
            {
                

                //Paper Size //Margin
                pdf.CreateDocument(8.5, 11, Orientation.Portrait, 0.25);

                // Every table in this method uses column widths that add up to 8, in the same
                // units as the 8.5 by 11 paper size. A width changed in one column has to be
                // offset in another column of the same table to keep the right edges of all tables
                // lined up.
                List<ContentColumn> lstColumns = new List<ContentColumn>();

                lstColumns.Add(new ContentColumn(4));
                lstColumns.Add(new ContentColumn(4));

                pdf.AddTable(lstColumns, false);

                List<ContentCell> lstCellContents = new List<ContentCell>();

                // Print timestamp from the server clock: two-digit day, full month name,
                // four-digit year, and 12-hour time with an AM/PM marker. ToUpper turns the month
                // and marker into capitals. The second ContentCell argument is the column
                // position, counted from 0 in the order the columns were added.
                lstCellContents.Add(new ContentCell("DATE PRINTED:\n" + DateTime.Now.ToString("dd MMMM yyyy hh:mmtt").ToUpper(), 0, 8));
                // Form reference, printed at the right edge of the second 4-wide column.
                lstCellContents.Add(new ContentCell("Appendix 63", 1, 12, underline: true, alignment: ParagraphAlignment.Right, paddingRight: 0 ));

                pdf.AddRowContent(lstCellContents, 0);

                lstCellContents = new List<ContentCell>();
                // Page label for this pass, for example Page 2 of 3 when index is 2 and pageNumber
                // is 3.
                lstCellContents.Add(new ContentCell("Page " + index.ToString() + " of " + pageNumber.ToString(), 0, 8));
                // Blank underlined cell keeps the second column styled like the Appendix cell
                // above it.
                lstCellContents.Add(new ContentCell("", 1, 12, underline: true, alignment: ParagraphAlignment.Right, paddingRight: 0));

                pdf.AddRowContent(lstCellContents, 0);
                

                pdf.AddNewLine();

                pdf.AddSingleColumnHeader();
                // Form title, bold, font size 12 and centered, added right after
                // AddSingleColumnHeader with blank lines around it.
                pdf.AddColumnHeader(new HeaderLine() { Content = "REQUISITION AND ISSUE SLIP", Bold = true, Italic = false, FontSize = 12, ParagraphAlignment = ParagraphAlignment.Center });
                pdf.AddNewLine();


                /***************Entity Name, Fund Cluster***************/


                lstColumns = new List<ContentColumn>();

                // Label, value, gap, label, value: 1.25 + 3.75 + 0.25 + 1.25 + 1.5 = 8. The 0.25
                // column separates the two label/value pairs.
                lstColumns.Add(new ContentColumn(1.25));
                lstColumns.Add(new ContentColumn(3.75));
                lstColumns.Add(new ContentColumn(0.25));
                lstColumns.Add(new ContentColumn(1.25));
                lstColumns.Add(new ContentColumn(1.5));

                pdf.AddTable(lstColumns, false);

                lstCellContents = new List<ContentCell>();

                lstCellContents.Add(new ContentCell("Entity Name: ", 0, 9, bold: true));
                // The entity name is fixed text, not read from the view model; its bottom border
                // draws the fill-in line under the value.
                lstCellContents.Add(new ContentCell("NORTHRIDGE STATE COLLEGE", 1, 10, underline: true, verticalAlignment: VerticalAlignment.Bottom, bottomBorder: true));
                lstCellContents.Add(new ContentCell("", 2, 9, underline: true));
                lstCellContents.Add(new ContentCell("Fund Cluster: ", 3, 9, bold: true));
                // A null FundCluster prints as General Fund. An empty string is printed as is,
                // because only null is checked.
                lstCellContents.Add(new ContentCell(viewmodel.FundCluster == null ? "General Fund": viewmodel.FundCluster, 4, 9, underline: true, verticalAlignment: VerticalAlignment.Bottom, bottomBorder: true));

                pdf.AddRowContent(lstCellContents, 0);

                /***************Entity Name, Fund Cluster***************/

                /***************Spacer***************/
                lstColumns = new List<ContentColumn>();
                // Single full-width column, used only to insert a small blank row between the
                // entity line and the bordered block below.
                lstColumns.Add(new ContentColumn(8));

                pdf.AddTable(lstColumns, false);

                lstCellContents = new List<ContentCell>();

                // A newline as the content gives the spacer row its height.
                lstCellContents.Add(new ContentCell("\n", 0, 5));
                pdf.AddRowContent(lstCellContents, 0);



                /***************Entity Name, FundCluster, Division, Office, Responsibility Center***************/
                lstColumns = new List<ContentColumn>();

                // Two groups side by side: 0.75 + 3.75 + 0.25 = 4.75 on the left and 1.75 + 1.25 +
                // 0.25 = 3.25 on the right, total 8. In all four rows below, each group's first
                // column carries a left border and its last column a right border, outlining two
                // boxes.
                lstColumns.Add(new ContentColumn(0.75));
                lstColumns.Add(new ContentColumn(3.75));
                lstColumns.Add(new ContentColumn(0.25));
                lstColumns.Add(new ContentColumn(1.75));
                lstColumns.Add(new ContentColumn(1.25));
                lstColumns.Add(new ContentColumn(0.25));

                pdf.AddTable(lstColumns, false);

                lstCellContents = new List<ContentCell>();
                // Empty first row of the boxes: no text, only top and side borders, leaving space
                // above the Division and Office lines.
                lstCellContents.Add(new ContentCell("", 0, 5, verticalAlignment: VerticalAlignment.Bottom, topBorder: true, leftBorder: true));
                lstCellContents.Add(new ContentCell("", 1, 5, verticalAlignment: VerticalAlignment.Bottom, topBorder: true));
                lstCellContents.Add(new ContentCell("", 2, 5, verticalAlignment: VerticalAlignment.Bottom, rightBorder: true, topBorder: true));
                lstCellContents.Add(new ContentCell("", 3, 5, verticalAlignment: VerticalAlignment.Bottom, topBorder: true, leftBorder: true));
                lstCellContents.Add(new ContentCell("", 4, 5, verticalAlignment: VerticalAlignment.Bottom, topBorder: true));
                lstCellContents.Add(new ContentCell("", 5, 5, verticalAlignment: VerticalAlignment.Bottom, rightBorder: true, topBorder: true));

                pdf.AddRowContent(lstCellContents, 0);

                lstCellContents = new List<ContentCell>();
                lstCellContents.Add(new ContentCell("Division: ", 0, 10, verticalAlignment: VerticalAlignment.Bottom, leftBorder: true));
                // Division value, with its bottom border as the fill-in line. The same Division
                // string decides the expiry rule in the footer.
                lstCellContents.Add(new ContentCell(viewmodel.Division, 1, 8, verticalAlignment: VerticalAlignment.Bottom, bottomBorder: true));
                lstCellContents.Add(new ContentCell("", 2, 8, verticalAlignment: VerticalAlignment.Bottom, rightBorder: true));
                // The Responsibility Center Code label sits in the right box, with the code
                // centered on an underline.
                lstCellContents.Add(new ContentCell("Responsibility Center Code: ", 3, 8, verticalAlignment: VerticalAlignment.Bottom, leftBorder: true));
                lstCellContents.Add(new ContentCell(viewmodel.ResponsibilityCenter, 4, 8, alignment: ParagraphAlignment.Center, verticalAlignment: VerticalAlignment.Bottom, bottomBorder: true));
                lstCellContents.Add(new ContentCell("", 5, 8, verticalAlignment: VerticalAlignment.Bottom, rightBorder: true));

                pdf.AddRowContent(lstCellContents, 0);

                lstCellContents = new List<ContentCell>();
                lstCellContents.Add(new ContentCell("Office: ", 0, 10, verticalAlignment: VerticalAlignment.Bottom, leftBorder: true));
                lstCellContents.Add(new ContentCell(viewmodel.Office, 1, 8, verticalAlignment: VerticalAlignment.Bottom, bottomBorder: true));
                lstCellContents.Add(new ContentCell("", 2, 8, verticalAlignment: VerticalAlignment.Bottom, rightBorder: true));
                lstCellContents.Add(new ContentCell("RIS No.: ", 3, 10, verticalAlignment: VerticalAlignment.Bottom, leftBorder: true));
                // RIS number printed in the right box beside Office, centered on its underline.
                lstCellContents.Add(new ContentCell(viewmodel.RISNo, 4, 8, alignment: ParagraphAlignment.Center, verticalAlignment: VerticalAlignment.Bottom, bottomBorder: true));
                lstCellContents.Add(new ContentCell("", 5, 8, verticalAlignment: VerticalAlignment.Bottom, rightBorder: true));

                pdf.AddRowContent(lstCellContents, 0);

                lstCellContents = new List<ContentCell>();
                // Last row of the boxes keeps only the side borders, adding space under the Office
                // and RIS No. lines.
                lstCellContents.Add(new ContentCell("", 0, 5, verticalAlignment: VerticalAlignment.Bottom, leftBorder: true));
                lstCellContents.Add(new ContentCell("", 1, 5, verticalAlignment: VerticalAlignment.Bottom));
                lstCellContents.Add(new ContentCell("", 2, 5, verticalAlignment: VerticalAlignment.Bottom, rightBorder: true));
                lstCellContents.Add(new ContentCell("", 3, 5, verticalAlignment: VerticalAlignment.Bottom, leftBorder: true));
                lstCellContents.Add(new ContentCell("", 4, 5, verticalAlignment: VerticalAlignment.Bottom));
                lstCellContents.Add(new ContentCell("", 5, 5, verticalAlignment: VerticalAlignment.Bottom, rightBorder: true));

                pdf.AddRowContent(lstCellContents, 0);

                /***************Entity Name, FundCluster, Division, Office, Responsibility Center***************/

                
                /***************Request, Available, And Issued***************/
                lstColumns = new List<ContentColumn>();

                // Group headings sized to span the item columns below. Requisition covers Stock
                // No., Unit, Description and Quantity (0.75 + 0.5 + 2.5 + 0.75 = 4.5). Stock
                // Available? covers Yes and No (0.5 + 0.5 = 1). Issue covers Quantity and Remarks
                // (0.75 + 1.75 = 2.5). A width change in either table needs the matching change in
                // the other.
                lstColumns.Add(new ContentColumn(4.5));
                lstColumns.Add(new ContentColumn(1));
                lstColumns.Add(new ContentColumn(2.5));

                pdf.AddTable(lstColumns, true);

                lstCellContents = new List<ContentCell>();
                lstCellContents.Add(new ContentCell("Requisition", 0, 8, bold: true, underline: true, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                lstCellContents.Add(new ContentCell("Stock Available?", 1, 8, bold: true, underline: true, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                lstCellContents.Add(new ContentCell("Issue", 2, 8, bold: true, underline: true, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));

                pdf.AddRowContent(lstCellContents, heightToSet: 0.25);
                /***************Request, Available, And Issued***************/



                /***************Table Headers***************/
                lstColumns = new List<ContentColumn>();

                // Eight item columns at positions 0 to 7; every item row below places its cells by
                // these same positions.
                lstColumns.Add(new ContentColumn(0.75));
                lstColumns.Add(new ContentColumn(0.5));
                lstColumns.Add(new ContentColumn(2.5));
                lstColumns.Add(new ContentColumn(0.75));
                lstColumns.Add(new ContentColumn(0.5));
                lstColumns.Add(new ContentColumn(0.5));
                lstColumns.Add(new ContentColumn(0.75));
                lstColumns.Add(new ContentColumn(1.75));

                pdf.AddTable(lstColumns, true);

                lstCellContents = new List<ContentCell>();
                lstCellContents.Add(new ContentCell("Stock No.", 0, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                lstCellContents.Add(new ContentCell("Unit", 1, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                lstCellContents.Add(new ContentCell("Description", 2, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                lstCellContents.Add(new ContentCell("Quantity", 3, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                lstCellContents.Add(new ContentCell("Yes", 4, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                lstCellContents.Add(new ContentCell("No", 5, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                lstCellContents.Add(new ContentCell("Quantity", 6, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                lstCellContents.Add(new ContentCell("Remarks", 7, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));

                pdf.AddRowContent(lstCellContents, heightToSet: 0.25);
                /***************Table Headers***************/

                IEnumerable<RequestedSupplies> requestedSupplies;

                // Chooses this page's slice. On the first pass n equals the slice size, so the
                // list is read from its start. On later passes n has grown by whole slices, and n
                // - MultiPagingModifier is the count of items already printed.
                if (n != MultiPagingModifier)
                {
                    // Skips the items already shown and takes at most one slice. Worked for 40
                    // items: pass 2 has n = 50, skips 25 and takes the remaining 15.
                    requestedSupplies = viewmodel.RequestedSupplies.Skip(n - MultiPagingModifier).Take(MultiPagingModifier).ToList();
                }
                else
                {
                    // First page: up to one slice from the start, for example all 10 of 10 items
                    // or the first 25 of 40. Take is left lazy here and is read once by the
                    // foreach below.
                    requestedSupplies = viewmodel.RequestedSupplies.Take(MultiPagingModifier);
                }

                // One row per item in the slice, each with height 0.25 like the header rows.
                foreach (RequestedSupplies item in requestedSupplies)
                {
                    /***************Table Contents***************/
                    lstCellContents = new List<ContentCell>();
                    // Stock number and unit come through the FKSupplies and FKUnit navigation
                    // properties, so both must be loaded and non-null for each requested item.
                    lstCellContents.Add(new ContentCell(item.FKSupplies.stocknumber, 0, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell(item.FKSupplies.FKUnit.abbreviation, 1, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                    // The description is HTML-decoded before printing, so stored entities such as
                    // &amp; appear as the characters they stand for.
                    lstCellContents.Add(new ContentCell(HttpUtility.HtmlDecode(item.FKSupplies.details), 2, 8, verticalAlignment: VerticalAlignment.Center));
                    lstCellContents.Add(new ContentCell(item.quantity_requested.ToString(), 3, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                    // Availability and issued quantity depend on the status of the item's own
                    // request, compared case-sensitively to the exact strings released and
                    // approved. Under released, a positive issued quantity ticks Yes and shows the
                    // released quantity; otherwise No is ticked and the issued quantity is shown.
                    if (item.FKRequests.status == "released")
                    {
                        // A null quantity_issued makes the lifted > comparison false, so both null
                        // and 0 go to the No branch.
                        if (item.quantity_issued > 0 && item.quantity_issued != null)
                        {
                            lstCellContents.Add(new ContentCell("/", 4, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                            lstCellContents.Add(new ContentCell("", 5, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                            // Under released, the Issue quantity column shows quantity_released
                            // rather than quantity_issued.
                            lstCellContents.Add(new ContentCell(item.quantity_released.ToString(), 6, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                        }
                        else
                        {
                            lstCellContents.Add(new ContentCell("", 4, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                            lstCellContents.Add(new ContentCell("/", 5, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                            // On a null quantity_issued, Nullable ToString returns an empty
                            // string, so the cell is blank; a 0 prints as 0.
                            lstCellContents.Add(new ContentCell(item.quantity_issued.ToString(), 6, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                        }
                    }
                    // Approved requests use the same Yes/No rule as released ones, but the Issue
                    // quantity always comes from quantity_issued. For any other status, neither
                    // block runs and no cells are added for columns 4, 5 and 6.
                    if (item.FKRequests.status == "approved")
                    {
                        if (item.quantity_issued > 0 && item.quantity_issued != null)
                        {
                            lstCellContents.Add(new ContentCell("/", 4, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                            lstCellContents.Add(new ContentCell("", 5, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                            lstCellContents.Add(new ContentCell(item.quantity_issued.ToString(), 6, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                        }
                        else
                        {
                            lstCellContents.Add(new ContentCell("", 4, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                            lstCellContents.Add(new ContentCell("/", 5, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                            lstCellContents.Add(new ContentCell(item.quantity_issued.ToString(), 6, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                        }
                    }
                    // Remarks always goes in column 7 whatever the status, so a row for another
                    // status has cells only for columns 0 to 3 and 7.
                    lstCellContents.Add(new ContentCell(item.comments, 7, 8, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));

                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);
                    /***************Table Contents***************/
                }

                // Exactly 15 items means a single page (pageNumber is 1), so index == pageNumber
                // would also hold. This branch is tested first and builds the full footer. Its
                // content matches the last-page branch below, so any footer edit needs to be made
                // in both places.
                if (requestedItemCount == 15)
                {
                    lstColumns = new List<ContentColumn>();
                    lstColumns.Add(new ContentColumn(8));

                    pdf.AddTable(lstColumns, true);

                    lstCellContents = new List<ContentCell>();
                    // Marks the end of the item list on the page that also holds the footer.
                    lstCellContents.Add(new ContentCell("*** NOTHING FOLLOWS ***", 0, 8, bold: true, underline: true, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);

                    lstColumns = new List<ContentColumn>();
                    lstColumns.Add(new ContentColumn(8));

                    pdf.AddTable(lstColumns, true);

                    lstCellContents = new List<ContentCell>();
                    // The next four single-column rows form the Purpose box. This row draws the
                    // top and sides, the two middle rows only the sides, and the last row the
                    // bottom and sides.
                    lstCellContents.Add(new ContentCell("", 0, 5, verticalAlignment: VerticalAlignment.Center, topBorder: true, leftBorder: true, rightBorder: true));
                    pdf.AddRowContent(lstCellContents, 0);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("Purpose:\n\n", 0, 8, bold: true, verticalAlignment: VerticalAlignment.Center, leftBorder: true, rightBorder: true));
                    pdf.AddRowContent(lstCellContents, 0);

                    lstCellContents = new List<ContentCell>();
                    // Purpose text from the request, placed inside the box below the bold label.
                    lstCellContents.Add(new ContentCell(viewmodel.Purpose, 0, 8, verticalAlignment: VerticalAlignment.Center, leftBorder: true, rightBorder: true));
                    pdf.AddRowContent(lstCellContents, 0);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("", 0, 5, verticalAlignment: VerticalAlignment.Center, bottomBorder: true, topBorder: false, leftBorder: true, rightBorder: true));
                    pdf.AddRowContent(lstCellContents, 0);


                    // Signature grid: a 1-wide label column plus four 1.75-wide columns for
                    // Requested, Approved, Issued and Received (1 + 4 × 1.75 = 8).
                    lstColumns = new List<ContentColumn>();
                    lstColumns.Add(new ContentColumn(1));
                    lstColumns.Add(new ContentColumn(1.75));
                    lstColumns.Add(new ContentColumn(1.75));
                    lstColumns.Add(new ContentColumn(1.75));
                    lstColumns.Add(new ContentColumn(1.75));

                    pdf.AddTable(lstColumns, true);

                    lstCellContents = new List<ContentCell>();
                    // Leading and trailing newlines make this row tall. The role titles sit at the
                    // top and the Signature label at the bottom, leaving blank space between them
                    // for signatures.
                    lstCellContents.Add(new ContentCell("\n\n\n\nSignature:", 0, 8, verticalAlignment: VerticalAlignment.Bottom));
                    lstCellContents.Add(new ContentCell("Requested by:\n\n\n\n", 1, 8, bold: true, verticalAlignment: VerticalAlignment.Top));
                    lstCellContents.Add(new ContentCell("Approved by:\n\n\n\n", 2, 8, bold: true, verticalAlignment: VerticalAlignment.Top));
                    lstCellContents.Add(new ContentCell("Issued by:\n\n\n\n", 3, 8, bold: true, verticalAlignment: VerticalAlignment.Top));
                    lstCellContents.Add(new ContentCell("Received by:\n\n\n\n", 4, 8, bold: true, verticalAlignment: VerticalAlignment.Top));

                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);


                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("Printed Name:", 0, 8));
                    // Printed names are uppercased only when present; a null name leaves the cell
                    // empty. Received by is always blank, left for handwriting.
                    lstCellContents.Add(new ContentCell(viewmodel.RequestedBy == null ? null : viewmodel.RequestedBy.ToUpper(), 1, 8, bold: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell(viewmodel.ApprovedBy == null ? null : viewmodel.ApprovedBy.ToUpper(), 2, 8, bold: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell(viewmodel.IssuedBy == null ? null : viewmodel.IssuedBy.ToUpper(), 3, 8, bold: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell("", 4, 8, bold: true));

                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("Designation:", 0, 8));
                    // A designation prints only when the matching name is set, so a designation
                    // without a name stays hidden.
                    lstCellContents.Add(new ContentCell(viewmodel.RequestedBy == null ? null : viewmodel.RequestedByDesignation, 1, 7, underline: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell(viewmodel.ApprovedBy == null ? null : viewmodel.ApprovedByDesignation, 2, 7, underline: true, alignment: ParagraphAlignment.Center));
                    // Issued by has no designation field; whenever IssuedBy is set, the fixed text
                    // Staff, PSMO is printed.
                    lstCellContents.Add(new ContentCell(viewmodel.IssuedBy == null ? null : "Staff, PSMO", 3, 8, underline: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell("", 4, 8, underline: true, alignment: ParagraphAlignment.Center));

                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("Date:", 0, 8));
                    // RequestedAt is formatted without a null check, while ApprovedAt is guarded.
                    // The approval date goes in column 3, under Issued by, and the Approved by
                    // date cell is left blank.
                    lstCellContents.Add(new ContentCell(viewmodel.RequestedAt.ToString("dd MMMM yyyy"), 1, 8, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell("", 2, 8, bold: true));
                    lstCellContents.Add(new ContentCell(viewmodel.ApprovedAt == null ? null : viewmodel.ApprovedAt.Value.ToString("dd MMMM yyyy"), 3, 8, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell("", 4, 8, alignment: ParagraphAlignment.Center));

                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);
                    pdf.AddNewLine();

                    lstColumns = new List<ContentColumn>();
                    lstColumns.Add(new ContentColumn(8));

                    pdf.AddTable(lstColumns, false);

                    lstCellContents = new List<ContentCell>();
                    // Fixed note under the grid; the day counts in its text match the 3 and 5 days
                    // added to ApprovedAt below.
                    lstCellContents.Add(new ContentCell("*This request is valid for 3 working days (5 days for Branches and Campuses) upon approval after which, if items are not picked up, the request is automatically cancelled.", 0, 8, verticalAlignment: VerticalAlignment.Center));
                    pdf.AddRowContent(lstCellContents, 0);

                    // An exact, case-sensitive match on this Division name selects the 5-day
                    // expiry. Any other division, including a null one, gets 3 days.
                    if (viewmodel.Division == "Office of the Vice President for Branches and Satellite Campuses")
                    {
                        lstCellContents = new List<ContentCell>();
                        // Expiry is ApprovedAt plus 5 calendar days, since AddDays counts every
                        // day. If ApprovedAt is null, concatenating null adds nothing, so the line
                        // ends after "expire on".
                        lstCellContents.Add(new ContentCell("*Request will expire on " + (viewmodel.ApprovedAt == null ? null : (viewmodel.ApprovedAt.Value.AddDays(5)).ToString("dd MMMM yyyy")), 0, 8, verticalAlignment: VerticalAlignment.Center));
                        pdf.AddRowContent(lstCellContents, 0);
                    }
                    else
                    {
                        lstCellContents = new List<ContentCell>();
                        // Same as above with 3 days: an approval on day D prints D + 3. The time
                        // of day is dropped by the date-only format.
                        lstCellContents.Add(new ContentCell("*Request will expire on " + (viewmodel.ApprovedAt == null ? null : (viewmodel.ApprovedAt.Value.AddDays(3)).ToString("dd MMMM yyyy")), 0, 8, verticalAlignment: VerticalAlignment.Center));
                        pdf.AddRowContent(lstCellContents, 0);
                    }

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("*Supplies and Materials will be released only to authorized personnel of the requesting office.", 0, 8, verticalAlignment: VerticalAlignment.Center));

                    pdf.AddRowContent(lstCellContents, 0);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("*Please pay attention to the UNIT of the item. The unit of measurement to be released for each item the specified unit in the column above.", 0, 8, verticalAlignment: VerticalAlignment.Center));

                    pdf.AddRowContent(lstCellContents, 0);

                    // Uses the view model's Status, not the per-item FKRequests.status that the
                    // item rows check.
                    if (viewmodel.Status == "released")
                    {
                        lstCellContents = new List<ContentCell>();
                        lstCellContents.Add(new ContentCell("\n\nNOTE: Supplies and materials for this Requisition and Issuance Slip are already RELEASED.", 0, 10, verticalAlignment: VerticalAlignment.Center, bold: true));
                        pdf.AddRowContent(lstCellContents, 0);

                        lstCellContents = new List<ContentCell>();
                        // No null guard here: when Status is released, ReleasedBy must be set or
                        // ToUpper throws a NullReferenceException.
                        lstCellContents.Add(new ContentCell("Procesed By: " + viewmodel.ReleasedBy.ToUpper(), 0, 10, verticalAlignment: VerticalAlignment.Center));
                        pdf.AddRowContent(lstCellContents, 0);

                        lstCellContents = new List<ContentCell>();
                        // ReleasedAt.Value throws InvalidOperationException when ReleasedAt has no
                        // value, so a released slip needs a release date.
                        lstCellContents.Add(new ContentCell("Date Processed: " + viewmodel.ReleasedAt.Value.ToString("dd MMMM yyyy"), 0, 10, verticalAlignment: VerticalAlignment.Center));
                        pdf.AddRowContent(lstCellContents, 0);
                    }
                }
                else if (index == pageNumber)
                {

                    // Last page of a multi-page slip, or the only page when the count is not 15.
                    // With 0 items this branch runs on page 1 and the item table stays empty.
                    // Builds the same footer as the 15-item branch.
                    lstColumns = new List<ContentColumn>();
                    lstColumns.Add(new ContentColumn(8));

                    pdf.AddTable(lstColumns, true);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("*** NOTHING FOLLOWS ***", 0, 8, bold: true, underline: true, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);

                    lstColumns = new List<ContentColumn>();
                    lstColumns.Add(new ContentColumn(8));

                    pdf.AddTable(lstColumns, true);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("", 0, 5, verticalAlignment: VerticalAlignment.Center, topBorder: true, leftBorder: true, rightBorder: true));
                    pdf.AddRowContent(lstCellContents, 0);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("Purpose:\n\n", 0, 8, bold: true, verticalAlignment: VerticalAlignment.Center, leftBorder: true, rightBorder: true));
                    pdf.AddRowContent(lstCellContents, 0);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell(viewmodel.Purpose, 0, 8, verticalAlignment: VerticalAlignment.Center, leftBorder: true, rightBorder: true));
                    pdf.AddRowContent(lstCellContents, 0);

                    lstCellContents = new List<ContentCell>();
                    // Bottom edge and sides of the Purpose box, closing the four-row box as in the
                    // 15-item branch.
                    lstCellContents.Add(new ContentCell("", 0, 5, verticalAlignment: VerticalAlignment.Center, bottomBorder: true, leftBorder: true, rightBorder: true));
                    pdf.AddRowContent(lstCellContents, 0);

                    lstColumns = new List<ContentColumn>();
                    lstColumns.Add(new ContentColumn(1));
                    lstColumns.Add(new ContentColumn(1.75));
                    lstColumns.Add(new ContentColumn(1.75));
                    lstColumns.Add(new ContentColumn(1.75));
                    lstColumns.Add(new ContentColumn(1.75));

                    pdf.AddTable(lstColumns, true);

                    lstCellContents = new List<ContentCell>();
                    // Same signature grid as above: role titles at the top, Signature label at the
                    // bottom.
                    lstCellContents.Add(new ContentCell("\n\n\n\nSignature:", 0, 8, verticalAlignment: VerticalAlignment.Bottom));
                    lstCellContents.Add(new ContentCell("Requested by:\n\n\n\n", 1, 8, bold: true, verticalAlignment: VerticalAlignment.Top));
                    lstCellContents.Add(new ContentCell("Approved by:\n\n\n\n", 2, 8, bold: true, verticalAlignment: VerticalAlignment.Top));
                    lstCellContents.Add(new ContentCell("Issued by:\n\n\n\n", 3, 8, bold: true, verticalAlignment: VerticalAlignment.Top));
                    lstCellContents.Add(new ContentCell("Received by:\n\n\n\n", 4, 8, bold: true, verticalAlignment: VerticalAlignment.Top));

                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);


                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("Printed Name:", 0, 8));
                    lstCellContents.Add(new ContentCell(viewmodel.RequestedBy == null ? null : viewmodel.RequestedBy.ToUpper(), 1, 8, bold: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell(viewmodel.ApprovedBy == null ? null : viewmodel.ApprovedBy.ToUpper(), 2, 8, bold: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell(viewmodel.IssuedBy == null ? null : viewmodel.IssuedBy.ToUpper(), 3, 8, bold: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell("", 4, 8, bold: true));

                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("Designation:", 0, 8));
                    lstCellContents.Add(new ContentCell(viewmodel.RequestedBy == null ? null : viewmodel.RequestedByDesignation, 1, 7, underline: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell(viewmodel.ApprovedBy == null ? null : viewmodel.ApprovedByDesignation, 2, 7, underline: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell(viewmodel.IssuedBy == null ? null : "Staff, PSMO", 3, 8, underline: true, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell("", 4, 8, underline: true, alignment: ParagraphAlignment.Center));

                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("Date:", 0, 8));
                    lstCellContents.Add(new ContentCell(viewmodel.RequestedAt.ToString("dd MMMM yyyy"), 1, 8, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell("", 2, 8, bold: true));
                    // The approval date is again printed under Issued by, with the Approved by
                    // date cell blank.
                    lstCellContents.Add(new ContentCell(viewmodel.ApprovedAt == null ? null : viewmodel.ApprovedAt.Value.ToString("dd MMMM yyyy"), 3, 8, alignment: ParagraphAlignment.Center));
                    lstCellContents.Add(new ContentCell("", 4, 8, alignment: ParagraphAlignment.Center));


                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);
                    pdf.AddNewLine();


                    lstColumns = new List<ContentColumn>();
                    lstColumns.Add(new ContentColumn(8));

                    pdf.AddTable(lstColumns, false);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("*This request is valid for 3 working days (5 days for Branches and Campuses) upon approval after which, if items are not picked up, the request is automatically cancelled.", 0, 8, verticalAlignment: VerticalAlignment.Center));
                    pdf.AddRowContent(lstCellContents, 0);

                    // The Division match again picks 5 or 3 days for the printed expiry date.
                    if (viewmodel.Division == "Office of the Vice President for Branches and Satellite Campuses")
                    {
                        lstCellContents = new List<ContentCell>();
                        lstCellContents.Add(new ContentCell("*Request will expire on " + (viewmodel.ApprovedAt == null ? null : (viewmodel.ApprovedAt.Value.AddDays(5)).ToString("dd MMMM yyyy")), 0, 8, verticalAlignment: VerticalAlignment.Center));
                        pdf.AddRowContent(lstCellContents, 0);
                    }
                    else
                    {
                        lstCellContents = new List<ContentCell>();
                        lstCellContents.Add(new ContentCell("*Request will expire on " + (viewmodel.ApprovedAt == null ? null : (viewmodel.ApprovedAt.Value.AddDays(3)).ToString("dd MMMM yyyy")), 0, 8, verticalAlignment: VerticalAlignment.Center));
                        pdf.AddRowContent(lstCellContents, 0);
                    }

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("*Supplies and Materials will be released only to authorized personnel of the requesting office.", 0, 8, verticalAlignment: VerticalAlignment.Center));

                    pdf.AddRowContent(lstCellContents, 0);

                    lstCellContents = new List<ContentCell>();
                    lstCellContents.Add(new ContentCell("*Please pay attention to the UNIT of the item. The unit of measurement to be released for each item the specified unit in the column above.", 0, 8, verticalAlignment: VerticalAlignment.Center));

                    pdf.AddRowContent(lstCellContents, 0);

                    if (viewmodel.Status == "released")
                    {
                        lstCellContents = new List<ContentCell>();
                        lstCellContents.Add(new ContentCell("\n\nNOTE: Supplies and materials for this Requisition and Issuance Slip are already RELEASED.", 0, 10, verticalAlignment: VerticalAlignment.Center, bold: true));
                        pdf.AddRowContent(lstCellContents, 0);

                        lstCellContents = new List<ContentCell>();
                        // Requires ReleasedBy whenever Status is released, as in the 15-item
                        // branch.
                        lstCellContents.Add(new ContentCell("Procesed By: " + viewmodel.ReleasedBy.ToUpper(), 0, 10, verticalAlignment: VerticalAlignment.Center));
                        pdf.AddRowContent(lstCellContents, 0);

                        lstCellContents = new List<ContentCell>();
                        // Requires ReleasedAt to have a value whenever Status is released.
                        lstCellContents.Add(new ContentCell("Date Processed: " + viewmodel.ReleasedAt.Value.ToString("dd MMMM yyyy"), 0, 10, verticalAlignment: VerticalAlignment.Center));
                        pdf.AddRowContent(lstCellContents, 0);
                    }
                }
                else
                {
                    // Pages before the last get no footer, only a marker row naming the page,
                    // since the items continue on the next page.
                    lstColumns = new List<ContentColumn>();
                    lstColumns.Add(new ContentColumn(8));

                    pdf.AddTable(lstColumns, true);

                    lstCellContents = new List<ContentCell>();
                    // Example for 60 items: passes 1 and 2 print *** PAGE 1 OF 3 *** and *** PAGE
                    // 2 OF 3 ***, and pass 3 takes the footer branch.
                    lstCellContents.Add(new ContentCell("*** PAGE " + index.ToString() + " OF " + pageNumber.ToString() + " ***", 0, 8, bold: true, underline: true, verticalAlignment: VerticalAlignment.Center, alignment: ParagraphAlignment.Center));
                    pdf.AddRowContent(lstCellContents, heightToSet: 0.25);
                }


                // Moves the slice end forward by one slice for the next pass. With 25 per page, n
                // goes 25, 50, 75, so pass 3 of 60 items skips 50 and prints the last 10.
                n = n + MultiPagingModifier;
            }
            // Renders everything added over all passes into the returned MemoryStream; this runs
            // once, after the loop.
            return pdf.GenerateReport();
        }
    }
}
