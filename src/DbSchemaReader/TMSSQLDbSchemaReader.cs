/*
 * Reads a SQL Server table's structure into dbTableInfo and dbColumnInfo objects: columns come
 * from INFORMATION_SCHEMA.COLUMNS through a data reader callback, then each column is queried
 * separately for its key constraint, identity flag and description. Every query goes through the
 * one TMSDataBase by setting its SelectText and parameters, so the calls run one after another.
 * Table existence and the descriptions are separate public lookups that GetShemaInfo combines.
 */
using System;
using System.Data;
using System.Linq;

namespace JalmeRel.DbSchemaReader
{
    /// <summary>
    /// 取得MS SQL 的資料庫結構
    /// </summary>
    public class TMSSQLDbSchemaReader : ParentSys, IDisposable
    {
        public void Dispose() { }
        private TMSDataBase DBBase { get; set; } = null;

        /// <summary>
        /// 取得MS SQL的資料庫結構
        /// </summary>
        /// <param name="DBBase">datababase對象</param>
        public TMSSQLDbSchemaReader(TMSDataBase DBBase) 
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
            // Maps a SQL Server type name to a .NET type name by exact, case-sensitive match;
            // every unlisted name gives "Object", e.g. "int" gives "Int32" but "INT" gives
            // "Object".
            string tn = "";

