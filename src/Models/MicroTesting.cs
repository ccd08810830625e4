using System;
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    /// <summary>
    /// A form for inputting the results of a micro test.
    /// </summary>
    [FormDetails("MicroTesting", "Product Micro Testing Form", "Micro Testing", "vial", 0xf492)]
    public class MicroTesting
    {
        /// <summary>
        /// Gets or sets the identifier for the micro testing record.
        /// </summary>
        /// <value>The micro testing identifier.</value>

        [PrimaryKey]
        public Guid MicroTestingID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the date when the micro testing was conducted.
        /// </summary>
        /// <value>The micro testing date.</value>
        [DataGridGroupByColumn]
        [ListGenerator("Date", ListItemTypeEnum.Date, true)]
        [FormGenerator(ComponentTypeEnum.Date, "Date", 0, true)]
        public DateTime MicroTestingDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Gets or sets the batch number the micro testing was conducted on.
        /// </summary>
        /// <value>The batch number.</value>

        [LookUpList(typeof(Batch), "Batch", "fldBatchNo")]
        [ListGenerator("Batch Number", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Batch Number", 1)]
        public string BatchNumber { get; set; }

        /// <summary>
        /// Gets or sets the product batch number was conducted on.
        /// </summary>
        /// <value>The product.</value>

        [LookUpList(typeof(Product), "Product", "fldProductDescription")]
        [ListGenerator("Product", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Product", 2)]
        public string Product { get; set; }

        /// <summary>
        /// Gets or sets the level of e. coli in the batch/product.
        /// </summary>
        /// <value>The value for e. coli.</value>

        [ListGenerator("E. coli", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "E. coli", 3, options: new string[] { "<3", "NOT ACCEPTABLE" })]
        public string EColi { get; set; }

        /// <summary>
        /// Gets or sets the results of conducting a test for Salmonella.
        /// </summary>
        /// <value>The salmonella.</value>

        [ListGenerator("Salmonella", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Salmonella", 4, options: new string[] { "NOT DETECTED", "DETECTED" })]
        public string Salmonella { get; set; }

        /// <summary>
        /// Gets or sets the level of Staphylococci the batch/product.
        /// </summary>
        /// <value>The Staphylococci.</value>

        [ListGenerator("Staphylococci Coagulase Positive", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Staphylococci Coagulase Positive", 5, options: new string[] { "<100", "NOT ACCEPTABLE" })]
        public string Staphylococci { get; set; }

        /// <summary>
        /// Gets or sets the results of conducting a test for Listeria Monocytogenes.
        /// </summary>
        /// <value>The listeria mono.</value>

        [ListGenerator("Listeria Mono", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Listeria Mono", 6, options: new string[] { "NOT DETECTED", "DETECTED" })]
        public string ListeriaMono { get; set; }

        /// <summary>
        /// Gets or sets the level of Clostridium perfringens the in the batch/product.
        /// </summary>
        /// <value>The Clostridium perfringens.</value>

        [ListGenerator("Clostridium perfringens", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Clostridium perfringens", 7, options: new string[] { "<100", "NOT ACCEPTABLE" })]
        public string ClostridiumPerfringens { get; set; }

        /// <summary>
        /// Gets or sets the value of Bacillus Cerus in the batch/product.
        /// </summary>
        /// <value>The bacillus cereus.</value>

        [ListGenerator("Bacillus cereus", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Bacillus cereus", 8, options: new string[] { "<100", "NOT ACCEPTABLE" })]
        public string BacillusCereus { get; set; }

        /// <summary>
        /// Gets or sets the comments about the test.
        /// </summary>
        /// <value>The comments.</value>

        [ListGenerator("Comments", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Comments", 9)]
        public string Comments { get; set; }

        /// <summary>
        /// Gets or sets the corrective action related to the test.
        /// </summary>
        /// <value>The corrective action.</value>

        [ListGenerator("Corrective Action", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Corrective Action", 10)]
        public string CorrectiveAction { get; set; }

        /// <summary>
        /// Gets or sets the PDF of the lab test.
        /// <value>The lab test.</value>

        [ListGenerator("Lab Test", ListItemTypeEnum.PDF, true)]
        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "Lab Test", 11)]
        public string LabTest { get; set; }

        /// <summary>
        /// Gets or sets the operator who conducted the test.
        /// <value>The operator.</value>

        [LookUpList(typeof(Operator), nameof(Operator), "fldOperatorName")]
        [ListGenerator("Operator", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Operator", 12)]
        public string Operator { get; set; }

        /// <summary>
        /// Gets or sets the operator's signature.
        /// </summary>
        /// <value>The signature.</value>

        [ListGenerator("Signature", ListItemTypeEnum.Signature, true)]
        [FormGenerator(ComponentTypeEnum.Signature, "Signature", 13)]
        public byte[] Signature { get; set; }
    }
}
