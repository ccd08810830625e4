using System;
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    /// <summary>
    /// A form for recording the results of a listeria swab test.
    /// </summary>
    [FormDetails("ListeriaSwab", "Listeria Swab Form", "Listeria Swab", "vial", 0xf492)]
    public class ListeriaSwab
    {
        /// <summary>
        /// Gets or sets the listeria swab identifier.
        /// </summary>
        /// <value>The listeria swab identifier.</value>

        [PrimaryKey]
        public Guid ListeriaSwabID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the listeria swab date.
        /// </summary>
        /// <value>The listeria swab date.</value>
        [DataGridGroupByColumn]
        [ListGenerator("Date", ListItemTypeEnum.Date, true)]
        [FormGenerator(ComponentTypeEnum.Date, "Date", 0, true)]
        public DateTime ListeriaSwabDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Gets or sets the listeria swab location.
        /// </summary>
        /// <value>The listeria swab location.</value>

        [LookUpList(typeof(PalletLocation), "PalletLocation", "fldPalletLocationDescription")]
        [ListGenerator("Swab Location", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Swab Location", 1)]
        public string SwabLocation { get; set; }

        /// <summary>
        /// Gets or sets the result of the swab.
        /// </summary>
        /// <value>The result.</value>

        [ListGenerator("Result", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "Result", 2, options: new string[] { "Not Detected", "Detected" })]
        public string Result { get; set; }

        /// <summary>
        /// Gets or sets the comments about the swab test.
        /// </summary>
        /// <value>The comments.</value>

        [ListGenerator("Comments", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Comments", 3)]
        public string Comments { get; set; }

        /// <summary>
        /// Gets or sets the corrective action.
        /// </summary>
        /// <value>The corrective action.</value>

        [ListGenerator("Corrective Action", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Corrective Action", 4)]
        public string CorrectiveAction { get; set; }

        /// <summary>
        /// Gets or sets the operator who conducted the swab.
        /// </summary>
        /// <value>The operator.</value>

        [LookUpList(typeof(Operator), nameof(Operator), "fldOperatorName")]
        [ListGenerator("Operator", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Operator", 5)]
        public string Operator { get; set; }

        /// <summary>
        /// Gets or sets the operator's sign off.
        /// </summary>
        /// <value>The signature.</value>

        [ListGenerator("Siganture", ListItemTypeEnum.Signature, true)]
        [FormGenerator(ComponentTypeEnum.Signature, "Siganture", 6)]
        public string Siganture { get; set; }
    }
}
