/*
 * Defines one stored record of a cooked-product production batch, shaped for SQLite and for form
 * and list generation through attributes. Each property carries a list label, a form component
 * type with a label and a position number, and in three cases a lookup into the Batch, Supplier or
 * Product types. The position numbers run 0 to 15 without gaps or repeats, so adding a field means
 * choosing an unused number.
 */
using System;
using SQLite;
using static SOLMEREX.Form_Creator.FormGen;

namespace SOLMEREX.Models
{
    [FormDetails("ProductionRecordCookedProducts", "Production Record for Cooked Products", "Production Record for Cooked Products", "clipboard", 62248)]
    public class ProductionRecordCookedProducts
    {
        /// <summary>
        /// Each new instance gets a fresh Guid at construction, so a record has a key before
        /// insert; a row read back from the database replaces it through the setter.
        /// </summary>
        [PrimaryKey]
        public Guid ProductionRecordCookedProductsID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// BatchNo is a long, while the Supplier and Product lookups fill strings.
        /// </summary>
        [ListGenerator("Batch No", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Batch No", 1)]
        [LookUpList(typeof(Batch), "Batch", "fldBatchNo")]
        public long BatchNo { get; set; }

        [ListGenerator("Batch Size", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Batch Size", 4)]
        public decimal BatchSize { get; set; } = 0;

        /// <summary>
        /// DateTime.Now is read once at construction, in local time, so the default is when the
        /// object was created.
        /// </summary>
        [ListGenerator("Date Of Cooking", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Date, "Date Of Cooking", 0)]
        public DateTime DateOfCooking { get; set; } = DateTime.Now;

        [ListGenerator("Supplier", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Supplier", 2)]
        [LookUpList(typeof(Supplier), "Supplier", "fldSupplierCode", "fldSupplierName")]
        public string Supplier { get; set; } = String.Empty;

        [ListGenerator("Product", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Product", 3)]
        [LookUpList(typeof(Product), "Product", "fldProductCode", "ProductFullDescription")]
        public string Product { get; set; } = String.Empty;

        [ListGenerator("Program No.", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.NumberUpDown, "Program No.", 5)]
        public long ProgramNo { get; set; }

        [ListGenerator("Oven 1 or 2", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.NumberUpDown, "Oven 1 or 2", 6)]
        public long Oven { get; set; }

        /// <summary>
        /// Without an initializer, both oven times and TimeKept stay at DateTime.MinValue until
        /// set.
        /// </summary>
        [ListGenerator("Time into oven", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Time, "Time into oven", 7)]
        public DateTime TimeIntoOven { get; set; }

        [ListGenerator("Time out of oven", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Time, "Time out of oven", 8)]
        public DateTime TimeOutOfOven { get; set; }

        [ListGenerator("Internal temp of meat", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Internal temp of meat", 9)]
        public decimal InternalTempOfMeat { get; set; }

        /// <summary>
        /// The label holds a line break, and the 10 minute limit is only label text, as nothing in
        /// this class checks it.
        /// </summary>
        [ListGenerator("Time kept at 65° \n Limit to be no less than 10 min", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Time, "Time kept at 65° \n Limit to be no less than 10 min", 10)]
        public DateTime TimeKept { get; set; }

        /// <summary>
        /// The four cooling fields are free text, defaulting to empty rather than null.
        /// </summary>
        [ListGenerator("Cured product 12° 7.5hrs", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Cured product 12° 7.5hrs", 11)]
        public String CuredProduct12 { get; set; } = String.Empty;

        [ListGenerator("Cured product 5° 24hrs", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Cured product 5° 24hrs", 12)]
        public String CuredProduct5 { get; set; } = String.Empty;

        [ListGenerator("Uncured product 12° 6hrs", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Uncured product 12° 6hrs", 13)]
        public String UncuredProduct12 { get; set; } = String.Empty;

        [ListGenerator("Uncured product 5° 24hrs", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Uncured product 5° 24hrs", 14)]
        public String UncuredProduct5 { get; set; } = String.Empty;

        /// <summary>
        /// Null until a signature is captured, so readers must allow for a missing signature.
        /// </summary>
        [ListGenerator("Sign", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Signature, "Sign", 15)]
        public byte[] Sign { get; set; } = null;
    }
}
