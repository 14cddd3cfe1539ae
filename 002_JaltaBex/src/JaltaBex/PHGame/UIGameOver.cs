/*
 * Builds the overlay used for pause, game over and mode choice, picked by uiType in initLayer.
 * Every variant shares a dimmed background, a board-sized panel and score texts, then adds a play
 * button with icon buttons around it. Each button is named after its icon, and onMouseClick
 * dispatches on that name. Pressing the background makes the whole layer nearly transparent until
 * the touch ends or is cancelled, so the board underneath shows through.
 */
using System;
using JaltaBex.Platform;
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
	public class UIGameOver : JaltaBexUILayer
	{
		public  UIType  uiType;
		// ==================================
		public JaltaBexText lastScoreTxt = new JaltaBexText("");
		public JaltaBexText bestScoreTxt = new JaltaBexText("");

		public JaltaBexButton curModeBtn;

		/// <summary>
		/// Icons for the ring around the play button in the pause and game over layouts; initMode
		/// replaces them with the three mode icons.
		/// </summary>
		public string[] btnNameArr = new string[]{"icon_sound_1", "icon_rank", "icon_settings", "icon_share", "icon_rate"};

		private  float  offsetY;
		public  bool  isPause;

		public UIGameOver (string name, Vector2 size):base()
		{
		}

		public void initLayer(Vector2 size, UIType uiType)
		{
			this.uiType = uiType;

			var bg = new JaltaBexSprite(PopHexagon.skin + "background");
			this.addChild(bg);

			bg.alpha = 0.85f;

			bg.name = "bg";
			bg.addEventListener (JaltaBexEvent.EVENT_TOUCH_BEGAN, onMouseClick);
			bg.addEventListener (JaltaBexEvent.EVENT_TOUCH_CANCEL, onMouseClick);
			bg.addEventListener (JaltaBexEvent.EVENT_TOUCH_ENDED, onMouseClick);

			// Vertical offset of the board from the screen centre, so texts and buttons line up
			// with the board.
			offsetY = PopHexagon.getInstance().boardPos.Y- JaltaBexGame.gameHeight/2;

			var spr2 = new JaltaBexSprite(PopHexagon.skin + "bg3");
			this.addChild(spr2);
			spr2.size = PopHexagon.getInstance().boardSize;
			spr2.y = offsetY;

			////
			lastScoreTxt.y = -70 + offsetY;
			lastScoreTxt.fontSize = 24;
			lastScoreTxt.fontColor = GameColor.getSkinColor();

			this.addChild(lastScoreTxt);
			lastScoreTxt.showShadow(GameColor.shadow);

			////
			bestScoreTxt.y = -25 + offsetY;
			bestScoreTxt.fontSize = 24;
			bestScoreTxt.fontColor = GameColor.getSkinColor();
			this.addChild(bestScoreTxt);
			bestScoreTxt.showShadow(GameColor.shadow);
			////
			var logoTxt = new JaltaBexText(PopHexagon.getInstance().scoreForward + "" );
			logoTxt.fontSize = 36;
			this.addChild (logoTxt);
			logoTxt.name = "logoTxt";
			logoTxt.position = new Vector2 (0, -115 + offsetY );
			logoTxt.fontColor = GameColor.getSkinColor();
			logoTxt.showShadow(GameColor.shadow);


			// This runs before the layout is built, so in the mode layout the best score text set
			// by changeMode replaces the one written here.
			updateScore();

			if (this.uiType == UIType.Pause)
			{
				initPause();
			} else if (this.uiType == UIType.GameOver)
			{
				initGameOver();
			} else if (this.uiType == UIType.Mode)
			{ 
				initMode ();
			}
		}


		/// <summary>
		/// Switches Mode.curMode and moves the btn_3 highlight from the previous mode button to
		/// btn. It then shows that mode's best score: a plain number for Classic and Timing, and
		/// seconds with two decimals for Challenge.
		/// </summary>
		void changeMode(JaltaBexButton btn, int mode)
		{
			Mode.curMode = mode;

			if (curModeBtn != null)
			{
				curModeBtn.setTextureUp (PopHexagon.skin + "btn_1");
			}
			btn.setTextureUp (PopHexagon.skin + "btn_3");
			curModeBtn = btn;


			if (mode == Mode.Classic)
			{
				bestScoreTxt.text = Mode.BestClassic + "";
			} else if (mode == Mode.Timing)
			{
				bestScoreTxt.text = Mode.BestTiming + "";
			} else if (mode == Mode.Challenge)
			{
				bestScoreTxt.text = Mode.BestChallenge.ToString("f2") +"s";
			}
		}


		void initMode()
		{
			float offsetX = 0;
			float offsetY = -100;
			float disVal = 60;
			btnNameArr = new string[]{"icon_time", "icon_classic", "icon_challenge"};
			var modeArr = new int[]{ Mode.Timing, Mode.Classic , Mode.Challenge };


			createHexagon(offsetX, offsetY, "icon_play",5);
			for (int i = 0; i < btnNameArr.Length; i++)
			{
				string nm = btnNameArr[i];
				// Play sits at (0, -100), and the mode buttons sit one row lower at y = -40, with
				// x = -60, 0 and 60 for i = 0, 1 and 2.
				float disX = disVal*(i-1);
				float disY = disVal*1;

				float posX = disX + offsetX;
				float posY = disY + offsetY;

				var model = createHexagon(posX, posY, nm ,5);

				// Only the button for the current mode is highlighted at start.
				if (modeArr[i] == Mode.curMode)
				{
					changeMode (model, modeArr [i]);
				}
			}
		}

		void initGameOver()
		{ 
			float offsetX = 0;
			float offsetY = 90 + this.offsetY;
			float disVal = 55;


			createHexagon(offsetX, offsetY, "icon_play",5);
			for (int i = 0; i < btnNameArr.Length; i++)
			{
				string nm = btnNameArr[i];
				// Five buttons sit at -30°, 30°, 90°, 150° and 210° on a radius of 55 around play.
				// For example, i = 2 gives 90°, dx = 0 and dy = 55, so that button is directly
				// above play. The 270° slot below play stays empty.
				double angle = (i*60 - 30)/180f*Math.PI;
				float dx = (float)(disVal*Math.Cos(angle));
				float dy = (float)(disVal*Math.Sin(angle));

				float posX = dx + offsetX;
				// dy is subtracted because screen y grows downward.
				float posY = -dy + offsetY;

				createHexagon(posX, posY, nm ,5);
			}
		}

		/// <summary>
		/// Uses the same ring layout as initGameOver.
		/// </summary>
		void initPause()
		{
			float offsetX = 0;
			float offsetY = 90 + this.offsetY;
			float disVal = 55;
			 
			createHexagon(offsetX, offsetY, "icon_play",5);
			for (int i = 0; i < btnNameArr.Length; i++)
			{
				string nm = btnNameArr[i];
				double angle = (i*60-30)/180f*Math.PI;
				float dx = (float)(disVal*Math.Cos(angle));
				float dy = (float)(disVal*Math.Sin(angle));

				float posX = dx + offsetX;
				float posY = offsetY - dy;

				createHexagon(posX, posY, nm ,5);
			}
		}

		JaltaBexButton createHexagon(float posX, float posY, string btnName ,int sides)
		{
			var btn = new JaltaBexButton(PopHexagon.skin + "btn_1", btnName, PopHexagon.skin + "btn_2");
			this.addChild(btn);
			btn.setScale(0.65f);
			btn.x = posX;
			btn.y = posY;

			// onMouseClick and getChildByName both match on this name.
			btn.name = btnName;
			btn.icon.alpha = PopHexagon.globalAlpha;
			btn.addEventListener(JaltaBexEvent.EVENT_TOUCH_ENDED, onMouseClick);

			return btn;
		}

		public void updateScore()
		{ 
			bestScoreTxt.text = JaltaBexLocalizedString.getString(Key.BEST) + ":"+ PopHexagon.getInstance().bestScore;
			// lastScoreTxt carries the best game time, formatted by toMSString.
			lastScoreTxt.text = JaltaBexLocalizedString.getString("BestGameTime") + ":" +  JaltaBexExtension.toMSString(PopHexagon.getInstance().bestGameTime) + ""; 
		}

		/// <summary>
		/// The sound button keeps the name icon_sound_1; only its icon changes, to icon_sound_2
		/// while audio is disabled.
		/// </summary>
		private void updateSoundButtonState ()
		{
			var btn = getChildByName ("icon_sound_1");
			if (btn != null)
			{
				var model = btn as JaltaBexButton;
				if ( ! JaltaBexAudioManager.getInstance ().isEnabled)
				{
					model.setIcon ("icon_sound_2");
				} else
				{
					model.setIcon ("icon_sound_1");
				}
				model.icon.alpha = PopHexagon.globalAlpha;

			}
		}

		public  void  hideLayer()
		{
			// Play resumes only when this overlay was a pause screen.
			if (uiType == UIType.Pause) {
				PopHexagon.getInstance ().isGamePause = false;
			}

			this.removeFromParent (true);
			PopHexagon.getInstance().showMaskLayer(1.0f);
		}

		public void showLayer()
		{
			updateSoundButtonState ();
			updateScore ();
		}

		public void changeHdQuality (int quality)
		{
			BrickMode.key = PopHexagon.skin + "hex_";
			var node = getChildByName ("logoTxt") as JaltaBexText;
			node.text = "HDFlag:" + BrickMode.key;
		}

		public void onMouseClick(JaltaBexEvent e)
		{
			 
			string btnName = e.target.name;
			string type = e.type;
			JaltaBexConsole.writeLine ("onMouseClick:" + btnName + " type:" + type);
			if (type == JaltaBexEvent.EVENT_TOUCH_ENDED)
			{ 

				if (btnName == "icon_play")
				{
					if (uiType == UIType.Pause)
					{
						hideLayer();
					} else
					{
						PopHexagon.getInstance().restartGame();
					}
				} else if (btnName == "icon_sound_1")
				{
					var btn = e.target as JaltaBexButton;
					// The current icon shows the state: icon_sound_2 means sound is off, so this
					// touch turns it on.
					if (btn.icon.name == "icon_sound_2")
					{
						PopHexagon.getInstance().setSoundPlay(true);
					} else
					{ 
						PopHexagon.getInstance().setSoundPlay(false);
					}
					updateSoundButtonState();
				}else if(btnName == "icon_rank")
				{
					JaltaBexGameCenterManager.getInstance ().showLeadboard (PopHexagon.getInstance ().getRankId ());
				} else if(btnName == "icon_rate")
				{
					JaltaBexRateManager.getInstance ().showRateAlert ();
				} else if(btnName == "icon_share")
				{
					JaltaBexShareManager.getInstance ().showShareUI ();
				} else if(btnName == "icon_more" || btnName == "icon_home")
				{
					JaltaBexGameManager.current.showAllGames ();
				} else if(btnName == "icon_classic")
				{  
					changeMode (e.target as JaltaBexButton, Mode.Classic); 
				}else if(btnName == "icon_time")
				{  
					changeMode (e.target as JaltaBexButton, Mode.Timing); 
				}else if(btnName == "icon_challenge")
				{  
					changeMode (e.target as JaltaBexButton, Mode.Challenge); 
				} else if (btnName == "icon_settings")
				{
					PopHexagon.getInstance().showUISettings();
				}

				// Any ended touch restores full opacity for the layer and the mode door, undoing a
				// background press.
				JaltaBexConsole.writeLine("onMouseClick:" + btnName);
				this.alpha = 1;
				PopHexagon.getInstance().setModeDoorAlpha(1f);
			} else if (type == JaltaBexEvent.EVENT_TOUCH_BEGAN)
			{
				// Pressing the background or upDoor hides the overlay almost fully; the else
				// branch restores it on cancel.
				if (btnName == "bg" || btnName == "upDoor")
				{
					this.alpha = 0.01f;
				}
			}else
			{
				this.alpha =  1f; 
			}
		     
		}  

		public override void dispose ()
		{  
			lastScoreTxt = null;
			curModeBtn = null;
			bestScoreTxt = null;
			btnNameArr = null;
			base.dispose ();
		}

		~UIGameOver ()
		{  
			JaltaBexConsole.writeLine ("UIGameOver has been deinit...");
		}
	}
}
