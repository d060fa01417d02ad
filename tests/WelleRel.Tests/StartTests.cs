/*
 * Registers the Web API routes on an in-memory server and requests two report URLs. It checks that
 * the RSMI comes back as a PDF and the stock card as JSON built from the seeded data.
 */
using System.IO;
using System.Net.Http;
using System.Web.Http;
using Xunit;

namespace WelleRel.Tests
{
    [Collection("Database")]
    public class StartTests
    {
        [Fact]
        public void WebApiConfigRoutesServeTheRSMIAsPdfAndTheStockCardAsJson()
        {
            HttpConfiguration config = new HttpConfiguration();
            WebApiConfig.Register(config);

            // HttpServer serves as the client's message handler, so requests go straight into the
            // Web API pipeline without a network listener.
            using (HttpClient client = new HttpClient(new HttpServer(config)))
            {
                HttpResponseMessage rsmi = client.GetAsync("http://localhost/api/reports/rsmi/March/2026").Result;
                HttpResponseMessage card = client.GetAsync("http://localhost/api/reports/stockcard/SN-001").Result;

                Assert.Equal("application/pdf", rsmi.Content.Headers.ContentType.MediaType);
                Assert.Contains("REPORT OF SUPPLIES AND MATERIALS ISSUED", Pdf.Text(new MemoryStream(rsmi.Content.ReadAsByteArrayAsync().Result)));
                Assert.Equal("application/json", card.Content.Headers.ContentType.MediaType);
                // The match relies on these three properties being serialized next to each other,
                // in this order, with string values.
                Assert.Contains("\"Reference\":\"RIS-0001\",\"ReceiptQty\":\"0\",\"IssueQty\":\"7\"", card.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
