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
	/// <summary>
	/// Calendar fields kept as plain ints.
	/// </summary>
	public struct JaltaBexDay
	{
		public int year;
		public int month;
		public int date;
		public int day;
	}
}
