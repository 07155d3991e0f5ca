/*
 * Checks small helpers one test at a time: AppConfig reading the test config, ParentSys
 * conversions with fallbacks, colour codes, week and lunisolar dates, image resizing and EXIF
 * rotation, logging, MIME lookup in the registry, URI escaping, the utilTP3688Printer constructor,
 * text encryption and salted password hashes. Tests that need files use the temp directory, and
 * the registry key added for the MIME check is removed in finally.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using JalmeRel.Security;
using JalmeRel.UtilityLayer;
using Microsoft.Win32;
using Xunit;

namespace JalmeRel.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void AppConfigReadsTheConfigFile()
        {
            // Values come from the test project's config file; unknown names give null instead of
            // throwing.
            Assert.Equal("Data Source=.;Initial Catalog=Shop;Integrated Security=True", AppConfig.GetConnectionString("Shop"));
            Assert.Null(AppConfig.GetConnectionString("None"));
            Assert.Equal("shop.sqlite", AppConfig.GetSQLiteDBBaseString("ShopDb"));
            Assert.Null(AppConfig.GetAppSetting("None"));
            Assert.True(AppConfig.IsDebug);
            Assert.False(AppConfig.SendClient);
        }

        [Fact]
        public void ParentSysConvertsOrFallsBack()
        {
            // ToInt32 accepts "12" and 3.0 but not "1.5"; a failed conversion gives int.MinValue,
            // or the given fallback, such as 7 for DBNull.
            Assert.Equal(12, ParentSys.ToInt32("12"));
            Assert.Equal(3, ParentSys.ToInt32(3.0));
            Assert.Equal(int.MinValue, ParentSys.ToInt32("1.5"));
            Assert.Equal(7, ParentSys.ToInt32(DBNull.Value, 7));
            // An empty string fails and gives long.MinValue.
            Assert.Equal(long.MinValue, ParentSys.ToInt64(""));
            Assert.Equal(2.5, ParentSys.ToDouble(2.5));
            Assert.Equal(new DateTime(2024, 1, 2), ParentSys.ToDateTime("2024-01-02"));
            // Unparseable text gives DateTime.MinValue; the DateTimeOffset overload returns its
            // fallback for bad text and for null.
            Assert.Equal(DateTime.MinValue, ParentSys.ToDateTime("soon"));
            Assert.Null(ParentSys.ToDateTimeOffset("soon", (DateTimeOffset?)null));
            Assert.Equal(DateTimeOffset.MaxValue, ParentSys.ToDateTimeOffset(null, DateTimeOffset.MaxValue));
            // ToBoolean trims and ignores case, but "1" is false.
            Assert.True(ParentSys.ToBoolean(" TRUE "));
            Assert.False(ParentSys.ToBoolean("1"));
            Assert.Equal("x", ParentSys.ToString(null, "x"));
            // ToBytes passes a byte array through and gives null for any other value.
            Assert.Null(ParentSys.ToBytes("abc"));
            Assert.Equal(new byte[] { 1 }, ParentSys.ToBytes(new byte[] { 1 }));
        }

        [Fact]
        public void ColoursDatesAndLunisolarDates()
        {
            // Hex and named codes both work; an empty code gives Transparent and bad hex gives
            // Color.Empty.
            Assert.Equal(Color.FromArgb(255, 128, 0), utilColor.ColorCodeToColor("#FF8000"));
            Assert.Equal(Color.Red, utilColor.ColorCodeToColor("Red"));
            Assert.Equal(Color.Transparent, utilColor.ColorCodeToColor(""));
            Assert.Equal(Color.Empty, utilColor.ColorCodeToColor("#ZZ"));
            // 50 percent becomes alpha 0x7F, 127, in front of the colour; 250 percent is out of
            // range and gives null.
            Assert.Equal("#7FFF8000", utilColor.GetColorCode8("#ff8000", 50));
            Assert.Null(utilColor.GetColorCode8("#ff8000", 250));
            Assert.Equal("#FF8000", utilColor.ColorCode8ToCode6("#7fff8000"));
            // Back from 0x7F: 127/255 is about 49.8 percent, reported as 49; bad hex gives
            // int.MinValue.
            Assert.Equal(49, utilColor.GetAphaPercentage("#7FFF8000"));
            Assert.Equal(int.MinValue, utilColor.GetAphaPercentage("#ZZFF8000"));
            // The rgba alpha is the percentage divided by 100.
            Assert.Equal("rgba(255,128,0,0.5)", utilColor.HEXToRBGA("#FF8000", 50));

            // Weeks start on Sunday: week 27 of 2015 runs from Sunday 28 June to Saturday 4 July
            // and holds 1 July.
            Assert.Equal(27, utilDate.GetDateWeek(new DateTime(2015, 7, 1)));
            Assert.Equal(new DateTime(2015, 6, 28), utilDate.GetWeekBeginDate(2015, 27));
            Assert.Equal(new DateTime(2015, 7, 4), utilDate.GetWeekEndDate(2015, 27));
            // The time is dropped and the date packed as yyyyMMdd.
            Assert.Equal(20151124, utilDate.GetDateNumber(new DateTime(2015, 11, 24, 13, 0, 0)));

            utilLunisolarDate NewYear = utilLunisolarDate.GetTaiwanLunisolar(new DateTime(2024, 2, 10, 8, 5, 0));
            // The string gives the date with weekday, the lunisolar month and day, and the time as
            // H:mm.
            Assert.Equal("2024年2月10日 星期六 | 農曆：1 月 1 日 | 現在時間：8:05", NewYear.ToString());
            utilLunisolarDate Leap = utilLunisolarDate.GetTaiwanLunisolar(new DateTime(2023, 4, 1));
            // LeapMonth is the calendar's index of the inserted month, here 3; months from that
            // index on are reported one lower, so LunisolarMonth stays within 1 to 12.
            Assert.Equal((3, 2, 11), (Leap.LeapMonth, Leap.LunisolarMonth, Leap.LunisolarDay));
            Assert.Equal(3, utilLunisolarDate.GetTaiwanLunisolar(new DateTime(2023, 5, 1)).LunisolarMonth);
        }

        [Fact]
        public void ImagesResizeKeepAspectAndRotate()
        {
            string Source = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (Bitmap Photo = new Bitmap(400, 300))
            {
                // With both sizes given the result is exactly 120x90.
                using (Bitmap Asked = utilImage.ResizeImage(Photo, 120, 90))
                    Assert.Equal(new Size(120, 90), Asked.Size);
                Photo.SetResolution(144, 144);
                // An in-memory bitmap reports MemoryBmp as its format.
                Assert.Equal(ImageFormat.MemoryBmp, utilImage.GetImageFormat(Photo));
                // A zero width follows from the height at 4:3: 400 * 50 / 300 = 66.7, cut to 66.
                using (Image Thumb = utilImage.GetThumbnailImage(Photo, 0, 50))
                    Assert.Equal(new Size(66, 50), Thumb.Size);
                // The same with a zero height: 300 * 40 / 400 = 30, and the 144 dpi resolution
                // carries over.
                using (Bitmap Small = utilImage.ResizeImage(Photo, 40, 0))
                    Assert.Equal((40, 30, 144f), (Small.Width, Small.Height, Small.HorizontalResolution));
                Photo.Save(Source, ImageFormat.Png);
            }
            MemoryStream Thumbnail = new MemoryStream();
            // This overload writes the thumbnail into the stream as PNG; width 200 gives height
            // 150.
            utilImage.GetThumbnailImage(Source, Thumbnail, 200, 0);
            using (Image Png = Image.FromStream(Thumbnail))
                Assert.Equal((200, 150, ImageFormat.Png), (Png.Width, Png.Height, utilImage.GetImageFormat(Png)));

            using (Bitmap Plain = new Bitmap(40, 20))
            {
                // A bitmap with no EXIF data needs no turn.
                Assert.Equal(RotateFlipType.RotateNoneFlipNone, utilImage.GetRotateFlip(Plain));
                // A JPEG whose EXIF Orientation (tag 274) is 6: turn clockwise by 90 degrees.
                MemoryStream Jpeg = new MemoryStream();
                Plain.Save(Jpeg, ImageFormat.Jpeg);
                byte[] Exif = { 0xFF, 0xE1, 0, 34, 0x45, 0x78, 0x69, 0x66, 0, 0, 0x49, 0x49, 0x2A, 0, 8, 0, 0, 0,
                    1, 0, 0x12, 0x01, 3, 0, 1, 0, 0, 0, 6, 0, 0, 0, 0, 0, 0, 0 };
                byte[] Bytes = Jpeg.ToArray();
                // The byte table is spliced in after the JPEG's first two bytes.
                File.WriteAllBytes(Source + ".jpg", Bytes.Take(2).Concat(Exif).Concat(Bytes.Skip(2)).ToArray());
                using (Bitmap Turned = new Bitmap(Source + ".jpg"))
                {
                    Assert.Equal(RotateFlipType.Rotate90FlipNone, utilImage.GetRotateFlip(Turned));
                    // RotateImage applies the turn and fits the result to height 80 with the width
                    // derived: 40x20 turned is 20x40, scaled to 40x80.
                    using (Image Upright = utilImage.RotateImage(Turned, 0, 80))
                        Assert.Equal(new Size(40, 80), Upright.Size);
                }
            }
        }

        [Fact]
        public void LogsMimeTypesAndEscapes()
        {
            // The message is trimmed and written as the last line, after "]:".
            utilLogs.WriterMessage("UtilityTests", new InvalidOperationException(" out of rice "));
            // The log file is named from the source name passed and the date.
            string Log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "UtilityTests_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            Assert.EndsWith("]:out of rice", File.ReadAllLines(Log)[File.ReadAllLines(Log).Length - 1]);

            // utilMIME reads the Content Type value of the extension's key under ClassesRoot, so
            // the test adds one; a name with no extension gives application/octet-stream.
            using (RegistryKey Key = Registry.ClassesRoot.CreateSubKey(".jalme"))
                Key.SetValue("Content Type", "text/x-jalme");
            try
            {
                Assert.Equal("text/x-jalme", utilMIME.MimeType("menu.JALME"));
                Assert.Equal("application/octet-stream", utilMIME.MimeType("menu"));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKey(".jalme");
            }

            // Space becomes %20, & becomes %26, and non-ASCII characters are escaped byte by byte
            // in UTF-8; null stays null.
            Assert.Equal("a%20b%26%E8%8C%B6", utilURI.HexEscape("a b&茶"));
            Assert.Null(utilURI.HexEscape(null));
            // Constructing on a port that does not exist throws.
            Assert.ThrowsAny<Exception>(() => new utilTP3688Printer("/dev/ttyJalmeRelNone"));
        }

        [Fact]
        public void DesAndSaltedHashes()
        {
            using (UtilityLayer.Security Des = new UtilityLayer.Security())
            {
                // The text is 12 bytes in UTF-8 and in UTF-16 alike, padded to two 8-byte blocks:
                // 16 bytes, written as 32 upper-case hex digits.
                string Cipher = Des.Encrypt("鐵板麵 42");
                Assert.Matches("^[0-9A-F]{32}$", Cipher);
                Assert.Equal("鐵板麵 42", Des.Decrypt(Cipher));
                // Decrypting with another key and IV gives "N/A" instead of throwing.
                Assert.Equal("N/A", new UtilityLayer.Security("OTHERKEY", "IVPLACH2").Decrypt(Cipher));
            }

            // With a null salt ComputeHash picks its own and keeps it in the hash, since
            // VerifyHash succeeds without being given a salt.
            string Hash = HashPasswordClass.ComputeHash("secret", HashPasswordClass.Algorithm.SHA256, null);
            Assert.True(HashPasswordClass.VerifyHash("secret", HashPasswordClass.Algorithm.SHA256, Hash));
            Assert.False(HashPasswordClass.VerifyHash("Secret", HashPasswordClass.Algorithm.SHA256, Hash));
            // Both the password's case and the algorithm must match.
            Assert.False(HashPasswordClass.VerifyHash("secret", HashPasswordClass.Algorithm.SHA512, Hash));
            byte[] Salt = { 1, 2, 3, 4 };
            // A null algorithm means MD5, both when hashing and when verifying.
            Assert.Equal(HashPasswordClass.ComputeHash("secret", null, Salt), HashPasswordClass.ComputeHash("secret", HashPasswordClass.Algorithm.MD5, Salt));
            Assert.True(HashPasswordClass.VerifyHash("secret", null, HashPasswordClass.ComputeHash("secret", HashPasswordClass.Algorithm.MD5, Salt)));
        }
    }
}
