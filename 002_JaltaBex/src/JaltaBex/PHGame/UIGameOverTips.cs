/*
 * Shows a no-match banner before the game over screen. The banner slides from the top to
 * mid-screen, waits 2.5 s, then moves up to y = -125. When that sequence completes, onCompelete
 * fades the layer out over 0.075 s, removes it and opens the game over overlay.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
	public class UIGameOverTips : JaltaBexUILayer
	{
		public void initLayer()
		{
			var spr = new JaltaBexSprite(PopHexagon.skin + "background");
			spr.position = JaltaBexGame.centerPos;
			spr.alpha = 0.25f;
			spr.name = "bg";
			this.addChild(spr);

			var levelRoot = new JaltaBexUILayer();
			this.addChild(levelRoot);

			levelRoot.x = JaltaBexGame.gameWidth/2;

			var topBg = new JaltaBexSprite("game_tips");
			topBg.setScale(0.5f);
			topBg.name = "bg2";
			levelRoot.addChild(topBg);


			var nametxt = new JaltaBexText (Key.NO_MATCH);
			nametxt.fontSize = 32;
			nametxt.fontColor = GameColor.getSkinColor ();
			levelRoot.addChild (nametxt);


			var a1 = JaltaBexAction.moveY(JaltaBexGame.gameHeight/2,1.25,"easeOutBack");
			// A null block is used here only as the 2.5 s pause.
			var a2 = JaltaBexAction.runBlock(null,2.5);
			var a3 = JaltaBexAction.moveY(-125,1.25,"easeInOutBack");
			var seq = JaltaBexAction.sequence(a1, a2, a3 );

			levelRoot.runAction(seq, onCompelete);
		}

		public void onCompelete()
		{
			var a1 = JaltaBexAction.fadeAlpha(0, 0.075);
			var a2 = JaltaBexAction.removeFromParent();
			var seq = JaltaBexAction.sequence(a1, a2);

			runAction(seq);

			PopHexagon.getInstance().showUIGameOver(UIType.GameOver);
		}

		~UIGameOverTips ()
		{
			JaltaBexConsole.writeLine ("### UIGameOverTips has deinit...");
		}
	}
}
