/*
 * Defines the visitor log record covering a visit from arrival to departure. It holds visitor
 * details, reason, comments, a service docket, times in and out, the visitor's signature, and a
 * staff sign-off with its own signature. Unlike the other models, most string properties here have
 * no initializer, so they start as null rather than empty. The staff member's name comes from the
 * Operator lookup by name, so the record stores the name text.
 */
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;
using System;

namespace SOLMEREX.Models
{
    [FormDetails("VisitorLog", "Visitor Log Form", "Visitor Log", "user-clock", 62717)]
    public class VisitorLog
    {
        [PrimaryKey] 
        public Guid VisitorLogID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Each record defaults to the local date and time at which it was constructed.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.DateTime, "Date", 0, true)]
        [ListGenerator("Date", ListItemTypeEnum.Date, true)]
        public DateTime VisitorLogDate { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.ShortString, "Visitor Name", 1)]
        [ListGenerator("Visitor Name", ListItemTypeEnum.Label, true)]
        public string VisitorName { get; set; }

        [FormGenerator(ComponentTypeEnum.ShortString, "Company", 2)]
        [ListGenerator("Company", ListItemTypeEnum.Label, true)]
        public string Company { get; set; }

        [FormGenerator(ComponentTypeEnum.ShortString, "Tel", 3)]
        [ListGenerator("Tel", ListItemTypeEnum.Label, true)]
        public string Tel { get; set; }

        [FormGenerator(ComponentTypeEnum.ShortString, "Email", 4)]
        [ListGenerator("Email", ListItemTypeEnum.Label, true)]
        public string Email { get; set; }

        [FormGenerator(ComponentTypeEnum.Time, "Time In", 5)]
        [ListGenerator("Time In", ListItemTypeEnum.Label, true)]
        public DateTime TimeIn { get; set; } = DateTime.Now;

        /// <summary>
        /// The five options are plain text, and the chosen one is stored as that string.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Reason", 6, components: new string[] { "REPAIR", "MAINTENANCE", "SUPPLIER", "CUSTOMER", "OTHER"})]
        [ListGenerator("Reason", ListItemTypeEnum.Label, true)]
        public string Reason { get; set; }

        [FormGenerator(ComponentTypeEnum.ShortString, "Comments", 7)]
        [ListGenerator("Comments", ListItemTypeEnum.Label, true)]
        public string Comments { get; set; }

        /// <summary>
        /// Declared with a Blob component but held in a string property.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.Blob, "Service Docket", 8)]
        [ListGenerator("Service Docket", ListItemTypeEnum.Label, true)]
        public string ServiceDocket { get; set; }

        /// <summary>
        /// Defaults to construction time like TimeIn, so a new record shows the same in and out
        /// time until Time Out is edited.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.Time, "Time Out", 9)]
        [ListGenerator("Time Out", ListItemTypeEnum.Label, true)]
        public DateTime TimeOut { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.Signature, "Visitor Signature", 10)]
        [ListGenerator("Visitor Signature", ListItemTypeEnum.Signature, true)]
        public byte[] VisitorSignature { get; set; }

        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "GB Staff Member Sign Off", 11)]
        [ListGenerator("GB Staff Member Sign Off", ListItemTypeEnum.Label, true)]
        [LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        public string GBStaffMemberSignOff { get; set; }

        /// <summary>
        /// Starts null, as does the visitor signature, until a signature is captured.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.Signature, "GB Staff Member Signature", 12)]
        [ListGenerator("GB Staff Member Signature", ListItemTypeEnum.Signature, true)]
        public byte[] GBStaffMemberSignature { get; set; }

        /// <summary>
        /// Held as free text; nothing in this class computes it from TimeIn and TimeOut.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.ShortString, "Duration", 13)]
        [ListGenerator("Duration", ListItemTypeEnum.Label, true)]
        public string Duration { get; set; }
    }
}
