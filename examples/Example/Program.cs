/*
 * Runs the library end to end. It creates a fresh SQLite file under the temp folder, fills a Menu
 * table through parameterized inserts and reads the dishes priced 100 or more into a DataTable. It
 * then prints that table and writes it to an .xlsx workbook and a PDF page. The table is filled
 * inside the session's using block and read only after the session is disposed.
 */
using System;
using System.Data;
using System.IO;
using JalmeRel;
using JalmeRel.UtilityLayer;

class Program
{
    static void Main()
    {
        string Folder = Path.Combine(Path.GetTempPath(), "JalmeRelExample");
        string DbPath = Path.Combine(Folder, "menu.sqlite");
        // Removing the last run's file lets the session start empty, so the inserts with Ids 1 to
        // 3 don't meet rows already under that primary key.
        if (File.Exists(DbPath)) File.Delete(DbPath);

        DataTable Menu;
        using (TSQLite32 db = new TSQLite32(DbPath, d =>
        {
            d.UpDateText = "create table Menu(Id integer primary key, Name ntext, Price numeric)";
            return d.ExecuteNonQuery() >= 0;
        }))
        {
            string[] Names = { "鐵板麵", "牛肉麵", "Fried rice" };
            for (int i = 0; i < Names.Length; i++)
            {
                db.UpDateText = "insert into Menu(Id, Name, Price) values(@Id, @Name, @Price)";
                db.SetParameter("@Id", DbType.Int32, i + 1);
                db.SetParameter("@Name", DbType.String, Names[i]);
                // Prices run 80, 105 and 130 for i = 0, 1 and 2, so the query below with @Price
                // 100 returns only Ids 2 and 3.
                db.SetParameter("@Price", DbType.Decimal, 80 + i * 25);
                db.ExecuteNonQuery();
            }
            db.SelectText = "select * from Menu where Price >= @Price order by Id";
            db.SetParameter("@Price", DbType.Decimal, 100);
            Menu = db.ExecuteQuery();
        }
        foreach (DataRow Row in Menu.Rows)
            Console.WriteLine("{0}  {1}  {2}", Row["Id"], Row["Name"], Row["Price"]);

        string XlsxPath = Path.Combine(Folder, "menu.xlsx");
        using (utilExcelReportX Report = new utilExcelReportX())
        {
            Report.WriteExcelTable("Menu", Menu);
            Report.SaveAs(XlsxPath);
        }

        string PdfPath = Path.Combine(Folder, "menu.pdf");
        using (utilPDFControl Pdf = utilPDFControl.CreatePDF())
        {
            Pdf.SaveFilePath = PdfPath;
            Pdf.DrawString("菜單 Menu", 40, 780, 24, true);
            float y = 740;
            foreach (DataRow Row in Menu.Rows)
            {
                Pdf.DrawString(Row["Name"] + "  " + Row["Price"], 40, y, 14, false);
                y -= 24;
            }
        }
        Console.WriteLine("Wrote " + XlsxPath);
        Console.WriteLine("Wrote " + PdfPath);
    }
}
