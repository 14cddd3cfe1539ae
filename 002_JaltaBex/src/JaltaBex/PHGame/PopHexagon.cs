/*
 * Runs a hexagon block-placing puzzle scene: a 61-cell hex board of nine rows holding 5 to 9
 * cells, three piece slots, item tools, score keeping, reward timers and save/resume. initScene
 * builds the layout, restores saved scores, board and pieces, and attaches the touch handlers.
 * Pressing a slot button records clickBrickIndex, dragging creates a floating copy whose fit
 * checkPutAbled tests, and release calls putBrickToBorad. A placement fills cells, checkBrickPop
 * queues full rows or diagonals into popList, and updateAction flashes and then clears them before
 * remakeThreeMode refills the slots and tests for game over. matchInfoArr is the shared board
 * state: each entry's type is 0 when empty, or else a 1-based index into selectedColors.
 */
using System;
using JaltaBex.Platform;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace JaltaBex.PHGame
{

	public class PopHexagon : JaltaBexGameScene
	{
		/// <summary>
		/// Alpha given to a slot's piece while a copy of it is dragged; putBrickToBorad sets it
		/// back to 1 when the drop fails and removes the piece when it succeeds.
		/// </summary>
		public static float globalAlpha = 0.5f;
		/// <summary>
		/// Prefix put before every skinned resource name; initScene overwrites it with the saved
		/// "skin" value when one exists.
		/// </summary>
		public static string skin = "s3_";
		/// <summary>
		/// saveSettingsData persists this pending value, and initScene loads the saved value into
		/// both skin and this field.
		/// </summary>
		public static string preSaveSkin = skin;
		/// <summary>
		/// Saved control choice; initScene sets isClockwise to true only when it equals "ring".
		/// </summary>
		public static string control = "button";
		public static string preSaveControl = control;
		/// <summary>
		/// Set by the constructor, so getInstance returns the most recently constructed scene, or
		/// null before any.
		/// </summary>
		private static PopHexagon instance = null;

		public bool isGamePause = false;

		public bool isGameOver = false;
		public bool isReadyGameOver = false;

		/// <summary>
		/// Created in initScene; many methods dereference it, so they must not run before
		/// initScene.
		/// </summary>
		public UIScoreLayer scoreLayer = null;

		public int bestScore = 0;
		public int level = 0;
		/// <summary>
		/// score grows only when a flying score label lands in addScore, while scoreForward is
		/// raised at once in checkBrickPop; scoreForward is the value saved, compared with
		/// bestScore and submitted.
		/// </summary>
		public int score = 0;
		public int scoreForward = 0;
		public int rewardScore = 0;
		public int lastScore = 0;

		public int ballNameIndex = 0;

		/// <summary>
		/// Five palette ids indexed by cell type minus one; type 3 uses selectedColors[2] and the
		/// texture named BrickMode.key plus that id.
		/// </summary>
		public int[] selectedColors = new int[]{31,32,33,34,35};
		/// <summary>
		/// Pending colour choice that saveSettingsData persists; initScene fills it with a clone,
		/// so editing it leaves selectedColors unchanged.
		/// </summary>
		public int[] preSaveColors = new int[]{31,32,33,34,35};

		/// <summary>
		/// Floating copy of a slot piece that follows the finger; null when nothing is being
		/// dragged.
		/// </summary>
		public BrickMode curSelectBrick = null;
		/// <summary>
		/// The slot piece being dragged; it is dimmed to globalAlpha and removed from its slot once
		/// placed.
		/// </summary>
		public BrickMode curSelectMode = null;

		public float brickW = 0;
		public float brickH = 0;

		/// <summary>
		/// Centre spacing between neighbouring cells; brickSpaceY is brickSpaceX divided by
		/// BrickMode.spaceRate.
		/// </summary>
		public float brickSpaceX = 0;
		public float brickSpaceY = 0;

		public Vector2 hexSize = new Vector2 (0,0);
		public Vector2 hexBgSize = new Vector2 (0,0);
		/// <summary>
		/// Board centre and size in scene coordinates; cell posX/posY are relative to boardPos, so
		/// checkPutAbled subtracts it and the effects add it.
		/// </summary>
		public Vector2 boardPos = new Vector2();
		public Vector2 boardSize = new Vector2();

		public bool isFirstRun = true;
		public bool isRoateHex = false;
		/// <summary>
		/// Direction used when a tap rotates a slot piece.
		/// </summary>
		public bool isClockwise = true;

		public Vector2 curTouchPos = new Vector2 ();
		public int curTouchModeIndex = 0;
		public Vector2 curTouchModePos = new Vector2 ();

		public JaltaBexSprite modeRot = null;

		/// <summary>
		/// Board cells in row order: row 0's five cells at indexes 0–4, row 1's six at 5–10, and so
		/// on up to row 8 at 56–60; getMatchInfo relies on this order.
		/// </summary>
		public List<JaltaBexMatchObjectInfo>  matchInfoArr = new List<JaltaBexMatchObjectInfo> ();
		/// <summary>
		/// Empty cells under the current drag position, listed in the order of the piece's non-zero
		/// entries; each checkPutAbled call rebuilds it.
		/// </summary>
		private List<JaltaBexMatchObjectInfo>  modeShowArr = new List<JaltaBexMatchObjectInfo> ();
		/// <summary>
		/// Queue of completed lines waiting to be cleared one cell at a time; while it is
		/// non-empty, slot touches are ignored and updateAction runs the clearing.
		/// </summary>
		private List<List<JaltaBexMatchObjectInfo>>  popList = new List<List<JaltaBexMatchObjectInfo>>();

		/// <summary>
		/// Slot index 0–2 whose button is pressed, or -1 when none is.
		/// </summary>
		public int clickBrickIndex = -1;
		/// <summary>
		/// Play time carried across saves; bestGameTime is the fastest recorded time for reaching
		/// 10000 points, and 0 means none has been recorded yet.
		/// </summary>
		public double gameTime = 0;
		public double bestGameTime = 0;

		/// <summary>
		/// Moment the current timed span began, or 0 once the 10000-point time is no longer
		/// tracked.
		/// </summary>
		public double startTime = 0;
		/// <summary>
		/// Counts down by one per interval tick; the daily reward button becomes active when it
		/// reaches 0.
		/// </summary>
		public double rewardTimeCount = 0;//获取当前应有倒计时剩余时间
		public bool isDailyRewardEnabled = false;
		public bool isVideoRewardEnabled = false;


		public int brickType = 1;

		/// <summary>
		/// Saved cell types, one per board cell in matchInfoArr order; empty means an empty board.
		/// When non-empty it must hold at least 61 entries, because makeMatchInfoArr indexes it by
		/// cell count.
		/// </summary>
		public int[] resumeInfoArr = new int[0];
		public UIBrickSelected brickSelectedImg = null;
		public JaltaBexMovieClip hammerMc = null;

		public string[] musicArr = new string[]{ "m_meet_again", "m_romantic_wedding", "m_warm_sunlight" };
		/// <summary>
		/// Notes played in turn as each completed line finishes clearing; removePopList picks one
		/// by a count modulo 7.
		/// </summary>
		public string[] soundEffectArr = new string[]{ "s_do", "s_re" , "s_mi", "s_fa", "s_so", "s_la", "s_si" };

		/// <summary>
		/// Touch start and latest touch positions; their distance decides whether a release is a
		/// tap that rotates and whether a move starts a drag, both with a 10-unit threshold.
		/// </summary>
		Vector2 startPos = new Vector2 (0, 0);
		Vector2 curPos = new Vector2 (0, 0);

		/// <summary>
		/// The board width is the screen width minus 20, capped at maxBoardSize.
		/// </summary>
		public float boardSizeW = 320;
		public float boardSizeH = 160;
		public float maxBoardSize = 360;
		/// <summary>
		/// Length of the daily reward countdown, in interval ticks.
		/// </summary>
		public double rewardTime = 3600;

		/// <summary>
		/// Current flash alpha of the cells waiting in popList; it toggles between 0.5 and 1.
		/// </summary>
		float currentAlpha = 0.5f;
		public float selectBrickScale = 1f;

		public PopHexagon (string dir, string font, string lan, string navigateTo) : base (dir, font, lan, navigateTo)
		{
			PopHexagon.instance = this;
		}

		public static PopHexagon getInstance()
		{
			return PopHexagon.instance;
		}


		public void showUISettings()
		{
			UISettings settings = new UISettings();
			base.addUIObject (settings);
			settings.initLayer ();
			base.showMask (1f, null);
		}

		public void showUIColorSelect(int index, int[] selected, UISettings uiSettings)
		{
			UIColorSelect colorSelector = new UIColorSelect();
			base.addUIObject (colorSelector);
			colorSelector.initLayer (index,selected);
			colorSelector.uiSettings = uiSettings;
			base.showMaskLayer (1f);
		}

		/// <summary>
		/// Key is Key.MODE_DATA, "_" and the slot index; callers treat a null result as no saved
		/// piece.
		/// </summary>
		public int[] getResumeModeData(int index)
		{ 
			string key = Key.MODE_DATA +"_"+ index;
			return JaltaBexGameData.current.getIntArrData (key);
		}

		/// <summary>
		/// True when at least one of the three slot keys holds saved data.
		/// </summary>
		public bool hasResumeModeData()
		{
			int cnt = 0;
			int count = 3;
			for (int i = 0; i < count; i++) {
				if (getResumeModeData(i) != null) {
					cnt++;
				}	
			}
			if (cnt > 0) {
				return true;
			}else{
				return false;
			}
		}

		/// <summary>
		/// Writes under the same key getResumeModeData reads; gameOver passes null to clear each
		/// slot.
		/// </summary>
		public void setResumeData(int index,int[] arr)
		{ 
			JaltaBexGameData gameData = JaltaBexGameData.current;
			string key = Key.MODE_DATA+"_" + index;
			gameData.setGameData (key, arr);
		}

		public void setIsClockwise(bool b)
		{
			// The direction is kept as the saved "control" choice, which initScene reads back.
			isClockwise = b;
		}

		public override void initScene ()
		{
			// Brick shapes and the colour table must be ready before any BrickMode is built or
			// colour looked up below.
			BrickData.getInstance ().initData ();
			HexColorManager.getInstance ().parseColors ();

			// Saved values come back as objects; absent keys keep the field defaults, except
			// rewardTimeCount, which restarts at the full rewardTime.
			object gameTime = base.readGameData ("gameTime");
			object bestGameTime = base.readGameData ("bestGameTime");
			object rewardTimeCount = base.readGameData ("rewardTimeCount");

			if (gameTime != null) {
				this.gameTime = (double)gameTime;
			}

			if (bestGameTime != null) {
				this.bestGameTime = (double)bestGameTime;
			}

			if (rewardTimeCount != null) {
				this.rewardTimeCount = (double)rewardTimeCount;
			} else {
				this.rewardTimeCount = this.rewardTime;
			}

			JaltaBexGameData gameData = JaltaBexGameData.current;
			bestScore = gameData.getIntData(Key.BEST);

			score = gameData.getIntData(Key.SCORE);
			// Both score counters start from the saved score, so a resumed game continues its
			// total.
			scoreForward = score;

			int[] resume = gameData.getIntArrData (Key.RESUME_DATA);
			if (resume != null) {
				resumeInfoArr = resume;
			}

			object   ctl = base.readGameData ("control");
			if (ctl != null) {
				control = ctl as string;
				preSaveControl = ctl as string;
			}
			// Derived here, after control may have been replaced by the saved value.
			this.isClockwise = control == "ring";

			object   skin = base.readGameData ("skin");
			if (skin != null) {
				PopHexagon.skin = skin as string;
				PopHexagon.preSaveSkin = skin as string;
			}

			int[] selectedColors = gameData.getIntArrData ("selectedColors");

			if (selectedColors != null) {
				this.selectedColors = selectedColors;
				// Cloned, so the pending settings array is a separate copy.
				this.preSaveColors = (int[])selectedColors.Clone();
			}

			BrickMode.key = "hex_";
				
			float scW = JaltaBexGame.gameWidth;

			// Example: a 320-wide screen gives boardSizeW 300; a 400-wide one gives 380, which is
			// capped to 360.
			boardSizeW = scW - 20f;

			if (boardSizeW > maxBoardSize) {
				boardSizeW = maxBoardSize;
			}
			float whRate = BrickMode.whRate;

			float SPACE = 2;
			// Nine cells across the widest row plus eight 2-unit gaps: for boardSizeW 360, brickW
			// = (360 - 16) / 9 ≈ 38.2.
			brickW = (boardSizeW - SPACE * 8)/9;
			brickH = brickW / whRate;

			// Scale for the dragged piece; for brickW 38.2 it is about 0.215.
			selectBrickScale = brickW / 160 * 0.9f;

			brickSpaceX = brickW + SPACE;
			brickSpaceY = brickSpaceX / BrickMode.spaceRate;

			// Cells are drawn one unit smaller than brickW so that neighbours do not touch.
			hexSize.X = brickW - 1;
			hexSize.Y = hexSize.X / whRate;


			JaltaBexSprite bg = new JaltaBexSprite (PopHexagon.skin + "background");
			base.addUIObject (bg);
			bg.position = new Vector2(scW/2,JaltaBexGame.gameHeight/2);

			JaltaBexSprite bg2 = new JaltaBexSprite (PopHexagon.skin + "bg2");
			base.addUIObject (bg2);

			// bg2 keeps its texture's aspect ratio while it is widened to the board width plus 20.
			float bg2Rate = bg2.width / bg2.height;
			float bg2W = boardSizeW + 20;
			float bg2H = bg2W / bg2Rate;

			bg2.size = new Vector2 (bg2W, bg2H);
			bg2.position = new Vector2 (bg.x, bg.y - 50);

			// The inner board area is bg2 shrunk by 6 in each dimension, with the same centre.
			boardSize = bg2.size;
			boardSize.X -=  6;
			boardSize.Y -= 6;

			boardPos = bg2.position;

			// The board layer must exist before makeMatchInfoArr, which finds it by name.
			createGameBoard (boardSize, boardPos);

			scoreLayer = new UIScoreLayer ();
			base.addUIObject (scoreLayer);
			scoreLayer.initLayer ();

			float modeDoorW = 100;
			float SPACE_MODE_DOOR = 30f;
			float modeBvsR = 128f; 
			float modeScale = modeDoorW / modeBvsR;
			// Slots sit at the screen centre and modeOffsetX to each side: i = 0 is left, 1 is
			// centre and 2 is right.
			float modeOffsetX = (boardSize.X - modeDoorW - SPACE_MODE_DOOR ) / 2;
			// 75 units beyond the board's edge on the positive Y side.
			float modePosY = boardPos.Y + boardSize.Y/2 + 75;

			for (int i = 0; i < 3; i++) {

				float posX = JaltaBexGame.gameWidth / 2 + (i - 1)*modeOffsetX;

				JaltaBexSprite dr = new JaltaBexSprite (PopHexagon.skin + "mode_bg");
				base.addUIObject (dr);
				dr.setScale (modeScale);
				dr.position = new Vector2(posX,modePosY);

				// Creates the mode_i container that makeThreeMode, remakeThreeMode and the touch
				// handlers find by name.
				createModeDoorAndBtn (modeScale, dr.position,i);

			}

			JaltaBexAudioManager.getInstance ().setTouchSound ("s_click_2");
			if (JaltaBexAudioManager.getInstance ().isEnabled) {
				int musicIndex = JaltaBexRandom.getRandomInt(0,musicArr.Length);
				JaltaBexAudioManager.getInstance ().playMusic (musicArr [musicIndex], true);
			}

			// With any saved slot piece, the slots are restored as saved (used slots stay empty)
			// along with the score colour; otherwise three random pieces are dealt.
			if (!hasResumeModeData ()) {
				makeThreeMode(false);
			} else {
				makeThreeMode(true);			
				int colorType = gameData.getIntData ("scoreColorType");
				if (colorType > 0) {
					scoreLayer.scoreColorType = colorType;
					scoreLayer.scoreTxt.fontColor = HexColorManager.getInstance().getColor(colorType);
				}
			}

			// Cells are built after the slots; a filled resumeInfoArr recreates the saved board.
			makeMatchInfoArr ();

			// startGame runs after a 0.25 delay and the reward video check after 5.
			JaltaBexTime.setTimeout (new JaltaBexTimeEventHandler(startGameAfterDelay), 0.25);
			showRewards ();

			base.addEventListener ("touch_began",new JaltaBexEventHandler(onGameTouchEventHander));
			base.addEventListener ("touch_ended", new JaltaBexEventHandler(onGameTouchEventHander));
			base.addEventListener ("touch_move", new JaltaBexEventHandler(onGameTouchEventHander));
			JaltaBexTime.setTimeout (new JaltaBexTimeEventHandler (loadRewardAd), 5);

		}
			
		public void startGameAfterDelay()
		{
			startGame (Mode.curMode);
		}


		public void showRewards()
		{
			showDailyReward ();
			showVideoReward ();
		}

		/// <summary>
		/// Creates the daily reward button and its countdown label once, keyed by the "dailyReward"
		/// name. A repeating timer then decrements rewardTimeCount each tick and refreshes the
		/// label while the count is above 0.
		/// </summary>
		public void showDailyReward()
		{
			String name = "dailyReward";
			JaltaBexButton reward = null;
			if (base.getUIObjectByName (name) == null) {
				Vector2 rewardPos = new Vector2 (JaltaBexGame.gameWidth / 2 - boardSize.X / 2 + 36, boardPos.Y - boardSize.Y / 2 - 30);

				reward = new JaltaBexButton ("icon_hongbao", null, null);

				base.addUIObject (reward);
				reward.position = rewardPos;
				reward.setScale (0.3f);
				reward.addEventListener ("touch_ended", new JaltaBexEventHandler (onGetReward));
				reward.alpha = 0.5f;  
				reward.name = name;

				JaltaBexText txt = new JaltaBexText ("00:00");
				base.addUIObject (txt);
				txt.fontColor = GameColor.getSkinColor ();
				txt.fontSize = 15;
				txt.position = new Vector2 (rewardPos.X, rewardPos.Y + 24);

				updateTimeRewardState (reward);
				// The interval keeps running after the count reaches 0, but does nothing until
				// onGetReward resets the count.
				JaltaBexTime.setInterval (new JaltaBexTimeEventHandler (() => {
					if (rewardTimeCount > 0) {
						rewardTimeCount--;
						txt.text = JaltaBexExtension.toMSString (rewardTimeCount);
						updateTimeRewardState (reward);
					}
				}), 1, -1);

			}
		}

		/// <summary>
		/// Enables the daily reward once the countdown is spent: full alpha plus a rotating
		/// presence on the button. It only ever enables; onGetReward does the disabling.
		/// </summary>
		public void updateTimeRewardState(JaltaBexNode reward)
		{
			if (rewardTimeCount <= 0) {
				reward.alpha = 1f;
				JaltaBexGame.current.presenceNodeAsRotate (reward,0.3f);
				isDailyRewardEnabled = true;
			}
		}

		/// <summary>
		/// Both reward buttons share this handler and are told apart by name. A click does nothing
		/// while the matching enabled flag is false; otherwise the button's look is reset before
		/// the grant.
		/// </summary>
		public void onGetReward(JaltaBexEvent e)
		{
			if (e.type == "touch_ended") {
				JaltaBexNode btnPh = e.target as JaltaBexNode;
				string name = e.target.name;
				if (name == "dailyReward") {
					if (isDailyRewardEnabled) {
						// Restarts the full countdown, and the interval in showDailyReward resumes
						// ticking from here.
						rewardTimeCount = rewardTime;
						btnPh.removeAllActions ();
						btnPh.setScale (0.3f);
						btnPh.rotation = 0f;
						JaltaBexConsole.writeLine ("Get Daily Reward...One");
						isDailyRewardEnabled = false;
						btnPh.alpha = 0.5f;
						showGetRewards (1,btnPh);
					}
				} else if (name == "videoReward") {
					if (isVideoRewardEnabled) {
						btnPh.removeAllActions ();
						btnPh.setScale (0.3f);
						btnPh.rotation = 0f;
						btnPh.alpha = 0.5f;
						// The grant happens later in onVideoRewardCallBack, depending on the state
						// that the ad reports.
						JaltaBexAdManager.getInstance ().showRewardVideoAds (onVideoRewardCallBack);
						isVideoRewardEnabled = false;
					}
				}

			}
		}

		/// <summary>
		/// Finds or creates the video reward button, then sets its look and isVideoRewardEnabled by
		/// whether a reward video reports ready. It runs again when a video closes, so the button
		/// follows the next ad's readiness.
		/// </summary>
		public void showVideoReward()
		{
			String name = "videoReward";
			JaltaBexButton reward = null;
			JaltaBexNode node = base.getUIObjectByName (name);
			if (node == null) {
				Vector2 rewardPos = new Vector2 (JaltaBexGame.gameWidth / 2 + boardSize.X / 2 - 36, boardPos.Y - boardSize.Y / 2 - 30);

				reward = new JaltaBexButton ("icon_hongbao", null, null);

				base.addUIObject (reward);
				reward.position = rewardPos;
				reward.setScale (0.3f);
				reward.addEventListener ("touch_ended", new JaltaBexEventHandler (onGetReward));
				reward.alpha = 0.5f;  
				reward.name = name;
				node = reward;
			}

			if (JaltaBexAdManager.getInstance ().isRewardVideoAdsReady ()) {
				JaltaBexGame.current.presenceNodeAsRotate (node,0.3f);
				node.alpha = 1f;
				isVideoRewardEnabled = true;
			} else {
				node.alpha = 0.5f;
				isVideoRewardEnabled = false;
			}
		}

		/// <summary>
		/// When no video reports ready, it calls showRewardVideoAds with the reward callback;
		/// readiness is logged either way.
		/// </summary>
		public void loadRewardAd()
		{
			bool b = JaltaBexAdManager.getInstance().isRewardVideoAdsReady();
			if (!b) {
				JaltaBexAdManager.getInstance().showRewardVideoAds(onVideoRewardCallBack);
			}
			JaltaBexConsole.writeLine ("load Reward ad:" + b);
		}
			
		/// <summary>
		/// For each of cnt rewards it picks a random product and flies a reward sprite from node to
		/// that item's icon, whose position is converted to scene coordinates. addReward credits
		/// the item on arrival.
		/// </summary>
		public void showGetRewards(int cnt,JaltaBexNode node)
		{
			int count = scoreLayer.itemLayer.productArr.Length;
			for (int i = 0; i < cnt; i++) {
				int num = JaltaBexRandom.getRandomInt (0, count);
				string name = scoreLayer.itemLayer.productArr[num];
				JaltaBexNode item = scoreLayer.itemLayer.getItemByKey (name);
				JaltaBexRewardSprite rf = new JaltaBexRewardSprite (name);
				base.addUIObject (rf);
				Vector2 to = item.parent.localToGlobal (item.position);
				rf.name = name;
				rf.size = new Vector2(32,32);
				rf.show (node.position, to, addReward );
			}
		}

		/// <summary>
		/// Adds one to the persisted count stored under the item's name and refreshes that item's
		/// display.
		/// </summary>
		private void addReward(JaltaBexRewardSprite reward)
		{
			changeGameDataDict (reward.name,1);
			scoreLayer.itemLayer.update (reward.name);
		}
			
		/// <summary>
		/// Rewarded grants one more than getRandomInt(0, 2) items, flown from the video button;
		/// Closed or Received re-runs showVideoReward to refresh the button.
		/// </summary>
		public void onVideoRewardCallBack(JaltaBexRewardVideoEvent e)
		{
			JaltaBexRewardVideoState state = (JaltaBexRewardVideoState) e.data;
			if (state == JaltaBexRewardVideoState.Rewarded) {
				String name = "videoReward";
				JaltaBexNode node = base.getUIObjectByName (name);
				showGetRewards (JaltaBexRandom.getRandomInt(0,2)+1,node);
			} else if (state == JaltaBexRewardVideoState.Closed || state == JaltaBexRewardVideoState.Received) {
				showVideoReward ();
			}
		}

		/// <summary>
		/// Turning sound on also starts a random background track, looped.
		/// </summary>
		public void setSoundPlay(bool b)
		{
			JaltaBexAudioManager.getInstance().setEnabled(b);
			if (b) {
				int musicIndex = JaltaBexRandom.getRandomInt(0,musicArr.Length);
				JaltaBexAudioManager.getInstance().playMusic(musicArr[musicIndex],true);
			}
		}

		/// <summary>
		/// Discards all slot pieces, deals three new ones and runs the game-over check, then ends
		/// item use.
		/// </summary>
		public void refreshBottomBlock()
		{
			remakeThreeMode (true);
			UIItemLayer.isItemUsing = false;
		}

		/// <summary>
		/// Shuffles colours among occupied cells without moving or emptying any. A random
		/// permutation is used two indexes at a time, and each pair swaps types and textures.
		/// Example: 5 occupied cells give 2 swaps, and one cell keeps its colour.
		/// </summary>
		public void refreshTopBlock()
		{
			List<JaltaBexMatchObjectInfo> topArr = new List<JaltaBexMatchObjectInfo> ();
			foreach (JaltaBexMatchObjectInfo info in matchInfoArr) {
				if (info.type > 0) {
					topArr.Add (info);
				}
			}
			if (topArr.Count > 0) {
				const int equalParts = 2;
				int[] rArr = JaltaBexRandom.getRandomArr(topArr.Count);
				int pairCount = rArr.Length / equalParts;
				for (int i = 0; i < pairCount; i++) {
					int num = i * equalParts;
					int numi = rArr [num];
					int numj = rArr [num + 1];

					JaltaBexMatchObjectInfo infoi = topArr [numi];
					JaltaBexMatchObjectInfo infoj = topArr [numj];

					int type = infoi.type;
					infoi.type = infoj.type;
					infoj.type = type;
					// Texture names are rebuilt from the swapped types so that the sprites match
					// the new colours.
					string resNamei = BrickMode.key+(selectedColors [infoi.type - 1]);
					string resNamej = BrickMode.key+(selectedColors [infoj.type - 1]);

					(infoi.data as JaltaBexSprite).texture = base.getResource (resNamei);
					(infoj.data as JaltaBexSprite).texture = base.getResource (resNamej);

				}
			}
			UIItemLayer.isItemUsing = false;
		}

		public void refreshAllBlock()
		{
			refreshTopBlock ();
			refreshBottomBlock ();
		}

		public void showUIRefreshModeSelector()
		{
			UIRefreshModeSelector rms = new UIRefreshModeSelector ();
			base.addUIObject (rms);
			rms.initLayer ();
		}

		/// <summary>
		/// Pencil result: recolours the highlighted cell if the highlight is showing, then hides
		/// the highlight.
		/// </summary>
		public void setSelectColor(int color)
		{
			if (brickSelectedImg != null && brickSelectedImg.isVisible) {
				brickSelectedImg.setColor (color);
			}
			deselectBrick ();
		}

		/// <summary>
		/// Starts an item. The shared highlight sprite is created once and tagged with the item
		/// name. Refresh opens a chooser; hammer and pencil first highlight the first occupied cell
		/// in board order.
		/// </summary>
		public void useItem(string name)
		{
			if (brickSelectedImg == null) {
				brickSelectedImg = new UIBrickSelected ("hex_selected_img");
			}
			brickSelectedImg.itemType = name;

			if (name == Key.REFRESH) {
				showUIRefreshModeSelector ();
			} else if (name == Key.HAMMER) {
				if (hammerMc == null) {
					// Frame names run from hammer_0001 to hammer_0005.
					string[] hammerArr = new string[5]; 
					for (int i = 1; i <= 5; i++) {
						hammerArr [i - 1] = "hammer_000" + i;
					}
					hammerMc = new JaltaBexMovieClip(hammerArr,"default");
					hammerMc.setFrameRate (24);
					base.addUIObject (hammerMc);
					hammerMc.stop ();
					hammerMc.setScale (0.35f);
					hammerMc.position = new Vector2 (JaltaBexGame.gameWidth / 2, 60);
					hammerMc.addEventListener ("animation_complete", new JaltaBexEventHandler (onHammerMcCallback));
				}
				// The hammer plays only when the same cell is selected a second time;
				// selectBrickByInfo handles that case.
				selectBrickByInfo (getDefaultBrickInfo ());
				brickSelectedImg.itemType = name;
			} else if (name == Key.PENCEIL) {
				selectBrickByInfo (getDefaultBrickInfo ());
				UIBrickTypeSelect typeSel = new UIBrickTypeSelect ();
				typeSel.initLayer ();
				base.addUIObject (typeSel);
				typeSel.position = new Vector2 (JaltaBexGame.gameWidth / 2, 120);

			}
		}

		/// <summary>
		/// Hammer animation finished: the highlighted cell gets the burst effect and goes back to
		/// the empty texture and type 0. The highlight and the hammer are then removed, and item
		/// use ends.
		/// </summary>
		public void onHammerMcCallback(JaltaBexEvent e)
		{
			if (brickSelectedImg != null && brickSelectedImg.info != null) {
				string resName = skin + "hex_fg";
				showEffect (brickSelectedImg.brick, brickSelectedImg.info);
				brickSelectedImg.brick.texture = base.getResource (resName);
				brickSelectedImg.brick.isVisible = false;
				brickSelectedImg.info.type = 0;
			}
			deselectBrick ();
			if (hammerMc != null) {
				hammerMc.removeFromParent (true);
				hammerMc = null;
			}
			UIItemLayer.isItemUsing = false;
		}

		/// <summary>
		/// Hit-tests occupied cells only and returns the first whose sprite reports the touch, or
		/// null.
		/// </summary>
		private JaltaBexMatchObjectInfo getBrickInfo(Vector2 pos)
		{
			foreach (JaltaBexMatchObjectInfo info in matchInfoArr){
				if (info.type > 0){
					JaltaBexSprite sp = info.data as JaltaBexSprite;
					if (sp.checkOnTouch (pos)) {
						return info;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// First occupied cell in row order, or null on an empty board; hammer and pencil start
		/// from it.
		/// </summary>
		public JaltaBexMatchObjectInfo getDefaultBrickInfo()
		{
			for (int i = 0; i < matchInfoArr.Count; i++) {
				JaltaBexMatchObjectInfo info = matchInfoArr [i];
				if (info.type > 0) {
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// Moves the highlight over an occupied cell and pulses it between 1.2 and 1 times a scale
		/// of brickW / 100. If the cell is already highlighted and the hammer is active, the hammer
		/// is placed at an offset of (+40, -60) and played. Null or empty cells return false and
		/// change nothing.
		/// </summary>
		public bool selectBrickByInfo(JaltaBexMatchObjectInfo info)
		{
			if (info != null && info.type > 0) {
				JaltaBexSprite sp = info.data as JaltaBexSprite;
				Vector2 pos = sp.parent.localToGlobal (sp.position);
				brickSelectedImg.position = pos;
				if (brickSelectedImg.info != info) {
					brickSelectedImg.setBrickInfo (info);
				} else {
					brickSelectedImg.setBrickInfo (info);
					if (brickSelectedImg.itemType == Key.HAMMER && hammerMc != null) {
						hammerMc.position = new Vector2 (brickSelectedImg.x + 40, brickSelectedImg.y-60);
						hammerMc.gotoAndPlay ("default",false);
					}
				}

				brickSelectedImg.isVisible = true;

				float scale = brickW / 100;

				if (brickSelectedImg.parent == null) {
					base.addUIObject (brickSelectedImg);
				}
				brickSelectedImg.setScale (scale);
				// The pulse is added only once, so repeated selections do not stack actions.
				if (!brickSelectedImg.hasActions ()) {
					JaltaBexAction ac1 = JaltaBexAction.scale (scale * 1.2f, 0.1f);
					JaltaBexAction ac2 = JaltaBexAction.scale (scale, 0.1f);
					JaltaBexAction ac3 = JaltaBexAction.sequence (ac1, ac2);
					brickSelectedImg.runAction (JaltaBexAction.repeatForever (ac3));
				}
				return true;
			}
			return false;
		}


		/// <summary>
		/// Does nothing before the highlight exists.
		/// </summary>
		public void deselectBrick()
		{
			if (brickSelectedImg != null) {
				brickSelectedImg.removeBrickInfo ();
				brickSelectedImg.isVisible = false;
				brickSelectedImg.removeAllActions ();
			}
		}

		/// <summary>
		/// Only one game-over panel can exist, so a second call returns early. The panel is a
		/// square 9 units wider than the board, and showing it also shows an interstitial and runs
		/// loadRewardAd.
		/// </summary>
		public void showUIGameOver(UIType uiType)
		{
			if (base.getUIObjectByName ("UIGameOver") != null) {
				return;
			}

			string  bg_name = skin + "bg3";
			float w = boardSize.X + 9; 
			UIGameOver go = new UIGameOver (bg_name, new Vector2(w,w));
			base.addUIObject (go);
			go.position = JaltaBexGame.centerPos;
			go.name = "UIGameOver";
			go.initLayer (new Vector2(w,w),uiType);

			go.showLayer ();

			JaltaBexConsole.writeLine ("showUIGameOver:"+uiType);

			JaltaBexAdManager.getInstance ().showInterstitial ();
			loadRewardAd ();
			base.showMaskLayer (1f);
		}

		public void hideUIGameOver(bool isFirstRun)
		{
			UIGameOver go = base.getUIObjectByName ("UIGameOver") as UIGameOver;
			if (go != null) {
				go.hideLayer ();
			}
		}



		/// <summary>
		/// Board container named "boardLayer" at the board centre; every cell sprite is added to
		/// it, so cell coordinates are relative to boardPos.
		/// </summary>
		private void createGameBoard(Vector2 size,Vector2 pos)
		{
			JaltaBexUILayer uiLayer = new JaltaBexUILayer ();
			uiLayer.isTouchEnabled = false;
			base.addUIObject (uiLayer);
			uiLayer.position = pos;
			uiLayer.name = "boardLayer";

			Vector2 bgSize = new Vector2 (size.X - 1, size.Y - 1);
			JaltaBexSprite bg = new JaltaBexSprite (skin + "bg3");
			uiLayer.addChild (bg);
			bg.size = bgSize;

		}

		/// <summary>
		/// Builds the 61 cells row by row, with 5, 6, 7, 8, 9, 8, 7, 6 and 5 cells. Each row is
		/// centred on x = 0, and row i sits at y = -(i - 4) * spaceY, which puts row 4 on the
		/// centre line. Each cell gets a background sprite and a data sprite; the data sprite is
		/// hidden while the cell is empty and shows the colour texture otherwise.
		/// </summary>
		void makeMatchInfoArr()
		{
			float posX_MiddleLine = 0;

			float offsetPreLineY = 0f;
			float lVx = 0;
			float preLinePosY = 0;

			float spaceX = brickSpaceX;
			float spaceY = brickSpaceY;

			JaltaBexContainer uiLayer = base.getUIObjectByName ("boardLayer") as JaltaBexContainer;

			for (int i = 0; i < 9; i++) {
				int lineCount = 5;

				if (i == 1 || i == 7) {
					lineCount = 6;
				} else if (i == 2 || i == 6) {
					lineCount = 7;
				} else if (i == 3 || i == 5) {
					lineCount = 8;
				} else if (i == 4) {
					lineCount = 9;
				}

				// Example: a 9-cell row starts at -4 * spaceX, and a 5-cell row at -2 * spaceX.
				lVx = posX_MiddleLine - (lineCount - 1) * spaceX / 2;
				offsetPreLineY = (i - 4) * spaceY;

				for (int j = 0; j < lineCount; j++) {
					JaltaBexMatchObjectInfo info = new JaltaBexMatchObjectInfo ();
					float posX = lVx + j * spaceX;
					float posY = preLinePosY - offsetPreLineY;

					JaltaBexSprite ph = new JaltaBexSprite (skin + "hex_bg");
					ph.x = posX;
					ph.y = posY;
					ph.size = hexSize;
					uiLayer.addChild (ph);

					string resName = skin + "hex_fg";
					if (resumeInfoArr.Length != 0) {
						// matchInfoArr.Count is this cell's flat index, so resumeInfoArr is read
						// in the order saveGameData wrote it.
						int num = resumeInfoArr [matchInfoArr.Count];
						if (num > 0) {
							info.type = num;
							resName = BrickMode.key+(selectedColors [num - 1]);
						}
					}

					JaltaBexSprite data = new JaltaBexSprite (resName);
					data.x = posX;
					data.y = posY;
					data.size = new Vector2(hexSize.X - 4,hexSize.Y - 4);
					// Empty cells keep the foreground texture but stay hidden; checkPutAbled shows
					// them as the placement preview.
					if (resName.Contains ("hex_fg")) {
						data.isVisible = false;
					} else {
						data.isVisible = true;
					}

					uiLayer.addChild (data);


					info.data = data;

					// ix is the position within the row and iy the row; getMatchInfo turns the
					// pair back into the flat index.
					info.ix = j;
					info.iy = i;
					info.posX = posX;
					info.posY = posY;

					matchInfoArr.Add (info);

				}
			}
		}

		/// <summary>
		/// Returns the shape of the piece still in slot index, or null once that slot has been
		/// used; saveGameData stores this per slot.
		/// </summary>
		public int[] getCurHexModeData(int index)
		{
			string name1 = "mode_" + index;
			JaltaBexContainer door = base.getUIObjectByName (name1) as JaltaBexContainer;
			string name2 = "hex_"+index;
			BrickMode def = door.getChildByName (name2) as BrickMode;
			if (def != null && def.modeArr != null) {
				return def.modeArr;
			} 
			return null;
		}

		public void setModeDoorAlpha(float alpha)
		{
		}

		/// <summary>
		/// Animates the door children of each slot container, and requires each mode_i container to
		/// hold children named modeLayer, leftDoor and rightDoor. With isFirstRun it also animates
		/// the layer's alpha and scale.
		/// </summary>
		public void showModeDoor(bool bShow,bool isFirstRun = false)
		{
			for (int i = 0; i <= 2; i++) {
				string name = "mode_" + i;
				JaltaBexContainer door = base.getUIObjectByName (name) as JaltaBexContainer;
				JaltaBexNode layer = door.getChildByName ("modeLayer");
				JaltaBexNode leftDoor = door.getChildByName ("leftDoor");
				JaltaBexNode rightDoor = door.getChildByName ("rightDoor");
				leftDoor.isVisible = true;
				rightDoor.isVisible = true;
				if (bShow) {
					if (isFirstRun) {
						layer.alpha = 1;
						layer.setScale (1);

						JaltaBexAction ac1 = JaltaBexAction.fadeAlpha (0.5f, 0.75f);
						JaltaBexAction ac2 = JaltaBexAction.scale (0.5f, 0.75f);
						JaltaBexAction group = JaltaBexAction.group (ac1, ac2);
						layer.runAction (group);
					}
					leftDoor.x = -72;
					rightDoor.x = 72;
					JaltaBexAction ac3 = JaltaBexAction.moveX (0.5f, 1);
					JaltaBexAction ac4 = JaltaBexAction.moveX (-0.5f, 1);
					leftDoor.runAction (ac3);
					rightDoor.runAction (ac4);
				} else {
					if (isFirstRun) {
						layer.alpha = 0.5f;
						layer.setScale (0.5f);
						JaltaBexAction ac1 = JaltaBexAction.fadeAlpha (1, 0.75f);
						JaltaBexAction ac2 = JaltaBexAction.scale (1, 0.75f);
						JaltaBexAction group = JaltaBexAction.group (ac1, ac2);
						layer.runAction (group);
					}
					leftDoor.x = 0;
					rightDoor.x = 0;
					JaltaBexAction ac3 = JaltaBexAction.moveX (-72, 1);
					JaltaBexAction ac4 = JaltaBexAction.moveX (72, 1);
					leftDoor.runAction (ac3);
					rightDoor.runAction (ac4);
				}
			}
		}




		/// <summary>
		/// Builds slot index: a named container, a button whose name ends in the slot digit that
		/// showModeBrick parses, and a small BrickMode built from BrickData.all. That BrickMode is
		/// not named hex_i, so lookups by that name never find it.
		/// </summary>
		private void createModeDoorAndBtn(float scale,Vector2 pos,int index)
		{
			JaltaBexUILayer uiLayer = new JaltaBexUILayer ();
			uiLayer.isTouchEnabled = true;
			base.addUIObject (uiLayer);
			uiLayer.name = "mode_" + index;
			uiLayer.position = pos;
			
			JaltaBexButton btn = new JaltaBexButton (skin + "btn_mode_1", null, skin + "btn_mode_2");
			btn.setScale (scale);
			uiLayer.addChild (btn);
			btn.name = "button_" + index;
			btn.addEventListener ("touch_began", new JaltaBexEventHandler (showModeBrick));
			btn.addEventListener ("touch_cancel", new JaltaBexEventHandler (showModeBrick));
			btn.addEventListener ("touch_ended", new JaltaBexEventHandler (showModeBrick));

			BrickMode modeDef = new BrickMode ();
			uiLayer.addChild (modeDef);
			modeDef.initMode(BrickData.all,true);
			modeDef.setScale (0.15f);
			modeDef.isTouchEnabled = false;
		}

		/// <summary>
		/// Deals a piece into each slot as a BrickMode named hex_i, after resetting BrickData. When
		/// resuming, a slot whose saved data is null or empty stays empty.
		/// </summary>
		public void makeThreeMode(bool isResume = false)
		{
			BrickData.getInstance ().resetBrick ();

			for (int i = 0; i < 3; i++) {
				string containerName = "mode_" + i;
				JaltaBexContainer container = base.getUIObjectByName (containerName) as JaltaBexContainer;

				int[] arr;
				if (isResume) {
					arr = getResumeModeData (i);
				} else {
					arr = BrickData.getInstance ().getRandomBrick ();
				}

				if (arr != null && arr.Length > 0) {
					BrickMode modeBrick = new BrickMode ();
					container.addChild (modeBrick);
					modeBrick.initMode (arr);
					modeBrick.setScale (0.15f);

					modeBrick.name = "hex_" + i;
				}
			}
		}
			
		/// <summary>
		/// Scores one completed line: the k-th cell (counting from 1) earns k * 10, and the line
		/// total is their sum. If every cell has the same type, the scores and the total are
		/// doubled and the returned Y is 1. totalScore accumulates across lines, so a cell shared
		/// by two lines scores for both. Example: a 5-cell line totals 10+20+30+40+50 = 150, or 300
		/// when it is all one colour.
		/// </summary>
		Vector2 addPopList(List<JaltaBexMatchObjectInfo> infoArr)
		{
			int cnt = 0;
			int oneType = infoArr[0].type;
			Vector2 top = new Vector2(0,0);
			for (int i = 0; i < infoArr.Count; i++) {
				JaltaBexMatchObjectInfo info = infoArr[i];
				if (info.type == oneType)
				{
					cnt++;
				}
				top.X += (i+1)*10;
				info.score = (i+1)*10;
			}

			popList.Add (infoArr);
			// Remembers the queue size after the latest add; removePopList uses it to step through
			// the notes.
			popListCnt = popList.Count;
			if (cnt == infoArr.Count) {
				top.Y = 1;
				top.X *= 2;

				for (int i = 0; i < infoArr.Count; i++) {
					JaltaBexMatchObjectInfo info = infoArr[i];
					info.score *= 2;
					info.totalScore += info.score;
				}

			} else {
				for (int i = 0; i < infoArr.Count; i++) {
					JaltaBexMatchObjectInfo info = infoArr[i];
					info.totalScore += info.score;
				}
			}

			return top;
		}
			
		int popListCnt = 0;

		public int updateCheckCount = 0;
		int frameCount = 0;

		/// <summary>
		/// Finds every full line after a placement: the rows (lineType 0) and the two diagonal
		/// directions (lineType 1 and 2), each with 9 lines of 5 to 9 cells. Full lines are queued
		/// in popList, and their points add up in additionScore. With no full line, the placement
		/// itself scores count * 10 as a flying label.
		/// </summary>
		public void checkBrickPop(int count,Vector2 pos,int type)
		{
			// Restarts the flash-and-clear timing that updateAction drives.
			frameCount = 0;
			int popCnt = 0;
			int popTopCnt = 0;
			int additionScore = 0;
			for (int lineType = 0; lineType < 3; lineType++) {

				for (int lineIndex = 0; lineIndex < 9; lineIndex++) {
					int lineCount = 5;
					if (lineIndex == 1 || lineIndex == 7) {
						lineCount = 6;
					} else if (lineIndex == 2 || lineIndex == 6) {
						lineCount = 7;
					} else if (lineIndex == 3 || lineIndex == 5) {
						lineCount = 8;
					} else if (lineIndex == 4) {
						lineCount = 9;
					}

					int posIx = 0;
					int posIy = 0;
					int cnt;
					List<JaltaBexMatchObjectInfo> infoArr = new List<JaltaBexMatchObjectInfo> ();

					for (cnt = 0; cnt < lineCount; cnt ++) {
						if (lineType == 0) {
							posIx = cnt;
							posIy = lineIndex;
						} else if (lineType == 1) {
							if (lineIndex > 4) {
								posIy = cnt + lineIndex - 4;
							} else {
								posIy = cnt;
							}
							if (posIy > 4) {
								posIx = lineIndex - (posIy - 4);
							} else {
								posIx = lineIndex;
							}
						} else {
							if (lineIndex > 4) {
								posIy = cnt;
							} else {
								posIy = 4 - lineIndex + cnt;
							}
							if (posIy >= 4) {
								posIx = lineIndex;
							} else {
								posIx = lineIndex - (4 - posIy);
							}
						}

						JaltaBexMatchObjectInfo info = getMatchInfo (posIx, posIy);

						// Out-of-range coordinates give null, so they also make the line not full.
						if (info != null && info.type > 0) {
							infoArr.Add (info);
						}
					}

					// After the loop cnt equals lineCount, so this holds only when every cell of
					// the line is occupied.
					if (infoArr.Count == cnt) {
						popCnt ++;
						Vector2 pf = addPopList (infoArr);
						additionScore += (int)pf.X;
						if (pf.Y > 0) {
							popTopCnt++;
						}
					}

				}
			}

			JaltaBexConsole.writeLine ("checkBrickPop:",popCnt,popTopCnt,count,type);
			if (additionScore > 0) {
				scoreForward += additionScore;
				if (popList.Count > 0) {
					JaltaBexAudioManager.getInstance ().playSound ("bonus", "wav");
				}
				// Placement points are not added when lines complete; additionScore replaces them.
				showSPEffect (additionScore);
			} else {
				scoreForward += count * 10;
				showScoreTxt (count * 10 ,pos,type);
				JaltaBexAudioManager.getInstance ().playSound ("s_put_2", "wav");
			}


			// bestScore follows scoreForward at once; saveGameData and gameOver persist it.
			if (scoreForward > bestScore) {
				bestScore = scoreForward;
			}

			JaltaBexConsole.writeLine ("score:"+scoreForward+ " StartTime:" + startTime + " GameTime:" + gameTime);
			// The first time scoreForward reaches 10000 during a tracked run, the total time
			// (saved gameTime plus the current span) becomes bestGameTime if it is faster or none
			// exists yet; setting startTime to 0 stops further checks.
			if (scoreForward >= 10000 && startTime != 0) {
				double endTime = JaltaBexGame.curGameTime - startTime + this.gameTime;
				if (bestGameTime != 0) {
					if (endTime < bestGameTime) {
						bestGameTime = endTime;
						JaltaBexConsole.writeLine ("break time record:"+endTime+" s gameTime:"+gameTime);
					}
				} else {
					bestGameTime = endTime;
				}
				startTime = 0;
			}
		}

		/// <summary>
		/// Returns true when the piece fits nowhere in any of six orientations. Each orientation is
		/// tried against all 61 anchor cells, and the search stops at the first fit, so there are
		/// at most 366 tests. Each orientation after the first applies rotateBrick with false to
		/// the previous one.
		/// </summary>
		bool checkMatchOver (BrickMode mode)
		{
			int caculateCnt = 0;
			int[] modeArr = null;
			for (int r = 0; r < 6 ;r++) {
				if (r == 0) {
					modeArr = mode.modeArr;
				} else {
					modeArr = BrickData.getInstance ().rotateBrick (modeArr,false);
				}
				for (int lineIndex = 0; lineIndex < 9; lineIndex++) {
					int lineCount = 5;
					if (lineIndex == 1 || lineIndex == 7) {
						lineCount = 6;
					} else if (lineIndex == 2 || lineIndex == 6) {
						lineCount = 7;
					} else if (lineIndex == 3 || lineIndex == 5) {
						lineCount = 8;
					} else if (lineIndex == 4) {
						lineCount = 9;
					}
					for (int cnt = 0; cnt < lineCount; cnt ++) {
						caculateCnt++;
						if (checkPutAbledAt (modeArr, cnt,lineIndex)) {
							JaltaBexConsole.writeLine ("caculateCnt:",caculateCnt);
							return false;
						}
					}
				}
			}
			JaltaBexConsole.writeLine ("caculateCnt:"+caculateCnt);
			return true;
		}

		/// <summary>
		/// Ends a turn. With bRefresh it removes all slot pieces; if no slot then holds a piece,
		/// three new ones are dealt. The game ends only when every remaining piece fails
		/// checkMatchOver, and the loop stops at the first piece that fits.
		/// </summary>
		public void remakeThreeMode(bool bRefresh = false)
		{
			int hexModeCnt = 0;
			bool bOver = true;
			for (int i = 0; i < 3; i++) {
				string cName = "mode_" + i;
				JaltaBexContainer container = base.getUIObjectByName (cName) as JaltaBexContainer;
				string name = "hex_" + i;
				JaltaBexNode node = container.getChildByName (name);
				if (node != null) {
					if (bRefresh) {
						node.removeFromParent (true);
					} else {
						hexModeCnt++;
					}
				}
			}

			if (hexModeCnt == 0) {
				makeThreeMode (false);
			}

			for (int i = 0; i < 3; i++) {
				string containerName = "mode_" + i;
				JaltaBexContainer container = base.getUIObjectByName(containerName) as JaltaBexContainer;
				string modeName = "hex_"+i;
				JaltaBexNode node = container.getChildByName(modeName);
				if (node != null) {
					BrickMode mode = node as BrickMode;
					bOver = checkMatchOver(mode);
					if (bOver == false) {
						break;
					}
				}

			}
				
			JaltaBexConsole.writeLine("gameOver:",bOver);
			if (bOver) {
				isReadyGameOver = true;
				gameOver ();
			}
		}

		/// <summary>
		/// Replaces the slot piece's shape with its rotation; a null result leaves the piece
		/// unchanged.
		/// </summary>
		void rotModeBrick(int index, bool isClockwise = true)
		{
			string name = "mode_"+index;
			JaltaBexContainer container = base.getUIObjectByName(name) as JaltaBexContainer;
			string modeName = "hex_"+index;
			JaltaBexNode node = container.getChildByName(modeName);
			if (node != null) {
				BrickMode mode = node as BrickMode;
				int[] arr = BrickData.getInstance ().rotateBrick (mode.modeArr,isClockwise);
				if (arr != null) {
					mode.initMode(arr);
				}
			}
		}

		/// <summary>
		/// Slot button handler. Touches are ignored while the game is paused or over, while an item
		/// is in use, and while lines are clearing. touch_began reads the slot from the digit after
		/// "button_". touch_ended rotates the piece only if the finger moved less than 10 units
		/// from the recorded touch start, and both ended and cancel clear the slot.
		/// </summary>
		void showModeBrick(JaltaBexEvent e)
		{
			if (isGameOver || isGamePause ||isReadyGameOver) {
				return;
			}

			if (UIItemLayer.isItemUsing) {
				return;
			}

			if (popList.Count > 0) {
				return;
			}

			string type = e.type;
			if (type == "touch_began") {
				clickBrickIndex = int.Parse (e.target.name.Substring (7));
			} else {
				if (clickBrickIndex >= 0) {
					if (type == "touch_ended") {
						float disX = curPos.X - startPos.X;
						float disY = curPos.Y - startPos.Y;
						if (Math.Sqrt (disX * disX + disY * disY) < 10) {
							rotModeBrick (clickBrickIndex,isClockwise);
						}
					}
					clickBrickIndex = -1;
				}
			}
		}

		/// <summary>
		/// Starts a drag: the floating BrickMode is created once, placed at a -125 Y offset from
		/// the finger, and popped from 0.75 to 1.25 to 1 times selectBrickScale. It then copies the
		/// slot's shape, and the slot piece is dimmed.
		/// </summary>
		public void createShowBrick(int index, Vector2 pos)
		{
			string name = "mode_"+index;
			JaltaBexContainer container = base.getUIObjectByName(name) as JaltaBexContainer;
			string modeName = "hex_"+index;
			JaltaBexNode node = container.getChildByName(modeName);
			if (node != null) {

				if (curSelectBrick == null) {
					BrickMode bd = new BrickMode ();
					base.addUIObject (bd);
					bd.setScale (0.23f);
					bd.name = "curSelectMode";
					curSelectBrick = bd;
				}

				curSelectBrick.x = pos.X;
				curSelectBrick.y = pos.Y -125;
				curSelectBrick.setScale (selectBrickScale * 0.75f);
				JaltaBexAction action1 = JaltaBexAction.scale (selectBrickScale * 1.25f, 0.1);
				JaltaBexAction action2 = JaltaBexAction.scale (selectBrickScale, 0.1);
				JaltaBexAction action = JaltaBexAction.sequence (action1, action2);
				curSelectBrick.runAction (action);

				BrickMode mode = node as BrickMode;
				curSelectBrick.initMode(mode.modeArr,false);
				this.curSelectMode = mode;
				this.curSelectMode.alpha = globalAlpha;
			}
		}

		/// <summary>
		/// Maps a cell's (ix, iy) to its flat matchInfoArr index through each row's start offset.
		/// Example: (3, 4) gives 26 + 3 = 29. Rows outside 0–8, and ix outside the row length, give
		/// null.
		/// </summary>
		JaltaBexMatchObjectInfo getMatchInfo(int ix,int iy)
		{
			int indexOffset = 0;
			int indexCount = 5;
			if (iy == 1) {
				indexOffset = 5;
				indexCount = 6;;
			} else if (iy == 2) {
				indexOffset = 11;
				indexCount = 7;
			} else if (iy == 3) {
				indexOffset = 18;
				indexCount = 8;;
			} else if (iy == 4) {
				indexOffset = 26;
				indexCount = 9;
			} else if (iy == 5) {
				indexOffset = 35;
				indexCount = 8;
			} else if (iy == 6) {
				indexOffset = 43;
				indexCount = 7;
			} else if (iy == 7) {
				indexOffset = 50;
				indexCount = 6;
			} else if (iy == 8) {
				indexOffset = 56;
				indexCount = 5;
			}

			if (iy >= 0 && iy < 9 && ix >= 0 && ix < indexCount) {
				int index = ix + indexOffset;
				if (index >= 0 && index < matchInfoArr.Count) {
					return matchInfoArr [index];
				}
			}
			return null;
			
		}

		/// <summary>
		/// Returns the cell only when it exists and is empty; this is the test for whether a piece
		/// cell can go there.
		/// </summary>
		JaltaBexMatchObjectInfo checkMatchInfoEmpty(int ix,int iy)
		{
			JaltaBexMatchObjectInfo info = getMatchInfo (ix, iy);
			if (info != null) {
				if (info.type == 0) {
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// Tests whether the shape fits with its centre at (ix, iy), without touching the preview
		/// list. Entries 0–1 map to the row before, entries 2–4 to this row at ix-1..ix+1, and
		/// entries 5 and up to the row after. Rows grow up to row 4 and shrink after it, so the
		/// neighbour columns shift. Above row iy ≤ 4 and below row iy ≥ 4 they are ix-1 and ix;
		/// otherwise they are ix and ix+1. Every non-zero entry must land on an empty cell.
		/// </summary>
		public bool checkPutAbledAt(int[] arr, int ix,int iy)
		{
			int cnt = arr.Length;
			int caculateCnt = 0;
			int caculateAbledCnt = 0;
			if (ix >= 0 && iy >= 0) {
				for (int i = 0; i < cnt; i++){
					if (arr [i] > 0) {
						caculateCnt++;
						JaltaBexMatchObjectInfo info = null;
						if (i < 2) {
							if (iy > 4) {
								info = checkMatchInfoEmpty (ix + i, iy - 1);
							} else {
								info = checkMatchInfoEmpty (ix + i - 1, iy - 1);
							}
						} else if (i >= 2 && i < 5) {	
							// Example at (2, 4): entries 2, 3 and 4 check (1,4), (2,4) and (3,4);
							// entries 0–1 check (1,3) and (2,3); entries 5–6 check (1,5) and
							// (2,5).
							info = checkMatchInfoEmpty (ix + i - 3, iy);
						} else if (i >= 5) {
							if (iy >= 4) {
								info = checkMatchInfoEmpty (ix + i - 6, iy + 1);
							} else {
								info = checkMatchInfoEmpty (ix + i - 5, iy + 1);
							}
						}

						if (info != null) {
							caculateAbledCnt++;
						}
					}
				}
			}
			// A shape with no non-zero entry never fits.
			if (caculateCnt > 0 && caculateAbledCnt > 0 && caculateCnt == caculateAbledCnt) {
				return true;
			}
			return false;
		}
			

		/// <summary>
		/// Drop handler. A fitting drop copies each non-zero shape entry into the preview cells in
		/// order, removes the used slot piece and scores. If no line completed, the turn ends at
		/// once; otherwise removePopList ends it after clearing. A failed drop restores the slot
		/// piece's alpha, and the floating copy is removed in both cases.
		/// </summary>
		public void putBrickToBorad()
		{
			if (curSelectBrick != null) {
				JaltaBexConsole.writeLine ("put brick to board");

				if (checkPutAbled () == true) {
					int ixCnt = 0;
					int score = 0;
					int curType = 1;
					for (int i = 0; i < curSelectBrick.modeArr.Length; i++) {
						int type = curSelectBrick.modeArr [i];
						// checkPutAbled filled modeShowArr in the same entry order, so the
						// ixCnt-th non-zero entry lands on the ixCnt-th preview cell.
						if (type > 0 && ixCnt < modeShowArr.Count) {
							JaltaBexMatchObjectInfo info = modeShowArr [ixCnt];
							info.type = type;
							curType = info.type;
							(info.data as JaltaBexSprite).texture = base.getResource (BrickMode.key+selectedColors[type - 1]);
							ixCnt++;
							// Counts the cells placed, which score count * 10 when no line
							// completes.
							score++;
						}
					}
					modeShowArr.RemoveRange (0, modeShowArr.Count);

					if (curSelectMode != null) {
						curSelectMode.removeFromParent (true);
						curSelectMode = null;
					}

					// Any placement score label starts from the floating copy's position.
					checkBrickPop (score, curSelectBrick.position,curType);
					if (popList.Count == 0) {
						remakeThreeMode(false);
					}
				} else {
					if (curSelectMode != null) {
						curSelectMode.alpha = 1;
					}
				}

				curSelectBrick.removeFromParent (true);
				curSelectBrick = null;
				clickBrickIndex = -1;
			}
		}

		/// <summary>
		/// Recomputes the preview. It hides the old preview cells, then picks the first cell whose
		/// centre is within 21 units of the floating copy, with both relative to boardPos. It then
		/// collects the empty cells the shape would cover. They are shown only when every non-zero
		/// entry fits; otherwise they stay hidden but remain in modeShowArr until the next call.
		/// </summary>
		public bool checkPutAbled()
		{
			if (modeShowArr.Count > 0) {
				foreach (JaltaBexMatchObjectInfo info in modeShowArr) {
					(info.data as JaltaBexSprite).isVisible = false;
				}
				modeShowArr.RemoveRange(0, modeShowArr.Count);
			}

			int[] modeArr = curSelectBrick.modeArr;
			int modeCnt = modeArr.Length;
			int iy = -1;
			int ix = -1;

			float posX = curSelectBrick.position.X - boardPos.X;
			float posY = curSelectBrick.position.Y - boardPos.Y;

			for (int i = 0; i < matchInfoArr.Count; i++) {
				JaltaBexMatchObjectInfo info = matchInfoArr [i];

				float disX = info.posX - posX;
				float disY = info.posY - posY;

				if (Math.Sqrt(disX * disX + disY * disY) < 21) {
					ix = info.ix;
					iy = info.iy;;
					break;
				}
			}

			int caculateCnt = 0;
			int caculateAbledCnt = 0;
			if (ix >= 0 && iy >= 0) {
				for (int i = 0; i < modeCnt; i++){
					if (modeArr [i] > 0) {
						caculateCnt++;
						JaltaBexMatchObjectInfo info = null;
						if (i < 2) {
							if (iy > 4) {
								info = checkMatchInfoEmpty (ix + i, iy - 1);
							} else {
								info = checkMatchInfoEmpty (ix + i - 1, iy - 1);
							}
						} else if (i >= 2 && i < 5) {	
							info = checkMatchInfoEmpty (ix + i - 3, iy);
						} else if (i >= 5) {
							if (iy >= 4) {
								info = checkMatchInfoEmpty (ix + i - 6, iy + 1);
							} else {
								info = checkMatchInfoEmpty (ix + i - 5, iy + 1);
							}
						}

						if (info != null) {
							caculateAbledCnt++;
							modeShowArr.Add(info);
						}
					}
				}
			}

			JaltaBexConsole.writeLine ("checkPutAbled:", caculateCnt,caculateAbledCnt,ix,iy);
			if (caculateCnt > 0 && caculateAbledCnt > 0 && caculateCnt == caculateAbledCnt) {
				foreach (JaltaBexMatchObjectInfo info in  modeShowArr) {
					(info.data as JaltaBexSprite).isVisible = true;
				}
				return true;
			} 
			return false;
		}

		public int getGameDataByKey(string key)
		{
			return JaltaBexGameData.current.getIntData (key);
		}

		/// <summary>
		/// Read-modify-write of a persisted integer; an offset of 1 adds one item.
		/// </summary>
		public void changeGameDataDict(String key,int offset)
		{
			JaltaBexGameData gameData = JaltaBexGameData.current;
			int val = gameData.getIntData(key) ;
			val += offset;
			gameData.setGameData (key, val);
		}

		/// <summary>
		/// Begins a run in the given mode. The 10000-point timer tracks only if that score is not
		/// already reached, and the mode clock restarts. The time label shows -1 for Classic, 0 for
		/// Challenge or the full limit for Timing, and all end flags are cleared.
		/// </summary>
		public void startGame (int mode)
		{
			clickBrickIndex = -1;
			if (scoreForward >= 10000) {
				startTime = 0;
			} else {
				startTime = JaltaBexGame.curGameTime;
			}

			Mode.curMode = mode;
			Mode.timeRecord = JaltaBexGame.curGameTime;
			if (mode == Mode.Classic) {
				scoreLayer.updateTimeTxt (-1);
			} else if (mode == Mode.Challenge) {
				scoreLayer.updateTimeTxt (0);
			} else if (mode == Mode.Timing) {
				scoreLayer.updateTimeTxt (Mode.TimingTime);
			}

			isReadyGameOver = false;
			isGameOver = false;
			isGamePause  = false;

			JaltaBexRateManager.getInstance().addPlayCount();

			scoreLayer.updateScore ();

			hideUIGameOver (isFirstRun);
			if (isFirstRun) {
				isFirstRun = false;
			}
		}
		public void endGame()
		{
			JaltaBexAdManager.getInstance ().hideBanner ();
			scoreLayer.hideLayer ();
		}

		/// <summary>
		/// Runs when a flying score label arrives: it adds the label's points to score and gives
		/// the score text that label's colour and colour id, which saveGameData keeps as
		/// scoreColorType.
		/// </summary>
		private void addScore(JaltaBexScoreTxt txt)
		{
			score += txt.score;
			scoreLayer.bounceScore ();
			scoreLayer.updateScore ();
			scoreLayer.scoreTxt.fontColor = txt.fontColor;
			scoreLayer.scoreColorType = txt.type;
		}

		public void removeAllScoreTxt()
		{
			JaltaBexFlyable.removeAllFlyable ();
		}

		/// <summary>
		/// type is the 1-based cell type; its palette id sets the label colour and is passed on
		/// through addScore.
		/// </summary>
		public void showScoreTxt(int score,Vector2 pos,int type)
		{
			int color_type = selectedColors [type - 1]; 
			Color color = HexColorManager.getInstance ().getColor (color_type); 
			JaltaBexScoreTxt lbl = new JaltaBexScoreTxt ("" + score);
			lbl.score = score;
			lbl.type = color_type;
			base.addUIObject (lbl);
			lbl.position = pos;
			lbl.fontColor = color;
			lbl.show(pos, UIScoreLayer.scoreTxtPos, addScore);
		}

		/// <summary>
		/// Shows a banner for large clears: above 450 picks image 1, from 750 image 2, from 1050
		/// image 3 and from 1350 image 4. Example: one full 9-cell line scores 450 and shows
		/// nothing, while two score 900 and show image 2. The sprite pops in, holds for 1.5,
		/// shrinks and removes itself.
		/// </summary>
		public void showSPEffect(int score)
		{
			int rIndex = 0;
			if (score > 450 && score < 750) {
				rIndex = 1;
			} else if (score >= 750 && score < 1050) {
				rIndex = 2;
			} else if (score >= 1050 && score < 1350) {
				rIndex = 3;
			} else if (score >= 1350) {
				rIndex = 4;
			}
			if (rIndex > 0) {
				JaltaBexSprite sp = new  JaltaBexSprite ("score_effect_"+rIndex);
				float posX = JaltaBexGame.gameWidth / 2;
				float posY = JaltaBexGame.gameHeight / 2 - 200;
				sp.x = posX;
				sp.y = posY;
				sp.setScale (0.2f);
				base.addUIObject (sp);
				JaltaBexAction ac1 = JaltaBexAction.scale (0.5f,0.1f);
				JaltaBexAction ac2 = JaltaBexAction.scale (0.45f,0.1f);
				JaltaBexAction ac3 = JaltaBexAction.customAction (1.5,null);
				JaltaBexAction ac4 = JaltaBexAction.scale (0.5f,0.1f);
				JaltaBexAction ac5 = JaltaBexAction.scale (0.05f,0.1f);
				JaltaBexAction ac6 = JaltaBexAction.removeFromParent ();
				sp.runAction (JaltaBexAction.sequence (ac1,ac2,ac3,ac4,ac5,ac6));
			}
		}

		public void resetGame ()
		{
			isGameOver = false;
			JaltaBexConsole.writeLine ("resetPopHexagon...... game is start");
		}

		/// <summary>
		/// Clears the scores, the slot pieces and every occupied cell, then deals three new pieces;
		/// timing restarts only in startGame.
		/// </summary>
		public void resetAllData(){
			gameTime = 0;
			lastScore = 0;
			score = 0;
			scoreForward = score;

			scoreLayer.scoreColorType = 0;
			scoreLayer.scoreTxt.fontColor = GameColor.getSkinColor ();
			removeAllScoreTxt ();

			for (int i = 0; i < 3; i++) {
				string name = "mode_" + i;
				JaltaBexContainer uiLayer = base.getUIObjectByName(name) as JaltaBexContainer;
				string name1 = "hex_"+i;
				JaltaBexNode ph = uiLayer.getChildByName(name1);
				if (ph != null) {
					ph.removeFromParent (true);
				}
			}

			foreach (JaltaBexMatchObjectInfo info in matchInfoArr) {
				if (info.type > 0) {
					info.type = 0;
					info.totalScore = 0;
					JaltaBexSprite sp = info.data as JaltaBexSprite;
					sp.texture = base.getResource(skin + "hex_fg");
					sp.isVisible = false;
				}
			}

			makeThreeMode (false);
		}

		public void restartGame ()
		{
			// Ignored while the board layer still has actions running.
			if (base.getUIObjectByName ("boardLayer").hasActions ()) {
				return;
			}

			resetAllData ();
			startGame (Mode.curMode);
		}

		public string getRankId()
		{
			return "sbs_";
		}

		public void submiteScoreToGameCenter()
		{
			JaltaBexGameCenterManager.getInstance ().submitScoreById (getRankId (), scoreForward);
		}

		/// <summary>
		/// Scene-wide touch handler: moves update the drag, and began and ended go to
		/// updateMouseEvent.
		/// </summary>
		private void onGameTouchEventHander(JaltaBexEvent e)
		{
			JaltaBexTouchEvent te = e as JaltaBexTouchEvent;

			if (e.type == "touch_move") {
				updateMouseMove(te.pos);
			} else{
				updateMouseEvent(te);
			}
		}
			
		/// <summary>
		/// Works only while a slot is pressed. Before a drag exists, moving more than 10 units from
		/// the touch start creates the floating copy. After that, the copy follows at a -125 Y
		/// offset, and the fit preview is recomputed on every 11th move.
		/// </summary>
		public void updateMouseMove(Vector2 location)
		{
			curPos = location;
			if (clickBrickIndex >= 0) {
				if (curSelectBrick != null) {
					curSelectBrick.x = location.X;
					curSelectBrick.y = location.Y - 125;
					updateCheckCount++;
					if (updateCheckCount > 10) {
						updateCheckCount = 0;
						checkPutAbled();
					}
				} else {
					float disX = location.X - startPos.X;
					float disY = location.Y - startPos.Y;
					if (Math.Sqrt (disX * disX + disY * disY) > 10) {
						createShowBrick (clickBrickIndex, location);
					}
				}
			}
		}

		/// <summary>
		/// On release during play, an active item other than refresh first selects the tapped cell.
		/// putBrickToBorad then runs and does nothing when no copy is being dragged. Other touch
		/// types record the start position. It returns true in every case.
		/// </summary>
		public bool updateMouseEvent(JaltaBexTouchEvent e)
		{
			if (isGameOver == false && isReadyGameOver == false) {
				if (e.type == "touch_ended") {
					if (UIItemLayer.isItemUsing && brickSelectedImg.itemType != Key.REFRESH) {
						JaltaBexMatchObjectInfo info = getBrickInfo (e.pos);
						selectBrickByInfo (info);
					}
					putBrickToBorad ();
				} else {
					startPos = e.pos;
					curPos = e.pos;
				}
			}
			return true;
		}

		/// <summary>
		/// Marks the game over and updates the best scores. In Classic it clears the saved board,
		/// slot pieces and score while keeping the best score. gameTime is reset and saved, the
		/// score is submitted after a delay of 1, and the tips layer appears.
		/// </summary>
		public void gameOver()
		{
			level = 1;

			isGameOver = true;
			isReadyGameOver = false;

			if (scoreForward > bestScore) {
				bestScore = scoreForward;
			}

			if (Mode.curMode == Mode.Classic) {
				if (score > Mode.BestClassic) {
					Mode.BestClassic = score;
				}
				JaltaBexGameData gameData = JaltaBexGameData.current;

				for (int i = 0; i <= 2; i++) {
					setResumeData (i, null);
				}
				gameData.setGameData (Key.SCORE, 0);
				gameData.setGameData (Key.RESUME_DATA, null);
				gameData.setGameData (Key.BEST, bestScore);
			}
				
			gameTime = 0;
			base.saveGameData("gameTime",gameTime);

			JaltaBexTime.setTimeout (new JaltaBexTimeEventHandler (submiteScoreToGameCenter), 1);

			JaltaBexAudioManager.getInstance ().playSound ("gameover", "wav");
			base.showMaskLayer (1f);
			showUIGameOverTips ();
		}

		public void showUIGameOverTips()
		{
			UIGameOverTips tips = new UIGameOverTips ();
			base.addUIObject (tips);
			tips.initLayer ();
			isGameOver = true;
		}

		/// <summary>
		/// Toggles the shared flash alpha and applies it to every queued cell.
		/// </summary>
		void flashPopList()
		{
			if (currentAlpha == 0.5f) {
				currentAlpha = 1f;
			} else {
				currentAlpha = 0.5f;
			}
			foreach (List<JaltaBexMatchObjectInfo> infoArr in popList) {
				foreach (JaltaBexMatchObjectInfo info in infoArr) {
					(info.data as JaltaBexSprite).alpha = currentAlpha;
				}
			}
		}

		/// <summary>
		/// Burst effect: twelve sprites in the cell's colour start at the cell, moved to scene
		/// coordinates. Each moves to a random point within 64 units while fading and shrinking to
		/// 0.1 over a random duration from 0.3 up, then removes itself. Types outside 1–5 draw
		/// nothing.
		/// </summary>
		void showEffect(JaltaBexSprite target,JaltaBexMatchObjectInfo info)
		{
			if (info.type < 1 || info.type > 5) {
				return;
			}
			Vector2 pp = target.position;

			pp.X += boardPos.X;
			pp.Y += boardPos.Y;
			
			for (int m = 0; m <= 11; m++) {
				JaltaBexSprite overLay = new JaltaBexSprite ("effect_"+selectedColors[info.type - 1]);
				overLay.size = target.size;
				overLay.position = pp;

				float toPosX = JaltaBexRandom.getRandomNum ((int)overLay.x - 64, (int)overLay.x + 64);
				float toPosY = JaltaBexRandom.getRandomNum ((int)overLay.y - 64, (int)overLay.y + 64);

				float initScale = JaltaBexRandom.getRandomNum (75, 101);
				initScale = initScale / 100;

				float time = JaltaBexRandom.getRandomNum (0, 30) / 100 + 0.3f;

					overLay.setScale (initScale);
				JaltaBexAction action1 = JaltaBexAction.move (new Vector2(toPosX,toPosY), time);
				JaltaBexAction action4 = JaltaBexAction.fadeAlpha (0.1f, time);
				JaltaBexAction action5 = JaltaBexAction.scale (0.1f, time);
				JaltaBexAction group = JaltaBexAction.group (action1,action4,action5);
				JaltaBexAction removeFromParent = JaltaBexAction.removeFromParent ();
				JaltaBexAction action = JaltaBexAction.sequence (group,removeFromParent);
				overLay.runAction (action);
				base.addUIObject (overLay);
			}
		}

		/// <summary>
		/// Clears one cell per call from the first queued line. A cell that an earlier line already
		/// cleared (type 0) is skipped. Otherwise the cell bursts, flies its totalScore to the
		/// score and returns to the empty state. A note plays each time a line empties; with three
		/// lines queued, the notes are soundEffectArr[0], [1] and [2] in order. When the queue
		/// empties, the turn ends through remakeThreeMode.
		/// </summary>
		void removePopList()
		{
			if (popList.Count > 0) {
				if (popList [0].Count > 0) {
					JaltaBexMatchObjectInfo info = popList [0][0];
					popList [0].RemoveAt (0);
					if (info.type != 0) {
						JaltaBexSprite sp = info.data as JaltaBexSprite;
						showEffect (sp, info);
						Vector2 te = sp.position;
						te.X += boardPos.X;
						te.Y += boardPos.Y;
						showScoreTxt (info.totalScore, te, info.type);
						sp.texture = base.getResource (skin + "hex_fg");
						info.type = 0;
						info.totalScore = 0;
						sp.isVisible = false;
					}

					if (popList [0].Count == 0) {
						int soundIndex = (popListCnt - popList.Count) % soundEffectArr.Length;
						popList.RemoveAt (0);
						JaltaBexAudioManager.getInstance ().playSound (soundEffectArr[soundIndex], "wav");
					}

				} 

				if (popList.Count == 0) {
					remakeThreeMode (false);
				}
			}
		}




		/// <summary>
		/// While lines are queued, cells flash every 5 frames. Once more than 20 frames have passed
		/// and the flash alpha is 1, one cell is cleared every 3 frames, and the mode timers are
		/// skipped for that frame. Starting from 0.5, the flashes at frames 5–20 leave the alpha at
		/// 0.5, frame 25 sets it to 1, and clearing starts at frame 27.
		/// </summary>
		public override void updateAction(GameTime time)
		{
			base.updateAction (time);
			if (popList.Count > 0){
				frameCount++;
				if (frameCount > 20 && currentAlpha == 1) {
					if (frameCount % 3 == 0) {
						removePopList ();
					}
					return;
				} else {
					if (frameCount % 5 == 0) {
						flashPopList ();
					}
				}
			}

			// Challenge: the elapsed time is shown until score reaches the target. The clock then
			// stops, gameOver follows after 2.5, and a faster time becomes BestChallenge.
			if (Mode.curMode == Mode.Challenge)
			{
				if (!isGameOver && !isReadyGameOver)
				{
					double curTime = JaltaBexGame.curGameTime;
					double result = curTime - Mode.timeRecord;
					if (score >= Mode.ChallengeTarget)
					{
						scoreLayer.updateTimeTxt (result);
						isReadyGameOver = true;
						JaltaBexTime.setTimeout (new JaltaBexTimeEventHandler (gameOver), 2.5);
						Mode.timeRecord = 0;
						if (result < Mode.BestChallenge)
						{
							Mode.BestChallenge = result;
						}
					}
					else
					{
						scoreLayer.updateTimeTxt (result);
					}
				}
			}
			else if (Mode.curMode == Mode.Timing)
			{
				// Timing: counts down from TimingTime. At the limit, gameOver follows after 2.5
				// and a higher score becomes BestTiming.
				if (!isGameOver && !isReadyGameOver)
				{

					double curTime = JaltaBexGame.curGameTime;
					double result = curTime - Mode.timeRecord;
					if (result >= Mode.TimingTime)
					{
						scoreLayer.updateTimeTxt (0);

						isReadyGameOver = true;
						JaltaBexTime.setTimeout (new JaltaBexTimeEventHandler (gameOver), 2.5);
						Mode.timeRecord = 0;
						if (score > Mode.BestTiming)
						{
							Mode.BestTiming = score;
						}
					}
					else
					{
						scoreLayer.updateTimeTxt (Mode.TimingTime - result);
					}
				}
			}

		}

		/// <summary>
		/// Persists the pending colour, control and skin choices, which initScene reads back.
		/// </summary>
		public void saveSettingsData()
		{
			base.saveGameData("selectedColors",preSaveColors);
			base.saveGameData("control",preSaveControl);
			base.saveGameData("skin",preSaveSkin);
			JaltaBexConsole.writeLine ("save settings data success");
		}

		/// <summary>
		/// Saves progress. While the game runs, Classic mode stores every cell's type in board
		/// order and each slot's piece (null for used slots), and any mode stores the score and
		/// score colour. The best score, the reward countdown and the times are saved in every case
		/// before the base save runs.
		/// </summary>
		public override void saveGameData() 
		{ 
			if (!isGameOver) {		
				if (Mode.curMode == Mode.Classic) {
					int cnt = matchInfoArr.Count;
					int[] curArr = new int[cnt];
					for (int i = 0; i < cnt; i++) {
						curArr [i] = matchInfoArr [i].type;
					}

					for (int i = 0; i <= 2; i++) {
						setResumeData (i, getCurHexModeData (i));
					}
					base.saveGameData (Key.RESUME_DATA, curArr);
				}

				// The running session time is folded into gameTime, and the session restarts
				// from now so the next save does not add the same span again.
				if (startTime > 0) {
					gameTime += JaltaBexGame.curGameTime - startTime;
					startTime = JaltaBexGame.curGameTime;
				}

				base.saveGameData("scoreColorType",scoreLayer.scoreColorType);
				base.saveGameData(Key.SCORE,scoreForward);
			}

			base.saveGameData (Key.BEST,bestScore);

			base.saveGameData("rewardTimeCount",rewardTimeCount);
			base.saveGameData("gameTime",gameTime);
			base.saveGameData("bestGameTime",bestGameTime);
			base.saveGameData ();

			JaltaBexConsole.writeLine ("save Resume Data success GameOver="+isGameOver);
		}

		/// <summary>
		/// Drops the highlight reference before the base disposal.
		/// </summary>
		public override void dispose ()
		{
			brickSelectedImg = null;
			base.dispose ();
		}
		~PopHexagon()
		{
			JaltaBexConsole.writeLine ("### PopHexagon has deinit...");
		}

	}
}
