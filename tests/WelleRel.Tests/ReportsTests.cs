using System.Collections.Generic;
using MigraDocCore.DocumentObjectModel;
using Xunit;

namespace WelleRel.Tests
{
    public class ReportsTests
    {
        [Fact]
        public void EachCreateDocumentIsAPageAndCellsLandInTheirColumns()
        {
            Reports report = new Reports { ReportFilename = "RIS-2026-0001" };
            for (int page = 1; page <= 3; page++)
            {
                report.CreateDocument(8.5, 11, Orientation.Portrait, 0.25);
                report.AddSingleColumnHeader();
                report.AddColumnHeader(new HeaderLine { Content = "REQUISITION AND ISSUE SLIP", Bold = true, FontSize = 12, ParagraphAlignment = ParagraphAlignment.Center });
                report.AddNewLine();
                report.AddTable(new List<ContentColumn> { new ContentColumn(2), new ContentColumn(2), new ContentColumn(2) }, true);
                report.AddRowContent(new List<ContentCell>
                {
                    new ContentCell("THIRD" + page, 2, 8, alignment: ParagraphAlignment.Right, paddingRight: 0),
                    new ContentCell("FIRST" + page, 0, 8, bold: true, bottomBorder: true)
                }, 0.25);
            }

            var pdf = report.GenerateReport();
            string info = Pdf.Info(pdf);
            Assert.Matches(@"Pages:\s+3\s", info);
            Assert.Matches(@"Title:\s+RIS-2026-0001\s", info);

            string page2 = Pdf.Text(pdf, 2);
            Assert.Contains("REQUISITION AND ISSUE SLIP", page2);
            Assert.Matches(@"FIRST2\s+THIRD2", page2);
            Assert.DoesNotContain("FIRST1", page2);
        }
    }
}
