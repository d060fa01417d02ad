/*
 * Runs the report builders and the stock-card data access against the seeded database and checks
 * what they produce, reading each PDF back as text through Pdf.Text and Pdf.Info. The patterns put
 * \s+ between values because pdftotext -layout separates columns with runs of spaces whose width
 * depends on the layout. Every expected name, quantity and total comes from the rows Database
 * inserts.
 */
using System.Linq;
using WelleRel.Controllers;
using Xunit;

namespace WelleRel.Tests
{
    [Collection("Database")]
    public class JobsTests
    {
        [Fact]
        public void RISShowsTheApprovedRequest()
        {
            string text = Pdf.Text(new RequestBusinessLogic().GenerateRIS("RIS-0001"));

            Assert.Matches(@"RIS No\.:\s+RIS-0001", text);
            Assert.Matches(@"Office:\s+College of Computer Studies", text);
            Assert.Matches(@"Code:\s+CCS", text);
            Assert.Matches(@"SN-001\s+pc\s+Bond paper\s+7\s", text);
            Assert.Matches(@"SN-002\s+pc\s+Ballpen\s+12\s", text);
            Assert.Contains("AARON APPROVER", text);
            // The expected expiry is three days after the approved_at seeded for request 1.
            Assert.Contains("*Request will expire on 05 March 2026", text);
        }

        [Fact]
        public void RSMIListsTheMonthsIssuesAndSumsThemByStockNumber()
        {
            // Page 1 holds the issued rows and page 2 the recapitulation.
            var pdf = new RSMIBusinessLogic().GenerateRSMI("March", 2026);
            string issued = Pdf.Text(pdf, 1);
            string recapitulation = Pdf.Text(pdf, 2);

            Assert.Matches(@"RIS-0001\s+CCS\s+SN-001\s+Bond paper\s+pc\s+7\s+10\.00\s+70\.00", issued);
            Assert.Matches(@"RIS-0001\s+CCS\s+SN-002\s+Ballpen\s+pc\s+12\s+5\.50\s+66\.00", issued);
            Assert.Matches(@"RIS-0002\s+CCS\s+SN-001", issued);
            // PO-0001 is a receipt with nothing issued, and RIS-0099 is dated in the previous
            // month, so neither belongs among March's issues.
            Assert.DoesNotContain("PO-0001", issued);
            Assert.DoesNotContain("RIS-0099", issued);
            Assert.Contains("RECAPITULATION:", recapitulation);
            // SN-001 was issued 7 on RIS-0001 and 3 on RIS-0002, both at 10.00, which sums to 10
            // units and 100.00.
            Assert.Matches(@"SN-001\s+10\s+Bond paper\s+pc\s+10\.00\s+100\.00", recapitulation);
        }

        [Fact]
        public void RSMIOfAMonthWithNothingIssuedHasOnePageOfEachPart()
        {
            var pdf = new RSMIBusinessLogic().GenerateRSMI("January", 2026);

            // Even with nothing issued, the report keeps one page for the issued list and one for
            // the recapitulation.
            Assert.Matches(@"Pages:\s+2\s", Pdf.Info(pdf));
            Assert.Contains("RECAPITULATION:", Pdf.Text(pdf, 2));
        }

        [Fact]
        public void AdjustmentReportShowsTheAdjustmentAndItsSignatories()
        {
            string text = Pdf.Text(new AdjustmentsBusinessLogic().GenerateAdjustmentReport("ADJ-0001"));

            Assert.Matches(@"Reference No\.:\s+ADJ-0001", text);
            Assert.Matches(@"Transaction References:\s+RIS-0001", text);
            Assert.Matches(@"this adjustment:\s+Damaged in storage", text);
            Assert.Matches(@"SN-001\s+Bond paper\s+2\s+10\.00\s+20\.00", text);
            Assert.Matches(@"SN-002\s+Ballpen\s+4\s+5\.50\s+22\.00", text);
            // The preparer is user 2, and the next two names are the heads of PSMO and of OVPAF,
            // the office PSMO's row points to.
            Assert.Matches(@"PAULA PROCESSOR\s+CARL CERTIFIER\s+ALMA APPROVER", text);

            string noOffice = Pdf.Text(new AdjustmentsBusinessLogic().GenerateAdjustmentReport("ADJ-0002"));

            // Adjustment 2 was prepared by user 3, whose RECORDS office has no offices row; the
            // report must still print the name.
            Assert.Matches(@"Name:\s+NORA NOBODY\s", noOffice);
        }

        [Fact]
        public void StockCardListsItsRowsInCreationOrderWithTheOfficeOnIssues()
        {
            var card = new StockCardsDataAccess().GetStockCard("SN-001");

            Assert.Equal("Bond paper", card.Item);
            Assert.Equal("piece", card.UnitOfMeasurement);
            // The expected order follows created_at, not id: rows 4, 3, 1, 2.
            Assert.Equal(new[] { "RIS-0099", "PO-0001", "RIS-0001", "RIS-0002" }, card.Details.Select(d => d.Reference));
            // The PO-0001 receipt gets an empty Office even though its organization column is
            // filled; issues show the organization.
            Assert.Equal(new[] { "College of Computer Studies", "", "College of Computer Studies", "College of Computer Studies" }, card.Details.Select(d => d.Office));
            // Quantities come back as text with no decimals.
            Assert.Equal(new[] { "1", "0", "7", "3" }, card.Details.Select(d => d.IssueQty));
            Assert.Equal("01 Mar 2026", card.Details[1].Date);
        }

