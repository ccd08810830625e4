/*
 * Defines the time recording record that logs a production run: item, work station, batch, staff,
 * start and finish times, amount and unit, a signature and the time needed. Several string fields
 * are filled from the Product, Department and Operator lookup tables by a text column. The record
 * therefore keeps the chosen text rather than a key into those tables. Both times default to
 * construction time, so start and finish are equal on a new record until edited.
 */
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;
using System;

namespace SOLMEREX.Models
{
    [FormDetails("TimeRecording", "Time Recording Form", "Time Recording", "hourglass-half", 62034)]
    public class TimeRecording
    {
        /// <summary>
        /// Each constructed instance gets a fresh Guid key before it is inserted.
        /// </summary>
        [PrimaryKey] 
        public Guid TimeRecordingID { get; set; } = Guid.NewGuid();

        [FormGenerator(ComponentTypeEnum.Date, "Date", 0)]
        [ListGenerator("Date", ListItemTypeEnum.Date, true)]
        public DateTime Date { get; set; } = DateTime.Now;

        /// <summary>
        /// The lookup offers Product descriptions, yet the value lands in ItemNumber, so the stored
        /// item number is whatever description text was chosen.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Item Number", 1, true)]
        [ListGenerator("Item Number", ListItemTypeEnum.Label, true)]
        [LookUpList(typeof(Product), "Product", "fldProductDescription")]
        public string ItemNumber { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Work Station", 2)]
        [ListGenerator("Work Station")]
        [LookUpList(typeof(Department), "Department", "DepartmentName")]
        public string WorkStation { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.Time, "Start Time", 3)]
        [ListGenerator("Start Time", ListItemTypeEnum.Date)]
        public DateTime StartTime { get; set; } = DateTime.Now;

        [FormGenerator(ComponentTypeEnum.NumberUpDown, "Batch Number", 4)]
        [ListGenerator("Batch Number")]
        public string BatchNumber { get; set; }

        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Staff involved", 5)]
        [ListGenerator("Staff involved")]
        [LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        public string StaffInvolved { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.NumberUpDown, "Amount produced", 6)]
        [ListGenerator("Amount produced")]
        public long AmountProduced { get; set; }

        /// <summary>
        /// The radio group lists "KG" and "UNITS" as text while the property is a long, so the
        /// stored value is a number and not the option text. It starts at 0.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.RadioGroup, "UOM", 7, components: new string[] { "KG", "UNITS" })]
        [ListGenerator("UOM")]
        public long UOM { get; set; }

        [FormGenerator(ComponentTypeEnum.Time, "Finished Time", 8)]
        [ListGenerator("Finished Time", ListItemTypeEnum.Date)]
        public DateTime FinishedTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Inside this class, typeof(Operator) still names the Operator table class, because typeof
        /// only accepts a type. The same lookup also feeds StaffInvolved.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Operator", 9)]
        [ListGenerator("Operator")]
        [LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        public string Operator { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.Signature, "Signature", 10)]
        [ListGenerator("Signature", ListItemTypeEnum.Signature)]
        public byte[] Signature { get; set; } = null;

        /// <summary>
        /// Stays 0 until set, because nothing in this class derives it from StartTime and
        /// FinishedTime.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.Decimal, "Time Needed", 11, false, true, 2)]
        [ListGenerator("Time Needed", ListItemTypeEnum.Label, true)]
        public decimal TimeNeeded { get; set; }
    }
}
