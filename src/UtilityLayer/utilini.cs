/*
 * Reads and writes keys in one INI file through the Win32 private profile functions, using the
 * file path given at construction. Writing creates a missing folder first, and reading fills a
 * fixed-size buffer. InitReadValueWrite combines the two to seed a default value. Dispose holds no
 * resources to free.
 */
using System;
using System.Runtime.InteropServices; // DllImport
using System.Text;
using System.IO;
namespace JalmeRel.UtilityLayer
{
    public class utilini : IDisposable
    {
        public string IniPath;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// Only stores the path; the file is not touched until a read or a write.
        /// </summary>
        public utilini(string IniPath)
        {
            this.IniPath = IniPath;
        }
        private static byte[] GetBytes(string s)
        {
            return System.Text.Encoding.UTF8.GetBytes(s);
        }
        /// <summary>
        /// 寫入 ini 檔 Value
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            if (!File.Exists(IniPath))
            {
                // Creates the folder ahead of time, because the write does not create missing
                // folders. A bare file name has no folder to create.
                string dirname = Path.GetDirectoryName(IniPath);
                if (dirname != "" && !Directory.Exists(dirname)) Directory.CreateDirectory(dirname);
            }
            WritePrivateProfileString(Section, Key, Value, this.IniPath);
        }
        /// <summary>
        /// 讀取 ini 檔 Value
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key) { return IniReadValue(Section, Key, ""); }
        public string IniReadValue(string Section, string Key, string defValue)
        {
            try
            {
                // The 255-character buffer caps the result, so longer values come back cut to 254
                // characters.
                StringBuilder temp = new StringBuilder(255);
                GetPrivateProfileString(Section, Key, defValue, temp, 255, this.IniPath);
                return temp.ToString();
            }
            catch (Exception)
            {
                // Returns null rather than the default when the call itself throws.
                return null;
            }
        }
        /// <summary>
        /// An empty stored value counts as missing. If the key is absent and WriteValue is "9100",
        /// that value is written and returned; if both are empty, nothing is written and "" is
        /// returned.
        /// </summary>
        public string InitReadValueWrite(string Section, string Key, string WriteValue)
        {
            try
            {
                string Value = IniReadValue(Section, Key, "");
                if (Value == "" && WriteValue != "")
                {
                    Value = WriteValue;
                    IniWriteValue(Section, Key, Value);
                }
                return Value;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public void Dispose()
        {
        }
    }
}
