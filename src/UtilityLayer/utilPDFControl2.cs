/*
 * Assembles a PDF with PdfSharp: pages are imported from other files or added blank, and text and
 * images are drawn onto whichever page is current. The current page is tracked only as an index.
 * AddPDFPage and NewPage move it to the page they append, ChangePage moves it explicitly, and
 * every drawing call does nothing while it points at no page. Each drawing call opens its own
 * XGraphics on the current page and disposes it, so drawings build up on the page across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace JalmeRel.UtilityLayer
{
    /// <summary>
    /// PDF壓密工作（組合）方面
    /// </summary>
    public class utilPDFControl2 : IDisposable
    {
        /// <summary>
        /// 目前編輯中的 PDF 文檔
        /// </summary>
        private PdfDocument document { get; set; }
        /// <summary>
        /// 已編輯的文檔的目前頁
        /// </summary>
        private PdfPage CurrentPage
        {
            get
            {
                // CurrentPageIndex starts at -1, so before any page is added or selected this
                // returns null, as it does for a negative index set through ChangePage.
                if (CurrentPageIndex >= 0 && document.Pages.Count > CurrentPageIndex)
                    return document.Pages[CurrentPageIndex];
                else
                    return null;
            }
        }
        /// <summary>
        /// 目前編輯中所指向的頁碼
        /// </summary>
        private int CurrentPageIndex { get; set; } = -1;

        /// <summary>
        /// 開啟新pdf檔案
        /// </summary>
        public utilPDFControl2()
        {
            document = new PdfDocument();
        }

        /// <summary>
        /// 加入pdf頁面
        /// </summary>
        /// <param name="FilePath">檔案路徑</param>
        /// <param name="PageIndex">加入的頁碼</param>
        public int AddPDFPage(string FilePath, int PageIndex)
        {
            // The source is opened for import so its pages can be added to this document;
            // PageIndex is zero-based and is not range-checked here.
            var source = PdfSharp.Pdf.IO.PdfReader.Open(FilePath, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
            document.Pages.Add(source.Pages[PageIndex]);
            // Returns the new page's zero-based index, which also becomes the current page; for
            // example, the third page added returns 2.
            return CurrentPageIndex = document.Pages.Count - 1;
        }

        /// <summary>
        /// 新增pdf頁面
        /// </summary>
        public int NewPage()
        {
            document.Pages.Add();
            return CurrentPageIndex = document.Pages.Count - 1;
        }

        /// <summary>
        /// 換頁
        /// </summary>
        /// <param name="PageIndex">指談頁碼</param>
        public bool ChangePage(int PageIndex)
        {
            // With 3 pages, indexes 0 to 2 succeed, and 3 returns false and leaves the current
            // page unchanged.
            if (document.Pages.Count > PageIndex)
            {
                CurrentPageIndex = PageIndex;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 儲存
        /// </summary>
        /// <param name="Stream">輸出IO資料流</param>
        public void Save(System.IO.Stream Stream)
        {
            document.Save(Stream);
        }

        public void Save(string SavePath)
        {
            document.Save(SavePath);
        }

        /// <summary>
        /// Dispose only closes the document and does not save it, so Save has to be called first.
        /// </summary>
        public void Dispose()
        {
            document.Close();
        }


        /// <summary>
        /// 加入文字
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="x">X坐標</param>
        /// <param name="y">Y坐標</param>
        /// <param name="font">字型</param>
        public void DrawString(string text, double x, double y, System.Drawing.Font font)
        {
            if (CurrentPage != null)
            {
                XFont xFont = new XFont(font.Name, font.Size, (XFontStyleEx)font.Style);

                using (XGraphics xg = XGraphics.FromPdfPage(CurrentPage))
                {
                    // The y coordinate is the text baseline, not the top, and null text draws as
                    // an empty string; this overload neither wraps nor clips the text.
                    xg.DrawString(text ?? "", xFont, XBrushes.Black, x, y, XStringFormats.BaseLineLeft);
                }
            }
        }

        /// <summary>
        /// 將文字進行換行
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="width">寬度範圍</param>
        /// <param name="font">字型設定</param>
        /// <param name="g">Graphics畫布</param>
        /// <returns>換行後的文字</returns>
        private string WordWrap(string text, double width, XFont font, XGraphics g)
        {
            // Splits the text on '\n' and writes each line back followed by '\n'. A line that
            // measures wider than width is rebuilt one character at a time, with a break inserted
            // before any character that would push the current run past width.
            string result = "";

            //先解決: 1. 原先文字就有換行字符(\n) 2. 單行文字長度就超過所提供的長度 兩者情況
            string[] StringArray = text.Split(new char[] { '\n' });
            foreach (string str in StringArray)
            {
                String line = str;

                // 測量整行字串
                if (g.MeasureString(line, font).Width > width)
                {
                    String words = "";
                    do
                    {
                        // 一個(半形/全形)文字去測量
                        words += line.Substring(0, 1);

                        // A break needs a run longer than one character, so a single character
                        // wider than width sits alone on a line rather than after an empty line.
                        // For example, if 3 characters fit, "abcde" grows a, ab, abc; at abcd it
                        // breaks, the run restarts at d, and the result is "abc\nde\n".
                        if (g.MeasureString(words, font).Width > width && words.Length > 1)
                        {
                            words = line.Substring(0, 1);
                            result += "\n";
                        }

                        // 換行後此字不用刪除，下行才能顯示此字
                        result += line.Substring(0, 1);
                        line = line.Remove(0, 1);
                    } while (line.Length > 0);
                    // Every line, wrapped or not, ends with '\n', so the result always carries one
                    // trailing newline.
                    result += "\n";
                }
                else
                {
                    result = result + str + "\n";
                }

            }
            return result;
        }

        /// <summary>
        /// 加入文字
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="x">X坐標</param>
        /// <param name="y">Y坐標</param>
        /// <param name="width">文字方塊寬度</param>
        /// <param name="height">文字方塊高度</param>
        /// <param name="font">字型</param>
        public void DrawString(string text, double x, double y, double width, double height, System.Drawing.Font font)
        {
            // Null or empty text draws nothing here, unlike the baseline overload, which draws an
            // empty string.
            if (CurrentPage != null && text != null && text != "")
            {
                XFont XFont = new XFont(font.Name, font.Size, (XFontStyleEx)font.Style);

                using (XGraphics xg = XGraphics.FromPdfPage(CurrentPage))
                {
                    // Wrapping is measured with the same graphics and font used for drawing, so
                    // the breaks match the box width; XTextFormatter then places the lines inside
                    // the rectangle starting at x, y.
                    text = WordWrap(text, width, XFont, xg);

                    XTextFormatter tf = new XTextFormatter(xg);
                    XRect xrect = new XRect(x, y, width, height);
                    tf.DrawString(text ?? "", XFont, XBrushes.Black, xrect);
                }
            }
        }


        /// <summary>
        /// 加入图片
        /// </summary>
        /// <param name="x">X坐標</param>
        /// <param name="y">Y坐標</param>
        /// <param name="width">寬</param>
        /// <param name="height">高</param>
        /// <param name="FileName">文件名</param>
        public void DrawImage(double x, double y, double width, double height, string FileName)
        {
            if (CurrentPage != null)
            {
                if (System.IO.File.Exists(FileName))
                {
                    XImage xi;
                    //包含W或H都不可为0，可以让其中一个为0
                    if ((width <= 0.0 && height > 0.0) || (height <= 0.0 && width > 0.0))
                    {
                        // The bitmap is loaded only to read its pixel size, and it is disposed
                        // before XImage loads the same file.
                        Bitmap b = new Bitmap(FileName);
                        // When exactly one of width and height is zero or less, it is derived from
                        // the other to keep the aspect ratio: a 400 by 200 bitmap drawn at height
                        // 50 gets width 400*50/200 = 100. When both are zero or less, they pass
                        // through unchanged.
                        if (width <= 0.0)
                        {
                            width = b.Width * height / b.Height;
                        }
                        else
                        {
                            height = b.Height * width / b.Width;
                        }
                        b.Dispose();
                    }

                    xi = XImage.FromFile(FileName);

                    using (XGraphics xg = XGraphics.FromPdfPage(CurrentPage))
                    {
                        xg.DrawImage(xi, new XRect(x, y, width, height));
                    }
                    xi.Dispose();
                }
            }
        }

        /// <summary>
        /// 加入图片
        /// </summary>
        /// <param name="x">X坐標</param>
        /// <param name="y">Y坐標</param>
        /// <param name="width">寬</param>
        /// <param name="height">高</param>
        /// <param name="image">image</param>
        public void DrawImage(double x, double y, double width, double height, System.Drawing.Bitmap image)
        {
            if (CurrentPage != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    //包含W或H都不可为0，可以让其中一个为0
                    if ((width <= 0.0 && height > 0.0) || (height <= 0.0 && width > 0.0))
                    {
                        // Same aspect rule as the file overload: a 300 by 600 image with width 150
                        // gets height 600*150/300 = 300.
                        if (width <= 0.0)
                        {
                            width = image.Width * height / image.Height;
                        }
                        else
                        {
                            height = image.Height * width / image.Width;
                        }
                    }

                    // A bitmap made in memory has no encoder of its own, so it is saved as PNG.
                    image.Save(ms, image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.MemoryBmp) ? System.Drawing.Imaging.ImageFormat.Png : image.RawFormat);
                    // The stream is rewound after Save so XImage reads the encoded image from its
                    // start rather than from the end.
                    ms.Position = 0;  //记得Reset

                    XImage xi = XImage.FromStream(ms);

                    using (XGraphics xg = XGraphics.FromPdfPage(CurrentPage))
                    {
                        xg.DrawImage(xi, new XRect(x, y, width, height));
                    }
                }
            }
        }
    }
}
