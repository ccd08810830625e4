/*
 * Holds a Guid key and two string properties, and builds a SELECT over its own public properties
 * to read rows from a SQL Server table through ADO.NET SqlClient.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using SQLite;


namespace SOLMEREX.Models
{
    public class DefaultModel
    {
        [PrimaryKey]
        public Guid ID { get; set; } = Guid.NewGuid();

        public string TestParam1 { get; set; }
        public string TestParam2 { get; set; }

        public string SQLSelect()
        {
            // GetType returns the runtime type, so a derived class queries a table named after
            // itself and also lists its own properties. For DefaultModel itself the text is SELECT
            // ID,TestParam1,TestParam2 FROM DefaultModel, in the order GetProperties returns.
            string sqlTable = this.GetType().Name;

            List<string> columns = new List<string>();

            PropertyInfo[] infoProperties = this.GetType().GetProperties();
            foreach (PropertyInfo info in infoProperties)
            {
                columns.Add(info.Name);
            }

            return "SELECT " + String.Join(",", columns.ToArray()) + " FROM " + sqlTable;
        }

        public DefaultModel FromDataReader(SqlDataReader sdrReader)
        {
            return new DefaultModel();
        }

        public List<DefaultModel> GetList(string strSQLConnection)
        {
            List<DefaultModel> lstReturn = new List<DefaultModel>();

            using (SqlConnection sqlConnection = new SqlConnection(strSQLConnection))
            {
                sqlConnection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(this.SQLSelect(), sqlConnection))
                {
                    using (SqlDataReader sqlReader = sqlCommand.ExecuteReader())
                    {
                        // An empty result leaves the returned list empty rather than null; each
                        // row read is passed to FromDataReader in turn.
                        if (sqlReader.HasRows)
                        {
                            while (sqlReader.Read())
                            {
                                lstReturn.Add(FromDataReader(sqlReader));
                            }

                        }
                    }
                }
                sqlConnection.Close();
            }

            return lstReturn;
        }
    }
}
