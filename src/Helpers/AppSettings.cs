/*
 * Reads and writes the app's lasting settings through the CrossSettings key/value store, one key
 * per property. Each setter writes at once, and each getter reads afresh with its own default when
 * the key was never set. Operator is kept as a JSON string and TabViewPosition as an int, since
 * the store holds plain values. DeviceName alone is not stored.
 */
using System;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using SOLMEREX.Models;
using Syncfusion.XForms.TabView;

namespace SOLMEREX.Helpers
{
    /// <summary>
    /// The app's settings, kept with CrossSettings so that they outlast a restart.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Stored values live under these key strings, so renaming one leaves the old value unread
        /// and the property back at its default.
        /// </summary>
        private const string OPERATOR_KEY = "Operator";
        private const string SQL_CONNECTION_STRING_KEY = "SQLConnectionString";
        private const string SQL_DB_SERVER_NAME_KEY = "SQLDBServerName";
        private const string SQL_DB_NAME_KEY = "SQLDBName";
        private const string SQL_DB_LOGIN_KEY = "SQLDBLogin";
        private const string SQL_DB_PASSWORD_KEY = "SQLDBPassword";
        private const string BATCH_MONTHS_KEY = "BatchMonths";
        private const string SYNC_INTERVAL_MINUTES_KEY = "SyncIntervalMinutes";
        private const string SYNC_ACTIVE_KEY = "SyncActive";
        private const string LICENSE_ACTIVE_KEY = "LicenseActive";
        private const string HAS_PROMPTED_FOR_UPDATE_KEY = "HasPromptedForUpdate";
        private const string ENFORCE_RECORD_LIST_LIMIT_KEY = "EnforceRecordListLimit";
        private const string RECORD_LIST_LIMIT_KEY = "RecordListLimit";
        private const string LICENSED_COMPANY_KEY = "LicensedCompany";
        private const string TAB_VIEW_POSITION_KEY = "TabViewPosition";

