using System;

namespace JaltaBex
{
    public class JaltaBexUtils
    {
        //英文转化
        public static string toEnglishStr(string key)
        {
            return key + "_en";
        }
        //转化成几位int
        public static string toIntStr(int value,int digitCount)
        {
            // "D" pads with leading zeros to digitCount digits, e.g. toIntStr(7, 2) gives "07".
            // Longer values are not cut.
            return value.ToString("D" + digitCount);
        }
        public static string toFloatStr(double value, int decimalCount)
        {
            // "F" keeps decimalCount digits after the point, e.g. 3.14159 with 2 gives "3.14".
            return value.ToString("F" + decimalCount);
        }

        //获得时间戳
        public static double getTimeStamp(DateTime time)
        {
            return (time - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0))).TotalMilliseconds;
        }
        public static DateTime convertTimeStampToDateTime(double time) {
            // The epoch is converted to local time before the milliseconds are added.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return dtStart.AddMilliseconds(time);
        }
    }
}