            switch (DbTypeName)
            {
                case "bit":
                    tn = "Boolean";
                    break;
                case "bigint":
                    tn = "Int64";
                    break;
                // tinyint, smallint and int all give Int32; numeric, decimal and the money types
                // give Double; float and real give the lowercase name "float".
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
                // Binary, uniqueidentifier and image names also give String.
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
        /// 取的數據表的詳細結構
        /// </summary>
        /// <param name="TableName">數據表名稱</param>
        /// <returns></returns>
        public dbTableInfo GetShemaInfo(string TableName) 
        {
            // Stays null when the table does not exist, so callers get null rather than an empty
            // table.
            dbTableInfo ti = null;
            if (IsHaveTable(TableName))
            {
                ti = new dbTableInfo(TableName);
                ti.TableDescription = GetTableDescription(TableName);
                // Columns are loaded after the description and added to the table's existing
                // Columns collection.
                GetColumns(ti);
            }
            return ti;
        }
        /// <summary>
        /// 取回數據表的欄位資訊
        /// </summary>
        /// <param name="Result"></param>
        public void GetColumns(dbTableInfo Result)
        {
            string ConstraintType;

            // Ordering by ORDINAL_POSITION makes Result.Columns follow the table's column order,
            // which the PrimaryKeyIndex numbering below depends on.
            DBBase.SelectText = "select * from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = @TableName order by ORDINAL_POSITION";
            DBBase.SetParameter("@TableName", System.Data.DbType.String, Result.TableName);

            // The reader is passed to ExtractFromReader with Result as its context, which fills
            // Result.Columns.
            IDataBase.FillObjectFromReader fill = new IDataBase.FillObjectFromReader(ExtractFromReader);
            DBBase.GetDataReader(fill, Result);

            // Key columns are numbered 0, 1, 2 in column order rather than their order inside the
            // constraint; other columns keep the int.MinValue set by dbColumnInfo.
            int PrimaryKeyIndex = 0;
            foreach (dbColumnInfo ci in Result.Columns)
            {
                // Each column costs three more queries: its constraint, identity flag and
                // description.
                ConstraintType = GetColumnConstraintType(Result.TableName, ci.ColumnName);
                // ExecuteScalar reads only the first constraint row, so a column in both a primary
                // and a foreign key gets whichever type the server returns first.
                if (ConstraintType == "PRIMARY KEY")
                { 
                    ci.IsPrimaryKey = true;
                    ci.PrimaryKeyIndex = PrimaryKeyIndex;
                    PrimaryKeyIndex++;
                }
                else if (ConstraintType == "FOREIGN KEY")
                    ci.IsForeignKey = true;
                ci.IsIdentity = CheckIsIdentity(Result.TableName, ci.ColumnName);
                ci.ColumnDescription = GetColumnDescription(Result.TableName, ci.ColumnName);
            }
        }
        private bool CheckIsIdentity(string TableName, string ColumnName)
        {
            // COLUMNPROPERTY with 'IsIdentity' returns 1 for an identity column; only a result of
            // 1 counts as identity.
            DBBase.SelectText = "select COLUMNPROPERTY( OBJECT_ID(@TableName),@ColumnName,'IsIdentity')";
            DBBase.SetParameter("@TableName", System.Data.DbType.String, TableName);
            DBBase.SetParameter("@ColumnName", System.Data.DbType.String, ColumnName);
            return ParentSys.ToInt32(DBBase.ExecuteScalar(), 0) == 1;
        }
        private string GetColumnConstraintType(string TableName, string ColumnName)
        {
            // Joins key usages to their constraints by name; the result is trimmed and upper-cased
            // so it can be compared with "PRIMARY KEY" and "FOREIGN KEY".
            DBBase.SelectText = "select CONSTRAINT_TYPE from INFORMATION_SCHEMA.KEY_COLUMN_USAGE t1,INFORMATION_SCHEMA.TABLE_CONSTRAINTS t2 where t1.CONSTRAINT_NAME = t2.CONSTRAINT_NAME and t1.TABLE_NAME = @TableName and t1.COLUMN_NAME = @ColumnName";
            DBBase.SetParameter("@TableName", System.Data.DbType.String, TableName);
            DBBase.SetParameter("@ColumnName", System.Data.DbType.String, ColumnName);
            return ParentSys.ToString(DBBase.ExecuteScalar(),"").Trim().ToUpper();
        }
        /// <summary>
        /// 實作FillObejectFromDataRecord委派函式，讀入數據表內容
        /// </summary>
        /// <param name="Reader"></param>
        /// <param name="context"></param>
        public void ExtractFromReader(IDataReader Reader, Object context)
        {
            // Any other context type is ignored; otherwise the loop reads every row, consuming the
            // reader.
            if (context is dbTableInfo)
            {
                dbTableInfo table = context as dbTableInfo;
                dbColumnInfo Column = null;
                while (Reader.Read())
                {
                    string ColumnName = ParentSys.ToString(Reader["COLUMN_NAME"], "");
                    string DataType = ParentSys.ToString(Reader["DATA_TYPE"], "");
                    Column = new dbColumnInfo(ColumnName, DataType, table);
                    Column.Position = JalmeRel.ParentSys.ToInt32(Reader["ORDINAL_POSITION"], 0);
                    // COLUMN_DEFAULT holds the default as SQL Server's expression text, e.g.
                    // "((0))".
                    Column.ColumnDefaultValue = JalmeRel.ParentSys.ToString(Reader["COLUMN_DEFAULT"], null);

                    // IS_NULLABLE holds "YES" or "NO"; anything other than "YES" counts as not
                    // null.
                    Column.allowNull = JalmeRel.ParentSys.ToString(Reader["IS_NULLABLE"],"YES") == "YES";
                    // CHARACTER_MAXIMUM_LENGTH is empty for non-character types and -1 for (max)
                    // types.
                    Column.CharMaxLength = JalmeRel.ParentSys.ToInt32(Reader["CHARACTER_MAXIMUM_LENGTH"],0);
                    table.Columns.Add(Column);
                }
            }
        }
        /// <summary>
        /// 判斷有無指定的數據表名稱
        /// </summary>
        /// <param name="TableName">數據表名稱</param>
        /// <returns></returns>
        public bool IsHaveTable(string TableName)
        {
            // Also true for a view of that name, because INFORMATION_SCHEMA.TABLES lists views
            // too; the match is on name alone, across schemas.
            DBBase.SelectText = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_NAME = @TABLE_NAME";
            DBBase.SetParameter("@TABLE_NAME", System.Data.DbType.String, TableName);
            return DBBase.IsHaveData();
        }
        /// <summary>
        /// 取得數據表內容的敘述
        /// </summary>
        /// <param name="TableName">數據表名稱</param>
        /// <returns></returns>
        public string GetTableDescription(string TableName)
        {
            // Reads MS_Description at the dbo table level, where TMSSQLDbMaintain writes it; an
            // empty result gives "" through the null coalescing.
            DBBase.SelectText = "SELECT value FROM ::fn_listextendedproperty('MS_Description', 'user', 'dbo', 'table', @TableName, null, null)";
            DBBase.SetParameter("@TableName", System.Data.DbType.String, TableName);
            return (string)DBBase.ExecuteScalar() ?? "";
        }
        /// <summary>
        /// 取得欄位內容的敘述
        /// </summary>
        /// <param name="TableName">數據表名稱</param>
        /// <param name="ColumnName">欄位名稱</param>
        /// <returns></returns>
        public string GetColumnDescription(string TableName,string ColumnName)
        {
            // Reads MS_Description at the dbo column level, where TMSSQLDbMaintain writes it; an
            // empty result gives "".
            DBBase.SelectText = "SELECT value FROM ::fn_listextendedproperty('MS_Description', 'user', 'dbo', 'table', @TableName, 'Column', @ColumnName)";
            DBBase.SetParameter("@TableName", System.Data.DbType.String, TableName);
            DBBase.SetParameter("@ColumnName", System.Data.DbType.String, ColumnName);
            return (string)DBBase.ExecuteScalar()??"";
        }
    }
}
