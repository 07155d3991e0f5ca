/*
 * Tests DriveVerification, utilini and utilPDFControl2, which work from plain files.
 * DriveVerification reads a /sys and /proc tree under the folder named by MANAGEMENT_ROOT, so the
 * first test builds that tree with Write; utilini keeps an INI file; utilPDFControl2 draws through
 * PDFsharp with fonts found by FontconfigFontResolver. Each test works in its own temp folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using JalmeRel.Security;
using JalmeRel.Stubs;
using JalmeRel.UtilityLayer;
using PdfSharp.Fonts;
using Xunit;

namespace JalmeRel.Tests
{
    public class StandInTests
    {
        /// <summary>
        /// Unlike PdfTests.NewPath, this creates the folder and returns its full path.
        /// </summary>
        static string NewFolder() { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName; }

        /// <summary>
        /// Creates any missing parent folders before writing.
        /// </summary>
        static void Write(string Root, string RelativePath, string Text)
        {
            string FilePath = Path.Combine(Root, RelativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, Text);
        }

        [Fact]
        public void FlashDrivesAreTheMountedPartitionsOfRemovableDisks()
        {
            string Root = NewFolder();
            // sda is not removable, so its partition mounted at / is left out.
            Write(Root, "sys/block/sda/removable", "0\n");
            Write(Root, "sys/block/sda/sda1/partition", "1\n");
            Write(Root, "sys/block/sdb/removable", "1\n");
            // The trailing spaces and newline are trimmed, giving "USB Flash".
            Write(Root, "sys/block/sdb/device/model", "USB Flash  \n");
            Write(Root, "sys/block/sdb/device/serial", "ABC123\n");
            Write(Root, "sys/block/sdb/sdb1/partition", "1\n");
            Write(Root, "sys/block/sdb/sdb2/partition", "2\n");
            // Only partitions listed in mounts are returned, by mount point; both sdb partitions
            // are mounted here.
            Write(Root, "proc/mounts", "/dev/sda1 / ext4 rw 0 0\n/dev/sdb1 /media/usb1 vfat rw 0 0\n/dev/sdb2 /media/usb2 ext4 rw 0 0\n");
            // The variable points DriveVerification at the built tree; finally clears it so later
            // tests do not inherit it.
            Environment.SetEnvironmentVariable("MANAGEMENT_ROOT", Root);
            try
            {
                var Drives = DriveVerification.GetFlashDrives();
                Assert.Equal(new[] { "/media/usb1", "/media/usb2" }, Drives.Select(d => d.Name));
                Assert.All(Drives, d => Assert.Equal(("USB Flash", "ABC123"), (d.Caption, d.SerialNumber)));
                // This drive does not pass verification with SHA256.
                Assert.False(DriveVerification.VerificationUSBDrive(Drives[0], HashPasswordClass.Algorithm.SHA256));

                // Once the disk reads as not removable, none of its partitions are returned.
                Write(Root, "sys/block/sdb/removable", "0\n");
                Assert.Empty(DriveVerification.GetFlashDrives());
            }
            finally
            {
                Environment.SetEnvironmentVariable("MANAGEMENT_ROOT", null);
            }
        }

        [Fact]
        public void IniValuesAreWrittenAndReadInPlace()
        {
            // The conf folder does not exist yet, so writing has to create it.
            string IniPath = Path.Combine(NewFolder(), "conf", "shop.ini");
            using (utilini Ini = new utilini(IniPath))
            {
                Ini.IniWriteValue("Shop", "Name", "茶館");
                Ini.IniWriteValue("Other", "A", "1");
                Ini.IniWriteValue("Shop", "City", "Taipei");
                // Section and key lookups ignore case.
                Assert.Equal("茶館", Ini.IniReadValue("shop", "name"));
                // Rewriting a key replaces its value where it stands, as the file check at the end
                // shows.
                Ini.IniWriteValue("Shop", "Name", "Tea House");
                Assert.Equal("Tea House", Ini.IniReadValue("Shop", "Name"));
                // A missing key gives the default passed; a missing section with no default gives
                // an empty string.
                Assert.Equal("none", Ini.IniReadValue("Other", "Missing", "none"));
                Assert.Equal("", Ini.IniReadValue("Missing", "A"));
                // InitReadValueWrite returns the stored value when the key exists, otherwise
                // writes the default and returns it.
                Assert.Equal("123", Ini.InitReadValueWrite("Shop", "Phone", "123"));
                Assert.Equal("Tea House", Ini.InitReadValueWrite("Shop", "Name", "other"));
            }
            // Sections keep the order of their first write, new keys go to the end of their
            // section, and lines end with "\n".
            Assert.Equal("[Shop]\nName=Tea House\nCity=Taipei\nPhone=123\n[Other]\nA=1\n", File.ReadAllText(IniPath));
        }

        [Fact]
        public void PdfSharpPageWithTextAndImages()
        {
            // The resolver is a PDFsharp global, so it is set only once across tests.
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new FontconfigFontResolver();
            string Folder = NewFolder(), FilePath = Path.Combine(Folder, "sharp.pdf"), ImagePath = Path.Combine(Folder, "dot.png");
            using (Bitmap Dot = new Bitmap(20, 10))
            {
                Dot.Save(ImagePath, System.Drawing.Imaging.ImageFormat.Png);
                using (utilPDFControl2 Pdf = new utilPDFControl2())
                using (Font Regular = new Font("DejaVu Sans", 12), Bold = new Font("DejaVu Sans", 12, FontStyle.Bold))
                {
                    // Text drawn before the first NewPage does not appear in the file; NewPage
                    // returns 0 for the first page.
                    Pdf.DrawString("nothing", 10, 10, Regular);
                    Assert.Equal(0, Pdf.NewPage());
                    Pdf.DrawString("Hello PDFsharp", 50, 50, Regular);
                    // The 80-wide box makes the bold text wrap after "Bold words".
                    Pdf.DrawString("Bold words wrap inside the box", 50, 100, 80, 100, Bold);
                    // A zero width here and a zero height below are accepted, and both images
                    // appear in the file.
                    Pdf.DrawImage(50, 200, 0, 20, ImagePath);
                    Pdf.DrawImage(50, 300, 40, 0, Dot);
                    // Only one page exists, so ChangePage(1) returns false.
                    Assert.False(Pdf.ChangePage(1));
                    Pdf.Save(FilePath);
                }
            }
            string Text = PdfTests.Poppler("pdftotext", FilePath);
            Assert.Contains("Hello PDFsharp", Text);
            Assert.DoesNotContain("nothing", Text);
            Assert.Contains("Bold words\nwrap inside", Text);
            Assert.Equal(2, PdfTests.ImageCount(FilePath));
        }
    }
}
