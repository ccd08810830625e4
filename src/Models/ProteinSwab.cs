/*
 * Defines the record for a protein swab test, stored through sqlite-net and laid out by FormGen
 * attributes in the order 0 to 6. A dated entry, grouped by date, names a swab location and
 * operator from lookups, records a result from four choices with comments and corrective action,
 * and carries signature bytes. Unlike PreOpCheck, its strings have no initializer and stay null
 * until set.
 */
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;
using System;

namespace SOLMEREX.Models
{
    [FormDetails("ProteinSwab", "Protein Swab Form", "Protein Swab", "vial", 0xf492)]
    public class ProteinSwab
    {
        [PrimaryKey]
        public Guid ProteinSwabID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// The date defaults to the local time at construction, and DataGridGroupByColumn marks it
        /// as the grouping column; it is the only field here whose FormGenerator passes true.
        /// </summary>
        [DataGridGroupByColumn]
        [ListGenerator("Date", ListItemTypeEnum.Date, true)]
        [FormGenerator(ComponentTypeEnum.Date, "Date", 0, true)]
        public DateTime ProteinSwabDate { get; set; } = DateTime.Now;

        [LookUpList(typeof(PalletLocation), "PalletLocation", "fldPalletLocationDescription")]
        [ListGenerator("Swab Location", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Swab Location", 1, false)]
        public string SwabLocation { get; set; }

        /// <summary>
        /// Result offers the four choices 1 to 4 and stores the chosen one as text, not as a
        /// number.
        /// </summary>
        [ListGenerator("Result", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Result", 2, false, "1","2","3","4")]
        public string Result { get; set; }
        [ListGenerator("Comments", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Comments", 3, false)]
        public string  Comments { get; set; }
        /// <summary>
        /// CorrectiveAction has a FormGenerator but no ListGenerator, unlike every other non-key
        /// property here.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.ShortString, "Corrective Action", 4, false)]
        public string  CorrectiveAction { get; set; }
        [LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        [ListGenerator("Operator",ListItemTypeEnum.Label,true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Operator",5, false)]
        public string  Operator  { get; set; }
        [ListGenerator("Signature", ListItemTypeEnum.Signature, true)]
        [FormGenerator(ComponentTypeEnum.Signature, "Signature", 6, false)]
        public byte[] Signature { get; set; }
    }
}
