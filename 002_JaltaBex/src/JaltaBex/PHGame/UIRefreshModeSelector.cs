/*
 * Offers three board refresh choices: top blocks, bottom blocks or all blocks. Touching a choice
 * calls the matching PopHexagon refresh and closes the layer. Pressing the dimmed background hides
 * the layer almost fully until the touch ends or is cancelled.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
	public class UIRefreshModeSelector : JaltaBexUILayer
	{ 
		public void initLayer()
		{
			var w = JaltaBexGame.gameWidth/2;
			var h = JaltaBexGame.gameHeight/2;

			var spr = new JaltaBexSprite(PopHexagon.skin + "background");
			spr.position = JaltaBexGame.centerPos;
			spr.alpha = 0.85f;
			spr.name = "bg";
			this.addChild(spr);

			spr.addEventListener(JaltaBexEvent.EVENT_TOUCH_BEGAN, onMouseClick);
			spr.addEventListener(JaltaBexEvent.EVENT_TOUCH_ENDED, onMouseClick);
			spr.addEventListener(JaltaBexEvent.EVENT_TOUCH_CANCEL, onMouseClick);

			// Each name is used both as the localization key for the button text and as the value
			// onMouseClick matches.
			var nameArr = new string[]{"top_block", "bottom_block", "all_block"};

			for (int i = 0; i < nameArr.Length; i++)
			{
				var name = nameArr[i];
				var btn = new JaltaBexButton(PopHexagon.skin + "btn_confirm_1", null, PopHexagon.skin + "btn_confirm_2");
				this.addChild(btn);
				btn.x = w;
				// Buttons stack at the screen centre, at y = h - 100, h and h + 100, with the
				// title 100 above the top button.
				btn.y = h+(i-1)*100;

				btn.setScale(1.2f);

				btn.setLocalizeText(name);
				btn.setTextColor(GameColor.getSkinColor());
				btn.name = (name);
				btn.addEventListener(JaltaBexEvent.EVENT_TOUCH_ENDED, onMouseClick);

			}


			var logoTxt = new JaltaBexText("refresh_mode" );
			logoTxt.fontSize = 42;
			this.addChild (logoTxt);
			logoTxt.name = "logoTxt";
			logoTxt.position = new Vector2 (w, h-200 );
			logoTxt.fontColor = GameColor.red;
		}

		public void onMouseClick(JaltaBexEvent e)
		{
			var type = e.type;
			string btnName = e.target.name;
			if (type == JaltaBexEvent.EVENT_TOUCH_ENDED)
			{
				if (btnName == "top_block")
				{
					PopHexagon.getInstance().refreshTopBlock();
					removeFromParent(true);
				} else if (btnName == "bottom_block")
				{
					PopHexagon.getInstance().refreshBottomBlock();
					removeFromParent(true);
				} else if (btnName == "all_block")
				{
					PopHexagon.getInstance().refreshAllBlock();
					removeFromParent(true);
				} else if (btnName == "bg")
				{
					// An ended touch on the background restores full opacity.
					this.alpha = 1;
				}

				JaltaBexConsole.writeLine("onMouseClick:" + btnName);
			} else 
			{
				if (btnName == "bg")
				{
					// A touch that begins on the background dims the layer, and a cancelled touch
					// restores it.
					if (type == JaltaBexEvent.EVENT_TOUCH_BEGAN)
					{
						this.alpha = 0.01f;
					}else
					{
						this.alpha =  1f; 
					}
				} 
			}
		}
		 

		~UIRefreshModeSelector ()
		{
			JaltaBexConsole.writeLine ("UIRefreshModeSelector has deinit...");
		}
	}
}
