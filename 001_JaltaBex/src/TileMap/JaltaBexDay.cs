namespace JaltaBex.TileMap
{
    //-- 天为单位
    public struct JaltaBexDay
    {
        /// <summary>
        /// month is 1-based and date is the day of month, as getMonthDate fills them.
        /// </summary>
        public int year;
        public int month;
        public int date;
    }
}
