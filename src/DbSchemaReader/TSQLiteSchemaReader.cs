/*
 * Reads schema facts from a SQLite database through a TSQLite32 object: whether a table exists,
 * checked against sqlite_master, and a mapping from database type names to .NET type names.
 * SQLiteDataAccess uses the table check to create its DBInfo table the first time a database is
 * opened.
 */
using System;

namespace JalmeRel.DbSchemaReader
{
    public class TSQLiteSchemaReader : ParentSys, IDisposable
    {
        /// <summary>
        /// Dispose has nothing to release and leaves the database object open, which lets
        /// SQLiteDataAccess wrap this reader in using and keep its own connection.
        /// </summary>
        public void Dispose() { }
        private TSQLite32 DBBase  {get; set;} = null;
        /// <summary>
        /// 繼承IDataBase取得數據表結構
        /// </summary>
        /// <param name="DBBase"></param>
        public TSQLiteSchemaReader(TSQLite32 DBBase)
        {
            this.DBBase = DBBase;
        }
        /// <summary>
        /// 取得數據庫欄位類型並轉換成強制類別名稱
        /// </summary>
        /// <param name="DbTypeName"></param>
        /// <returns></returns>
        public static string GetTypeName(string DbTypeName)
        {
            // Uses the same table as the SQL Server reader: exact, case-sensitive SQL Server type
            // names, with anything else giving "Object". For example "int" gives "Int32", while
            // "INTEGER", which TSQLiteDbMaintain writes, gives "Object".
            string tn = "";
            switch (DbTypeName)
            {
                case "bit":
                    tn = "Boolean";
                    break;
                case "bigint":
                    tn = "Int64";
                    break;
                // smallint, int and tinyint all give Int32; only bigint gives Int64.
                case "smallint":
                case "int":
                case "tinyint":
                    tn = "Int32";
                    break;
                case "numeric":
                case "decimal":
                case "smallmoney":
                case "money":
                    tn = "Double";
                    break;
                case "float":
                case "real":
                    tn = "float";
                    break;

                case "date":
                case "datetimeoffset":
                case "datetime2":
                case "smalldatetime":
                case "datetime":
                case "time":
                    tn = "DateTime";
                    break;
                // Character, binary, uniqueidentifier and image names give String.
                case "char":
                case "varchar":
                case "text":
                case "nchar":
                case "nvarchar":
                case "ntext":
                case "binary":
                case "varbinary":
                case "uniqueidentifier":
                case "image":
                    tn = "String";
                    break;
                // These named cases give the same "Object" as the default case.
                case "cursor":
                    tn = "Object";
                    break;
                case "timestamp":
                    tn = "Object";
                    break;
                case "hierarchyid":
                    tn = "Object";
                    break;
                case "sql_variant":
                    tn = "Object";
                    break;
                case "xml":
                    tn = "Object";
                    break;
                case "table":
                    tn = "Object";
                    break;
                case "Spatial Types":
                    tn = "Object";
                    break;
                default:
                    tn = "Object";
                    break;
            }
            return tn;
        }
        /// <summary>
        /// 判斷有無指定之數據表名稱
        /// </summary>
        /// <param name="TableName">數據表名稱</param>
        /// <returns></returns>
        public bool IsHaveTable(string TableName)
        {
            // sqlite_master has one row per schema object; type = 'table' leaves out indexes,
            // views and triggers of the same name. The = comparison on text is case-sensitive in
            // SQLite by default, so "dbinfo" does not find "DBInfo".
            DBBase.SelectText = "SELECT name, sql FROM sqlite_master WHERE type = 'table' and name = @TABLE_NAME";
            DBBase.SetParameter("@TABLE_NAME", System.Data.DbType.String, TableName);
            return DBBase.IsHaveData();
        }
        /// <summary>
        /// 取得數據表內容的敘述
        /// <para>未實作功能!!</para>
        /// </summary>
        /// <param name="TableName">數據表名稱</param>
        /// <returns></returns>
        public string GetTableDescription(string TableName)
        {
            DBBase.SelectText = "SELECT value FROM ::fn_listextendedproperty(NULL, 'user', 'dbo', 'table', @TableName, null, null)";
            DBBase.SetParameter("@TableName", System.Data.DbType.String, TableName);
            return (string)DBBase.ExecuteScalar() ?? "";
        }
        /// <summary>
        /// 取得欄位內容的敘述
        /// <para>未實作功能!</para>
        /// </summary>
        /// <param name="TableName">數據表名稱</param>
        /// <param name="ColumnName">欄位名稱</param>
        /// <returns></returns>
        public string GetColumnDescription(string TableName, string ColumnName)
        {
            DBBase.SelectText = "SELECT value FROM ::fn_listextendedproperty(NULL, 'user', 'dbo', 'table', @TableName, 'Column', @ColumnName)";
            DBBase.SetParameter("@TableName", System.Data.DbType.String, TableName);
            DBBase.SetParameter("@ColumnName", System.Data.DbType.String, ColumnName);
            return (string)DBBase.ExecuteScalar() ?? "";
        }
    }
}
