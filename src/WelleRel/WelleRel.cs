/*
 * Maps MySQL tables for supplies, units, offices, users, requests, stock cards and adjustments
 * onto Entity Framework entity classes, all reached through one DbContext, and defines view models
 * that reshape that data into labelled rows for display. AdjustmentsDataAccess opens its own
 * context and runs two queries keyed on the same adjustment value, one for the header and one for
 * its detail lines, then returns both together as one AdjustmentVM. Entities link through
 * ForeignKey attributes that name a scalar id property, paired with virtual navigation properties.
 * The last two classes register a global MVC error filter and the Web API routes at startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Http;
using System.Web.Routing;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using MySql.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


#region AdjustmentsDataAccess

namespace WelleRel.Controllers
{
    using WelleRel.Models;

    /// <summary>
    /// Although it derives from Controller, it hands back a plain view model rather than an
    /// ActionResult, so other code can call it to load an adjustment.
    /// </summary>
    public class AdjustmentsDataAccess : Controller
    {
        /// <summary>
        /// Each instance creates its own context, and both queries in GetAdjustment run through it.
        /// </summary>
        private SIMSDBContext db = new SIMSDBContext();

        public AdjustmentVM GetAdjustment(string AdjustmentReference)
        {
            // FirstOrDefault yields null when no header has this local value. If several match,
            // only one is taken, and with no OrderBy the database decides which.
            var adjustmentHeader = db.AdjustmentHeader.Where(d=>d.local == AdjustmentReference).FirstOrDefault();
            // The filter goes through the FKAdjustment navigation, which EF turns into a join on
            // adjustment_id. Every detail row whose header has this local value is returned. The
            // result is an empty list, not null, when nothing matches.
            var adjustmentDetails = db.AdjustmentDetails.Where(d => d.FKAdjustment.local == AdjustmentReference).ToList();

            // Header can be null while Details is empty, so a caller must check Header before
            // using it.
            AdjustmentVM _adjustment = new AdjustmentVM()
            {
                Header = adjustmentHeader,
                Details = adjustmentDetails
            };

            return _adjustment;
        }

    }

}

#endregion

#region Models

#region AdjustmentDetails

namespace WelleRel.Models
{
    /// <summary>
    /// Each row is one supply line of an adjustment, tied to its header by adjustment_id and to the
    /// item by supply_id.
    /// </summary>
    [Table("adjustments_details")]
    public class AdjustmentDetails
    {
        [Key]
        public int id { get; set; }
        public int adjustment_id { get; set; }
        public int supply_id { get; set; }
        public int quantity { get; set; }
        /// <summary>
        /// Both costs are nullable, and nothing here computes total_cost from quantity and
        /// unit_cost; the stored values are read as they are.
        /// </summary>
        public decimal? unit_cost { get; set; }
        public decimal? total_cost { get; set; }

        /// <summary>
        /// The attribute names the scalar adjustment_id as the join column, so EF does not invent a
        /// second key column for this navigation.
        /// </summary>
        [ForeignKey("adjustment_id")]
        public virtual AdjustmentsHeader FKAdjustment { get; set; }

        [ForeignKey("supply_id")]
        public virtual Supplies FKSupply { get; set; }
    }
}

#endregion

#region AdjustmentsHeader

namespace WelleRel.Models
{
    [Table("adjustments_header")]
    public class AdjustmentsHeader
    {
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// local is the value GetAdjustment matches on. It is separate from both the ID primary key
        /// and reference.
        /// </summary>
        public string local { get; set; }
        public string reference { get; set; }
        public string reasonLeadingTo { get; set; }
        public string details { get; set; }
        public string action { get; set; }
        /// <summary>
        /// Not nullable, so every header must point at a row in users through FKProcessedBy.
        /// </summary>
        public int processed_by { get; set; }
        public DateTime created_at { get; set; }

        [ForeignKey("processed_by")]
        public virtual Users FKProcessedBy { get; set; }
    }

}

#endregion

#region AdjustmentVM

namespace WelleRel.Models
{
    public class AdjustmentVM
    {
        public AdjustmentsHeader Header { get; set; }
        public List<AdjustmentDetails> Details { get; set; }
    }
}

#endregion

#region Offices

namespace WelleRel.Models
{
    [Table("offices")]
    public class Offices
    {
        [Key]
        public int id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string head { get; set; }
        public string head_title { get; set; }
        /// <summary>
        /// Nullable self-reference: an office with head_office null has no parent, and FKOffice
        /// then loads as null.
        /// </summary>
        public int? head_office { get; set; }

        [ForeignKey("head_office")]
        public virtual Offices FKOffice { get; set; }
    }
}

#endregion

#region Requests

namespace WelleRel.Models
{
    [Table("requests")]
    public class Requests
    {
        [Key]
        public int id { get; set; }
        public string local { get; set; }
        /// <summary>
        /// Every link column here is nullable, so a request can exist without an office or any user
        /// attached.
        /// </summary>
        public int? requestor_id { get; set; }
        public int? office_id { get; set; }
        public int? issued_by { get; set; }
        public string remarks { get; set; }
        public string purpose { get; set; }
        public string status { get; set; }
        public int? released_by { get; set; }
        public DateTime? released_at { get; set; }
        public DateTime? approved_at { get; set; }
        /// <summary>
        /// cancelled_by has no navigation property, unlike the other user columns, so it stays a
        /// raw id.
        /// </summary>
        public int? cancelled_by { get; set; }
        public DateTime? cancelled_at { get; set; }
        public DateTime? created_at { get; set; }
        public DateTime? updated_at { get; set; }

        [ForeignKey("office_id")]
        public virtual Offices FKOffice { get; set; }

        [ForeignKey("requestor_id")]
        public virtual Users FKRequestor { get; set; }

        [ForeignKey("issued_by")]
        public virtual Users FKIssuedBy { get; set; }

        [ForeignKey("released_by")]
        public virtual Users FKReleasedBy { get; set; }
    }
}

#endregion

#region RequestedSupplies

namespace WelleRel.Models
{
    [Table("requests_supplies")]
    public class RequestedSupplies
    {
        /// <summary>
        /// supply_id and request_id together form the key, so a supply can appear at most once per
        /// request. EF6 needs Column Order to know the key order when a composite key is declared
        /// through attributes.
        /// </summary>
        [Key, Column(Order = 0)]
        public int supply_id { get; set; }
        [Key, Column(Order = 1)]
        public int request_id { get; set; }

        public int quantity_requested { get; set; }
        /// <summary>
        /// Only quantity_requested is required; the issued and released quantities may be null.
        /// </summary>
        public int? quantity_issued { get; set; }
        public int? quantity_released { get; set; }
        public string comments { get; set; }

        [ForeignKey("request_id")]
        public virtual Requests FKRequests { get; set; }

        [ForeignKey("supply_id")]
        public virtual Supplies FKSupplies { get; set; }
    }
}

#endregion

#region RequestVM

namespace WelleRel.Models
{
    /// <summary>
    /// A flat display model that mixes request, office and signatory data. RequestedAt is not
    /// nullable while Requests.created_at is, so whoever fills it must supply a value when the
    /// source is null.
    /// </summary>
    public class RequestVM
    {
        [Display(Name = "Division")]
        public string Division { get; set; }

        [Display(Name = "Office")]
        public string Office { get; set; }

        [Display(Name = "Responsibility Center Code")]
        public string ResponsibilityCenter { get; set; }

        [Display(Name = "RIS No.")]
        public string RISNo { get; set; }

        [Display(Name = "Fund Cluster")]
        public string FundCluster { get; set; }

        [Display(Name = "Purpose")]
        public string Purpose { get; set; }

        [Display(Name = "Status")]
        public string Status { get; set; }

        [Display(Name = "Date Requested")]
        public DateTime RequestedAt { get; set; }

        [Display(Name = "Date Approved")]
        public DateTime? ApprovedAt { get; set; }


        [Display(Name = "Date Released")]
        public DateTime? ReleasedAt { get; set; }

        [Display(Name = "Requested by")]
        public string RequestedBy { get; set; }

        [Display(Name = "Designation")]
        public string RequestedByDesignation { get; set; }

        [Display(Name = "Approved by")]
        public string ApprovedBy { get; set; }

        [Display(Name = "Designation")]
        public string ApprovedByDesignation { get; set; }

        [Display(Name = "Issued by")]
        public string IssuedBy { get; set; }

        [Display(Name = "Released by")]
        public string ReleasedBy { get; set; }

        public List<RequestedSupplies> RequestedSupplies { get; set; }
    }
}

#endregion

#region RSMI

namespace WelleRel.Models
{
    /// <summary>
    /// One row per issued item. Amount is nullable and is not derived here from QtyIssued and
    /// UnitCost.
    /// </summary>
    public class RSMI
    {
        [Display(Name = "RIS No.")]
        public string RISNo { get; set; }

        [Display(Name = "Responsibility Center Code")]
        public string ResponsibilityCenter { get; set; }

        [Display(Name = "Stock No.")]
        public string StockNo { get; set; }

        [Display(Name = "Item")]
        public string Item { get; set; }

        [Display(Name = "Unit")]
        public string Unit { get; set; }

        [Display(Name = "Quantity Issued")]
        public int QtyIssued { get; set; }

        [Display(Name = "Unit Cost")]
        public decimal? UnitCost { get; set; }

        [Display(Name = "Amount")]
        public decimal? Amount { get; set; }
    }
}

#endregion

#region SIMSDBContext

namespace WelleRel.Models
{
    /// <summary>
    /// Selects the MySQL provider configuration for this context instead of EF's default SQL Server
    /// setup.
    /// </summary>
    [DbConfigurationType(typeof(MySqlEFConfiguration))]
    public class SIMSDBContext : DbContext
    {
        public SIMSDBContext()
            : base("SIMSDBContext")
        {
            // A null initializer turns off EF's create or migrate checks, so the context uses the
            // existing tables as they are. A mismatch between these classes and the schema only
            // shows up when a query runs.
            Database.SetInitializer<SIMSDBContext>(null);
            ((IObjectContextAdapter)this).ObjectContext.CommandTimeout = 250;
        }

        public DbSet<Units> Units { get; set; }
        public DbSet<Supplies> Supplies { get; set; }
        public DbSet<Requests> Requests { get; set; }
        public DbSet<RequestedSupplies> RequestedSupplies { get; set; }
        /// <summary>
        /// Callers reach this set under the property name RequestSignatorites.
        /// </summary>
        public DbSet<RequestSignatories> RequestSignatorites { get; set; }
        public DbSet<Users> Users { get; set; }
        public DbSet<Offices> Offices { get; set; }
        public DbSet<StockCards> StockCards { get; set; }
        public DbSet<AdjustmentsHeader> AdjustmentHeader { get; set; }
        public DbSet<AdjustmentDetails> AdjustmentDetails { get; set; }


    }
}

#endregion

#region StockCards

namespace WelleRel.Models
{
    /// <summary>
    /// Each row is one movement of a supply, with a received, an issued and a balance group of
    /// quantity, unit cost and total cost. The balance is stored on the row, not computed here.
    /// </summary>
    [Table("stockcards")]
    public class StockCards
    {
        [Key]
        public int id { get; set; }
        public DateTime date { get; set; }
        public int supply_id { get; set; }
        public string reference { get; set; }
        public string organization { get; set; }
        public int? received_quantity { get; set; }
        public decimal? received_cost { get; set; }
        public decimal? total_received_cost { get; set; }
        public int? issued_quantity { get; set; }
        public decimal? issued_cost { get; set; }
        public decimal? total_issued_cost { get; set; }
        public int? balance_quantity { get; set; }
        public decimal? balance_cost { get; set; }
        public decimal? total_balance_cost { get; set; }
        public DateTime created_at { get; set; }

        [ForeignKey("supply_id")]
        public virtual Supplies FKSupply { get; set; }
    }
}

#endregion

#region StockCardVM

namespace WelleRel.Models
{
    /// <summary>
    /// Every field is a string, so dates, quantities and day counts must be formatted by the code
    /// that fills it.
    /// </summary>
    public class StockCardVM
    {
        [Display(Name = "Stock No.")]
        public string StockNo { get; set; }

        [Display(Name = "Item")]
        public string Item { get; set; }

        [Display(Name = "Description")]
        public string Description { get; set; }

        [Display(Name = "Re-Order Point")]
        public string ReOrderPoint { get; set; }

        [Display(Name = "Unit of Measurement")]
        public string UnitOfMeasurement { get; set; }

        public List<StockCardDetails> Details { get; set; }
    }

    public class StockCardDetails
    {
        [Display(Name = "Date")]
        public string Date { get; set; }

        [Display(Name = "Reference")]
        public string Reference { get; set; }

        [Display(Name = "Receipt Qty")]
        public string ReceiptQty { get; set; }

        [Display(Name = "Issue Qty")]
        public string IssueQty { get; set; }

        [Display(Name = "Office")]
        public string Office { get; set; }
        
        [Display(Name = "Balace Qty")]
        public string BalanceQty { get; set; }

        [Display(Name = "No. of Days to Consume")]
        public string NoOfDaysToConsume { get; set; }

    }

    /// <summary>
    /// Has the same header fields as StockCardVM, but its detail rows add unit and total costs for
    /// the receipt, issue and balance columns.
    /// </summary>
    public class SupplyLedgerCardVM
    {
        [Display(Name = "Stock No.")]
        public string StockNo { get; set; }

        [Display(Name = "Item")]
        public string Item { get; set; }

        [Display(Name = "Description")]
        public string Description { get; set; }

        [Display(Name = "Re-Order Point")]
        public string ReOrderPoint { get; set; }

        [Display(Name = "Unit of Measurement")]
        public string UnitOfMeasurement { get; set; }

        public List<SupplyLedgerCardDetails> Details { get; set; }
    }

    public class SupplyLedgerCardDetails
    {
        [Display(Name = "Date")]
        public string Date { get; set; }

        [Display(Name = "Reference")]
        public string Reference { get; set; }

        [Display(Name = "Receipt Qty")]
        public string ReceiptQty { get; set; }

        [Display(Name = "Unit Cost")]
        public string ReceiptCost { get; set; }

        [Display(Name = "Total Cost")]
        public string ReceiptTotalCost { get; set; }

        [Display(Name = "Issue Qty")]
        public string IssueQty { get; set; }

        [Display(Name = "Unit Cost")]
        public string IssueCost { get; set; }

        [Display(Name = "Total Cost")]
        public string IssueTotalCost { get; set; }

        [Display(Name = "Receipt Qty")]
        public string BalanceQty { get; set; }
        
        [Display(Name = "Unit Cost")]
        public string BalanceCost { get; set; }
        
        [Display(Name = "Total Cost")]
        public string BalanceTotalCost { get; set; }

        [Display(Name = "No. of Days to Consume")]
        public string NoOfDaysToConsume { get; set; }

    }
}

#endregion

#region Supplies

namespace WelleRel.Models
{
    [Table("supplies")]
    public class Supplies
    {
        [Key]
        public int id { get; set; }

        [Display(Name = "Stock No.")]
        public string stocknumber { get; set; }

        [Display(Name = "Details")]
        public string details { get; set; }

        /// <summary>
        /// Not nullable, so every supply must name a unit through FKUnit.
        /// </summary>
        [Display(Name = "Unit")]
        public int unit_id { get; set; }

        [Display(Name = "Reorder Point")]
        public int reorderpoint { get; set; }

        [ForeignKey("unit_id")]
	public virtual Units FKUnit { get; set; }

    }
}

#endregion

#region Units

namespace WelleRel.Models
{
    /// <summary>
    /// Unlike the other entities it has no Table attribute, so its table name comes from EF's
    /// naming convention.
    /// </summary>
    public class Units
    {
        [Key]
        public int id { get; set; }

        [Display(Name = "Unit Name")]
        public string name { get; set; }

        [Display(Name = "Abbreviation")]
        public string abbreviation { get; set; }
    }
}

#endregion

#region Users

namespace WelleRel.Models
{
    [Table("users")]
    public class Users
    {
        [Key]
        public int id { get; set; }

        [Display(Name = "Last Name")]
        public string lastname { get; set; }

        [Display(Name = "First Name")]
        public string firstname { get; set; }

        [Display(Name = "Designation")]
        public string position { get; set; }

        /// <summary>
        /// Office holds text and is not a foreign key to the offices table.
        /// </summary>
        [Display(Name = "Office")]
        public string Office { get; set; }
    }
}

#endregion

#region RequestSignatories

namespace WelleRel.Models
{
    /// <summary>
    /// The key is a string, and names and designations are stored as text, not as links to users.
    /// </summary>
    [Table("requests_signatories")]
    public class RequestSignatories
    {
        [Key]
        public string id { get; set; }
        public int request_id { get; set; }

        [Display(Name = "Requested by")]
        public string requestor_name { get; set; }

        [Display(Name = "Designation")]
        public string requestor_designation { get; set; }

        [Display(Name = "Approved by")]
        public string approver_name { get; set; }

        [Display(Name = "Designation")]
        public string approver_designation { get; set; }

        [ForeignKey("request_id")]
        public virtual Requests FKRequest { get; set; }

    }
}

#endregion

#endregion

#region FilterConfigs

namespace WelleRel
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            // Applies to every MVC action. When custom errors are on, an unhandled exception
            // renders the error view.
            filters.Add(new HandleErrorAttribute());
        }
    }
}

#endregion

#region WebApiConfigs

namespace WelleRel
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API routes
            config.MapHttpAttributeRoutes();

            // Because id is optional, both api/name and api/name/5 reach the named controller.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}

#endregion
