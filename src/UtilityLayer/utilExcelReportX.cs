using NPOI.XSSF.UserModel;
using System;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;

using System.IO;
using System.Data;

namespace JalmeRel.UtilityLayer
{
    /// <summary>
    /// Wraps one in-memory XSSF workbook (.xlsx) plus two shared cell styles that Init creates once
    /// and every styling call reuses.
    /// </summary>
    public class utilExcelReportX : IDisposable
    {

        private XSSFWorkbook workbook = null;
        private ICellStyle BoxBorderStyle = null, BoldweightStyle = null, WrapTextStyle = null;

        public void Dispose()
        {
            // Only drops the reference; nothing in this class owns an open stream or file handle.
            workbook = null;
            GC.Collect();
        }

        #region --建構時的方法--

        /// <summary>
        /// 建立不需要範本的Excel物件
        /// </summary>
        public utilExcelReportX()
        {
            workbook = new XSSFWorkbook();
            // Init must run after the workbook exists, because the styles are created from and
            // belong to that workbook.
            Init();
        }

        /// <summary>
        /// 指定範本後建立Excel物件
        /// </summary>
        /// <param name="SamplePath">範本的位置</param>
        public utilExcelReportX(string SamplePath)
        {
            // The template is only read; NPOI closes the stream once it has read the workbook.
            workbook = new XSSFWorkbook(new FileStream(SamplePath, FileMode.Open, FileAccess.Read));
            Init();
        }

        /// <summary>
        /// 初始化建構的必要屬性
        /// </summary>
        private void Init()
        {
            //粗體的文字
            IFont BoldweightFont = workbook.CreateFont();
            // The Bold weight is cast to short because the IFont.Boldweight property takes a
            // short.
            BoldweightFont.Boldweight = (short)FontBoldWeight.Bold;
            // All cells set bold share this one style, so changing it later changes every one of
            // them.
            BoldweightStyle = workbook.CreateCellStyle();
            BoldweightStyle.SetFont(BoldweightFont);

            //有框框線的
            BoxBorderStyle = workbook.CreateCellStyle();
            BoxBorderStyle.BorderTop = BorderStyle.Thin;
            BoxBorderStyle.BorderBottom = BorderStyle.Thin;
            BoxBorderStyle.BorderLeft = BorderStyle.Thin;
            BoxBorderStyle.BorderRight = BorderStyle.Thin;
        }

        #endregion
        #region --類別:MySheet,MyCell--

        /// <summary>
        /// MySheet 注意事項: 要先建立CreateSheet()後方法才能被呼叫,因為內部self沒有實作.
        /// </summary>
        public class MySheet
        {
            /// <summary>
            /// 隱藏式的建構子
            /// </summary>
            /// <param name="_sheet">ISheet</param>
            /// <param name="_Parent">MyWorkBook</param>
            /// <returns>MySheet</returns>
            internal static MySheet Create(ISheet _sheet, utilExcelReportX _Parent)
            {
                // A null sheet returns null instead of a wrapper, so callers of GetSheet must
                // check for null on a missing index or name.
                if (_sheet != null)
                {
                    return new MySheet(_sheet, _Parent);
                }
                return null;
            }

            /// <summary>
            /// 取得表單名稱
            /// </summary>
            public string SheetName { get { return BaseSheet.SheetName; } }

            private ISheet BaseSheet = null;
            private utilExcelReportX Parent = null;

            /// <summary>
            /// 表單的建構子
            /// </summary>
            /// <param name="_sheet">ISheet</param>
            /// <param name="_Parent">MyWorkBook</param>
            public MySheet(ISheet _sheet, utilExcelReportX _Parent)
            {
                BaseSheet = _sheet;
                Parent = _Parent;
            }

            /// <summary>
            /// 取得格子,若不存在會重新建立
            /// </summary>
            /// <param name="rownum">列數</param>
            /// <param name="cellnum">行數</param>
            public MyCell GetCell(int rownum, int cellnum)
            {
                // Rows and cells are created on demand, so reading an empty spot also adds it to
                // the sheet.
                IRow r = BaseSheet.GetRow(rownum);
                if (r == null) r = BaseSheet.CreateRow(rownum);

                ICell c = r.GetCell(cellnum);
                if (c == null) c = r.CreateCell(cellnum);

                return new MyCell(c, Parent);
            }

            /// <summary>
            /// 讓Excel的單位格在根據內容調整其欄位寬度。注意：使用此功能前，一定要先寫入內容至該SHEET，否則會發生例外。
            /// </summary>
            public void AutoSizeColumn(short cellindex)
            {
                BaseSheet.AutoSizeColumn(cellindex);
            }

        }

        /// <summary>
        /// 代表Excel單位格
        /// </summary>
        public class MyCell
        {
            public ICell BaseCell = null;
            protected utilExcelReportX parentWorkbook = null;

            public MyCell(ICell _cell, utilExcelReportX _parentWorkbook)
            {
                BaseCell = _cell;
                parentWorkbook = _parentWorkbook;
            }

