/*
 * Keeps a single in-game clock that advances one minute per timePerMin milliseconds of game time.
 * Each update moves the hour and minute fields, while totalTime and getDate rebuild the full date
 * from a start timestamp. updateState maps the hour to a day phase and fades the global light's
 * color between phase colors. The class also builds a 42-day month calendar grid.
 */
using System;
using System.Collections.Generic;

using JaltaBex;
using Microsoft.Xna.Framework;

namespace JaltaBex.TileMap
{
    public struct JaltaBexDayTimeRange
    {
        //分钟数
        public int startTime;
        public int endTime;
        public JaltaBexDayTimeRange(int startHour,int startMin, int endHour, int endMin)
        {
            startTime = startHour * 60 + startMin;
            endTime = endHour * 60 + endMin;
        }
        /// <summary>
        /// Times are compared as minutes since midnight with both ends inclusive. A range whose end
        /// comes before its start, such as one across midnight, matches no time.
        /// </summary>
        public bool checkInRange(int hour, int min)
        {
            int curTime = hour * 60 + min;
            if(curTime >= startTime && curTime <= endTime)
            {
                return true;
            }
            return false;
        }
    }
    //-- 初始化时间之后，固定时间返回时间日期
    public class JaltaBexDayTime
    {
        /// <summary>
        /// Created on first access to current.
        /// </summary>
        private static JaltaBexDayTime _instance;
        public static JaltaBexDayTime current
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new JaltaBexDayTime();
                }
                return _instance;
            }
        }
        private DateTime _date;
        /// <summary>
        /// February is stored as 28 days; getMonthDate adds the leap day.
        /// </summary>
        public int[] monthDays = new int[] {
            31,
            28,
            31,
            30,
            31,
            30,
            31,
            31,
            30,
            31,
            30,
            31
        };
        /// <summary>
        /// Milliseconds of game time per in-game minute, as compared in update.
        /// </summary>
        int _timePerMin = 1000;
        //--分钟
        int _min = 0;
        //--小时
        int _hour = 0;
        //--总时间
        int _totalTime = 0;
        //--白天黑夜状况
        JaltaBexDayState _curState = JaltaBexDayState.Dawn;
        /// <summary>
        /// Local-time millisecond timestamp of the start set by setDate; totalTime counts minutes
        /// from it.
        /// </summary>
        double _timeOffset = 0;
        //--时间戳
        double timeRecord = 0;
        public JaltaBexDayTime()
        {
            // Scaled by 1000 so it can be compared with the TotalMilliseconds that update reads.
            timeRecord = JaltaBexGame.curGameTime * 1000;
            setDate(2020, 5, 5, 15);
        }
        public JaltaBexLight globalLight;
        public void setGlobalLight(JaltaBexLight global)
        {
            this.globalLight = global;
        }
        public void removeGlobalLight()
        {
            this.globalLight = null;
        }
        /// <summary>
        /// Builds a grid of six weeks of seven days, starting on Sunday: the tail of the previous
        /// month, the whole month, then the start of the next. If the 1st falls on a Wednesday
        /// (DayOfWeek 3) in a 30-day month that follows a 31-day month, the grid holds 29 to 31,
        /// then 1 to 30, then 1 to 9.
        /// </summary>
        public List<JaltaBexDay> getMonthDate(int year, int month)
        {
            List<JaltaBexDay> arr = new List<JaltaBexDay>();
            DateTime date = new DateTime(year, month, 1);
            int days = monthDays[month - 1];
            if (month == 2 && isLeapYear(year) == true)
            {
                days += 1;
            }
            int curMonth = month - 1;
            int dayOfWeek = (int)date.DayOfWeek;
            int curYear = year;
            // January looks back to December of the previous year.
            if (curMonth < 1)
            {
                curMonth = 12;
                curYear = year - 1;
            }
            int curMonthDays = monthDays[curMonth-1];
            // The previous month is February only when month is 3, so year is also its year.
            if (curMonth == 2 && isLeapYear(year) == true)
            {
                curMonthDays += 1;
            }

            for (int j = 0; j < dayOfWeek; j++)
            {
                createMonthDate(arr, curYear, curMonth, curMonthDays - dayOfWeek + 1 + j);
            }
            for (int i = 0; i < days; i++)
            {
                createMonthDate(arr, year, month, i + 1);
            }
            // Whatever the first two parts leave is filled up to 42 from the next month.
            int nextMonthDays = 42 - arr.Count;
            int nextMonth = month + 1;
            int nextYear = year;
            if (nextMonth > 12)
            {
                nextMonth = 1;
                nextYear = year + 1;
            }
            for (int i = 0; i < nextMonthDays; i++)
            {
                createMonthDate(arr, nextYear,nextMonth,1+i);
            }
            return arr;
        }
        
        private void createMonthDate(List<JaltaBexDay> arr, int y, int m, int d)
        {
            JaltaBexDay item;
            item.year = y;
            item.month = m;
            item.date = d;
            arr.Add(item);
        }
        /// <summary>
        /// Stores the start as a millisecond timestamp. totalTime counts minutes from it, so it
        /// starts again at 0, which also sets the hour, minute and state.
        /// </summary>
        public void setDate(int year, int month, int date, int hour) {
            DateTime startDate = new DateTime(year, month, date, hour, 0, 0);
            this._date = startDate;
            this._timeOffset = JaltaBexUtils.getTimeStamp(startDate);
            this.totalTime = 0;
        }
        /// <summary>
        /// Recomputes the date from the start and totalTime, so it stays right even though update
        /// only moves the hour and minute fields.
        /// </summary>
        public DateTime getDate()
        {
            DateTime date = JaltaBexUtils.convertTimeStampToDateTime(_timeOffset + _totalTime * 60000d);
            _date = date;
            return _date;
        }
        public bool isLeapYear(int year)
        {
            if (year % 4 == 0 && year % 100 != 0 || year % 400 == 0)
            {
                return true;
            }
            return false;
        }

        public int hour
        {
            get
            {
                return _hour;
            }
        }
        public int min
        {
            get
            {
                return _min;
            }
        }
        public int timePerMin {
            get
            {
                return _timePerMin;
            }
            set
            {
                _timePerMin = value;
            }
        }

        Color dawnColor = new Color(232,175, 60);
        Color dayColor = new Color(255, 255, 255);
        Color duskColor = new Color(180, 85,125);
        Color nightColor = new Color(45, 25, 35);

        /// <summary>
        /// When true, caculateColor leaves the light color unchanged.
        /// </summary>
        public bool isFixedLight = false;
        Color curColor = new Color(255, 255, 255);
        //--start到end出现
        public void caculateColor(Color start, Color end, int cur, int total)
        {
            if (isFixedLight == true) {
                return;
            }

            // cur divided by total gives the fade fraction. Inside 0 to 1 each channel moves
            // linearly; otherwise the end color holds. Going from night red 45 to dawn red 232 at
            // 0.5 gives 45 + 187 * 0.5 = 138.5, which is cast to 138.
            float percent = (float)cur / (float)total;
            if (percent >= 0 && percent <= 1)
            {

                curColor.R = (byte)(start.R + (end.R - start.R) * percent);
                curColor.G = (byte)(start.G + (end.G - start.G) * percent);
                curColor.B = (byte)(start.B + (end.B - start.B) * percent);

            }
            else
            {
                curColor.R = end.R;
                curColor.G = end.G;
                curColor.B = end.B;
            }
            // The light gets the color only if one was set with setGlobalLight.
            if (globalLight != null)
            {
                globalLight.color = curColor;
            }
        }
        public int totalTime {
            get
            {
                return _totalTime;
            }
            set
            {
                // Setting totalTime jumps the clock: the date, hour and minute are rebuilt from
                // the start plus value minutes, and the state and color follow.
                double curTime = this._timeOffset + value * 60000d;
                this._date = JaltaBexUtils.convertTimeStampToDateTime(curTime);

                _min = _date.Minute;
                _hour = _date.Hour;
                this._totalTime = value;
                updateState();
            }
        }
        public JaltaBexDayState state
        {
            get
            {
                return _curState;
            }
        }
        public void updateState()
        {
            // Phases by hour are 5 to 8 dawn, 9 to 17 day, 18 to 19 dusk, and any other hour
            // night. Each phase fades from the previous phase's color over its first 60 minutes
            // and then holds.
            int cur = this._hour * 60 + this._min;
            if(this._hour >= 5 && this._hour <= 8)
            {
                this._curState = JaltaBexDayState.Dawn;
                caculateColor(nightColor, dawnColor, cur - 5 * 60, 60);
            }else if(this._hour >= 9 && this._hour <= 17)
            {
                this._curState = JaltaBexDayState.Day;
                caculateColor(dawnColor, dayColor, cur - 9 * 60, 60);
            }else if(this._hour >= 18 && this._hour <= 19)
            {
                this._curState = JaltaBexDayState.Dusk;
                caculateColor(dayColor,duskColor, cur - 18 * 60, 60);
            }
            else
            {
                this._curState = JaltaBexDayState.Night;
                // At hours 0 to 4, cur minus 1200 is negative, so caculateColor falls to its else
                // branch and shows the night color; 20:30 gives 30/60, halfway from dusk.
                caculateColor(duskColor, nightColor, cur - 20 * 60, 60);
            }
        }
        /// <summary>
        /// Returns zero-padded HH:mm, so 9:05 gives "09:05"; timeString returns the same.
        /// </summary>
        public string toString()
        {
            string hour = JaltaBexUtils.toIntStr(this._hour, 2);
            string min = JaltaBexUtils.toIntStr(this._min, 2);
            return hour + ":" + min ;
        }
        public string timeString()
        {
            string hour = JaltaBexUtils.toIntStr(this._hour, 2);
            string min = JaltaBexUtils.toIntStr(this._min, 2);
            return hour + ":" + min ;
        }
        public bool update(GameTime gTime)
        {
            double time = gTime.TotalGameTime.TotalMilliseconds;
            double passTime = time - this.timeRecord;
            // At most one minute advances per call, and timeRecord moves to now, so a gap of
            // several timePerMin periods still counts as one minute.
            if (passTime >= this._timePerMin)
            {
                timeRecord = time;
                this._min += 1;
                this._totalTime += 1;
                if (this._min >= 60)
                {
                    this._min = 0;
                    this._hour += 1;
                    // The hour wraps at 24 without changing any date field; getDate reads the day
                    // from totalTime.
                    if(this._hour >= 24)
                    {
                        this._hour = 0;
                    }
                }
                // State and light color refresh only every third minute, so they can lag by up to
                // two minutes.
                if(this._min % 3 == 0) {
                    updateState();
                }
                // True tells the caller that a minute passed.
                return true;
            }
            return false;
        }
    }
}
