/*
 * Drives a receipt printer over a raw TCP connection by sending ESC/POS command bytes. The
 * constructor opens the socket and keeps it in one private property that every command method
 * writes to, so all calls must come between construction and Dispose. Text commands go through
 * Print, which encodes a string and sends it; the image methods build whole byte arrays instead.
 * Both image paths turn pixels into dots through px2Byte and pack eight dots per byte with the
 * first dot in the high bit. PrinterImage1 packs each row across, while draw2PxPoint packs columns
 * 24 rows tall, one band at a time.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
namespace JalmeRel.UtilityLayer
{
    public class utilESCPrinter : IDisposable
    {
        private Socket clientSock { get; set; }
        /// <summary>
        /// Connects at once over IPv4 TCP, so a new instance is already linked to the printer; if
        /// setup fails, the socket is closed and the error rethrown.
        /// </summary>
        public utilESCPrinter(IPAddress ip,int port)
        {
            try
            {
                clientSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                clientSock.Connect(new IPEndPoint(ip, port));
                // Turns off send coalescing so each short command leaves as soon as it is written
                // rather than waiting for more data.
                clientSock.NoDelay = true;
            }
            catch(Exception ex) { clientSock.Close(); throw ex; }
        }
        /// <summary>
        /// Disconnect(false) ends the connection without allowing the socket to be reused, and
        /// Close then frees it, so any command sent after this fails.
        /// </summary>
        public void Dispose()
        {
            try
            {
                clientSock.Disconnect(false);
                clientSock.Close();
            }
            catch (Exception ex) { clientSock.Close(); throw ex; }
        }
        #region 列印指令
        /// <summary>
        /// Encodes the whole string with the given encoding and returns the byte count the socket
        /// accepted. Every caller passes UTF-8 and only characters below 128, so each character
        /// becomes exactly one byte.
        /// </summary>
        private int Print(string output, Encoding enc)
        {
            try
            {
                char[] char1 = output.ToCharArray();
                byte[] buffer = enc.GetBytes(char1);
                return clientSock.Send(buffer);
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Sends a fixed ten-byte sequence in a single write, without going through Print.
        /// </summary>
        public void ClearBuffer()
        {
            try
            {
                byte[] buffer = new byte[10];
                buffer[0] = 0x10;
                buffer[1] = 0x14;
                buffer[2] = 0x08;
                buffer[3] = 0x01;
                buffer[4] = 0x03;
                buffer[5] = 0x14;
                buffer[6] = 0x01;
                buffer[7] = 0x06;
                buffer[8] = 0x02;
                buffer[9] = 0x08;
                clientSock.Send(buffer);
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Builds GS V with mode byte 65 and a trailing 0. Returns true whenever no exception is
        /// thrown.
        /// </summary>
        public bool CutPage()
        {
            try
            {
                string str = Convert.ToString((char)29) + "V" + Convert.ToChar(65).ToString() + Convert.ToChar(0).ToString();
                this.Print(str, System.Text.Encoding.UTF8);
                return true;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// ESC @ initializes the printer.
        /// </summary>
        public bool ESCAT()
        {
            try
            {
                string str = Convert.ToString((char)27) + "@";
                this.Print(str, System.Text.Encoding.UTF8);
                return true;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// ESC p takes a drawer pin (0) and then the pulse on and off times (10 and 11).
        /// </summary>
        public bool OpenCashDrawer()
        {
            try
            {
                string str = Convert.ToString((char)27) + "p" + Convert.ToString((char)0) + Convert.ToString((char)10) + Convert.ToString((char)11);
                this.Print(str, System.Text.Encoding.UTF8);
                return true;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Sends a fixed ESC ( A sequence whose parameter bytes are passed through unchanged.
        /// </summary>
        public bool Beeper()
        {
            try
            {
                string str = Convert.ToString((char)27) + "(" + Convert.ToString((char)65) + Convert.ToString((char)5) + Convert.ToString((char)0) + Convert.ToString((char)97) + Convert.ToString((char)100) + Convert.ToString((char)2) + Convert.ToString((char)1) + Convert.ToString((char)1);
                this.Print(str, System.Text.Encoding.UTF8);
                return true;
            }
            catch (Exception ex) { throw ex; }
        }

        // 方法１，印表機向
        public bool PrinterImage1(Bitmap img)
        {
            int lead_code_offset = 0;
            int i, j, size;
            try
            {
                // Bytes of raster data, with each row taking the width rounded up to whole bytes:
                // a 20 by 30 image gives (20 + 7) / 8 = 3 bytes a row and 90 bytes in all.
                size = (img.Width + 7) / 8 * img.Height;

                // The parameter length counts the 10 bytes from 0x30 to the height, then the data.
                // It is split into four bytes, lowest first. For example, 650 + 10 gives size5 =
                // 148 and size4 = 2, while size3 and size1 stay 0.
                var size1 = (size + 10) / 0x1000000;
                var size2 = (size + 10) % 0x1000000;
                var size3 = size2 / 0x10000;
                size2 %= 0x10000;
                var size4 = size2 / 0x100;
                var size5 = size2 % 0x100;
                // The 17 bytes ahead of the data are the header written just below, so the pixel
                // bytes start at offset 17.
                byte[] data = new byte[size + 17];

                data[lead_code_offset++] = 0x1D;
                data[lead_code_offset++] = 0x38;
                data[lead_code_offset++] = 0x4C;
                data[lead_code_offset++] = (byte)size5;
                data[lead_code_offset++] = (byte)size4;
                data[lead_code_offset++] = (byte)size3;
                data[lead_code_offset++] = (byte)size1;
                data[lead_code_offset++] = 0x30;
                data[lead_code_offset++] = 0x70;
                data[lead_code_offset++] = 0x30;
                data[lead_code_offset++] = 0x01;
                data[lead_code_offset++] = 0x01;
                data[lead_code_offset++] = 0x31;
                // Width and height are each sent as two bytes, low byte first, so a width of 300
                // becomes 44 and then 1.
                data[lead_code_offset++] = (byte)(img.Width % 256);
                data[lead_code_offset++] = (byte)(img.Width / 256);
                data[lead_code_offset++] = (byte)(img.Height % 256);
                data[lead_code_offset++] = (byte)(img.Height / 256);

                // PX2BYTE
                for (i = 0; i < img.Height; i++)
                {
                    // Every byte of the row is read; pixels past the width count as white.
                    for (j = 0; j < (img.Width + 7) / 8; j++)
                    {
                        //一個width是８個bits
                        for (int index = 0; index < 8; index++)
                        {
                            // Pixels run left to right across the row, eight to a byte; for
                            // positions past the width, px2Byte returns 0.
                            int x = j * 8 + index;
                            byte dot = this.px2Byte(x, i, img);
                            // Adding the byte to itself plus the dot doubles it and appends the
                            // dot, a shift left by one. Dots 1, 0, 1 give 1, then 2, then 5
                            // (binary 101), so after eight steps the first pixel sits in the high
                            // bit. This relies on the new array starting at zero.
                            data[lead_code_offset] += (byte)(data[lead_code_offset] + dot);
                        }
                        lead_code_offset++;
                    }
                }

                // The header and pixels go out in one write, and the seven-byte command below
                // follows in a second write.
                this.clientSock.Send(data);

                byte[] end_data = new byte[7];
                end_data[0] = 0x1D;
                end_data[1] = 0x28;
                end_data[2] = 0x4C;
                end_data[3] = 0x02;
                end_data[4] = 0x00;
                end_data[5] = 0x30;
                end_data[6] = 0x32;

                this.clientSock.Send(end_data);

                return true;
            }

            catch (Exception ex) { throw ex; }
        }

        // 方法2，列印紙向
        public bool PrinterImage2(Bitmap img)
        {
            try
            {
                this.clientSock.Send(this.draw2PxPoint(img));
                return true;
            }

            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Sets line spacing once, then writes each band as a 5-byte header, 3 bytes for each
        /// column and a line feed. For a 100 by 50 image that is 3 bands and 900 + 18 + 3 = 921
        /// bytes.
        /// </summary>
        private byte[] draw2PxPoint(Bitmap bmp)
        {
            // The height is rounded up to whole bands, so a height of 50 prints 3 bands; the rows
            // past the image count as white.
            int bandCount = (bmp.Height + 23) / 24;
            int bmpDataLength = bmp.Width * bandCount * 3;
            // Each band has 3 bytes a column, and its 5-byte header and line feed.
            byte[] data = new byte[bmpDataLength + (bandCount * 6) + 3];
            int i, j, k;
            int index = 0;
            // ESC 3 0 sets line spacing to zero so consecutive bands print without gaps.
            data[index++] = 0x1B;
            data[index++] = 0x33;
            data[index++] = 0x00;
            for (i = 0; i < bandCount; i++)
            {
                data[index++] = 0x1B;
                data[index++] = 0x2A;
                // ESC * with mode 33 expects three bytes per column, 24 dots tall, for the number
                // of columns given next.
                data[index++] = 33;  //mode
                data[index++] = (byte)(bmp.Width % 256);  //width low
                data[index++] = (byte)(bmp.Width / 256);  //width high
                for (j = 0; j < bmp.Width; j++)
                {
                    for (k = 0; k < 3; k++)
                    {
                        for (int h = 0; h < 8; h++)
                        {
                            //一個width是８個bits
                            byte dot = this.px2Byte(j, i * 24 + k * 8 + h, bmp);
                            // Uses the same shift-and-add packing as PrinterImage1, but down the
                            // column. Row i * 24 + k * 8 is the high bit of the k-th byte, so band
                            // 1 with k = 2 starts at row 40.
                            data[index] += (byte)(data[index] + dot);
                        }
                        index++;
                    }
                }
                // The line feed prints the band and, with zero spacing, moves to just below it.
                data[index++] = 0x0A;
            }

            return data;
        }

        /// <summary>
        /// Maps a pixel to a dot: 1 for dark, and 0 for light or for any position past the right or
        /// bottom edge, which is how the padding comes out white.
        /// </summary>
        private byte px2Byte(int x, int y, Bitmap bit)
        {
            if (x < bit.Width && y < bit.Height)
            {
                byte result;
                Color color = bit.GetPixel(x, y);
                // Plain average of the three channels: (100, 100, 100) gives 100 and prints, while
                // (200, 150, 100) gives 150 and stays blank.
                int v = (color.R + color.G + color.B) / 3;
                if (v < 128)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
                return result;
            }
            return 0x00;
        }
        #endregion
    }
}
