/*
 * Entry game class that stores itself as a static instance when built. initGame starts the
 * PopHexagon scene and schedules initAdId 2.5 seconds later. initAdId shows an interstitial and a
 * banner once, then only the banner on later calls.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
    public class PHGame : JaltaBexGame
    {
        static PHGame instance;
        public PHGame(Microsoft.Xna.Framework.Game game, JaltaBexSize designSize, JaltaBexSize windowSize, JaltaBexAPIPlatform api)
            : base(game, designSize, windowSize,api, true, false, true)
        {
            // getInstance returns null until a PHGame is constructed, and a later construction
            // replaces the stored one.
            instance = this;
        }

        public static PHGame getInstance()
        {
            return PHGame.instance;
        }

        public bool isInitAd;

        public void initAdId()
        {
            if (!isInitAd)
            {
                JaltaBex.Platform.JaltaBexAdManager.getInstance().showInterstitial();
                JaltaBex.Platform.JaltaBexAdManager.getInstance().showBanner(false);
                JaltaBexConsole.writeLine("initAdId Success...");
                // Set after the first ad calls so a repeat call skips the interstitial.
                isInitAd = true;
            }
            else
            {
                JaltaBex.Platform.JaltaBexAdManager.getInstance().showBanner(false);
            }
        }

        public override void initGame()
        {
            base.initGameManager("1234567890", false, 0.5f);
            base.runGameScene(new PopHexagon("Content/PopHexagon", "SquareFont","en", null));
            JaltaBexTime.setTimeout(this.initAdId, 2.5);
        }
    }
}
