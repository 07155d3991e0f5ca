/*
 * Opens or wraps a SQLite database and, while constructing, makes sure a DBInfo table of
 * name/value rows exists, reads the stored schema version and default-data version from it, and
 * then hands control to the subclass's CheckDbVersion. The cached versions start at "0", the value
 * a new database without DBInfo rows is compared from. Subclasses compare these versions and call
 * the Upgrade methods, which write to DBInfo through SaveDBInfo and refresh the cached values on
 * success.
 */
using System;

namespace JalmeRel.DataAccessLayer
{
    public abstract class SQLiteDataAccess : JalmeRel.Data.SqlBuilder.InteSqlBuilder, IDisposable
    {
        /// <summary>
        /// Called once at the end of the IDataBase constructor, after both versions are read; the
        /// cast requires the database to be a TSQLite32.
        /// </summary>
        protected abstract void CheckDbVersion(TSQLite32 DBBase);
        // Only a session opened here from a file path is closed here; a given one stays the caller's.
        private bool OwnsDBBase = false;
        public void Dispose() { if (OwnsDBBase) DBBase.Dispose(); }
        /// <summary>
        /// This constructor chains to the IDataBase one, so all checks and CheckDbVersion have
        /// already run by the time OwnsDBBase is set.
        /// </summary>
        public SQLiteDataAccess(string FilePath, TSQLite32.onCreateDelegate onCreate) : this(new TSQLite32(FilePath, onCreate)) { OwnsDBBase = true; }
        public SQLiteDataAccess(IDataBase DBBase)
        {
            this.DBBase = DBBase;

            // Order matters: DBInfo must exist before the two version reads query it.
            CheckDBinfo();
            GetVersion();
            GetDefaultDataVersion();
            // The subclass creates or upgrades its tables from the versions just read.
            CheckDbVersion((TSQLite32)DBBase);
        }

        /// <summary>
        /// The value of the "Version" row, refreshed by SaveDBInfo after a successful save under
        /// that name.
        /// </summary>
        protected string DataBaseVersion { get; set; } = "0";
        protected string CurrDBVersion { get; set; } = "0";

        /// <summary>
        /// The value of the "DEFAULTDATA" row, refreshed by SaveDBInfo after a successful save
        /// under that name.
        /// </summary>
        protected string DataDefaultVersion { get; set; } = "0";
        protected string CurrDefaultVersion { get; set; } = "0";

        /// <summary>
        /// Creates DBInfo, keyed by InfoName, when it is missing, and returns whether the table
        /// exists afterwards by checking again rather than assuming the create worked.
        /// </summary>
        protected bool CheckDBinfo()
        {
            bool Result = false;
            string CreateSql = "Create table[DBInfo]([InfoName] Varchar(100) NOT NULL,[InfoValue] Nvarchar(100) NOT NULL,Primary Key([InfoName]))";
            using (JalmeRel.DbSchemaReader.TSQLiteSchemaReader st = new JalmeRel.DbSchemaReader.TSQLiteSchemaReader((TSQLite32)DBBase))
            {
                if (!st.IsHaveTable("DBInfo"))
                {
                    DBBase.UpDateText = CreateSql;
                    DBBase.ExecuteNonQuery();
                }
                Result = st.IsHaveTable("DBInfo");
            }
            return Result;
        }

        protected void  GetVersion()
        {
            // The builder is made with new, so it keeps "@", and the query needs no parameters:
            // "select InfoValue from DBInfo where (InfoName = 'Version')".
            Data.SqlBuilder.InteSqlBuilder.SelectSqlBuilder bs = new JalmeRel.Data.SqlBuilder.InteSqlBuilder.SelectSqlBuilder("DBInfo");
            bs.AddCond("InfoName = 'Version'");
            bs.AddDataField("InfoValue");
            DBBase.SelectText = bs.GetSelectSqlText("");
            DataBaseVersion = ParentSys.ToString(DBBase.ExecuteScalar(), "0");
        }


        protected void GetDefaultDataVersion()
        {
            Data.SqlBuilder.InteSqlBuilder.SelectSqlBuilder bs = new JalmeRel.Data.SqlBuilder.InteSqlBuilder.SelectSqlBuilder("DBInfo");
            bs.AddCond("InfoName = 'DEFAULTDATA'");
            bs.AddDataField("InfoValue");
            DBBase.SelectText = bs.GetSelectSqlText("");
            DataDefaultVersion = ParentSys.ToString(DBBase.ExecuteScalar(), "0");
        }

        /// <summary>
        /// 儲存資料庫資訊
        /// </summary>
        /// <param name="InfoName"></param>
        /// <param name="InfoValue"></param>
        protected void SaveDBInfo(string InfoName, string InfoValue)
        {
            // Tries an update first and inserts only when no row changed, so each InfoName ends up
            // with one row.
            Data.SqlBuilder.InteSqlBuilder.UpdateSqlBuilder bs = CreateUpdateSqlBuilder("DBInfo");
            // The key's parameter is named InfoName rather than old_InfoName, so the WHERE clause
            // reads "(InfoName = @InfoName)".
            bs.AddKeyField("InfoName", "InfoName");
            // The field's name is the parameter's, "@InfoValue", which SQLite matches by case.
            bs.AddDataField("InfoValue");
            DBBase.UpDateText = bs.GetUpdateSqlText();
            DBBase.SetParameter("@InfoName", System.Data.DbType.String, InfoName);
            DBBase.SetParameter("@InfoValue", System.Data.DbType.String, InfoValue);
            bool Saved = DBBase.ExecuteNonQuery() > 0;
            if (!Saved)
            {
                // Adding InfoName as a data field makes the insert write both columns: "insert
                // into DBInfo(InfoValue,InfoName)values(@InfoValue,@InfoName)"; both parameters
                // are set again for this new text.
                bs.AddDataField("InfoName");
                DBBase.UpDateText = bs.GetInsertSqlText();
                DBBase.SetParameter("@InfoName", System.Data.DbType.String, InfoName);
                DBBase.SetParameter("@InfoValue", System.Data.DbType.String, InfoValue);
                Saved = DBBase.ExecuteNonQuery() > 0;
            }
            // A saved DEFAULTDATA value is the default data's version; any other, the database's.
            if (Saved && InfoName == "DEFAULTDATA")
                DataDefaultVersion = InfoValue;
            else if (Saved)
                DataBaseVersion = InfoValue;
        }

        protected void UpgradeDataBaseVersion(string sVersion)
        {
            // Saving under "Version" makes SaveDBInfo update DataBaseVersion once the row is
            // written.
            SaveDBInfo("Version", sVersion);
        }
        protected void UpgradeDefaultDataVersion(string sVersion)
        {
            SaveDBInfo("DEFAULTDATA", sVersion);
        }
    }
}
