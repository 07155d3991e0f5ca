using System;
using System.Text;
using System.IO;
using System.Data;

namespace JalmeRel.UtilityLayer
{
	#region utilCSVReport
	public class utilCSVReport : IDisposable
	{
		#region Field
		/// <summary>
		/// 匯出 CSV 檔 完整名稱
		/// </summary>
		private string FileNameFull = null;
		#endregion

		#region 建構子
		public utilCSVReport(string FileNameFull)
		{
			this.FileNameFull = FileNameFull;
		}
		#endregion
		
		#region 方法
		/// <summary>
		/// 匯出 CSV 檔 完整名稱EX : C:\1.csv
		/// </summary>
		/// <param name="SourceTable">DataTable 資料表</param>
		public void ExportTable(DataTable SourceTable)
		{
			// false means overwrite, not append; Encoding.UTF8 writes a byte order mark at the
			// start of the file.
			using (StreamWriter data = new StreamWriter(FileNameFull, false, Encoding.UTF8))
			{
				string outputContent = "";
				//輸出表頭
				foreach (DataColumn dc in SourceTable.Columns)
				{
					if (outputContent != "") outputContent += ",";
					// Header names are trimmed; cell values below are not.
					outputContent += CsvField(dc.ColumnName.Trim());
				}
				data.WriteLine(outputContent);

				//輸出值
				foreach (DataRow dr in SourceTable.Rows)
				{
					outputContent = "";
					for (int i = 0; i < SourceTable.Columns.Count; i++)
					{
						if (i > 0) outputContent += ",";
						// DBNull.ToString() gives an empty string, so nulls become empty fields.
						outputContent += CsvField(dr[i].ToString());
					}
					data.WriteLine(outputContent);
				}
			}
		}

		/// <summary>
		/// A value holding a comma, quote or line break is put in quotes, with its quotes doubled.
		/// </summary>
		private static string CsvField(string Value)
		{
			// Example: a"b,c becomes "a""b,c"; a plain value is left as is.
			return Value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? Value : "\"" + Value.Replace("\"", "\"\"") + "\"";
		}
		#endregion

		public void Dispose()
		{
		}

	}//class utilCsvReport
	#endregion
}
