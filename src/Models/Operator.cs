/*
 * Plain sqlite-net table types that serve as lookup sources for the form models. They hold
 * operators, departments, days, pallet locations, products and suppliers, keyed by code or ID
 * where a key is declared.
 */
using static SOLMEREX.Form_Creator.FormGen;
using SQLite;

namespace SOLMEREX.Models
{
    /// <summary>
    /// Days and Department declare no primary key attribute, unlike the other types here.
    /// </summary>
    public class Days
    {
        public string Day { get; set; }
    }
    public class Department
    {
        public string DepartmentName { get; set; }
    }

    public class Operator
    {
        [PrimaryKey]
        public int fldOperatorCode { get; set; }

        public string fldOperatorName { get; set; }

        public string fldOperatorPassword { get; set; }
    }

    public class PalletLocation
    {
        [PrimaryKey]
        public long fldPalletLocationID { get; set; }
        public string fldPalletLocationDescription { get; set; }
    }
    public class Product
    {
        [PrimaryKey] public string fldProductCode { get; set; }
        public string fldProductDescription { get; set; }
        /// <summary>
        /// [Ignore] keeps this computed value out of the table. For description "Flour" and code
        /// "F01" it yields "Flour (F01)".
        /// </summary>
        [Ignore]
        public string ProductFullDescription => fldProductDescription + " (" + fldProductCode + ")";
    }

    public class Supplier
    {
        [PrimaryKey] public string fldSupplierCode { get; set; }
        public string fldSupplierName { get; set; }
    }
}
