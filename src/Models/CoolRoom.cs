using System;
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    /// <summary>
    /// A form for recording temperatures inside cool rooms and freezers.
    /// </summary>
    [FormDetails("CoolRoom", "Coolroom Temp Form", "Cool Room", "temperature-low", 0xf76b)]
    public class CoolRoom
    {
        /// <summary>
        /// Gets or sets the identifier for the cool room record.
        /// </summary>
        /// <value>The cool room identifier.</value>

        [PrimaryKey]
        public Guid CoolRoomID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the date when the temperature is being recorded.
        /// </summary>
        /// <value>The cool room date.</value>

        [ListGenerator("Date", ListItemTypeEnum.Date, true)]
        [FormGenerator(ComponentTypeEnum.DateTime, "Date", 0, true)]
        public DateTime CoolRoomDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Gets or sets the name of the operator recording the temperature.
        /// </summary>
        /// <value>The name.</value>
        [LookUpList(typeof(Operator), nameof(Operator), "fldOperatorName")]
        [ListGenerator("Name", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Name", 1, true)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the cool room 1 temperature.
        /// </summary>
        /// <value>The cool room1.</value>

        [ListGenerator("Coolroom 1", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Coolroom 1", 2, true, true, StepValue =1)]
        public decimal CoolRoom1 { get; set; }

        /// <summary>
        /// Gets or sets the cool room 2 temperature.
        /// </summary>
        /// <value>The cool room2.</value>

        [ListGenerator("Coolroom 2", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Coolroom 2", 3, required: true, StepValue = 1)]
        public decimal CoolRoom2 { get; set; }

        /// <summary>
        /// Gets or sets the cool room 3 temperature.
        /// </summary>
        /// <value>The cool room3.</value>

        [ListGenerator("Coolroom 3", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Coolroom 3", 4, required: true, StepValue = 1)]
        public decimal CoolRoom3 { get; set; }

        /// <summary>
        /// Gets or sets the cool room 4 temperature.
        /// </summary>
        /// <value>The cool room4.</value>

        [ListGenerator("Coolroom 4", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Coolroom 4", 5, required: true, StepValue = 1)]
        public decimal CoolRoom4 { get; set; }

        /// <summary>
        /// Gets or sets the cool room 5 temperature.
        /// </summary>
        /// <value>The cool room5.</value>

        [ListGenerator("Coolroom 5", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Coolroom 5", 6, required: true, StepValue = 1)]
        public decimal CoolRoom5 { get; set; }

        /// <summary>
        /// Gets or sets the freezer temperature.
        /// </summary>
        /// <value>The freezer.</value>

        [ListGenerator("Freezer", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Freezer", 7, required: true, StepValue = 1)]
        public decimal Freezer { get; set; }

        /// <summary>
        /// Gets or sets the corrective action / comments about the temperatures.
        /// </summary>
        /// <value>The corrective action comments.</value>

        [ListGenerator("Corrective Action / comments", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.LargeString, "Corrective Action / comments", 8)]
        public string CorrectiveActionComments { get; set; }

        /// <summary>
        /// Gets or sets the operator's sign off.
        /// </summary>
        /// <value>The signature.</value>

        [ListGenerator("Signature", ListItemTypeEnum.Signature, true)]
        [FormGenerator(ComponentTypeEnum.Signature, "Signature", 9, required: true)]
        public byte[] Signature { get; set; }
    }
}
