/*
 * Percent-encodes text with Uri.EscapeDataString and passes null through as null.
 */
using System;

namespace JalmeRel.UtilityLayer
{
    public class utilURI
    {
        public static string HexEscape(string text)
        {
            if (text != null)
                return System.Uri.EscapeDataString(text);
            else
                return null;
        }
    }
}
