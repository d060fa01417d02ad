/*
 * Turns the stock card rows of one supply, matched by stock number and ordered by creation time,
 * into view models ready for display: a stock card with quantities only, and a ledger card that
 * also carries unit and total costs. Both methods share one database context. Each reads the rows
 * first, then the supply itself for the header fields, and formats every number and date as text.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;

using WelleRel.Models;

namespace WelleRel.Controllers
{
    public class StockCardsDataAccess : Controller
    {
        /// <summary>
        /// Context shared by both queries for as long as this controller instance lives.
        /// </summary>
        private SIMSDBContext db = new SIMSDBContext();

        public StockCardVM GetStockCard(string StockNumber)
        {
            // ToList runs the query before Select, so the date format string and the ToString
            // calls run in memory rather than being sent to SQL.
            List<StockCardDetails> details = db.StockCards.Where(d=>d.FKSupply.stocknumber==StockNumber).OrderBy(d=>d.created_at).ToList().Select(d =>
            {
                StockCardDetails stk = new StockCardDetails();
                // A date such as the fifth of March prints as "05 Mar" followed by the four-digit
                // year.
                stk.Date = d.date.ToString("dd MMM yyyy");
                stk.Reference = d.reference;
                stk.ReceiptQty = d.received_quantity.ToString();
                stk.IssueQty = d.issued_quantity.ToString();
                // Office is filled only for issue rows, so a receipt row with an issued quantity
                // of 0 shows a blank office.
                stk.Office = (d.issued_quantity != 0) ? d.organization : string.Empty;
                stk.BalanceQty = d.balance_quantity.ToString();
                stk.NoOfDaysToConsume = string.Empty;
                return stk;
            }).ToList();
            // The header fields are read straight from this supply with no null check, so a supply
            // with the given stock number must exist.
            Supplies Stocks = db.Supplies.Where(d => d.stocknumber == StockNumber).FirstOrDefault();
            return new StockCardVM()
            {
                StockNo = Stocks.stocknumber,
                Item = Stocks.details,
                Description = Stocks.details,
                UnitOfMeasurement = Stocks.FKUnit.name,
                ReOrderPoint = string.Empty,
                Details = details
            };


        }
        public SupplyLedgerCardVM GetSuppliesLegerCard(string StockNumber)
        {
            // Same filter, order and in-memory formatting as the stock card, with unit and total
            // cost columns for receipt, issue and balance added.
            List<SupplyLedgerCardDetails> details = db.StockCards.Where(d=>d.FKSupply.stocknumber==StockNumber).OrderBy(d=>d.created_at).ToList().Select(d =>
            {
                SupplyLedgerCardDetails stk = new SupplyLedgerCardDetails();
                stk.Date = d.date.ToString("dd MMM yyyy");
                stk.Reference = d.reference;
                stk.ReceiptQty = d.received_quantity.ToString();
                stk.IssueQty = d.issued_quantity.ToString();
                stk.BalanceQty = d.balance_quantity.ToString();
                stk.ReceiptCost = d.received_cost.ToString();
                stk.IssueCost = d.issued_cost.ToString();
                stk.BalanceCost = d.balance_cost.ToString();

                stk.ReceiptTotalCost = d.total_received_cost.ToString();
                stk.IssueTotalCost = d.total_issued_cost.ToString();
                stk.BalanceTotalCost = d.total_balance_cost.ToString();

                stk.NoOfDaysToConsume = string.Empty;
                return stk;
            }).ToList();
            // As with the stock card, the supply must exist before its header fields can be read.
            Supplies Stocks = db.Supplies.Where(d => d.stocknumber == StockNumber).FirstOrDefault();
            return new SupplyLedgerCardVM()
            {
                StockNo = Stocks.stocknumber,
                Item = Stocks.details,
                Description = Stocks.details,
                UnitOfMeasurement = Stocks.FKUnit.name,
                ReOrderPoint = string.Empty,
                Details = details
            };


        }
    }
}
