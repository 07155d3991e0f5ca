/*
 * Looks up a MIME type for a file's extension in the Windows registry, with
 * application/octet-stream as the fallback.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace JalmeRel.UtilityLayer
{
    public static class utilMIME 
    {
        public static string MimeType(string Filename)
        {
            string mime = "application/octet-stream";               //預設為流檔     
            string ext = Path.GetExtension(Filename).ToLower();     //轉小寫      
            // The lowercased extension, dot included, is the key name under HKEY_CLASSES_ROOT. Its
            // Content Type value, if present, replaces the default.
            using (RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(ext))      //到登錄機碼中查詢 
            if ((regKey != null) && (regKey.GetValue("Content Type") != null))
                mime = regKey.GetValue("Content Type").ToString();      //得到對應的MIME類型 
            return mime;
        }
    }
}
