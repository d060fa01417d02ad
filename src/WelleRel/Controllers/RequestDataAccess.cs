using WelleRel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;

namespace WelleRel.Controllers
{
    public class RequestsDataAccess : Controller
    {


        private SIMSDBContext db = new SIMSDBContext();
        /// <summary>
        /// Builds the view model for the request whose local number equals RISNo. A matching
        /// request must exist, because its fields are read directly.
        /// </summary>
        public RequestVM GetRIS(string RISNo)
        {
            Requests RISHeader = db.Requests.FirstOrDefault(d => d.local == RISNo);
            // With no signatory row, names come from offices. A top-level office (no head_office)
            // has its requester taken from the first office whose code contains "A" plus its own
            // code, and is approved by its own head. Otherwise the office head requests and the
            // parent office head approves.
            RequestSignatories Signatory = db.RequestSignatorites.FirstOrDefault(d => d.FKRequest.local == RISNo);
            // Issuer and releaser may be unset; their names are then null.
            Users issuer = db.Users.FirstOrDefault(d => d.id == RISHeader.issued_by);
            Users releaser = db.Users.FirstOrDefault(d => d.id == RISHeader.released_by);
            RequestVM model = new RequestVM()
            {
                RISNo = RISHeader.local,
                Office = RISHeader.FKOffice.name,
                Division = RISHeader.FKOffice.head_office == null ? string.Empty : RISHeader.FKOffice.FKOffice.name,
                ResponsibilityCenter = RISHeader.FKOffice.code,
                Purpose = RISHeader.purpose,
                Status = RISHeader.status,
                ApprovedAt = RISHeader.approved_at
                ,
                RequestedAt = (DateTime)RISHeader.created_at,
                RequestedBy = Signatory == null ? 
                                   RISHeader.FKOffice.head_office == null ? 
                                             db.Offices.Where(d=>d.code.Contains("A" + RISHeader.FKOffice.code)).FirstOrDefault().head : RISHeader.FKOffice.head
                                   :Signatory.requestor_name,
                RequestedByDesignation = Signatory == null ? 
                                             RISHeader.FKOffice.head_office == null ? 
                                             db.Offices.Where(d=>d.code.Contains("A"+RISHeader.FKOffice.code)).FirstOrDefault().head_title : RISHeader.FKOffice.head_title
                                           : Signatory.requestor_designation,
                ApprovedBy = Signatory == null ? RISHeader.FKOffice.head_office == null ? RISHeader.FKOffice.head:RISHeader.FKOffice.FKOffice.head : Signatory.approver_name,
                ApprovedByDesignation = Signatory == null ? RISHeader.FKOffice.head_office == null ? RISHeader.FKOffice.head_title : RISHeader.FKOffice.FKOffice.head_title : Signatory.approver_designation,
                IssuedBy = issuer == null ? null : issuer.firstname + " " + issuer.lastname,
                FundCluster = null,
                ReleasedBy = releaser == null ? null : releaser.firstname + " " + releaser.lastname,
                ReleasedAt = RISHeader.released_at,
                RequestedSupplies = new List<RequestedSupplies>()
            };
            List<RequestedSupplies> supplies = db.RequestedSupplies.Where(d => d.FKRequests.local == RISNo).ToList();
            model.RequestedSupplies.AddRange(supplies);
            // Lines are listed in stock-number order.
            model.RequestedSupplies = model.RequestedSupplies.OrderBy(d => d.FKSupplies.stocknumber).ToList();
            return model;
        }
    }
}
