/*
 * Lists one month's stock-card issues as report rows, replaces office names with office codes, and
 * sorts the result.
 */
using WelleRel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace WelleRel.Controllers
{
    public class RSMIDataAccess : Controller
    {
        private SIMSDBContext db = new SIMSDBContext();

        public List<RSMI> GetReleasedRIS(string Month, int Year)
        {
            // Month must be a full month name in the current culture, or ParseExact throws a
            // FormatException.
            int monthNo = DateTime.ParseExact(Month, "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;
            // Keeps only pure issue entries (issued quantity nonzero, nothing received) that fall
            // in the given year and month.
            var RSMI = db.StockCards
                .Where(d => d.issued_quantity != 0 && d.received_quantity == 0 && d.date.Year == Year && d.date.Month == monthNo)
                .Select(d => new RSMI
                {
                    RISNo = d.reference,
                    ResponsibilityCenter = d.organization,
                    StockNo = d.FKSupply.stocknumber,
                    Item = d.FKSupply.details,
                    Unit = d.FKSupply.FKUnit.abbreviation,
                    QtyIssued = (int)d.issued_quantity,
                    UnitCost = d.issued_cost,
                    Amount = d.total_issued_cost
                }).ToList();

            foreach (RSMI item in RSMI)
            {
                // Runs a separate office query for each row; First throws if no office has that
                // name.
                item.ResponsibilityCenter = db.Offices.Where(d => d.name == item.ResponsibilityCenter).First().code;
            }

            // Sorts by RIS number, then by stock number.
            RSMI = RSMI.OrderBy(d => d.RISNo).ThenBy(d => d.StockNo).ToList();
            return RSMI;
        }
    }
}
