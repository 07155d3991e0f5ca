/*
 * OLE DB implementation of the database base class, with helpers that compose connection strings
 * for Excel workbooks and VFP data, and a subclass for Oracle that differs only in its parameter
 * character.
 */
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

namespace JalmeRel {
    /// <summary>
    /// 繼承 IDataBase (實作抽象)<para/>
    /// 存取OleDB Provider : 包含 MSExcel、MS-Access2000、MS-SQL、VFP、dBase 等
    /// </summary>
    public class TOleDataBase : IDataBase {
        public TOleDataBase(string OleDbConnection) : base(OleDbConnection) {
        }

        protected override DbConnection CreateConnection() {
            return new OleDbConnection(ConnectionString);
        }

        protected override DbCommand CreateCommand() {
            return dbConnection.CreateCommand();
        }

        protected override DbDataAdapter CreateDataAdapter() {
            return new OleDbDataAdapter((OleDbCommand)dbCommand);
        }

        protected override DbParameter CreateParameter(string ParameterName, DbType dbType) {
            return new OleDbParameter(ParameterName, dbType);
        }

        /// <summary>
        /// OleDbType overload for subclasses; the base Parameter helper calls only the DbType
        /// override.
        /// </summary>
        protected DbParameter CreateParameter(string ParameterName, OleDbType dbType) {
            return new OleDbParameter(ParameterName, dbType);
        }
        /// <summary>
        /// 產生 Excel  ConnectionString 
        /// </summary>
        /// <param name="FileNameFull"></param>
        /// <param name="IsExcel8"></param>
        /// <param name="InvolveHeader"></param>
        /// <returns></returns>
        public static string GetExeclConnectionString(string FileNameFull, bool IsExcel8, bool InvolveHeader) {
            // With ("book.xls", true, true) this yields Provider=Microsoft.Jet.OLEDB.4.0;Data
            // Source=book.xls;Extended Properties="Excel 8.0;HDR=Yes;IMEX=2". HDR=Yes treats the
            // first sheet row as column names, and the file name is inserted as is, unquoted.
            return string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=""{1};{2};IMEX=2""", FileNameFull, IsExcel8 ? "Excel 8.0" : "Excel 5.0", InvolveHeader ? "HDR=Yes" : "HDR=No");
        }

        /// <summary>
        /// 產生 VFP ConnectionString
        /// </summary>
        /// <param name="FileNameFull"></param>
        /// <returns></returns>
        public static string GetVFPConnectionString(string FileNameFull) {
            // Collating Sequence=machine is fixed; only the data source path varies.
            return string.Format(@"Provider=vfpoledb;Data Source={0};Collating Sequence=machine;", FileNameFull);
        }

    }
    /// <summary>
    /// OleDB (For Oralce 專用 : 參數符號改為 :XXX)
    /// </summary>
    public class TOleOralcDataBase : TOleDataBase {
        public TOleOralcDataBase(string OleDbConnection) : base(OleDbConnection) {
            // Identical to TOleDataBase except that ParamCharacter starts as ":" instead of "@".
            ParamCharacter = ":";
        }
    }

}
