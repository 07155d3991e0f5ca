/*
 * Builds a PDF in memory with iTextSharp and writes it to a file when the object is disposed. The
 * constructor loads five TrueType fonts from a Fonts folder, binds a PdfWriter to a MemoryStream
 * and opens the document, so drawing calls can follow at once. Drawing methods place text, circles
 * and images at absolute positions on the current page, and LoadPDFPage appends the pages of an
 * existing PDF. SaveFilePath must be set before Dispose, which closes the document, writes the
 * buffered bytes to that path and closes the writer. With no path set, the PDF is dropped.
 */
using System;
using System.Linq;
using System.IO;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace JalmeRel.UtilityLayer
{
    public class utilPDFControl : IDisposable
    {
        #region --試做屬性--

        public enum Fonts
        {
            Kaiu,
            KaiuV,
            Consolab,
            Inconsolata,
            Inconsolata_Bold
        }

        public enum Pagesize
        {
            A4,
            A5
        }

        /// <summary>
        /// These values are mapped to iText alignment constants by GetTextALIGNElement and are not
        /// used as numbers.
        /// </summary>
        public enum TextAlign
        {
            CENTER = 0,
            RIGHT = 1,
            LEFT = 2
        }

        private MemoryStream memory { get; set; }
        private Document document { get; set; }
        private PdfReader reader { get; set; }
        private PdfWriter writer { get; set; }
        private BaseFont bfChinese { get; set; }
        private BaseFont bfChineseV { get; set; }
        private BaseFont bfConsolab { get; set; }
        private BaseFont bfInconsolata { get; set; }
        private BaseFont bfInconsolata_Bold { get; set; }

        /// <summary>
        /// 如果要用SaveAs來存檔的話請使用這個欄位
        /// </summary>
        public string SaveFilePath { get; set; } = null;
        #endregion

        /// <summary>
        /// The default page is A4 with top and bottom margins of 20 points and left and right
        /// margins of 10 points.
        /// </summary>
        public static utilPDFControl CreatePDF()
        {
            return CreatePDF(Pagesize.A4, 20f, 10f, 20f, 10f);
        }

        public static utilPDFControl CreatePDF(Pagesize pagesize, float marginTop, float marginRight, float marginBottom, float marginLeft)
        {
            // Any value other than A5 gives A4.
            Rectangle r = pagesize == Pagesize.A5 ? PageSize.A5 : PageSize.A4;

            utilPDFControl pdf = new utilPDFControl(r, marginTop, marginRight, marginBottom, marginLeft);
            return pdf;
        }

        internal utilPDFControl(Rectangle pagesize, float marginTop, float marginRight, float marginBottom, float marginLeft)
        {
            // RelativeSearchPath is used when the app domain sets one, otherwise the base
            // directory. The font files must exist under its Fonts folder, or CreateFont throws.
            string SearchPath = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;
            // Identity-H and Identity-V are the horizontal and vertical writing encodings. The
            // same kaiu.ttf file backs both Kaiu and KaiuV.
            bfChinese = BaseFont.CreateFont(SearchPath + "\\Fonts\\kaiu.ttf", "Identity-H", false);
            bfChineseV = BaseFont.CreateFont(SearchPath + "\\Fonts\\kaiu.ttf", "Identity-V", false);
            bfConsolab = BaseFont.CreateFont(SearchPath + "\\Fonts\\consolab.ttf", "Identity-H", false);
            bfInconsolata = BaseFont.CreateFont(SearchPath + "\\Fonts\\Inconsolata-Regular.ttf", "Identity-H", false);
            bfInconsolata_Bold = BaseFont.CreateFont(SearchPath + "\\Fonts\\Inconsolata-Bold.ttf", "Identity-H", false);
            memory = new MemoryStream();
            // Document takes margins as left, right, top, bottom, so the arguments are reordered
            // here.
            document = new Document(pagesize, marginLeft, marginRight, marginTop, marginBottom);
            writer = PdfWriter.GetInstance(document, memory);
            document.Open();
        }

        #region --私有的方法--

        private int GetTextALIGNElement(TextAlign textalign)
        {
            // CENTER, and any value not listed below, gives center alignment.
            int ALIGN = Element.ALIGN_CENTER;
            switch (textalign)
            {
                case TextAlign.RIGHT: ALIGN = Element.ALIGN_RIGHT; break;
                case TextAlign.LEFT: ALIGN = Element.ALIGN_LEFT; break;
            }
            return ALIGN;
        }

        private BaseFont GetFont(Fonts font)
        {
            // Kaiu, and any value not listed below, gives the horizontal kaiu font.
            BaseFont _font = bfChinese;
            switch (font)
            {
                case Fonts.Consolab: _font = bfConsolab; break;
                case Fonts.Inconsolata: _font = bfInconsolata; break;
                case Fonts.Inconsolata_Bold: _font = bfInconsolata_Bold; break;
                case Fonts.KaiuV: _font = bfChineseV; break;
                default: _font = bfChinese; break;
            }

            return _font;
        }

        /// <summary>
        /// Image here is the iTextSharp image type, which is why System.Drawing.Image is written
        /// out in full.
        /// </summary>
        private static Image GetInstance(System.Drawing.Image image)
        {
            // The image goes in as PNG bytes, which keep its pixels and transparency.
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return Image.GetInstance(ms.ToArray());
            }
        }
        #endregion

        #region --方法區--

        public void LoadPDFPage(string FilePath)
        {
            reader = new PdfReader(FilePath);



            // PdfReader numbers pages from 1, so the loop runs up to NumberOfPages inclusive.
            for (int i = 1; i < reader.NumberOfPages + 1; i++)
            {
                // Each output page takes the source page's size with rotation applied, so a
                // portrait page rotated by 90 gives a landscape page.
                var pageSize = reader.GetPageSizeWithRotation(i);
                document.SetPageSize(pageSize);
                document.NewPage();

                //指定插入檔案的第幾頁
                if (i == 1)
                {
                    // A named destination on the first imported page, with FilePath as its name,
                    // lets links jump to the start of this file.
                    Chunk anchor = new Chunk(" ");
                    anchor.SetLocalDestination(FilePath);
                    document.Add(anchor);
                }

                PdfImportedPage page = writer.GetImportedPage(reader, i);
                var rotation = reader.GetPageRotation(i);//如果有多個pdf，一定要有rotation，否則超出範圍. 
                // For 90 or 270, the matrix (0,-1,1,0,0,H) maps a point (x, y) to (y, H - x). For
                // a 595x842 page rotated 90, H = 595, so (595, 0) goes to (0, 0) and (0, 842) goes
                // to (842, 595), filling the 842x595 page. Other rotations are placed without
                // transformation.
                if (rotation == 90 || rotation == 270)
                {
                    writer.DirectContent.AddTemplate(page, 0, -1f, 1f, 0, 0, reader.GetPageSizeWithRotation(i).Height);
                }
                else
                {
                    writer.DirectContent.AddTemplate(page, 1, 0, 0, 1, 0, 0);
                }
            }
            // The imported pages are written out now, so the source file can be closed.
            writer.FreeReader(reader);
            reader.Close();

        }

        /// <summary>
        /// 當匯入文件後需換一種版面時
        /// </summary>
        public void NewPage(Pagesize pagesize, float marginTop, float marginRight, float marginBottom, float marginLeft)
        {
            Rectangle r = pagesize == Pagesize.A5 ? PageSize.A5 : PageSize.A4;
            document.SetPageSize(r);
            // SetMargins takes left, right, top, bottom.
            document.SetMargins(marginLeft, marginRight, marginTop, marginBottom);
            document.NewPage();
            // As with the first imported page, the new page gets an anchor, and every call uses
            // the same name "newpage".
            Chunk anchor = new Chunk(" ");
            anchor.SetLocalDestination("newpage");
            document.Add(anchor);

        }

        /// <summary>
        /// Draws one line with its baseline starting at (x, y), measured from the page's
        /// bottom-left corner. The text is not wrapped or clipped.
        /// </summary>
        public void DrawString(string text, float x, float y, float size, Fonts font, bool bold)
        {


            BaseFont _font = GetFont(font);
            Phrase p = new Phrase(text, new Font(_font, size, bold ? Font.BOLD : Font.NORMAL));
            ColumnText.ShowTextAligned(
                writer.DirectContent,
                Element.ALIGN_LEFT,
                p,
                x,
                y,
                0);
        }

        /// <summary>
        /// Strokes only the outline, centered on (x, y), in the current stroke colour.
        /// </summary>
        public void DrawCircle(float x, float y, float Radius)
        {
            PdfContentByte cb = writer.DirectContent;
            cb.Circle(x, y, Radius);
            cb.Stroke();
        }
        /// <summary>
        /// 在指定寬高的區域內置中寫入文字
        /// </summary>
        /// <param name="text"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="size"></param>
        /// <param name="font"></param>
        /// <param name="bold"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void DrawString(string text, float x, float y, float size, Fonts font, bool bold, float width, float height)
        {
            DrawString(text, x, y, size, font, TextAlign.CENTER, bold, width, height);

        }
        public void DrawString(string text, float x, float y, float size, Fonts font, TextAlign textalign, bool bold, float width, float height)
        {

            ColumnText c = new ColumnText(writer.DirectContent);

            Paragraph pa = new Paragraph(text, new Font(GetFont(font), size, bold ? Font.BOLD : Font.NORMAL));

            // The box spans from (x, y - height) to (x + width, y), so y is the top edge and line
            // spacing equals size. For example, x 50, y 700, width 100 and height 20 give a box
            // from 50,680 to 150,700. Text that does not fit in the box is not drawn.
            c.SetSimpleColumn(pa, x, y - height, x + width, y, size, GetTextALIGNElement(textalign));
            c.Go();
        }
        public void DrawString(string text, float x, float y, float size, bool bold)
        {
            DrawString(text, x, y, size, Fonts.Kaiu, bold);
        }
        /// <summary>
        /// 以標楷體在指定寬高的區域內置中寫入文字
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="x">X位置</param>
        /// <param name="y">Y位置</param>
        /// <param name="size">文字大小</param>
        /// <param name="bold">是否粗體</param>
        /// <param name="width">寬度</param>
        /// <param name="height">高度</param>
        public void DrawString(string text, float x, float y, float size, bool bold, float width, float height)
        {
            DrawString(text, x, y, size, Fonts.Kaiu, bold, width, height);
        }
        /// <summary>
        /// (x, y) is the image's lower-left corner. Unless both width and height are positive, the
        /// image keeps its natural size.
        /// </summary>
        public void DrawImage(float x, float y, float width, float height, string FileName)
        {
            Image img = Image.GetInstance(FileName);
            if (width > 0 && height > 0) img.ScaleAbsolute(width, height);
            img.SetAbsolutePosition(x, y);

            document.Add(img);
        }

        public void DrawImage(float x, float y, float width, float height, System.Drawing.Image image)
        {
            Image img = GetInstance(image);
            if (width > 0 && height > 0) img.ScaleAbsolute(width, height);
            img.SetAbsolutePosition(x, y);

            document.Add(img);
        }

        /// <summary>
        /// The image is scaled to its pixel width and height, taken as points.
        /// </summary>
        public void DrawImage(float x, float y, System.Drawing.Image image)
        {
            Image img = GetInstance(image);
            img.ScaleAbsolute(image.Width, image.Height);
            img.SetAbsolutePosition(x, y);

            document.Add(img);
        }


        /// <summary>
        /// PDF存檔
        /// </summary>
        public void Dispose()
        {
            // Closing the document finishes the PDF in memory. MemoryStream.ToArray still returns
            // the bytes even after the stream itself is closed.
            if (document.IsOpen()) document.Close();

            // A null or empty SaveFilePath skips writing, and the PDF is discarded.
            if (SaveFilePath != null && SaveFilePath != "")
            {
                // A relative path is resolved against the current directory, and a missing folder
                // is created before writing.
                FileInfo info = new FileInfo(SaveFilePath);

                if (!Directory.Exists(info.Directory.FullName))
                {
                    Directory.CreateDirectory(info.Directory.FullName);
                }
                if (Directory.Exists(info.Directory.FullName))
                {
                    // FileMode.Create replaces any existing file at this path.
                    using (FileStream output = new FileStream(SaveFilePath, FileMode.Create, FileAccess.Write))
                    {
                        Byte[] Buffer = memory.ToArray();
                        output.Write(Buffer, 0, Buffer.Length);
                    }
                }
            }

            writer.Close();
            
        }

        #endregion
    }
}
