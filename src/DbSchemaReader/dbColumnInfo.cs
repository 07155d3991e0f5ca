using System;

namespace JalmeRel.DbSchemaReader
{
    /// <summary>
    /// 描述數據表欄位資訊
    /// </summary>
    public class dbColumnInfo
    {
        /// <summary>
        ///數據表資訊 
        /// </summary>
        public dbTableInfo Table { get; private set; }
        /// <summary>
        /// 欄位名稱
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// 欄位資料型態
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 欄位順序
        /// </summary>
        public int Position { get; set; }
        /// <summary>
        /// 欄位預設值
        /// </summary>
        public string ColumnDefaultValue { get; set; }
        /// <summary>
        /// 是否為主鍵
        /// </summary>
        public bool IsPrimaryKey { get; set; }
        /// <summary>
        /// 主鍵順序
        /// </summary>
        public int PrimaryKeyIndex { get; set; }
        /// <summary>
        /// 是否為自動編號欄位
        /// </summary>
        public bool IsIdentity { get; set; }
        /// <summary>
        /// 是否為外來鍵
        /// </summary>
        public bool IsForeignKey { get; set; }
        /// <summary>
        /// 是否為可空欄位
        /// </summary>
        public bool allowNull { get; set; }
        /// <summary>
        /// 欄位長度
        /// </summary>
        public int CharMaxLength { get; set; }
        /// <summary>
        /// 欄位敘述
        /// </summary>
        public string ColumnDescription { get; set; }
        /// <summary>
        /// 資料庫預設值
        /// </summary>
        public string DataBaseDefaultValue { get; set; }
        /// <summary>
        /// Type的預設值
        /// </summary>
        public string TypeDefaultValue { get; set; }

        /// <summary>
        /// 描述數據表欄位資訊
        /// </summary>
        /// <param name="ColumnName">欄位名稱</param>
        /// <param name="DataType">欄位型別</param>
        /// <param name="Table">欄位屬於的數據表</param>
        public dbColumnInfo(string ColumnName, string DataType, dbTableInfo Table)
        {
            this.Table = Table;

            this.ColumnName = ColumnName;
            this.DataType = DataType;

            this.IsPrimaryKey = false;
            // PrimaryKeyIndex starts at int.MinValue so a column that is not part of the key never
            // sorts or compares as key position 0.
            this.PrimaryKeyIndex = int.MinValue;
            this.IsIdentity = false;
            this.IsForeignKey = false;
            // Columns count as nullable until a reader says otherwise, and CharMaxLength stays 0
            // when the source reports no length.
            this.allowNull = true;
            this.CharMaxLength = 0;
            this.Position = 0;
            this.ColumnDescription = "";
            // This holds the text "DBNull.Value" as a string, not the DBNull object itself.
            this.DataBaseDefaultValue = "DBNull.Value";
            this.TypeDefaultValue = "";
        }
    }

    /// <summary>
    /// 描述數據表資訊清單
    /// </summary>
    public class dbTableInfoCollection : System.Collections.ObjectModel.Collection<dbTableInfo>
    {
    }

    /// <summary>
    /// 描述數據表欄位資訊清單
    /// </summary>
    public class dbColumninfoCollection : System.Collections.ObjectModel.Collection<dbColumnInfo>
    {
        /// <summary>
        /// 有無指定欄位
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        public bool haveColumn(string ColumnName)
        {
            // The match is exact and case-sensitive; an empty collection returns false.
            bool tf = false;
            foreach (dbColumnInfo ci in this)
            {
                // The assignment inside the condition keeps the last comparison result, so tf is
                // true only when the loop broke on a match.
                if (tf = (ci.ColumnName == ColumnName))
                    break;
            }
            return tf;
        }
        /// <summary>
        /// 取回欄位的SQL資料型態
        /// </summary>
        /// <param name="ColumnName">欄位名稱</param>
        /// <returns></returns>
        public string GetDataType(string ColumnName)
        {
            // Returns null when the column is absent, so callers must tell "not found" apart from
            // an empty type name.
            string Result = null;
            foreach (dbColumnInfo ci in this)
            {
                if (ci.ColumnName == ColumnName)
                {
                     Result = ci.DataType;
                     break;
                }
            }
            return Result;
        }
    }
}