            #region --方法--

            public void SetCellValue(string value)
            {
                BaseCell.SetCellValue(value);
                // A multi-line value switches the cell to wrap text, otherwise the line breaks
                // would not show in the cell.
                if (value != null && value.Contains("\n"))
                    parentWorkbook.SetWrapTextStyle(this);
            }
            public void SetCellValue(bool value)
            {
                BaseCell.SetCellValue(value);
            }
            public void SetCellValue(double value)
            {
                BaseCell.SetCellValue(value);
            }
            public void SetCellValue(DateTime value)
            {
                BaseCell.SetCellValue(value);
            }

            public string GetCellValue()
            {
                // Numeric, boolean and date cells give their text as Excel shows it.
                return new DataFormatter().FormatCellValue(BaseCell);
            }
            #endregion

        }
        #endregion

        #region --方法--

        /// <summary>
        /// 建立工作頁(名字自訂)
        /// </summary>
        public MySheet CreateSheet()
        {
            return MySheet.Create(workbook.CreateSheet(), this);
        }

        /// <summary>
        /// 建立工作頁(名字自訂)
        /// </summary>
        /// <param name="SheetName">指定工作頁的名字</param>
        public MySheet CreateSheet(string SheetName)
        {
            return MySheet.Create(workbook.CreateSheet(SheetName), this);
        }

        /// <summary>
        /// 取得工作頁物件
        /// </summary>
        /// <param name="index">請輸入工作頁的編號</param>
        /// <returns></returns>
        public MySheet GetSheet(int index)
        {
            return MySheet.Create(workbook.GetSheetAt(index), this);
        }

        /// <summary>
        /// 取得工作頁物件
        /// </summary>
        /// <param name="SheetName">請輸入工作頁的名稱</param>
        /// <returns></returns>
        public MySheet GetSheet(string SheetName)
        {
            return MySheet.Create(workbook.GetSheet(SheetName), this);
        }

        /// <summary>
        /// 指定一個SheetName寫入一個Table
        /// </summary>
        /// <param name="SheetName">工作頁名稱</param>
        /// <param name="table">要寫入的資料表</param>
        public void WriteExcelTable(string SheetName, DataTable table)
        {
            ISheet sheet = workbook.GetSheet(SheetName);
            if (sheet == null)
                sheet = workbook.CreateSheet(SheetName);

            // The sheet is still checked for null, in case CreateSheet cannot create one.
            if (sheet != null)
                WriteExcelTable(MySheet.Create(sheet, this), table);
        }

        /// <summary>
        /// 指定一個工作頁寫入一個Table
        /// </summary>
        /// <param name="sheet">工作頁</param>
        /// <param name="table">要寫入的資料表</param>
        public void WriteExcelTable(MySheet sheet, DataTable table)
        {
            // Writes a header row at row 0, even for an empty table, and data from row 1 on.
            for (int j = 0; j < table.Columns.Count; j++)
                sheet.GetCell(0, j).SetCellValue(table.Columns[j].ColumnName);
            for (int i = 0; i < table.Rows.Count; i++)
            {
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    DataRow row = table.Rows[i];

                    // Each value is turned into a string with an empty fallback, so numbers and
                    // dates are stored as text.
                    sheet.GetCell(i + 1, j).SetCellValue(ParentSys.ToString(row[j], ""));
                }
            }
            // The widths are fitted once the header and data are in.
            for (int j = 0; j < table.Columns.Count; j++)
                sheet.AutoSizeColumn((short)j);
        }

        /// <summary>
        /// 寫入流中感覺還蠻危險的
        /// </summary>
        /// <param name="stream"></param>
        public void WriteStream(Stream stream)
        {
            workbook.Write(stream);
        }

        /// <summary>
        /// 套用自訂的&quot;粗體&quot;
        /// </summary>
        public void SetBoldweightFont(MyCell cell)
        {
            cell.BaseCell.CellStyle = BoldweightStyle;
        }

        /// <summary>
        /// 讓儲存格的字自動換行
        /// </summary>
        public void SetWrapTextStyle(MyCell cell)
        {
            // A cell with the workbook's default style (index 0) takes one wrap style, made on first
            // use, so the default is left as it is. If the style is shared, such as the bold or
            // border style, every cell using it wraps as well.
            if (cell.BaseCell.CellStyle.Index == 0) cell.BaseCell.CellStyle = WrapTextStyle ?? (WrapTextStyle = workbook.CreateCellStyle());
            cell.BaseCell.CellStyle.WrapText = true;
        }

        /// <summary>
        /// 遇到表格要做框格時的好方法
        /// </summary>
        public void SetCellBorder(MyCell cell)
        {
            cell.BaseCell.CellStyle = BoxBorderStyle;
        }

        /// <summary>
        /// 存檔(使用相對路徑)
        /// </summary>
        public void SaveAs(string FilePath)
        {
            // The stream is closed even if Write throws.
            using (FileStream output = new FileStream(FilePath, FileMode.Create))
                workbook.Write(output);
        }
        #endregion   
    }


}
