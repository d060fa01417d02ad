/*
 * Serves report requests under api/reports. Three GET actions build a report through a
 * business-logic class and return its MemoryStream as a PDF response. Two return stock-card and
 * ledger-card view models from StockCardsDataAccess, which Web API serializes through content
 * negotiation.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using WelleRel.Models;

namespace WelleRel.Controllers
{
    [RoutePrefix("api/reports")]
    public class ReportsController : ApiController
    {
        [HttpGet, Route("ris/{RISNo}")]
        public HttpResponseMessage GetRIS(string RISNo)
        {
            return Pdf(new RequestBusinessLogic().GenerateRIS(RISNo));
        }

        [HttpGet, Route("rsmi/{Month}/{Year}")]
        public HttpResponseMessage GetRSMI(string Month, int Year)
        {
            return Pdf(new RSMIBusinessLogic().GenerateRSMI(Month, Year));
        }

        [HttpGet, Route("adjustment/{AdjustmentReference}")]
        public HttpResponseMessage GetAdjustmentReport(string AdjustmentReference)
        {
            return Pdf(new AdjustmentsBusinessLogic().GenerateAdjustmentReport(AdjustmentReference));
        }

        [HttpGet, Route("stockcard/{StockNumber}")]
        public StockCardVM GetStockCard(string StockNumber)
        {
            return new StockCardsDataAccess().GetStockCard(StockNumber);
        }

        [HttpGet, Route("ledgercard/{StockNumber}")]
        public SupplyLedgerCardVM GetSuppliesLedgerCard(string StockNumber)
        {
            return new StockCardsDataAccess().GetSuppliesLegerCard(StockNumber);
        }

        /// <summary>
        /// Wraps the stream in the response without copying it. StreamContent reads from the
        /// stream's current position, so the stream must arrive already rewound or the body comes
        /// out short or empty.
        /// </summary>
        private HttpResponseMessage Pdf(MemoryStream report)
        {
            HttpResponseMessage response = new HttpResponseMessage { Content = new StreamContent(report) };
            // Without this header the body has no PDF media type, and clients cannot tell it is a
            // document to open or save.
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
            return response;
        }
    }
}
