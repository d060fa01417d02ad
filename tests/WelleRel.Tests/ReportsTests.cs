/*
 * Builds a small report through Reports directly, without the database, and checks the PDF title
 * and where the cells land.
 */
using System.Collections.Generic;
using MigraDocCore.DocumentObjectModel;
using Xunit;

namespace WelleRel.Tests
{
    public class ReportsTests
    {
        [Fact]
        public void CellsLandInTheColumnOfTheirIndexUnderTheTitledHeader()
        {
            Reports report = new Reports { ReportFilename = "RIS-2026-0001" };
            report.CreateDocument(8.5, 11, Orientation.Portrait, 0.25);
            report.AddSingleColumnHeader();
            report.AddColumnHeader(new HeaderLine { Content = "REQUISITION AND ISSUE SLIP", Bold = true, FontSize = 12, ParagraphAlignment = ParagraphAlignment.Center });
            report.AddTable(new List<ContentColumn> { new ContentColumn(2), new ContentColumn(2), new ContentColumn(2) }, true);
            // The cells are listed out of order and column 1 gets none. The text must still read
            // FIRST then THIRD, so each cell is placed by its second argument, not by its position
            // in the list.
            report.AddRowContent(new List<ContentCell>
            {
                new ContentCell("THIRD", 2, 8, alignment: ParagraphAlignment.Right, paddingRight: 0),
                new ContentCell("FIRST", 0, 8, bold: true, bottomBorder: true)
            }, 0.25);

            var pdf = report.GenerateReport();

            // ReportFilename is expected to become the PDF Title.
            Assert.Matches(@"Title:\s+RIS-2026-0001\s", Pdf.Info(pdf));
            Assert.Matches(@"REQUISITION AND ISSUE SLIP\s+FIRST\s+THIRD", Pdf.Text(pdf));
        }
    }
}
