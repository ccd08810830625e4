using System;
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    /// <summary>
    /// A form for carrying out an internal audit of the premises.
    /// </summary>
    [FormDetails("InternalAudit", "Internal Audit Form", "Internal Audit", "clipboard-list", 0xf46d)]
    public class InternalAudit
    {
        /// <summary>
        /// Gets or sets the identifier for the internal audit record.
        /// </summary>
        /// <value>The internal audit identifier.</value>

        [PrimaryKey]
        public Guid InternalAuditID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the date of the audit.
        /// </summary>
        /// <value>The internal audit date.</value>

        [ListGenerator("Date", ListItemTypeEnum.Date, true)]
        [FormGenerator(ComponentTypeEnum.Date, "Date", 0, true)]
        public DateTime InternalAuditDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Auditor stores the operator's name (fldOperatorName), not fldOperatorCode. Renaming an
        /// operator therefore leaves earlier audits showing the old name. Unlike InternalAuditDate
        /// it has no initialiser, so it stays null until a value is chosen. It is not marked
        /// required.
        /// </summary>
        [LookUpList(typeof(Operator), nameof(Operator), "fldOperatorName")]
        [ListGenerator("Auditor", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Auditor", 1)]
        public string Auditor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether there is a licesnse permission.
        /// </summary>
        /// <value><c>true</c> if license permission; otherwise, <c>false</c>.</value>
        [ListGenerator("License permission", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Boolean, "License permission", 2)]
        public bool LicensePermission { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether there is a vehicle.
        /// </summary>
        /// <value><c>true</c> if vehicle; otherwise, <c>false</c>.</value>
        [ListGenerator("Vehicle", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Boolean, "Vehicle", 3)]
        public bool Vehicle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the license is on display.
        /// </summary>
        /// <value><c>true</c> if license display; otherwise, <c>false</c>.</value>
        [ListGenerator("License on display", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Boolean, "License on display is current and correct?", 4)]
        public bool LicenseDisplay { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether there is a license permissions.
        /// </summary>
        /// <value><c>true</c> if license permissions; otherwise, <c>false</c>.</value>
        [ListGenerator("License Permissions", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Boolean, "License Permissions correct for product being produced?", 5)]
        public bool LicensePermissions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all vehicles are licensed.
        /// </summary>
        /// <value><c>true</c> if all vehicles licensed; otherwise, <c>false</c>.</value>
        [ListGenerator("Are all vehicles licensed?", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.Boolean, "Are all vehicles licensed?", 5)]
        public bool AllVehiclesLicensed { get; set; }

        /// <summary>
        /// Gets or sets the food safety program and review for the premises.
        /// </summary>
        /// <value>The food safety program and review.</value>
        [ListGenerator("1A FOOD SAFETY PROGRAM AND REVIEW", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "1A FOOD SAFETY PROGRAM AND REVIEW", 6)]
        public string FoodSafetyProgramAndReview { get; set; }

        /// <summary>
        /// Gets or sets the food safety program for the premises.
        /// </summary>
        /// <value>The food safety program.</value>
        [ListGenerator("A - FOOD SAFETY PROGRAM", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "A - FOOD SAFETY PROGRAM", 7)]
        public string FoodSafetyProgram { get; set; }
    }
}
