/*
 * Converts between color notations: "#RRGGBB" or a color name to a Color, 6-digit codes to and
 * from 9-character "#AARRGGBB" codes whose first pair is a percentage scaled to 0–255, and 6-digit
 * codes to CSS "rgba(...)" text. The string helpers check only the length, and return null or
 * Int32.MinValue when it is wrong.
 */
using System;
using System.Drawing;

namespace JalmeRel.UtilityLayer
{
	public class utilColor : ParentSys
	{
		public static Color ColorCodeToColor(string ColorCode)
		{
			try
			{
				// Empty text gives Transparent, while null or malformed text throws inside the try
				// and gives Empty, so callers can tell the two cases apart.
				if (ColorCode != "")
				{
					if (ColorCode.Substring(0, 1) == "#")
					{
						// For "#FF8000" this gives r=255, g=128, b=0, fully opaque; characters
						// past the seventh are ignored.
						int r = Convert.ToInt32(ColorCode.Substring(1, 2), 16);
						int g = Convert.ToInt32(ColorCode.Substring(3, 2), 16);
						int b = Convert.ToInt32(ColorCode.Substring(5, 2), 16);
						return Color.FromArgb(r, g, b);
					}
					else
					{
						return Color.FromName(ColorCode);
					}
				}
				return Color.Transparent;
			}
			catch
			{
				return Color.Empty;
			}
		}
		/// <summary>
		/// 計算帶透明度十六進制顏色碼(兼容旧版本).
		/// </summary>
		/// <param name="ColorCode6">颜色代码</param>
		/// <param name="AphaPercentage">透明度 (透明100 不透明0)</param>
		/// <returns></returns>
		public static string GetColorCode8(string ColorCode6, int AphaPercentage)
		{
			if (ColorCode6.Length == 7 && (AphaPercentage / 100) <= 1)
			{
				//前二位表示不透明度，後六位表示RGB（也就是顏色碼）
				string ret = "#" + PercentToByte(AphaPercentage) + ColorCode6.Substring(1, 6);
				// For "#1a2b3c" and 50, the alpha is 255*50/100=127, written "7f", and the result
				// is "#7F1A2B3C".
				return ret.ToUpper();
			}
			return null;
		}
		/// <summary>
		/// 帶透明度十六進制 - 轉換成 不帶透明度十六進制顏色碼.
		/// </summary>
		/// <param name="ColorCode8">颜色代码</param>
		/// <returns></returns>
		public static string ColorCode8ToCode6(string ColorCode8)
		{
			if (ColorCode8.Length == 9)
			{
				string ret = "#" + ColorCode8.Substring(3, 6);
				return ret.ToUpper();
			}
			return null;
		}
		/// <summary>
		/// 帶透明度十六進制 - 取得透明度百分比.
		/// </summary>
		/// <param name="ColorCode8">带透明度颜色代码</param>
		/// <returns>透明度百分比 (0 ~ 100) 失败 Int.MinValue</returns>
		public static int GetAphaPercentage(string ColorCode8)
		{
			if (ColorCode8.Length == 9)
			{
				try
				{
					// Integer division truncates, so "7F" (127) gives 49, not the 50 that produced
					// it.
					return (Convert.ToInt32(ColorCode8.Substring(1, 2), 16) * 100 / 255);
				}
				catch
				{
					return Int32.MinValue;
				}
			}
			return Int32.MinValue;
		}
		/// <summary>
		/// 十六進制顏色碼轉RBGA代碼
		/// </summary>
		/// <param name="HEX6">6位顏色碼+#開頭</param>
		/// <param name="AphaPercentage">透明度 (透明100 不透明0)</param>
		/// <returns></returns>
		public static string HEXToRBGA(string HEX6 ,int AphaPercentage)
		{
			if (HEX6.Length == 7)
			{
				//字符串轉換正整數 A3 -> 163
				string red = HEX6.Substring(1, 2);
				string green = HEX6.Substring(3, 2);
				string blue = HEX6.Substring(5, 2);
				// For "#A3B2C1" and 40 this gives "rgba(163,178,193,0.4)".
				return string.Format("rgba({0},{1},{2},{3})" ,
					Convert.ToInt32(red, 16),
					Convert.ToInt32(green, 16),
					Convert.ToInt32(blue, 16),
					(AphaPercentage / 100) <= 1 ? AphaPercentage / 100.0 : 1);
			}
			return null;
		}
		/// <summary>
		/// 透明度(0 ~ 100)轉換成 十六進制(0~ff)
		/// </summary>
		/// <param name="AphaPercentage">透明度(0 ~ 100)</param>
		/// <returns>0~ff</returns>
		private static string PercentToByte(int AphaPercentage)
		{
			return (255 * AphaPercentage / 100).ToString("x2");
		}
	}
}
