using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
namespace JalmeRel.UtilityLayer
{
    /// <summary>
    /// Same as utilExcelReaderX, but for .xls files, through NPOI's HSSF.
    /// </summary>
    public class utilExcelReader: IDisposable
    {
        public static utilExcelReader Open(string FileNameFull)
        {
            return new utilExcelReader(FileNameFull);
        }
        HSSFWorkbook workbook = null;
        internal utilExcelReader(string FileNameFull)
        {
            // The file is only read; NPOI closes the stream once it has read the workbook.
            workbook = new HSSFWorkbook(new FileStream(FileNameFull, FileMode.Open, FileAccess.Read));
        }
        #region 屬性
        /// <summary>
        /// Excel 檔中的Sheet數量
        /// </summary>
        public int SheetCount
        {
            get { return workbook.NumberOfSheets; }
        }
        /// <summary>
        /// 所有的SheetNames
        /// </summary>
        public string[] SheetNames
        {
            get 
            {
                string[] Names = new string[SheetCount];
                for(int i = 0; i < SheetCount; i++)
                    Names[i] = workbook.GetSheetName(i);                
                return Names; 
            }
        }
        #endregion
        #region 讀取資料
        /// <summary>
        /// 將整頁的Excel讀取為DataTable
        /// </summary>
        /// <param name="SheetIndex"></param>
        /// <param name="IsHaveHDR"></param>
        /// <returns></returns>
        public DataTable ReadExcelAsTable(int SheetIndex, bool IsHaveHDR)
        {
            ISheet sheet = workbook.GetSheetAt(SheetIndex);
            return SheetToDataTable(sheet, IsHaveHDR);
        }
        /// <summary>
        /// 將整頁的Excel讀取為DataTable
        /// </summary>
        /// <param name="SheetName"></param>
        /// <param name="IsHaveHDR"></param>
        /// <returns></returns>
        public DataTable ReadExcelAsTable(string SheetName, bool IsHaveHDR)
        {
            ISheet sheet = workbook.GetSheet(SheetName);
            return SheetToDataTable(sheet, IsHaveHDR);
        }
        /// <summary>
        /// Row 0 sets the columns; with IsHaveHDR its text cells name them, otherwise it is read as
        /// data and the columns get default names.
        /// </summary>
        private DataTable SheetToDataTable(ISheet sheet, bool IsHaveHDR)
        {
            DataTable dt = new DataTable();
            IRow headerRow = sheet.GetRow(0);
            int cellCount = headerRow.LastCellNum;
            for (int j = headerRow.FirstCellNum; j < cellCount; j++)
                dt.Columns.Add(new DataColumn(IsHaveHDR ? headerRow.GetCell(j)?.StringCellValue : null));

           for (int i = (sheet.FirstRowNum + (IsHaveHDR ? 1 : 0)); i <= sheet.LastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                if (row == null) continue;
                DataRow dr = dt.NewRow();
                for (int j = headerRow.FirstCellNum; j < cellCount; j++)
                    if (row.GetCell(j) != null)
                    {
                        ICell cell = row.GetCell(j);
                        // The columns start at the header's first cell, so the position is
                        // counted from there.
                        dr[j - headerRow.FirstCellNum] = GetCellValue(cell);
                    }
                dt.Rows.Add(dr);
            }
            return dt;
        }
        /// <summary>
        /// 取得指定 Sheet 的資料列數。
        /// </summary>
        /// <param name="SheetIndex"></param>
        /// <returns></returns>
        public int GetRowCount(int SheetIndex)
        {
            ISheet sheet = workbook.GetSheetAt(SheetIndex);
            return GetRowCount(sheet);
        }
        /// <summary>
        /// 取得指定 Sheet 的資料列數。
        /// </summary>
        /// <param name="SheetName"></param>
        /// <returns></returns>
        public int GetRowCount(string SheetName)
        {
            ISheet sheet = workbook.GetSheet(SheetName);
            return GetRowCount(sheet);
        }
        private int GetRowCount(ISheet sheet)
        {
            return sheet.LastRowNum + 1;
        }
        /// <summary>
        /// 從指定 Row index 讀一列資料
        /// </summary>
        /// <param name="SheetIndex"></param>
        /// <param name="rownum"></param>
        /// <returns></returns>
        public string[] GetRowStrings(int SheetIndex, int rownum)
        {
            ISheet sheet = workbook.GetSheetAt(SheetIndex);
            return GetRowStrings(sheet, rownum);
        }
        /// <summary>
        /// 從指定 Row index 讀一列資料
        /// </summary>
        /// <param name="SheetName"></param>
        /// <param name="rownum"></param>
        /// <returns></returns>
        public string[] GetRowStrings(string SheetName, int rownum)
        {
            ISheet sheet = workbook.GetSheet(SheetName);
            return GetRowStrings(sheet, rownum);
        }
        private string[] GetRowStrings(ISheet sheet, int rownum)
        {
            IRow row = sheet.GetRow(rownum);
            // Each cell stays at its own position; a missing cell in between gives "".
            string[] Values = new string[Math.Max((int)row.LastCellNum, 0)];
            for(int i = 0; i < Values.Length; i++)
                Values[i] = row.GetCell(i) == null ? "" : ParentSys.ToString(GetCellValue(row.GetCell(i)), "");
            return Values;
        }
        /// <summary>
        /// 讀取 Cell 中之資料，統一為 String 型態。
        /// </summary>
        /// <param name="SheetIndex"></param>
        /// <param name="rownum"></param>
        /// <param name="cellnum"></param>
        /// <returns></returns>
        public string GetCellString(int SheetIndex, int rownum, int cellnum)
        {
            ISheet sheet = workbook.GetSheetAt(SheetIndex);
            return GetCellString(sheet, rownum, cellnum);
        }
        /// <summary>
        /// 讀取 Cell 中之資料，統一為 String 型態。
        /// </summary>
        /// <param name="SheetName"></param>
        /// <param name="rownum"></param>
        /// <param name="cellnum"></param>
        /// <returns></returns>
        public string GetCellString(string SheetName, int rownum, int cellnum)
        {
            ISheet sheet = workbook.GetSheet(SheetName);
            return GetCellString(sheet, rownum, cellnum);
        }
        private string GetCellString(ISheet sheet, int rownum, int cellnum)
        {
            IRow row = sheet.GetRow(rownum);
            ICell cell = row.GetCell(cellnum);
            return ParentSys.ToString(GetCellValue(cell), "");
        }
        /// <summary>
        /// 讀取 Cell 中之資料，依格式：數值型、布林值、日期時間、字串型。
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private object GetCellValue(ICell cell)
        {
            object Value = null;
            try
            {
                if (cell.CellType != CellType.Blank)
                {
                    // A formula cell gives the value it last computed.
                    switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
                    {
                        case CellType.Numeric: // Number
                            if (DateUtil.IsCellDateFormatted(cell)) 
                            {
                                Value = cell.DateCellValue;
                            }
                            else 
                            {
                                Value = cell.NumericCellValue;
                            }
                            break;
                        case CellType.Boolean: // Boolean
                            Value = cell.BooleanCellValue;
                            break;
                        default:
                            Value = cell.StringCellValue;
                            break;
                    }
                }
            }
            catch (Exception) { Value = ""; }
            return Value;
        }
        #endregion
        public void Dispose()
        {
            workbook = null;
            GC.Collect();
        }
    }
}
