/*
 * Copies a DataRow into an object by reading the column named after each public property, turning
 * DBNull into null.
 */
using System;
using System.Reflection;
using System.Data;

namespace SOLMEREX.Extensions
{
    public static class DataRowExtensions
    {
        public static void DataRowToObject(DataRow drRow, object oObject)
        {
            Type type = oObject.GetType();
            PropertyInfo[] fields = type.GetProperties();

            foreach (PropertyInfo field in fields)
            {
                field.SetValue(oObject, drRow[field.Name] == DBNull.Value ? null : drRow[field.Name]);
            }
        }
    }
}
