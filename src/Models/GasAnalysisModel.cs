/*
 * Defines the stored record for a gas analysis check, one table row per test, with properties
 * annotated so that form and list building code can read them. sqlite-net maps each public
 * property to a column and uses the Guid as the primary key. The O2 and CO2 readings and most
 * other fields are free strings. Only the test time, weight, use-by date and signature bytes have
 * other types.
 */
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;
using System;

namespace SOLMEREX.Models
{
    [FormDetails("GasAnalysis", "Gas Analysis", "Gas Analysis", "gas-pump", 62767)]
    public class GasAnalysis
    {
        /// <summary>
        /// The initializer gives each newly constructed record its own key before its first insert,
        /// so callers need not assign one.
        /// </summary>
        [PrimaryKey] 
        public Guid GasAnalysisRecordID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// DateTime.Now is local time at construction, so a new record starts out holding the
        /// moment it was created.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.Time, "TIME OF TEST", 0)]
        [ListGenerator("TIME OF TEST", ListItemTypeEnum.Label, true)]
        public DateTime TimeOfTest { get; set; } = DateTime.Now;

        /// <summary>
        /// The label embeds newline escapes to show three reasons on separate lines, but the field
        /// is a plain short string, so nothing limits entries to those three.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.ShortString, "TEST UNDERTAKEN DUE TO - \n 1.Start of Production, \n 2. Return from Break \n 3. New Gas Bottle", 1)]
        [ListGenerator("TEST UNDERTAKEN DUE TO - \n 1.Start of Production, \n 2. Return from Break \n 3. New Gas Bottle", ListItemTypeEnum.Label, true)]
        public string TestUndertakenDueTo { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.ShortString, "PRODUCT", 2)]
        [ListGenerator("PRODUCT", ListItemTypeEnum.Label, true)]
        public string Product { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.ShortString, "O2 reading", 3)]
        [ListGenerator("O2 reading", ListItemTypeEnum.Label, true)]
        public string O2Reading { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.ShortString, "CO2 reading", 4)]
        [ListGenerator("CO2 reading", ListItemTypeEnum.Label, true)]
        public string CO2Reading { get; set; } = string.Empty;

        /// <summary>
        /// The integer here is 7, although the fields declared below carry 5 and 6, so anything
        /// ordered by that number puts Weight after them. A new record starts at 0.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.Decimal, "Weight", 7)]
        [ListGenerator("Weight", ListItemTypeEnum.Label, true)]
        public decimal Weight { get; set; }

        [FormGenerator(ComponentTypeEnum.ShortString, "SERIAL CHECK", 5)]
        [ListGenerator("SERIAL CHECK", ListItemTypeEnum.Label, true)]
        public string SerialCheck { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.ShortString, "NON CONFORMANCE", 6)]
        [ListGenerator("NON CONFORMANCE", ListItemTypeEnum.Label, true)]
        public string NonConformance { get; set; } = string.Empty;

        [FormGenerator(ComponentTypeEnum.Date, "Used By Date", 8)]
        [ListGenerator("Used By Date", ListItemTypeEnum.Label, true)]
        public DateTime UsedByDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Null until a signature is captured.
        /// </summary>
        [FormGenerator(ComponentTypeEnum.Signature, "SIGN", 9)]
        [ListGenerator("SIGN", ListItemTypeEnum.Label, true)]
        public byte[] Sign { get; set; } = null;
    }
}
