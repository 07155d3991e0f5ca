/*
 * Adds SQL Server specifics to the schema maintainer: the mapping from .NET types to T-SQL column
 * types, and setting or dropping the MS_Description extended property on tables and columns
 * through the system procedures, with names and text passed as parameters.
 */
using System;
using System.Data;

namespace JalmeRel.DbMaintain
{
    public class TMSSQLDbMaintain : DbMaintain
    {
        public TMSSQLDbMaintain(TMSDataBase DBBase)
            : base(DBBase)
        { }

        /// <summary>
        /// These are the T-SQL type names written into CREATE TABLE. Byte through Int32 become
        /// "int", Int64 "bigint", and unlisted types become "sql_variant".
        /// </summary>
        protected override string GetDbTypeString(Type type)
        {
            string r;
            switch (type.Name)
            {
                case "Boolean":
                case "bool":
                    r = "bit";
                    break;
                case "DateTime":
                    r = "datetime";
                    break;
                // Guid values become text columns, like String.
                case "Guid":
                case "String":
                    r = "nvarchar(4000)";
                    break;
                case "Byte":
                case "Int16":
                case "Int32":
                    r = "int";
                    break;
                case "Int64":
                    r = "bigint";
                    break;
                // Decimal and Double both map to float.
                case "Decimal":
                case "Double":
                    r = "float";
                    break;
                default:
                    r = "sql_variant";
                    break;
            }
            return r;
        }
        #region TableDescription
        public void SetTableDescription(string TableName, string TableDescription)
        {
            // The existing description is dropped first because sp_addextendedproperty fails when
            // the property already exists; the drop runs whether or not a description is present.
            DropTableDescription(TableName);
            // The property is attached to the named table under the dbo schema, the level
            // GetTableDescription in the schema reader reads from.
            DBBase.UpDateText = "sp_addextendedproperty 'MS_Description', @TableDescription, 'user', 'dbo', 'table', @TableName";
            DBBase.SetParameter("@TableName", System.Data.DbType.String, TableName);
            DBBase.SetParameter("@TableDescription", DbType.String, TableDescription);
            DBBase.ExecuteNonQuery(); 
        }
        public void DropTableDescription(string TableName)
        {
            DBBase.UpDateText = "sp_dropextendedproperty 'MS_Description', 'user', 'dbo', 'table', @TableName";
            DBBase.SetParameter("@TableName", DbType.String, TableName);
            DBBase.ExecuteNonQuery(); 
        }
        #endregion

        #region ColumnDescription
        public void SetColumnDescription(string TableName, string ColumnName, string ColumnDescription)
        {
            // Same drop-then-add order as for tables, with the column named as the second level.
            DropColumnDescription(TableName, ColumnName);
            DBBase.UpDateText = "sp_addextendedproperty 'MS_Description', @ColumnDescription, 'user', 'dbo', 'table', @TableName, 'Column', @ColumnName";
            DBBase.SetParameter("@TableName", DbType.String, TableName);
            DBBase.SetParameter("@ColumnName", DbType.String, ColumnName);
            DBBase.SetParameter("@ColumnDescription", DbType.String, ColumnDescription);
            DBBase.ExecuteNonQuery();
        }
        public void DropColumnDescription(string TableName, string ColumnName)
        {
            DBBase.UpDateText = "sp_dropextendedproperty 'MS_Description', 'user', 'dbo', 'table', @TableName, 'Column', @ColumnName";
            DBBase.SetParameter("@TableName", DbType.String, TableName);
            DBBase.SetParameter("@ColumnName", DbType.String, ColumnName);
            DBBase.ExecuteNonQuery(); 
        }
        #endregion
    }
}
