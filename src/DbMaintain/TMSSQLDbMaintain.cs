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
        /// These are the type names written into CREATE TABLE. Byte through Int64 all become
        /// "Int32", and unlisted types become "Object".
        /// </summary>
        protected override string GetDbTypeString(Type type)
        {
            string r;
            switch (type.Name)
            {
                case "Boolean":
                case "bool":
                    r = "Boolean";
                    break;
                case "DateTime":
                    r = "DateTime";
                    break;
                case "Guid":
                case "String":
                    r = "String";
                    break;
                case "Byte":
                case "Int16":
                case "Int32":
                case "Int64":
                    r = "Int32";
                    break;
                case "Decimal":
                case "Double":
                    r = "Double";
                    break;
                default:
                    r = "Object";
                    break;
            }
            return r;
        }
        #region TableDescription
        public void SetTableDescription(string TableName, string TableDescription)
        {
            // The old description is dropped first because sp_addextendedproperty fails when the
            // property already exists.
            DropTableDescription(TableName);
            DBBase.UpDateText = "sp_addextendedproperty 'MS_Description', @TableDescription, 'user', 'dbo', 'table', @TableName";
            DBBase.SetParameter("@TableName", System.Data.DbType.String, TableName);
            DBBase.SetParameter("@TableDescription", DbType.String, TableDescription);
            DBBase.ExecuteNonQuery(); 
        }
        public void DropTableDescription(string TableName)
        {
            // sp_dropextendedproperty raises an error when no description exists, so what happens
            // on the first Set depends on how DBBase.ExecuteNonQuery handles that error.
            DBBase.UpDateText = "sp_dropextendedproperty 'MS_Description', 'user', 'dbo', 'table', @TableName";
            DBBase.SetParameter("@TableName", DbType.String, TableName);
            DBBase.ExecuteNonQuery(); 
        }
        #endregion

        #region ColumnDescription
        public void SetColumnDescription(string TableName, string ColumnName, string ColumnDescription)
        {
            // Same drop-then-add order as SetTableDescription, for the same reason.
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
