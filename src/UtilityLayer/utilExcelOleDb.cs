/*
 * Reads and appends Excel sheets through the Jet OLE DB provider, treating each sheet as a table.
 * The connection string is rebuilt on every use from the file path and the ExcelVer and
 * InvolveHeader properties, which default to Excel 8.0 with a header row. ReadTable returns a
 * sheet with every column as text; UpdateTable creates a new sheet and inserts a table's rows into
 * it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
namespace JalmeRel.UtilityLayer
{
    public class utilExcelOleDb
    {
        public static utilExcelOleDb Open(string FileNameFull)
        {
            return new utilExcelOleDb(FileNameFull);
        }

        public enum ExcelVersion
        {
            Excel8 = 1,
            Excel5 = 2
        }
        public enum HeaderType
        {
            NoHDR = 0,
            HDR = 1
        }

        public ExcelVersion ExcelVer { get; set; }
        public HeaderType InvolveHeader { get; set; }

        string ConnectionString
        {
            get
            {
                // Any version other than Excel8 selects Excel 5.0. IMEX=1 asks the provider to
                // read mixed columns as text.
                return string.Format(
                    "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"{1};{2};IMEX=1\"",
                    this.FileNameFull, (this.ExcelVer == ExcelVersion.Excel8 ? "Excel 8.0" : "Excel 5.0"), (this.InvolveHeader == HeaderType.HDR ? "HDR=Yes" : "HDR=No"));
            }
        }
        string FileNameFull = null;
        internal utilExcelOleDb(string FileNameFull)
        {
            this.FileNameFull = FileNameFull;
            this.ExcelVer = ExcelVersion.Excel8;
            this.InvolveHeader = HeaderType.HDR;
        }

        private static string EscapeName(string name)
        {
            // Doubles each closing bracket so a name stays inside its brackets: "a]b" becomes
            // "a]]b".
            return name == null ? null : name.Replace("]", "]]");
        }

        public DataTable ReadTable(string SheetName)
        {
            DataTable dt = new DataTable(SheetName);
            string query = string.Format("select * from [{0}$]", EscapeName(SheetName));
            using (OleDbDataAdapter dataAdapter = new OleDbDataAdapter(query, this.ConnectionString))
            {
                DataTable dtSchema = new DataTable(SheetName);
                // Only the schema is read at first, to get the column names; the string-typed
                // copies then make Fill store every value as text.
                dataAdapter.FillSchema(dtSchema, SchemaType.Source);
                foreach (DataColumn col in dtSchema.Columns)
                {
                    dt.Columns.Add(col.ColumnName, typeof(string));
                }
                dataAdapter.Fill(dt);
            }
            return dt;
        }
        public void UpdateTable(DataTable SourceTable)
        {
            // 若有必要做欄位的更新套用，請改以下 SQL
            string query = string.Format("select * from [{0}$]", EscapeName(SourceTable.TableName));
            using (OleDbConnection conn = new OleDbConnection(this.ConnectionString))
            using (OleDbCommand cmdUpdate = conn.CreateCommand())
            {
                conn.Open();
                // 動態加上 Excel 欄位
                string fields = "";
                foreach (DataColumn dc in SourceTable.Columns)
                {
                    if (fields != "") fields += ",";
                    fields += string.Format("[{0}] varchar(max)", EscapeName(dc.ColumnName));
                }
                // Creates the sheet with one text column per DataTable column, using the same
                // bracket escaping.
                cmdUpdate.CommandText = string.Format("CREATE TABLE [{0}] ({1})", EscapeName(SourceTable.TableName), fields);
                cmdUpdate.ExecuteNonQuery();
            }
            using (OleDbDataAdapter dataAdapter = new OleDbDataAdapter(query, this.ConnectionString))
            {
                // Maps the source table to the new sheet's columns before the command builder
                // generates its INSERT.
                dataAdapter.FillSchema(SourceTable, SchemaType.Mapped);
                OleDbCommandBuilder cbd = new OleDbCommandBuilder(dataAdapter);
                cbd.GetInsertCommand(true);
                // Update sends an INSERT for each row whose state is Added.
                dataAdapter.Update(SourceTable);
            }
        }
    }
}
