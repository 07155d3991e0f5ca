using System.Configuration;


namespace JalmeRel {
    /// <summary>
    /// 由App.config / Web.config 取得 參數
    /// </summary>
    public class AppConfig {
        /// <summary>
        /// 取得 MS-SQL 連線字串
        /// </summary>
        /// <param name="ConnectionName"></param>
        /// <returns></returns>
        public static string GetConnectionString(string ConnectionName) {
            // Returns null when no connection string has this name, so callers must check for null
            // before connecting.
            string Default = null;
            if (ConfigurationManager.ConnectionStrings[ConnectionName] != null)
                Default = ConfigurationManager.ConnectionStrings[ConnectionName].ConnectionString;
            return Default;
        }

        /// <summary>
        /// 取得 SQLite-DB 路徑
        /// </summary>
        /// <param name="DBBaseName"></param>
        /// <returns></returns>
        public static string GetSQLiteDBBaseString(string DBBaseName) {
            string Default = null;
            // A missing key gives null. A present key is returned as its raw string, for example a
            // file path for TSQLite32.
            if (ConfigurationManager.AppSettings[DBBaseName] != null)
                Default = ParentSys.ToString(ConfigurationManager.AppSettings[DBBaseName]);
            return Default;
        }

        /// <summary>
        /// 取得 方法 in App.config
        /// </summary>
        public static bool IsDebug {
            get {
                bool Default = false;

                // A missing key, or any value that bool.Parse rejects (such as "1" or "yes"),
                // gives false. Only "true" or "false", in any letter case, are read as written.
                if (ConfigurationManager.AppSettings["IsDebug"] != null)
                    Default = ParentSys.ToBoolean(ConfigurationManager.AppSettings["IsDebug"]);

                return Default;
            }
        }

        /// <summary>
        /// 取得 方法 in App.config
        /// </summary>
        public static bool SendClient {
            get {
                bool Default = false;

                // Same rule as IsDebug: only a parsable "true" turns this on.
                if (ConfigurationManager.AppSettings["SendClient"] != null)
                    Default = ParentSys.ToBoolean(ConfigurationManager.AppSettings["SendClient"]);

                return Default;
            }
        }

        /// <summary>
        /// 取得 AppSettings in App.config
        /// </summary>
        /// <param name="AppName"></param>
        /// <returns></returns>
        public static string GetAppSetting(string AppName) {
            string Default = null;
            // Returns null when the key is missing, never an empty string.
            if (ConfigurationManager.AppSettings[AppName] != null)
                Default = ParentSys.ToString(ConfigurationManager.AppSettings[AppName]);
            return Default;
        }
    }
}