        [Fact]
        public void SuppliesLedgerCardGivesTheCostsOfEachRow()
        {
            var card = new StockCardsDataAccess().GetSuppliesLegerCard("SN-001");
            // Indexes follow creation order, so index 1 is the PO-0001 receipt and index 2 is the
            // RIS-0001 issue.
            var receipt = card.Details[1];
            var issue = card.Details[2];

            Assert.Equal(4, card.Details.Count);
            Assert.Equal(new[] { "100", "10.00", "1000.00" }, new[] { receipt.ReceiptQty, receipt.ReceiptCost, receipt.ReceiptTotalCost });
            Assert.Equal(new[] { "7", "10.00", "70.00" }, new[] { issue.IssueQty, issue.IssueCost, issue.IssueTotalCost });
            // Issuing 7 of 100 at 10.00 leaves a balance of 93, worth 930.00.
            Assert.Equal(new[] { "93", "10.00", "930.00" }, new[] { issue.BalanceQty, issue.BalanceCost, issue.BalanceTotalCost });
        }

        [Fact]
        public void RISWithoutSignatoriesTakesThemFromTheOfficeHeads()
        {
            // Requests 2 and 3 have no requests_signatories row. CCS points to OVPAA, so request 2
            // expects the CCS head and then the OVPAA head. OP points to no office, and request 3
            // expects the head of AOP (whose row points to OP) before the OP head.
            string subOffice = Pdf.Text(new RequestBusinessLogic().GenerateRIS("RIS-0002"));
            string topOffice = Pdf.Text(new RequestBusinessLogic().GenerateRIS("RIS-0003"));

            Assert.Matches(@"DEAN DELA CRUZ\s+VERA VICE\s+IVAN ISSUER", subOffice);
            // The issuer's line is not the users designation: the fixed text Staff, PSMO is
            // expected.
            Assert.Matches(@"Dean\s+Vice President\s+Staff, PSMO", subOffice);
            Assert.Matches(@"ANDREA ADMIN\s+PEDRO PRESIDENT\s+IVAN ISSUER", topOffice);
            Assert.Matches(@"Chief Administrative Officer\s+President\s+Staff, PSMO", topOffice);
        }

        [Fact]
        public void RISOfAPendingRequestLeavesTheApprovalDateAndIssuerBlank()
        {
            // Request 6 carries the fifteen generated items, and request 7 carries one item whose
            // quantity_issued is NULL.
            string fifteenItems = Pdf.Text(new RequestBusinessLogic().GenerateRIS("RIS-0006"));
            string oneItem = Pdf.Text(new RequestBusinessLogic().GenerateRIS("RIS-0007"));

            Assert.Contains("SN-115", fifteenItems);
            Assert.Matches(@"SN-002\s+pc\s+Ballpen\s+5\s", oneItem);
            foreach (string text in new[] { fifteenItems, oneItem })
            {
                Assert.Contains("*** NOTHING FOLLOWS ***", text);
                Assert.Matches(@"DEAN DELA CRUZ\s+VERA VICE\s", text);
                Assert.DoesNotContain("IVAN ISSUER", text);
                // The expiry label still appears, but no date follows it, since a pending request
                // has no approved_at.
                Assert.Matches(@"\*Request will expire on\s", text);
                Assert.DoesNotMatch(@"expire on \d", text);
            }
        }

        [Fact]
        public void RISOfABranchesAndCampusesDivisionExpiresAfterFiveDays()
        {
            string text = Pdf.Text(new RequestBusinessLogic().GenerateRIS("RIS-0004"));

            // Office 6 points to OVPBSC, and the expected expiry is five days after approval
            // instead of three.
            Assert.Contains("*Request will expire on 07 March 2026", text);
        }

        [Fact]
        public void RISOfTwentyItemsListsThemOnPageOneAndEndsOnPageTwo()
        {
            // The twenty generated items on request 5 fill page 1, which pushes the purpose and
            // the signatures onto page 2.
            var pdf = new RequestBusinessLogic().GenerateRIS("RIS-0005");
            string page1 = Pdf.Text(pdf, 1);
            string page2 = Pdf.Text(pdf, 2);

            Assert.Matches(@"Pages:\s+2\s", Pdf.Info(pdf));
            Assert.Contains("Page 1 of 2", page1);
            for (int i = 101; i <= 120; i++)
            {
                Assert.Contains("SN-" + i, page1);
            }
            // Page 1 closes its item list with this marker.
            Assert.Contains("*** PAGE 1 OF 2 ***", page1);
            Assert.Contains("Purpose:", page2);
            Assert.Matches(@"DEAN DELA CRUZ\s+VERA VICE\s+IVAN ISSUER", page2);
            Assert.Contains("*Request will expire on 05 March 2026", page2);
        }
    }
}
