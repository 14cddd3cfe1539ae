using System;

namespace JaltaBex
{
    /// <summary>
    /// Easing curves by name, for the transition argument of JaltaBexAction. An unknown name
    /// gives null, which leaves the action linear.
    /// </summary>
    public static class JaltaBexTransitions
    {
        private const float back = 1.70158f;

        public static JaltaBexTransitionHandler getTransition(string name)
        {
            switch (name)
            {
                case "easeOutBack":
                    return easeOutBack;
                case "easeInOutBack":
                    return easeInOutBack;
            }
            return null;
        }

        // Overshoots past 1 near the end and settles back.
        private static float easeOutBack(float t)
        {
            t -= 1;
            return t * t * ((back + 1) * t + back) + 1;
        }

        // Pulls back below 0 at the start and overshoots past 1 at the end.
        private static float easeInOutBack(float t)
        {
            float s = back * 1.525f;
            t *= 2;
            if (t < 1)
            {
                return 0.5f * (t * t * ((s + 1) * t - s));
            }
            t -= 2;
            return 0.5f * (t * t * ((s + 1) * t + s) + 2);
        }
    }
}
