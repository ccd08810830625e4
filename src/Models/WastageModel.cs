/*
 * Defines the wastage record, which notes the product wasted, its batch, the reason, the weight in
 * kilograms and what happens to it next, plus operator and signature. The same file also defines
 * the Batch lookup table. Description, batch number and operator are chosen from Product, Batch
 * and Operator rows by their text columns, so each field stores that text rather than the row key.
 * Every list attribute here passes isCritial: false by name.
 */
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;
using System;

namespace SOLMEREX.Models
{
    [FormDetails("Wastage", "Wastage Form", "Wastage", "chart-line", 61953)]
    public class Wastage
    {
        [PrimaryKey] 
        public Guid WastageID { get; set; } = Guid.NewGuid();

        [FormGenerator(ComponentTypeEnum.DateTime, "Date", 0, true)]
        [ListGenerator("Date", ListItemTypeEnum.Date, isCritial: false)]
        public DateTime Date { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Description", 1)]
        [ListGenerator("Description", isCritial: false)]
        [LookUpList(typeof(Product), "Product", "fldProductDescription")]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Stores the fldBatchNo text, not the numeric fldBatchID key of the Batch row.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Batch Number", 2)]
        [ListGenerator("Batch Number", isCritial: false)]
        [LookUpList(typeof(Batch), "Batch", "fldBatchNo")]
        public string BatchNumber { get; set; } = string.Empty;

        /// <summary>
        /// The chosen reason is stored as its option text, for example "Under/Over Weight".
        /// </summary>
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Reason", 3, components: new string[] { "Breakage", "Colour Deviation", "Under/Over Weight", "Off Cuts", "Spoilage", "Repack", "Contamination", "Other" })]
        [ListGenerator("Reason", isCritial: false)]
        public string Reason { get; set; } = string.Empty;

        /// <summary>
        /// Starts at 0 until a weight is entered.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "KG", 4, false, true, 3)]
        [ListGenerator("KG", isCritial: false)]
        public decimal KG { get; set; }

        [FormGenerator(ComponentTypeEnum.RadioGroup, "Further Use", 5, components: new string[] { "Disposal", "Rework", "Special Sale", "Other" })]
        [ListGenerator("Further Use", isCritial: false)]
        public string FurtherUse { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.ShortString, "Comments", 6)]
        [ListGenerator("Comments", isCritial: false)]
        public string Comments { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Operator", 7)]
        [ListGenerator("Operator", isCritial: false)]
        [LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        public string Operator { get; set; } = string.Empty;

        /// <summary>
        /// Null until a signature is captured.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.Signature, "Signature", 8)]
        [ListGenerator("Signature", isCritial: false)]
        public byte[] Signature { get; set; } = null;
    }

    /// <summary>
    /// Lookup table for BatchNumber above; its key is a number, while the wastage record keeps the
    /// batch number text.
    /// </summary>
    public class Batch
    {
        [PrimaryKey] public long fldBatchID { get; set; }
        public string fldBatchNo { get; set; }
    }
}
