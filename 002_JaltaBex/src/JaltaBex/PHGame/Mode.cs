/*
 * Keeps shared static mode settings: numeric mode ids, the current mode, challenge target, timing
 * length and best results.
 */
namespace JaltaBex.PHGame
{
    public class Mode
    {
        public static int ChallengeTarget = 1000;
        public static double timeRecord = 0;
        public static double TimingTime = 60;
        public static string Current = "mode";
        public static int Classic = 1;
        /// <summary>
        /// Chained from Classic, so Timing is 2 and Challenge 3.
        /// </summary>
        public static int Timing = Classic+1;
        public static int Challenge = Timing+1;
        public static int curMode = Classic;
        public static int BestClassic = 0;
        public static int BestTiming = 0;
        public static double BestChallenge = 100000;
    }
}
