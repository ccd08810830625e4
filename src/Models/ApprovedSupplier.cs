/*
 * Describes one approved-supplier record as a SQLite table row whose properties also carry FormGen
 * form and list attributes, so one class sets storage, input-form layout and list columns. Each
 * record names a supplier picked from the Supplier lookup and how it was approved. For each
 * certification scheme it holds a date paired with a PDF certificate kept as a byte array. The
 * third FormGenerator argument numbers the fields from 0 to 20, with each date and its certificate
 * taking consecutive numbers. It ends with the approving operator, an approval entry kept as a
 * string and a signature stored as bytes.
 */
using System;
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    /// <summary>
    /// FormDetails' first argument repeats the class name; its strings and number are read by
    /// FormGen, not by SQLite, so changing them affects the form and not the table.
    /// </summary>
    [FormDetails("ApprovedSupplier", "Approved Suppliers", "Approved Suppliers", "truck", 61649)]
    public class ApprovedSupplier
    {
        /// <summary>
        /// Each new instance gets a fresh Guid when constructed, so a record already has a unique
        /// key before it is first inserted.
        /// </summary>
        [PrimaryKey]
        public Guid ApprovedSupplierID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// The supplier is stored as text chosen from the Supplier table's fldSupplierName values
        /// through LookUpList, not as a Guid link, and it defaults to an empty string rather than
        /// null.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Supplier", 0, true), ListGenerator("Supplier", ListItemTypeEnum.Label, true), LookUpList(typeof(Supplier), "Supplier", "fldSupplierName")]
        public string Supplier { get; set; } = string.Empty;

        /// <summary>
        /// The string array gives the RadioGroup its two choices; the stored value is the chosen
        /// text, which stays empty until one is picked.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Means of Approval", 1, false, new string[] { "Desktop audit", "Site visit" }), ListGenerator("Means of Approval", ListItemTypeEnum.Label, true)]
        public string MeansOfApproval { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to the local time at which the object was created, so a form saved without
        /// editing stores that moment rather than a blank date.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.DateTime, "Date approved until", 1), ListGenerator("Date approved until", ListItemTypeEnum.Label, true)]
        public DateTime DateApproved { get; set; } = DateTime.Now;

        // Food Authority --------------------------------------------------------------
        [FormGenerator(ComponentTypeEnum.DateTime, "Food Authority", 2), ListGenerator("Food Authority", ListItemTypeEnum.Label, false)]
        public DateTime FoodAuthority { get; set; } = DateTime.Now;

        /// <summary>
        /// Each scheme in this block follows the same pattern: a DateTime defaulting to creation
        /// time plus a PDF held whole as bytes in the row, null until a file is picked, and all of
        /// them pass false to ListGenerator, unlike the first three fields.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "FA Certificate", 3), ListGenerator("FA Certificate", ListItemTypeEnum.Label, false)]
        public byte[] FACertificate { get; set; } = null;

        // HACCP --------------------------------------------------------------
        [FormGenerator(ComponentTypeEnum.DateTime, "HACCP", 4), ListGenerator("HACCP", ListItemTypeEnum.Label, false)]
        public DateTime HACCP { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "HACCP Certificate", 5), ListGenerator("HACCP Certificate", ListItemTypeEnum.Label, false)]
        public byte[] HACCPCertificate { get; set; } = null;

        // SQL --------------------------------------------------------------
        [FormGenerator(ComponentTypeEnum.DateTime, "SQL", 6), ListGenerator("SQL", ListItemTypeEnum.Label, false)]
        public DateTime SQL { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "SQL Certificate", 7), ListGenerator("SQL Certificate", ListItemTypeEnum.Label, false)]
        public byte[] SQLCertificate { get; set; } = null;

        // BRC --------------------------------------------------------------
        [FormGenerator(ComponentTypeEnum.DateTime, "BRC", 8), ListGenerator("BRC", ListItemTypeEnum.Label, false)]
        public DateTime BRC { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "BRC Certificate", 9), ListGenerator("BRC Certificate", ListItemTypeEnum.Label, false)]
        public byte[] BRCCertificate { get; set; } = null;

        // WQA --------------------------------------------------------------
        [FormGenerator(ComponentTypeEnum.DateTime, "WQA", 10), ListGenerator("WQA", ListItemTypeEnum.Label, false)]
        public DateTime WQA { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "WQA Certificate", 11), ListGenerator("WQA Certificate", ListItemTypeEnum.Label, false)]
        public byte[] WQACertificate { get; set; } = null;

        // FSSC --------------------------------------------------------------
        [FormGenerator(ComponentTypeEnum.DateTime, "FSSC", 12), ListGenerator("FSSC", ListItemTypeEnum.Label, false)]
        public DateTime FSSC { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "FSSC Certificate", 13), ListGenerator("FSSC Certificate", ListItemTypeEnum.Label, false)]
        public byte[] FSSCCertificate { get; set; } = null;

        // EXPORT --------------------------------------------------------------
        [FormGenerator(ComponentTypeEnum.DateTime, "EXPORT", 14), ListGenerator("EXPORT", ListItemTypeEnum.Label, false)]
        public DateTime EXPORT { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "Export Certificate", 15), ListGenerator("Export Certificate", ListItemTypeEnum.Label, false)]
        public byte[] ExportCertificate { get; set; } = null;

        // IMPORT --------------------------------------------------------------
        [FormGenerator(ComponentTypeEnum.DateTime, "IMPORT", 16), ListGenerator("IMPORT", ListItemTypeEnum.Label, false)]
        public DateTime IMPORT { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "Import Certificate", 17), ListGenerator("Import Certificate", ListItemTypeEnum.Label, false)]
        public byte[] ImportCertificate { get; set; } = null;

        /// <summary>
        /// The approver's name comes from the Operator table's fldOperatorName, the same lookup
        /// Cook and CalibrationRecord use for staff, and stays null until one is chosen.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Approved By", 18), ListGenerator("Approved By", ListItemTypeEnum.Label, false), LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        public string ApprovedBy { get; set; } = null;

        [FormGenerator(ComponentTypeEnum.DateTime, "Approved On", 19), ListGenerator("Approved On", ListItemTypeEnum.Label, false)]
        public string ApprovedOn { get; set; } = null;

        /// <summary>
        /// The signature is kept as raw bytes in the row and uses the Signature list item type; it
        /// is null until the form supplies one.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.Signature, "Signature", 20), ListGenerator("Signature", ListItemTypeEnum.Signature, false)]
        public byte[] Signature { get; set; } = null;
    }
}
