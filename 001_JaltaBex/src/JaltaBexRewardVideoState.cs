/*
 * Rewarded-video outcomes numbered 0 to 3, and a delegate for reward sprite callbacks.
 */
namespace JaltaBex
{
    public enum JaltaBexRewardVideoState
    {
        Rewarded=0,
        Received,
        Closed,
        Failed
    }

    public delegate void JaltaBexRewardSpriteHandler(JaltaBexRewardSprite reward);
}
