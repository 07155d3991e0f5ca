/*
 * Encrypts a string with DES into uppercase hex text and decrypts such hex back, with a key and IV
 * kept per instance. The public Encrypt and Decrypt pass that pair to private overloads, which
 * build a new provider on each call, so a text decrypts only with the pair that encrypted it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace JalmeRel.UtilityLayer
{
	public class Security : IDisposable
	{
		private string _Key = "KEYPLCH1";
		private string _IV = "IVPLACH1";
		public string Key { get { return _Key; } }
		public string IV { get { return _IV; } }
		public Security()
		{
			_Key = "KEYPLCH2";
			_IV = "IVPLACH2";
		}
		public Security(string newKey, string newIV)
		{
			_Key = newKey;
			_IV = newIV;
		}
		public string Encrypt(string value)
		{
			return this.Encrypt(value, _Key, _IV);
		}
		public string Decrypt(string value)
		{
			return this.Decrypt(value, _Key, _IV);
		}
		private string Encrypt(string pToEncrypt, string sKey, string sIV)
		{
			StringBuilder ret = new StringBuilder();
			using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
			{
				byte[] inputByteArray = Encoding.Default.GetBytes(pToEncrypt);
				//建立加密對象的密鑰和初始化向量 
				des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
				des.IV = ASCIIEncoding.ASCII.GetBytes(sIV);
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{
					using( CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
					{
						cs.Write(inputByteArray, 0, inputByteArray.Length);
						cs.FlushFinalBlock();
					}
					// Each cipher byte becomes two uppercase hex digits, e.g. 0x0A gives "0A", so
					// the output has twice as many characters as cipher bytes.
					foreach (byte b in ms.ToArray())
						ret.AppendFormat("{0:X2}", b);
				}
			}
			return ret.ToString();
		}
		private string Decrypt(string pToDecrypt, string sKey, string sIV)
		{
			using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
			{
				// Reads the hex two characters at a time; an odd trailing character is dropped.
				byte[] inputByteArray = new byte[(pToDecrypt.Length / 2)];
				for (int x = 0; x < pToDecrypt.Length / 2; x++)
				{
					int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
					inputByteArray[x] = (byte)i;
				}
				//建立加密對象的密鑰和初始化向量
				des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
				des.IV = ASCIIEncoding.ASCII.GetBytes(sIV);
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{
					// The try holds the using too, since disposing a stream that failed to decrypt
					// throws again.
					try
					{
						using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
						{
							cs.Write(inputByteArray, 0, inputByteArray.Length);
							cs.FlushFinalBlock();
							return Encoding.Default.GetString(ms.ToArray());
						}
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
						// A wrong key, or altered text that breaks the padding, yields "N/A"
						// instead of an exception.
						return "N/A";
					}
				}
			}
		}

		public void Dispose()
		{
		}
	}
}
