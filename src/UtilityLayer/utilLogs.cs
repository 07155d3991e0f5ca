/*
 * Appends timestamped lines to one log file per base name and day. The Exception overloads pass on
 * the trimmed message, and the overloads without a folder use a Logs folder under the application
 * base directory. Every overload ends in the four-argument method.
 */
using System;
using System.IO;
namespace JalmeRel.UtilityLayer
{
    public class utilLogs
    {
        #region --建構子--
        /// <summary>
        /// 工具箱負責Log寫入
        /// </summary>
        public utilLogs()
        {
        }
        #endregion

        #region --靜態方法--

        /// <summary>
        /// The exception must not be null, because its Message is read directly.
        /// </summary>
        public static void WriterMessage(string BaseFileName, Exception EorrMessage)
        {
            WriterMessage(BaseFileName, EorrMessage.Message.Trim());
        }

        /// <summary>
        /// 輸入錯誤時的訊息寫入目錄
        /// </summary>
        /// <param name="BaseFileName">檔名</param>
        /// <param name="EorrMessage">例外資訊　ex.Message</param>
        public static void WriterMessage(string BaseFileName, String EorrMessage)
        {
            String FilePath = AppDomain.CurrentDomain.BaseDirectory + "\\Logs";
            WriterMessage(FilePath, BaseFileName, EorrMessage);
        }

        public static void WriterMessage(string FilePath, string BaseFileName, Exception EorrMessage)
        {
            WriterMessage(FilePath, BaseFileName, EorrMessage.Message.Trim());
        }

        /// <summary>
        /// 輸入錯誤時的訊息寫入目錄
        /// </summary>
        /// <param name="FilePath">目錄</param>
        /// <param name="BaseFileName">檔名</param>
        /// <param name="EorrMessage">例外資訊　ex.Message</param>
        public static void WriterMessage(string FilePath, string BaseFileName, String EorrMessage)
        {
            // The date in the file name is eight digits, so BaseFileName "Error" gives
            // "Error_yyyyMMdd.log" and a new file begins each day.
            String FileName = BaseFileName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            if (!Directory.Exists(FilePath))
                Directory.CreateDirectory(FilePath);


            // The writer opens in append mode, creating the file if it is missing, and is closed
            // after each line. Each line starts with the time to a ten-thousandth of a second.
            using (StreamWriter wr = new StreamWriter(FilePath + "\\" + FileName, true))
            {
                string sWriterMessage = "[" + System.DateTime.Now.ToString("HH:mm:ss.ffff") + "]:" + EorrMessage;

                wr.WriteLine(sWriterMessage);
            }
        }
        #endregion
    }
}
