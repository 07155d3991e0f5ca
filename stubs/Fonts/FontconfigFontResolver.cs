// Stand-in for the Windows font lookup that PDFsharp uses by itself: on Linux PDFsharp finds no
// system fonts, so this resolver asks fontconfig (fc-match) for the file of a family and style.
// Set GlobalFontSettings.FontResolver to it before utilPDFControl2 draws text.
using System.Diagnostics;
using System.IO;
using PdfSharp.Fonts;

namespace JalmeRel.Stubs
{
    public class FontconfigFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string Pattern = familyName + (isBold ? ":bold" : "") + (isItalic ? ":italic" : "");
            ProcessStartInfo Start = new ProcessStartInfo("fc-match", "-f \"%{file}\" \"" + Pattern + "\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using (Process FcMatch = Process.Start(Start))
            {
                string FilePath = FcMatch.StandardOutput.ReadToEnd().Trim();
                FcMatch.WaitForExit();
                return File.Exists(FilePath) ? new FontResolverInfo(FilePath) : null;
            }
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }
    }
}
