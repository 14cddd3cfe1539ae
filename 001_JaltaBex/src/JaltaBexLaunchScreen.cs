using Microsoft.Xna.Framework;

namespace JaltaBex
{
    /// <summary>
    /// Covers the screen when the game starts, fades out over one second and removes itself.
    /// </summary>
    public class JaltaBexLaunchScreen : JaltaBexContainer
    {
        public void initLayer()
        {
            JaltaBexSprite bg = new JaltaBexSprite(Color.Black);
            bg.size = JaltaBexGame.gameSize;
            bg.setPosition(JaltaBexGame.centerPos);
            addChild(bg);
            runAction(JaltaBexAction.sequence(JaltaBexAction.fadeAlpha(0, 1), JaltaBexAction.removeFromParent()));
        }
    }
}
