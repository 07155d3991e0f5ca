/*
 * Adds SQLite specifics to the schema maintainer: a mapping from .NET types to SQLite type names,
 * and an AlterColumn that rebuilds the table because SQLite cannot change a column in place.
 */
using System;
using System.Data;

namespace JalmeRel.DbMaintain
{
    public class TSQLiteDbMaintain : DbMaintain
    {
        public TSQLiteDbMaintain(TSQLite32 DBBase) : base(DBBase) { }
        protected override string GetDbTypeString(Type type)
        {
            // Integers of any size become INTEGER, String and Guid NTEXT, Double REAL, and
            // Decimal, Boolean and DateTime NUMERIC; any other type gets NONE.
            string r;
            switch (type.Name)
            {
                case "Byte":
                case "Int16":
                case "Int32":
                case "Int64":
                    r = "INTEGER";
                    break;
                case "Guid":
                case "String":
                    r = "NTEXT";
                    break;
                case "Double":
                    r = "REAL";
                    break;
                case "Decimal":
                case "Boolean":
                case "bool":
                case "DateTime":
                    r = "NUMERIC";
                    break;
                default:
                    r = "NONE";
                    break;
            }
            return r;
        }

        /// <summary>
        /// SQLite has no ALTER COLUMN, so the table is rebuilt the way SQLite documents it: a new
        /// table with the changed column, the rows copied over, the old table dropped and the new
        /// one renamed, in one transaction when none is open yet.
        /// </summary>
        public override bool AlterColumn(string TableName, string ColumnName, string NewColumnType, bool IsNotNull)
        {
            DBBase.SelectText = string.Format("PRAGMA table_info([{0}])", TableName);
            DataTable Info = DBBase.ExecuteQuery();
            // Returns false before changing anything when the column is not listed; quotes in the
            // name are doubled for the DataTable filter expression.
            if (Info == null || Info.Select(string.Format("name = '{0}'", ColumnName.Replace("'", "''"))).Length == 0)
                return false;

            string Columns = "", Names = "", KeyFields = "";
            foreach (DataRow dr in Info.Rows)
            {
                string Name = dr["name"].ToString();
                bool IsChanged = string.Equals(Name, ColumnName, StringComparison.OrdinalIgnoreCase);
                if (Columns != "") { Columns += ","; Names += ","; }
                // Every column keeps its type, default and not-null flag except the one being
                // changed, which takes NewColumnType and IsNotNull; dflt_value is already SQL
                // text, so it is appended unquoted.
                Columns += string.Format("[{0}] {1}{2}{3}", Name, IsChanged ? NewColumnType : dr["type"],
                    dr["dflt_value"] is DBNull ? "" : " Default " + dr["dflt_value"],
                    (IsChanged ? IsNotNull : Convert.ToInt32(dr["notnull"]) == 1) ? " NOT NULL" : "");
                Names += string.Format("[{0}]", Name);
            }
            // pk gives each key column's position within the key (0 for non-key columns), so
            // sorting on it rebuilds a composite key in its original order.
            foreach (DataRow dr in Info.Select("pk > 0", "pk"))
            {
                if (KeyFields != "")
                    KeyFields += ",";
                KeyFields += string.Format("[{0}]", dr["name"]);
            }

            // Example: altering Item creates Item_alter, copies rows by an explicit column list,
            // drops Item and renames Item_alter to Item.
            string NewTable = TableName + "_alter";
            string[] Steps = {
                string.Format("Create table [{0}]({1}{2})", NewTable, Columns, KeyFields != "" ? string.Format(",Primary Key ({0})", KeyFields) : ""),
                string.Format("insert into [{0}]({1}) select {1} from [{2}]", NewTable, Names, TableName),
                string.Format("drop table [{0}]", TableName),
                string.Format("alter table [{0}] rename to [{1}]", NewTable, TableName)
            };
            // Commits or rolls back only when BeginTransaction reports that this call opened the
            // transaction; inside a transaction that is already open, the caller decides.
            bool OwnTransaction = DBBase.BeginTransaction();
            foreach (string Sql in Steps)
            {
                DBBase.UpDateText = Sql;
                // A negative result counts as failure and skips the remaining steps.
                if (DBBase.ExecuteNonQuery() < 0)
                {
                    if (OwnTransaction) DBBase.Rollback();
                    return false;
                }
            }
            if (OwnTransaction) DBBase.Commit();
            return HasColumn(TableName, ColumnName, IsNotNull);
        }
    }
}
