/*
 * Defines the record for a shelf life lab test, stored through sqlite-net and laid out by FormGen
 * attributes indexed 0 to 16. Each entry, grouped by its date, ties a batch, product and test day
 * chosen from lookups to one plate count text field and seven organism results, each picked from a
 * fixed set of text choices. Comments, corrective action, a PDF lab report reference, the operator
 * and signature bytes finish the record. All strings lack initializers and stay null until set.
 */
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;
using System;

namespace SOLMEREX.Models
{
    [FormDetails("ShelfLifeTesting", "Shelf Life Testing Form", "Shelf Life Testing", "vial", 0xf492)]
    public class ShelfLifeTesting
    {
        [PrimaryKey]
        public Guid ShelfLifeTestingID { get; set; } = Guid.NewGuid();
        /// <summary>
        /// The date defaults to construction time and is the grouping column; it and BatchNumber
        /// are the two fields whose FormGenerator passes true.
        /// </summary>
        [DataGridGroupByColumn]
        [ListGenerator("Date", ListItemTypeEnum.Date, true)]
        [FormGenerator(ComponentTypeEnum.Date, "Date", 0,true)]
        public DateTime ShelfLifeTestingDate { get; set; } = DateTime.Now;
        /// <summary>
        /// BatchNumber draws from the Batch type's fldBatchNo column; the lookups for Product and
        /// Day follow the same type, name and column pattern.
        /// </summary>
        [LookUpList(typeof(Batch), "Batch", "fldBatchNo")]
        [ListGenerator("Batch Number", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Batch Number", 1, true)]
        public string BatchNumber { get; set; }
        [LookUpList(typeof(Product), "Product", "fldProductDescription")]
        [ListGenerator("Product", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Product", 2, false)]
        public string Product { get; set; }
        /// <summary>
        /// The Days lookup reads a column named Day, without the fld prefix the other lookups use.
        /// </summary>
        [LookUpList(typeof(Days), "Days", "Day")]
        [ListGenerator("Day", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Day", 3, false)]
        public string Day { get; set; }
        /// <summary>
        /// SPC is free text rather than a choice list, so any value can be saved.
        /// </summary>
        [ListGenerator("SPC", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "SPC", 4, false)]
        public string SPC { get; set; }
        /// <summary>
        /// E. Coli offers two choices; the organism fields below offer two, three or five, and each
        /// stores the selected label string, such as &lt;10 or NOT DETECTED.
        /// </summary>
        [ListGenerator("E. Coli", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "E. Coli", 5, false, "<3", "NOT ACCEPTABLE")]
        public string Ecoli { get; set; }
        [ListGenerator("Salmonella", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Salmonella", 6, false, "NOT DETECTED", "DETECTED")]
        public string Salmonella { get; set; }
        [ListGenerator("Staphylococci CP", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Staphylococci CP", 7, false, "<10", "<100", "NOT ACCEPTABLE")]
        public string StaphylococciCP { get; set; }
        [ListGenerator("Listeria Mono", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Listeria Mono", 8, false, "NOT DETECTED", "DETECTED")]
        public string ListeriaMono { get; set; }
        [ListGenerator("Clostridium perfringens", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Clostridium perfringens", 9, false, "<10", "<100", "NOT ACCEPTABLE")]
        public string ClostridiumPerfringens { get; set; }
        /// <summary>
        /// Entero has the widest set: four upper bounds from &lt;10 to &lt;10,000 plus NOT
        /// ACCEPTABLE, five choices in all.
        /// </summary>
        [ListGenerator("Entero", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Entero", 10, false, "<10", "<100", "<5,000", "<10,000", "NOT ACCEPTABLE")]
        public string Entero { get; set; }
        [ListGenerator("Bacillus cereus", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Bacillus cereus", 11, false, "<10", "<100", "NOT ACCEPTABLE")]
        public string BacillusCereus { get; set; }
        [ListGenerator("Comments", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Comments", 12, false)]
        public string Comments { get; set; }
        [ListGenerator("Corrective Action", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Corrective Action", 13, false)]
        public string CorrectiveAction { get; set; }
        /// <summary>
        /// LabTest is a string fed by a PDF picker and listed with the PDF item type; its
        /// FormGenerator leaves out the fourth argument, so it takes that parameter's declared
        /// default.
        /// </summary>
        [ListGenerator("Lab Test", ListItemTypeEnum.PDF, true)]
        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "Lab Test", 14)]
        public string LabTest { get; set; }
        [LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        [ListGenerator("Operator", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Operator", 15, false)]
        public string Operator { get; set; }
        /// <summary>
        /// Signature is stored as bytes and is the last field, at index 16.
        /// </summary>
        [ListGenerator("Signature", ListItemTypeEnum.Signature, true)]
        [FormGenerator(ComponentTypeEnum.Signature, "Signature", 16, false)]
        public byte[] Signature { get; set; }

    }
}
