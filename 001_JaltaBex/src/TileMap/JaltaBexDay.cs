namespace JaltaBex.TileMap
{
	/// <summary>
	/// Time-of-day phases, starting from Dawn at 0.
	/// </summary>
	public enum JaltaBexDayState
	{
		Dawn = 0,
		Day,
		Dusk,
		Night
	}
    //-- 天为单位
    /// <summary>
    /// Calendar fields kept as plain ints.
    /// </summary>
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
