/*
 * Sends command frames to a printer over a serial port that the constructor opens and Dispose
 * closes. Print frames encoded text between a four-byte header and a carriage return; PrintInvoice
 * sends a fixed five-byte frame.
 */
using System;
using System.Text;
using System.IO.Ports;

namespace JalmeRel.UtilityLayer
{
	public class utilTP3688Printer : IDisposable
	{
		private SerialPort serialPort;
		public utilTP3688Printer(String ComPortName)
		{
			try
			{
				serialPort = new System.IO.Ports.SerialPort(ComPortName);
				serialPort.Open();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		public void Dispose()
		{
			try
			{
				if (serialPort != null)
					serialPort.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		public void PrintInvoice()
		{
			byte[] cmd = new byte[5];

			cmd[0] = 0x1B; //ESC
			cmd[1] = 0x56; //V
			cmd[2] = 0x42; //B
			cmd[3] = 0x00; //n(0)
			cmd[4] = 0x0D; //\r

			serialPort.Write(cmd, 0, cmd.Length);
		}
		public void Print(string text, Encoding enc)
		{
			char[] chr = text.ToCharArray();
			byte[] data = enc.GetBytes(chr);
			// The frame is four header bytes, then the encoded text, then 0x0D, so a 3-byte text
			// gives an 8-byte frame.
			byte[] cmd = new byte[data.Length + 5];

			cmd[0] = 0x1B; //ESC
			cmd[1] = 0x50; //P
			cmd[2] = 0x42; //B
			cmd[3] = 0x00; //n(0)
			for (int i = 0; i < data.Length; i++)
				cmd[i + 4] = data[i];
			cmd[cmd.Length - 1] = 0x0D; //\r
			serialPort.Write(cmd, 0, cmd.Length);
		}
	}
}
