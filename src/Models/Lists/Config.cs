/*
 * Maps key/value setting rows to a SQLite table and reads one setting by key, opening a new async
 * connection for each lookup.
 */
using System;
using System.Threading.Tasks;
using SQLite;

namespace SOLMEREX.Models.Lists
{
    public class Config
    {
        /// <summary>
        /// As primary key, each key holds at most one row.
        /// </summary>
        [PrimaryKey]
        public String fldConfigKey { get; set; }
        public string fldConfigValue { get; set; }
        public string ConfigDescription { get; set; }

        public static async Task<Config> GetConfig(string strKey)
        {
            Config cConfig = null;
            SQLiteAsyncConnection sacConnect = new SQLiteAsyncConnection(MyDeclaration.SQLiteDatabase, true);
            // FindAsync matches strKey against fldConfigKey; an unknown key leaves cConfig null,
            // which is returned.
            if (sacConnect != null) cConfig = await sacConnect.FindAsync<Config>(strKey);

            return cConfig;
        }
    }
}
