using System;
using System.Data;
using System.Linq;

namespace JalmeRel.DbMaintain
{
    /// <summary>
    /// Shared DDL helper; subclasses only supply the mapping from .NET types to column type names.
    /// </summary>
    public abstract class DbMaintain : IDbMaintaininterface
    {
        public IDataBase DBBase { get; set; }
        public DbMaintain(IDataBase DBBase)
        {
            this.DBBase = DBBase;
        }

        protected abstract string GetDbTypeString(Type type);

        public System.Data.DataTable GetTableSchema(string TableName)
        {
            // The table name is joined into the SQL text unquoted, so it must be a plain
            // identifier.
            DBBase.SelectText = "select * from " + TableName;
            return DBBase.ExecuteQueryNonData();
        }

        public bool CreateTable(System.Data.DataTable table)
        {
            try
            {
                string Columns = "";
                foreach (DataColumn dc in table.Columns)
                {
                    string DbType = GetDbTypeString(dc.DataType);
                    if (Columns != "")
                        Columns += ",";
                    // Default values are put in single quotes with any ' doubled, so "it's"
                    // becomes Default 'it''s'.
                    Columns += string.Format("[{0}] {1}{2}{3}", dc.ColumnName.Trim(), DbType,
                        dc.DefaultValue != null && !(dc.DefaultValue is DBNull) ? string.Format(" Default '{0}'", dc.DefaultValue.ToString().Replace("'", "''")) : ""
                        , dc.AllowDBNull ? "" : " NOT NULL");
                }

                string KeyFields = "";
                // The key is added only when table.PrimaryKey has columns; with none, no key
                // clause is written.
                foreach (DataColumn dc in table.PrimaryKey)
                {
                    if (KeyFields != "")
                        KeyFields += ",";
                    KeyFields += string.Format("[{0}]", dc.ColumnName);
                }

                DBBase.UpDateText = string.Format("Create table [{0}]({1}{2}) "
                    , table.TableName
                    , Columns
                    , KeyFields != "" ? string.Format(",Primary Key ({0})", KeyFields) : ""
                    );
                DBBase.ExecuteNonQuery();
                // Success is judged by checking that the table exists afterwards. Any exception is
                // logged and returns false instead of being thrown.
                return DBBase.IsTableExist(table.TableName);
            }
            catch (Exception e)
            {
                UtilityLayer.utilLogs.WriterMessage("IDBSchema.CreateTable", e);
                return false;
            }
        }

        public bool AddColumn(string TableName, string ColumnName, string ColumnType, bool IsNotNull)
        {
            bool Result = false;
            // Names and the type are joined in unquoted. No error handling here, so failures reach
            // the caller.
            DBBase.UpDateText = string.Format("alter table {0} add {1} {2} {3}", TableName, ColumnName, ColumnType, IsNotNull ? "not null" : "null");
            DBBase.ExecuteNonQuery();
            // The cast to TMSDataBase throws InvalidCastException when DBBase is a SQLite
            // connection.
            using (JalmeRel.DbSchemaReader.TMSSQLDbSchemaReader rdr = new JalmeRel.DbSchemaReader.TMSSQLDbSchemaReader((TMSDataBase)DBBase))
            {
                var TInfo = rdr.GetShemaInfo(TableName);
                // TInfo is null when the table is missing, so this line would throw
                // NullReferenceException.
                Result = TInfo.Columns.haveColumn(ColumnName);
            }
            return Result;
        }

        public void Dispose()
        {
        }
    }
}
