/*
 * Builds PDFs through utilPDFControl and checks the saved files with the poppler command-line
 * tools and with iTextSharp's PdfReader, so pdftotext and pdfimages must be on the PATH. Each test
 * writes into a new GUID-named folder under the temp directory and reads the file only after the
 * using block has disposed the control. The Poppler and ImageCount helpers are also called from
 * other test classes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using JalmeRel.UtilityLayer;
using Xunit;

namespace JalmeRel.Tests
{
    public class PdfTests
    {
        /// <summary>
        /// Gives a path inside a fresh GUID folder so tests never share a file; the folder is not
        /// created here, so whatever writes the file has to create it.
        /// </summary>
        static string NewPath(string Name) { return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), Name); }

        /// <summary>
        /// What a poppler tool prints for the file: pdftotext its text, pdfimages -list its images.
        /// </summary>
        internal static string Poppler(string Tool, string FilePath)
        {
            // With pdftotext, "-" as the output file sends the text to standard output; any other
            // tool gets "-list" before the quoted path, which is the form pdfimages needs.
            string Arguments = Tool == "pdftotext" ? "\"" + FilePath + "\" -" : "-list \"" + FilePath + "\"";
            // The exit code is not checked, so a failing tool just yields less output and the
            // asserts fail.
            using (Process p = Process.Start(new ProcessStartInfo(Tool, Arguments) { RedirectStandardOutput = true, UseShellExecute = false }))
                return p.StandardOutput.ReadToEnd();
        }

        internal static int ImageCount(string FilePath)
        {
            // pdfimages -list prints one row per image with "image" as the third word; the header
            // and dashed rows have other words there, so they are not counted.
            return Poppler("pdfimages", FilePath).Split('\n').Count(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) == "image");
        }

        [Fact]
        public void PageWithChineseTextBoxAndImage()
        {
            string FilePath = NewPath("page.pdf");
            using (Bitmap Logo = new Bitmap(8, 8))
            using (utilPDFControl Pdf = utilPDFControl.CreatePDF())
            {
                Pdf.SaveFilePath = FilePath;
                // Mixed Chinese and Latin text must come back intact from pdftotext.
                Pdf.DrawString("發票 Invoice", 40, 800, 20, true);
                // These overloads place text in a fixed box, 200 wide and left-aligned here and
                // 100 wide and right-aligned on the next line.
                Pdf.DrawString("品名", 40, 760, 12, utilPDFControl.Fonts.Kaiu, utilPDFControl.TextAlign.LEFT, false, 200, 20);
                Pdf.DrawString("120.00", 240, 760, 12, utilPDFControl.Fonts.Consolab, utilPDFControl.TextAlign.RIGHT, false, 100, 20);
                Pdf.DrawCircle(300, 400, 20);
                // The blank 8x8 bitmap is the only image drawn, so pdfimages must list exactly
                // one.
                Pdf.DrawImage(40, 600, 32, 32, Logo);
            }
            string Text = Poppler("pdftotext", FilePath);
            Assert.Contains("發票 Invoice", Text);
            Assert.Contains("品名", Text);
            Assert.Contains("120.00", Text);
            Assert.Equal(1, ImageCount(FilePath));
        }

        [Fact]
        public void MarginsAreTheOnesGiven()
        {
            string Source = NewPath("source.pdf"), FilePath = NewPath("margins.pdf");
            using (utilPDFControl Pdf = utilPDFControl.CreatePDF())
            {
                Pdf.SaveFilePath = Source;
                Pdf.DrawString("source", 40, 800, 12, false);
            }
            using (utilPDFControl Pdf = utilPDFControl.CreatePDF(utilPDFControl.Pagesize.A4, 20, 10, 20, 10))
            {
                Pdf.SaveFilePath = FilePath;
                // The loaded page gets a named destination keyed by the source file's path, which
                // the reader below looks up.
                Pdf.LoadPDFPage(Source);
                // NewPage adds a destination named "newpage" for the page it starts.
                Pdf.NewPage(utilPDFControl.Pagesize.A5, 30, 15, 20, 25);
            }
            using (PdfReader Reader = new PdfReader(FilePath))
            {
                var Destinations = SimpleNamedDestination.GetNamedDestination(Reader, false);
                // Each destination is a string such as "1 XYZ left top zoom", so index 2 is the
                // left edge and index 3 the top; the left edge equals the last margin argument, 10
                // and then 25.
                string[] First = Destinations[Source].Split(' '), Second = Destinations["newpage"].Split(' ');
                Assert.Equal("10", First[2]);
                Assert.Equal("25", Second[2]);
                // The first line sits at the same height against each page's top margin.
                Assert.Equal(842 - 20 - float.Parse(First[3]), 595 - 30 - float.Parse(Second[3]));
            }
            // The imported page's text survives the copy.
            Assert.Contains("source", Poppler("pdftotext", FilePath));
        }
    }
}