        /// <summary>
        /// CrossSettings.Current is fetched on every access rather than kept in a field.
        /// </summary>
        private static ISettings CurrentSettings
        {
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// The operator logged in, kept as JSON; null when nobody is.
        /// </summary>
        public static Operator Operator
        {
            get
            {
                Operator objReturnValue = null;
                // An empty or missing string reads as null. Otherwise the JSON becomes a new
                // Operator on every read, so changing the returned object changes nothing stored
                // until it is assigned back.
                string strJson = CurrentSettings.GetValueOrDefault(OPERATOR_KEY, string.Empty);
                if (!string.IsNullOrEmpty(strJson)) objReturnValue = JsonConvert.DeserializeObject<Operator>(strJson);
                return objReturnValue;
            }
            // Assigning null stores an empty string, which the getter reads back as null.
            set { CurrentSettings.AddOrUpdateValue(OPERATOR_KEY, value == null ? string.Empty : JsonConvert.SerializeObject(value)); }
        }

        /// <summary>
        /// The SQL Server connection string; the settings page builds it from the server, database, login and password.
        /// </summary>
        public static string SQLConnectionString
        {
            // A value that was never set reads as an empty string; the same holds for the server,
            // database, login and password below.
            get { return CurrentSettings.GetValueOrDefault(SQL_CONNECTION_STRING_KEY, string.Empty); }
            set { CurrentSettings.AddOrUpdateValue(SQL_CONNECTION_STRING_KEY, value); }
        }

        public static string SQLDBServerName
        {
            get { return CurrentSettings.GetValueOrDefault(SQL_DB_SERVER_NAME_KEY, string.Empty); }
            set { CurrentSettings.AddOrUpdateValue(SQL_DB_SERVER_NAME_KEY, value); }
        }

        public static string SQLDBName
        {
            get { return CurrentSettings.GetValueOrDefault(SQL_DB_NAME_KEY, string.Empty); }
            set { CurrentSettings.AddOrUpdateValue(SQL_DB_NAME_KEY, value); }
        }

        public static string SQLDBLogin
        {
            get { return CurrentSettings.GetValueOrDefault(SQL_DB_LOGIN_KEY, string.Empty); }
            set { CurrentSettings.AddOrUpdateValue(SQL_DB_LOGIN_KEY, value); }
        }

        public static string SQLDBPassword
        {
            get { return CurrentSettings.GetValueOrDefault(SQL_DB_PASSWORD_KEY, string.Empty); }
            set { CurrentSettings.AddOrUpdateValue(SQL_DB_PASSWORD_KEY, value); }
        }

        /// <summary>
        /// Months added to today for the oldest batch downloaded: DATEADD(MONTH, BatchMonths, GETDATE()).
        /// </summary>
        public static int BatchMonths
        {
            // The default of -6 reaches six months back; a positive value would reach forward
            // instead.
            get { return CurrentSettings.GetValueOrDefault(BATCH_MONTHS_KEY, -6); }
            set { CurrentSettings.AddOrUpdateValue(BATCH_MONTHS_KEY, value); }
        }

        public static int SyncIntervalMinutes
        {
            // Sync defaults to every 5 minutes and to inactive when neither key has been stored.
            get { return CurrentSettings.GetValueOrDefault(SYNC_INTERVAL_MINUTES_KEY, 5); }
            set { CurrentSettings.AddOrUpdateValue(SYNC_INTERVAL_MINUTES_KEY, value); }
        }

        public static bool SyncActive
        {
            get { return CurrentSettings.GetValueOrDefault(SYNC_ACTIVE_KEY, false); }
            set { CurrentSettings.AddOrUpdateValue(SYNC_ACTIVE_KEY, value); }
        }

        public static bool LicenseActive
        {
            get { return CurrentSettings.GetValueOrDefault(LICENSE_ACTIVE_KEY, false); }
            set { CurrentSettings.AddOrUpdateValue(LICENSE_ACTIVE_KEY, value); }
        }

        public static bool HasPromptedForUpdate
        {
            get { return CurrentSettings.GetValueOrDefault(HAS_PROMPTED_FOR_UPDATE_KEY, false); }
            set { CurrentSettings.AddOrUpdateValue(HAS_PROMPTED_FOR_UPDATE_KEY, value); }
        }

        public static bool EnforceRecordListLimit
        {
            get { return CurrentSettings.GetValueOrDefault(ENFORCE_RECORD_LIST_LIMIT_KEY, false); }
            set { CurrentSettings.AddOrUpdateValue(ENFORCE_RECORD_LIST_LIMIT_KEY, value); }
        }

        public static int RecordListLimit
        {
            // The limit defaults to 100, and EnforceRecordListLimit defaults to false.
            get { return CurrentSettings.GetValueOrDefault(RECORD_LIST_LIMIT_KEY, 100); }
            set { CurrentSettings.AddOrUpdateValue(RECORD_LIST_LIMIT_KEY, value); }
        }

        /// <summary>
        /// Where the main screen shows its form tabs.
        /// </summary>
        public static TabHeaderPosition TabViewPosition
        {
            // The enum is stored as its int value; a key never set yields Bottom.
            get { return (TabHeaderPosition)CurrentSettings.GetValueOrDefault(TAB_VIEW_POSITION_KEY, (int)TabHeaderPosition.Bottom); }
            set { CurrentSettings.AddOrUpdateValue(TAB_VIEW_POSITION_KEY, (int)value); }
        }

        /// <summary>
        /// The company named by the server's Config (key LicensedCompany), shown on the login screen.
        /// </summary>
        public static string LicensedCompany
        {
            get { return CurrentSettings.GetValueOrDefault(LICENSED_COMPANY_KEY, string.Empty); }
            set { CurrentSettings.AddOrUpdateValue(LICENSED_COMPANY_KEY, value); }
        }

        /// <summary>
        /// The name of this device, given to the licence server.
        /// </summary>
        public static string DeviceName
        {
            // Not stored: it is read from Environment.MachineName on each call, so it has no
            // setter and cannot be changed through settings.
            get { return Environment.MachineName; }
        }
    }
}
