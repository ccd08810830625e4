/*
 * Models one CCP cooking record as a SQLite row, with FormGen attributes laying out its form and
 * list columns. It links a cook number to a batch and a product chosen from lookups. It records
 * when the product entered and left the 70C hold, readings at 12 and 24 hours, and when it passed
 * 52C and 12C. It also holds the production and packing operators with their signatures and PDF
 * charts. Two read-only string properties derive elapsed times from those timestamps each time
 * they are read.
 */
using System;
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    [FormDetails("Cook", "CCP Product Temperature Form", "Cook", "temperature-high", 63337)]
    public class Cook
    {
        [PrimaryKey]
        public Guid CookID { get; set; } = Guid.NewGuid();

        [FormGenerator(ComponentTypeEnum.NumberUpDown, "Cook Number", 0), ListGenerator("Cook Number", ListItemTypeEnum.Label, true)]
        public long CookNumber { get; set; }

        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Batch Number", 1), ListGenerator("Batch Number", ListItemTypeEnum.Label, true), LookUpList(typeof(Batch), "Batch", "fldBatchNo")]
        public string BatchNumber { get; set; }

        /// <summary>
        /// The Product lookup passes ProductFullDescription twice, so both arguments after the
        /// table name refer to the same member name of Product rather than an fld column.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Product", 2), ListGenerator("Product", ListItemTypeEnum.Label, true), LookUpList(typeof(Product), "Product", "ProductFullDescription", "ProductFullDescription")]
        public string Product { get; set; }

        /// <summary>
        /// Every DateTime here defaults to creation time, so a pair of times left unedited differs
        /// by only a moment and the durations below format as 00:00.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.DateTime, "Start CCP @ 70C", 3), ListGenerator("Start CCP @ 70C", ListItemTypeEnum.Date, false)]
        public DateTime StartCCP_70C { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.DateTime, "End CCP @ 70C", 4), ListGenerator("End CCP @ 70C", ListItemTypeEnum.Date, false)]
        public DateTime EndCCP_70C { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "Cooking Chart", 5), ListGenerator("Cooking Chart", ListItemTypeEnum.PDF, false)]
        public byte[] CookingChart { get; set; }

        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Operator Production", 5), ListGenerator("Operator Production", ListItemTypeEnum.Label, false), LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        public string OperatorProduction { get; set; }

        [FormGenerator(ComponentTypeEnum.Signature, "Signature", 6), ListGenerator("Signature", ListItemTypeEnum.Signature, false)]
        public byte[] Signature { get; set; }

        [FormGenerator(ComponentTypeEnum.DateTime, "Time 12h", 8), ListGenerator("Time 12h", ListItemTypeEnum.Label, false)]
        public DateTime Time_12h { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Temp 12h", 7, false, true, 1), ListGenerator("Temp 12h", ListItemTypeEnum.Label, false)]
        public decimal Temp_12h { get; set; }

        [FormGenerator(ComponentTypeEnum.DateTime, "Time 24h", 10), ListGenerator("Time 24h", ListItemTypeEnum.Date, false)]
        public DateTime Time_24h { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Temp 24h", 9, false, true, 1), ListGenerator("Temp 24h", ListItemTypeEnum.Label, false)]
        public decimal Temp_24h { get; set; }

        [FormGenerator(ComponentTypeEnum.DateTime, "CCP @ 52C", 11), ListGenerator("CCP @ 52C", ListItemTypeEnum.Date, false)]
        public DateTime CCP_52C { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.DateTime, "CCP @ 12C", 12), ListGenerator("CCP @ 12C", ListItemTypeEnum.Date, false)]
        public DateTime CCP_12C { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "Data Logger Chart", 12), ListGenerator("Data Logger Chart", ListItemTypeEnum.PDF, false)]
        public byte[] DataLoggerChart { get; set; }

        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Operator Packing", 13), ListGenerator("Operator Packing", ListItemTypeEnum.Label, false), LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        public string OperatorPacking { get; set; }

        [FormGenerator(ComponentTypeEnum.Signature, "Signature_18", 14), ListGenerator("Signature_18", ListItemTypeEnum.Signature, false)]
        public byte[] Signature_18 { get; set; }

        /// <summary>
        /// Computed from the two 70C times on every read, with no setter. hh keeps only the hours
        /// part of the TimeSpan, so 10:00 to 11:30 gives "01:30", a 25h30m span also gives "01:30",
        /// and an end before the start shows the same digits with no minus sign.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.ShortString, "Holding Time", 15), ListGenerator("Holding Time", ListItemTypeEnum.Label, true)]
        public string HoldingTime { get { return (EndCCP_70C - StartCCP_70C).ToString(@"hh\:mm"); } }

        /// <summary>
        /// The same calculation gives the 52C to 12C cooling time: 08:15 to 14:45 gives "06:30",
        /// and days and sign are dropped in the same way.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.ShortString, "Time CCP 52-12C", 16), ListGenerator("Time CCP 52-12C", ListItemTypeEnum.Label, true)]
        public string Time_CCP_52_12C { get { return (CCP_12C - CCP_52C).ToString(@"hh\:mm"); } }
    }
}
