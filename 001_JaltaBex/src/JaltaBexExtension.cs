using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JaltaBex
{
	public static class JaltaBexExtension
	{
		public static void removeAll(this List<object> list)
		{
			var len = list.Count;
			list.RemoveRange (0, len);
		}

		/// <summary>
		/// With 3725.6 seconds: rounded to 3726, hour 01, minute 02, second 06, giving 01:02:06.
		/// The whole time is rounded first, so 59.6 shows as 00:01:00.
		/// </summary>
		public static string toHMSString(this double d)
		{
			d = Math.Round (d);
			string hour = ((int)Math.Floor (d / 3600.0)).ToString("D2");
			string minute = ((int)Math.Floor (d / 60.0) % 60).ToString("D2");
			// Math.Round uses banker's rounding, so 2.5 gives 02 and 3.5 gives 04.
			string second = ((int)Math.Round(d % 60)).ToString("D2");

			return hour + ":" + minute + ":" + second;
		}

		public static string toMSString(this double d)
		{
			// Minutes are not wrapped at 60, so 3725 seconds gives 62:05; the time is rounded first,
			// so 59.6 gives 01:00.
			d = Math.Round (d);
			string minute = ((int)Math.Floor (d / 60.0)).ToString("D2");
			string second = ((int)Math.Round(d % 60)).ToString("D2");

			return minute + ":" + second;
		}

		/// <summary>
		/// Expects "#RRGGBB"; the first character is skipped unread. Shorter strings throw, and an
		/// alpha pair is never read.
		/// </summary>
		public static Color toColor(this string hex)
		{
			var r = hex.Substring (1, 2);
			var g = hex.Substring (3, 2);
			var b = hex.Substring (5, 2);
			int R = Convert.ToInt32 (r, 16);
			int G = Convert.ToInt32 (g, 16);
			int B = Convert.ToInt32 (b, 16);

			return new Color (R, G, B);
		}
	}
}
