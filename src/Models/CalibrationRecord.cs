/*
 * Defines a thermometer calibration check as a SQLite row whose FormGen attributes drive its input
 * form and list columns: a date, a thermometer location from the PalletLocation lookup, three
 * decimal temperature readings, comments, the associate from the Operator lookup and a signature.
 */
using System;
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    [FormDetails("CalibrationRecord", "Calibration Record Form", "Calibration Record", "thermometer-full", 62151)]
    public class CalibrationRecord
    {
        [PrimaryKey]
        public Guid CalibrationRecordID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// DataGridGroupByColumn appears only on this date in the class; the value defaults to the
        /// local time at which the object was created.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.DateTime, "Date", 0, true), ListGenerator("Date", ListItemTypeEnum.Date, false), DataGridGroupByColumn]
        public DateTime CalibrationRecordDate { get; set; } = DateTime.Now;

        /// <summary>
        /// The string and byte array properties here have no initializer, so they are null until
        /// set, unlike the Guid key and the date.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Thermometer Location", 1), ListGenerator("Thermometer Location", ListItemTypeEnum.Label, true), LookUpList(typeof(PalletLocation), "PalletLocation", "fldPalletLocationDescription")]
        public string ThermometerLocation { get; set; }

        /// <summary>
        /// The bracketed tolerances exist only in the label text; nothing in this class checks a
        /// reading against them, so 0.5 and 5.0 are stored alike.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Ice slurry temperature reading [should be 0°C(+/-1°C)]", 2, false, true, 1), ListGenerator("Ice slurry temperature reading", ListItemTypeEnum.Label, true)]
        public decimal IceSlurryTemp { get; set; }

        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Boiling water temperature reading [should be 100°C(+/-1°C)]", 3, false, true, 1), ListGenerator("Boiling water temperature", ListItemTypeEnum.Label, true)]
        public decimal BoilingWaterTemp { get; set; }

        [FormGenerator(ComponentTypeEnum.DecimalUpDown, "Comparison to calibrated probe (For QA Locations only!) (+/-1°C)", 4, false, true, 1), ListGenerator("Comparison to calibrated probe", ListItemTypeEnum.Label, true)]
        public decimal ComparisonToCalibratedProbe { get; set; }

        [FormGenerator(ComponentTypeEnum.LargeString, "Corrective Action / comments", 5), ListGenerator("Corrective Action / comments", ListItemTypeEnum.Label, true)]
        public string CorrectiveActionComments { get; set; }

        [FormGenerator(ComponentTypeEnum.AutoCompleteList, "Associates Name", 6), ListGenerator("Associates Name", ListItemTypeEnum.Label, true), LookUpList(typeof(Operator), "Operator", "fldOperatorName")]
        public string AssociatesName { get; set; }

        [FormGenerator(ComponentTypeEnum.Signature, "Sign", 7), ListGenerator("Sign", ListItemTypeEnum.Signature, true)]
        public byte[] Sign { get; set; }        
    }

}
