/*
 * Describes one machine as a stored record: a Guid primary key plus properties, each tagged with
 * FormGen attributes. These give every field a component type, a label and a position number for
 * the entry form, and a label and item type for the list view. Department and Supplier are filled
 * from lookups on those types. Every string property starts as an empty string and every date at
 * the moment the object is created, so a new record holds no null strings; only the PDF byte array
 * starts empty.
 */
using System;
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    [FormDetails("Machinery", "Machinery Form", "Machinery", "list", 0xf03a)]
    public class Machinery
    {
        /// <summary>
        /// NewGuid in the initializer gives each new instance its own key before it is first saved,
        /// so inserting a record needs no separate key assignment.
        /// </summary>
        [PrimaryKey]
        public Guid MachineryID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Machine takes form position 0, and the positions of the fields below count upward from
        /// here.
        /// </summary>
        [ListGenerator("Machine", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Machine", 0)]
        public string Machine { get; set; } = String.Empty;

        /// <summary>
        /// Unlike Machine, this field passes false as the third ListGenerator argument and is not
        /// required on the form. Its default is the creation date rather than an empty value.
        /// </summary>
        [ListGenerator("Year of Install", ListItemTypeEnum.Date, false)]
        [FormGenerator(ComponentTypeEnum.Date, "Year of Install", 1, required: false)]
        public DateTime YearOfInstall { get; set; } = DateTime.Now;

        /// <summary>
        /// Options come from the DepartmentName field of the Department type. The property holds
        /// that text rather than a Guid.
        /// </summary>
        [LookUpList(typeof(Department), nameof(Department), "DepartmentName")]
        [ListGenerator("Department", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Department", 2)]
        public string Department { get; set; } = String.Empty;

        /// <summary>
        /// Passes false to falseifEmpty by name. The optional string fields below follow the same
        /// pattern.
        /// </summary>
        [ListGenerator("Manufacturer", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Manufacturer", 3, required: false)]
        public string Manufacturer { get; set; } = String.Empty;

        /// <summary>
        /// Uses the same lookup pattern as Department, drawing on the fldSupplierName field of the
        /// Supplier type.
        /// </summary>
        [LookUpList(typeof(Supplier), nameof(Supplier), "fldSupplierName")]
        [ListGenerator("Supplier", ListItemTypeEnum.Label, true)]
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Supplier", 4)]
        public string Supplier { get; set; } = String.Empty;

        [ListGenerator("Serial/Machine Number", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Serial/Machine Number", 5, required: false)]
        public string SerialMachineNumber { get; set; } = String.Empty;

        /// <summary>
        /// Has no initializer, so it stays null until a PDF is chosen through the file picker
        /// component.
        /// </summary>
        [ListGenerator("Invoice of install", ListItemTypeEnum.Label, false)]
        [FormGenerator(ComponentTypeEnum.PDFFilePicker, "Invoice of install", 6, required: false)]
        public byte[] InvoiceOfInstall { get; set; }

        [ListGenerator("Type", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Type", 7, required: false)]
        public string Type { get; set; }=String.Empty;

        [ListGenerator("Volt", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Volt", 8, required: false)]
        public string Volt { get; set; } = String.Empty;

        [ListGenerator("AMP", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "AMP", 9, required: false)]
        public string AMP { get; set; } = String.Empty;

        [ListGenerator("Phase", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Phase", 10, required: false)]
        public string Phase { get; set; } = String.Empty;

        [ListGenerator("Herz", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Herz", 11, required: false)]
        public string Herz { get; set; } = String.Empty;

        [ListGenerator("KW", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "KW", 12, required: false)]
        public string KW { get; set; } = String.Empty;

        [ListGenerator("Water Pressure", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Water Pressure", 13, required: false)]
        public string WaterPressure { get; set; } = String.Empty;

        [ListGenerator("Bar", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.ShortString, "Bar", 14, required: false)]
        public string Bar { get; set; } = String.Empty;

        /// <summary>
        /// Like YearOfInstall, this date defaults to the creation time when nothing else is set.
        /// </summary>
        [ListGenerator("DOM", ListItemTypeEnum.Label, falseifEmpty:false)]
        [FormGenerator(ComponentTypeEnum.Date, "DOM", 15, required: false)]
        public DateTime DOM { get; set; } = DateTime.Now;

        /// <summary>
        /// Gets or sets the state of the machinery
        /// </summary>
        /// <value>One of "IN USE", "SOLD", "DISPOSED" or "STORAGE".</value>
        [ListGenerator("SOLD/ returned", ListItemTypeEnum.Label, falseifEmpty: false)]
        [FormGenerator(ComponentTypeEnum.RadioGroup, "SOLD/ returned", 15, required: false, options: new string[] { "IN USE", "SOLD", "DISPOSED", "STORAGE" })]
        public string SoldReturned { get; set; } = string.Empty;
    }
}
