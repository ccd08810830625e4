// The stand-in for Microsoft SQL Server (TDS) used by the tests and the README: not the real server.
// TSql splits a batch into its statements and rewrites the little T-SQL the app and its SQLServer
// helper send into SQLite's dialect. Nothing else of T-SQL is understood.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
    internal static class TSql
    {
        private const RegexOptions m_roOptions = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        //SQL Server's current local time, as text in the stand-in's one date format
        private const string m_strNow = "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'";

        //a column lookup: INFORMATION_SCHEMA.COLUMNS made from SQLite's own catalogue
        private const string m_strInformationSchemaColumns =
            "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, p.type AS DATA_TYPE " +
            "FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table')";

        /// <summary>
        /// FUNCTION splits a batch at the semicolons outside quotes and drops -- comments.
        /// </summary>
        public static List<string> Split(string strBatch)
        {
            List<string> lstStatements = new List<string>();
            StringBuilder sbStatement = new StringBuilder();
            char chrQuote = '\0';

            for (int intIndex = 0; intIndex < strBatch.Length; intIndex++)
            {
                char chrCurrent = strBatch[intIndex];
                if (chrQuote != '\0')
                {
                    if (chrCurrent == chrQuote) chrQuote = '\0';
                }
                else if (chrCurrent == '\'' || chrCurrent == '"')
                {
                    chrQuote = chrCurrent;
                }
                else if (chrCurrent == '[')
                {
                    chrQuote = ']';
                }
                else if (chrCurrent == '-' && intIndex + 1 < strBatch.Length && strBatch[intIndex + 1] == '-')
                {
                    while (intIndex < strBatch.Length && strBatch[intIndex] != '\n') intIndex++;
                    chrCurrent = '\n';
                }
                else if (chrCurrent == ';')
                {
                    AddStatement(lstStatements, sbStatement);
                    continue;
                }
                sbStatement.Append(chrCurrent);
            }
            AddStatement(lstStatements, sbStatement);

            return lstStatements;
        }

        private static void AddStatement(List<string> lstStatements, StringBuilder sbStatement)
        {
            string strStatement = sbStatement.ToString().Trim();
            if (strStatement.Length > 0) lstStatements.Add(strStatement);
            sbStatement.Clear();
        }

        /// <summary>
        /// FUNCTION rewrites one T-SQL statement into SQLite's dialect; "" for a statement SQLite has no use for.
        /// </summary>
        public static string Rewrite(string strStatement)
        {
            string strSql = strStatement;

            //SET IDENTITY_INSERT ... ON/OFF: SQLite takes the key values as they come
            if (Regex.IsMatch(strSql, @"^SET\s+IDENTITY_INSERT\b", m_roOptions)) return "";

            //'text' and N'text' stay as they are (as 'text'): set aside while the rest is rewritten
            List<string> lstLiterals = new List<string>();
            strSql = Regex.Replace(strSql, @"(\bN)?'(?:[^']|'')*'", mMatch => { lstLiterals.Add(mMatch.Value.Substring(mMatch.Groups[1].Length)); return "\u0001" + (lstLiterals.Count - 1) + "\u0001"; }, m_roOptions);

            //[names]
            strSql = Regex.Replace(strSql, @"\[([^\]]*)\]", "\"$1\"");

            //DATEADD(unit, n, GETDATE()) and GETDATE()
            strSql = Regex.Replace(strSql, @"DATEADD\s*\(\s*(YEAR|MONTH|DAY|HOUR|MINUTE|SECOND)\s*,\s*([-+]?\s*\d+)\s*,\s*GETDATE\s*\(\s*\)\s*\)",
                mMatch => m_strNow + ", '" + mMatch.Groups[2].Value.Replace(" ", "") + " " + mMatch.Groups[1].Value.ToLowerInvariant() + "s')", m_roOptions);
            strSql = Regex.Replace(strSql, @"GETDATE\s*\(\s*\)", m_strNow + ")", m_roOptions);

            //VARCHAR(MAX), NVARCHAR(MAX), VARBINARY(MAX)
            strSql = Regex.Replace(strSql, @"\b(N?VARCHAR|VARBINARY)\s*\(\s*MAX\s*\)", "$1", m_roOptions);

            //the column lookup
            strSql = Regex.Replace(strSql, @"\bINFORMATION_SCHEMA\s*\.\s*""?COLUMNS\b""?", m_strInformationSchemaColumns, m_roOptions);

            //tables: the script may run again on the same file; uniqueidentifier compares as SQL Server does, whatever the case
            if (Regex.IsMatch(strSql, @"^(CREATE|ALTER)\s+TABLE\b", m_roOptions))
            {
                strSql = Regex.Replace(strSql, @"^CREATE\s+TABLE\s+(?!IF\b)", "CREATE TABLE IF NOT EXISTS ", m_roOptions);
                strSql = Regex.Replace(strSql, @"\bUNIQUEIDENTIFIER\b", "UNIQUEIDENTIFIER COLLATE NOCASE", m_roOptions);
            }

            //SELECT TOP n ... -> SELECT ... LIMIT n
            Match mTop = Regex.Match(strSql, @"^SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", m_roOptions);
            if (mTop.Success)
            {
                strSql = "SELECT " + strSql.Substring(mTop.Length) + " LIMIT " + mTop.Groups[1].Value;
            }

            strSql = Regex.Replace(strSql, "\u0001(\\d+)\u0001", mMatch => lstLiterals[int.Parse(mMatch.Groups[1].Value)]);
            return strSql;
        }
    }
}
