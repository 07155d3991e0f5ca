/*
 * Checks that utilESCPrinter writes its commands and two bitmap encodings to a TCP socket in call
 * order. The printer prints to a local listener, and every byte received is compared with an
 * expected sequence.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using JalmeRel.UtilityLayer;
using Xunit;

namespace JalmeRel.Tests
{
    public class EscPrinterTests
    {
        /// <summary>
        /// Every pixel is white except the listed points, which are black.
        /// </summary>
        static Bitmap WhiteBitmap(int Width, int Height, params Point[] Black)
        {
            Bitmap b = new Bitmap(Width, Height);
            for (int x = 0; x < Width; x++)
                for (int y = 0; y < Height; y++)
                    b.SetPixel(x, y, Black.Contains(new Point(x, y)) ? Color.Black : Color.White);
            return b;
        }

        [Fact]
        public void CommandsAndImagesReachTheListener()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint for
            // the printer.
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            MemoryStream Received = new MemoryStream();
            utilESCPrinter Printer = new utilESCPrinter(IPAddress.Loopback, ((IPEndPoint)Listener.LocalEndpoint).Port);
            // AcceptTcpClient waits for a connection, so the printer's constructor must already
            // have connected.
            using (TcpClient Client = Listener.AcceptTcpClient())
            {
                Assert.True(Printer.ESCAT());
                Assert.True(Printer.OpenCashDrawer());
                Assert.True(Printer.Beeper());
                Assert.True(Printer.PrinterImage1(WhiteBitmap(12, 2, new Point(0, 0), new Point(9, 0), new Point(11, 1))));
                Assert.True(Printer.PrinterImage2(WhiteBitmap(2, 25, new Point(0, 0), new Point(1, 23), new Point(1, 24))));
                Assert.True(Printer.CutPage());
                // CopyTo reads until the peer closes, so the printer is disposed first; otherwise
                // the test would wait forever.
                Printer.Dispose();
                Client.GetStream().CopyTo(Received);
            }
            Listener.Stop();

            byte[] Expected = new byte[] { 27, 64, 27, 112, 0, 10, 11, 27, 40, 65, 5, 0, 97, 100, 2, 1, 1 }
                // PrinterImage1: header counting 10 bytes and 4 data bytes, 12 x 2 dots, then two bytes a row.
                .Concat(new byte[] { 0x1D, 0x38, 0x4C, 14, 0, 0, 0, 0x30, 0x70, 0x30, 1, 1, 0x31, 12, 0, 2, 0 })
                .Concat(new byte[] { 0x80, 0x40, 0x00, 0x10 })
                .Concat(new byte[] { 0x1D, 0x28, 0x4C, 2, 0, 0x30, 0x32 })
                // PrinterImage2: bands 24 dots high, three bytes a column; the 25th row takes a second band.
                .Concat(new byte[] { 0x1B, 0x33, 0, 0x1B, 0x2A, 33, 2, 0, 0x80, 0, 0, 0, 0, 0x01, 0x0A })
                .Concat(new byte[] { 0x1B, 0x2A, 33, 2, 0, 0, 0, 0, 0x80, 0, 0, 0x0A })
                .Concat(new byte[] { 29, 86, 65, 0 }).ToArray();
            // The whole stream is compared, so an extra, missing or reordered byte from any call
            // fails the test.
            Assert.Equal(Expected, Received.ToArray());
        }
    }
}
