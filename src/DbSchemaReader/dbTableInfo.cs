/*
 * Holds one table's name, description and column collection, and counts how many of those columns
 * are flagged as primary key.
 */
namespace JalmeRel.DbSchemaReader
{
    public class dbTableInfo
    {
        /// <summary>
        /// 資料表名稱
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 資料表說明
        /// </summary>
        public string TableDescription { get; set; }
        
        /// <summary>
        /// 資料表欄位集合
        /// </summary>
        public dbColumninfoCollection Columns { get; set; }

        public dbTableInfo(string TableName)
        {
            this.TableName = TableName;
            // Columns starts empty rather than null, so PrimaryKeyCount can loop over it before
            // any column is added and then returns 0.
            Columns = new dbColumninfoCollection();
            this.TableDescription = "";
        }

        /// <summary>
        /// 複合式主鍵數量
        /// </summary>
        public int PrimaryKeyCount
        {
            get
            {
                int c = 0;
                foreach (dbColumnInfo d in Columns) if (d.IsPrimaryKey) c++;
                return c;
            }
        }
    }
}
