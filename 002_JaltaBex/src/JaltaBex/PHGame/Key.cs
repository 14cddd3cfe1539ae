/*
 * Defines the string names the game uses as keys. They are grouped into logic values, such as best
 * scores, game states and saved data, and UI text and tool names.
 */
namespace JaltaBex.PHGame
{
    /// <summary>
    /// Fields are static and writable, not const, so reassigning one changes the key for every
    /// later reader.
    /// </summary>
    internal struct Key
    {
        //逻辑
        public static string GAME_DATA_DICT = "gameDataDict";
        public static string BEST_CLASSIC = "bestClassic";
        public static string BEST_TIMING = "bestTiming";
        public static string BEST_CHALLENGE = "bestChallenge";
        public static string GAME_OVER = "gameOver";
        public static string NO_MATCH = "noMatch";
        public static string TARGET = "target";
        public static string SUCCESS = "success";
        public static string TIME_UP = "timeUp";
        public static string PAUSE = "pause";
        public static string RotDre = "RotDre";
        public static string BEST = "best";
        public static string SCORE = "score";
        public static string RESUME_DATA = "resume_data";
        public static string MODE_DATA = "mode_data";

        //UI
        public static string SHARE_MSG = "share_msg";
        public static string ALERT_TITLE = "alert_title";
        public static string RESTART_ALERT_MSG = "restart_alert_msg";

        /// <summary>
        /// PENCEIL's value keeps this exact spelling; any lookup compared against it must match it.
        /// </summary>
        public static string REFRESH = "refresh";
        public static string PENCEIL = "penceil";
        public static string HAMMER = "hammer";
    }
}
