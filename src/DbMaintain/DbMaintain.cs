/*
 * Performs schema changes through a database object: it reads a table's schema by running a select
 * without data, creates tables from a DataTable's columns and primary key, and adds, alters or
 * drops tables and columns with SQL text. Each change runs its statement and then reads the schema
 * again, returning true only when the table or column is found as expected. Subclasses supply the
 * mapping from a .NET type to the dialect's column type name, which CreateTable and GetColumnType
 * use.
 */
using System;
using System.Data;
using System.Linq;

namespace JalmeRel.DbMaintain
{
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
            // Only the column set of the returned DataTable matters here; GetSchemaColumn and
            // DropColumn inspect it.
            DBBase.SelectText = "select * from " + TableName;
            return DBBase.ExecuteQueryNonData();
        }

        public bool CreateTable(System.Data.DataTable table)
        {
            // Example with the SQL Server mapping: a table Item with an Int32 key Id not null and
            // a String Name defaulting to "x" gives "Create table [Item]([Id] int NOT NULL,[Name]
            // nvarchar(4000) Default 'x',Primary Key ([Id]))".
            try
            {
                string Columns = "";
                foreach (DataColumn dc in table.Columns)
                {
                    string DbType = GetDbTypeString(dc.DataType);
                    if (Columns != "")
                        Columns += ",";
                    // Single quotes in a default are doubled so the value stays one SQL string
                    // literal; a null or DBNull default writes no Default clause.
                    Columns += string.Format("[{0}] {1}{2}{3}", dc.ColumnName.Trim(), DbType,
                        dc.DefaultValue != null && !(dc.DefaultValue is DBNull) ? string.Format(" Default '{0}'", dc.DefaultValue.ToString().Replace("'", "''")) : ""
                        , dc.AllowDBNull ? "" : " NOT NULL");
                }

                string KeyFields = "";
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
                return DBBase.IsTableExist(table.TableName);
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as false instead of being thrown to the
                // caller.
                UtilityLayer.utilLogs.WriterMessage("IDBSchema.CreateTable", e);
                return false;
            }
        }

        public bool AddColumn(string TableName, string ColumnName, string ColumnType, bool IsNotNull)
        {
            DBBase.UpDateText = string.Format("alter table {0} add {1} {2} {3}", TableName, ColumnName, ColumnType, IsNotNull ? "not null" : "null");
            DBBase.ExecuteNonQuery();
            // The new column is looked up in the table's schema, which every dialect returns; a
            // missing table gives false.
            return GetSchemaColumn(TableName, ColumnName) != null;
        }

        public bool DropTable(string TableName)
        {
            DBBase.UpDateText = string.Format("drop table {0}", TableName);
            DBBase.ExecuteNonQuery();
            // Success means the table is no longer found after the drop.
            return !DBBase.IsTableExist(TableName);
        }

        /// <summary>
        /// The column's type name as CreateTable writes it, or null when the table or column is
        /// missing.
        /// </summary>
        public string GetColumnType(string TableName, string ColumnName)
        {
            DataColumn Column = GetSchemaColumn(TableName, ColumnName);
            return Column == null ? null : GetDbTypeString(Column.DataType);
        }

        public virtual bool AlterColumn(string TableName, string ColumnName, string NewColumnType, bool IsNotNull)
        {
            // Uses ALTER COLUMN syntax, which the SQLite maintainer overrides; the result checks
            // that the column exists with the requested nullability, not that its type changed.
            DBBase.UpDateText = string.Format("alter table {0} alter column {1} {2} {3}", TableName, ColumnName, NewColumnType, IsNotNull ? "not null" : "null");
            DBBase.ExecuteNonQuery();
            return HasColumn(TableName, ColumnName, IsNotNull);
        }

        public bool DropColumn(string TableName, string ColumnName)
        {
            DBBase.UpDateText = string.Format("alter table {0} drop column {1}", TableName, ColumnName);
            DBBase.ExecuteNonQuery();
            DataTable Schema = GetTableSchema(TableName);
            return Schema != null && !Schema.Columns.Contains(ColumnName);
        }

        /// <summary>
        /// True when the column is there with the nullability asked for.
        /// </summary>
        protected bool HasColumn(string TableName, string ColumnName, bool IsNotNull)
        {
            DataColumn Column = GetSchemaColumn(TableName, ColumnName);
            // AllowDBNull is the opposite of not null, so a match needs the two to differ: a
            // not-null request wants AllowDBNull false.
            return Column != null && Column.AllowDBNull != IsNotNull;
        }

        protected DataColumn GetSchemaColumn(string TableName, string ColumnName)
        {
            DataTable Schema = GetTableSchema(TableName);
            // Null for a missing schema or a missing column alike, so callers handle both the same
            // way.
            return Schema != null && Schema.Columns.Contains(ColumnName) ? Schema.Columns[ColumnName] : null;
        }

        public void Dispose()
        {
        }
    }
}
