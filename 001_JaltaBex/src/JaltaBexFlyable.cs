/*
 * Animates score texts and reward sprites that pop up at a point and then spiral into a target,
 * calling a handler when they arrive. show() picks a random radius and spin, then runs a scale-up,
 * scale-back and upward-move sequence, and registers the item in JaltaBexFlyable's static lists.
 * When that sequence completes, per-frame motion begins. updateAction orbits the start point until
 * the item lines up with the target, re-centres the orbit on the target, and shrinks the radius
 * each frame until it drops below 12; the item then calls its handler, unregisters and leaves its
 * parent. removeAllFlyable detaches every registered item without calling handlers.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace JaltaBex
{
	
	public enum JaltaBexFlyableType
	{
		UNKOWN,
		REWARD_IMG,
		SCORE_TXT
	}

	/// <summary>
	/// Jaltabex score text.
	/// </summary>
	public class JaltaBexScoreTxt : JaltaBexText
	{
		public bool isDispose = false;
		private float R = 50f;
		private float curR = 0;
		public int score = 0;
		private Vector2 ancorPos = new Vector2 ();
		private float curRot = -(float)Math.PI/2;
		private float rotSpeed = 0.25f;
		private float curRotSpeed = 0.1f;
		private float speedR;
		public int type = 1;
		private bool bStartMoing = false;
		private bool isFindTarget = false;
		private Vector2 targetPos;
		/// <summary>
		/// Cleared in dispose so the item holds no callback afterwards.
		/// </summary>
		private event JaltaBexScoreTxtHandler handler;

		public JaltaBexScoreTxt (string text) : base (text)
		{
			isTouchEnabled = false;
		}

		public void show(Vector2 startPos, Vector2 targetPos, JaltaBexScoreTxtHandler handler = null){ 
			this.handler = handler;
			ancorPos = startPos;
			position = startPos;
			this.targetPos = targetPos;
			R = JaltaBexRandom.getRandomNum (30, 35);
			curR = R;
			rotSpeed = R/100;
			speedR = JaltaBexRandom.getRandomNum (30, 50)/10;
			// x was just set from startPos, so items starting in the left half orbit in the
			// opposite direction.
			if (x < JaltaBexGame.gameWidth / 2) {
				rotSpeed = -rotSpeed;
			}
			curRotSpeed = rotSpeed;
			setScale (0.65f);
			float t = JaltaBexRandom.getRandomNum(25,35) / 100;
			JaltaBexAction scale1 = JaltaBexAction.scale (1.2f, t);
			JaltaBexAction scale2 = JaltaBexAction.scale (1, t);
			// Moves up by R, which is where the orbit begins: curRot starts at -π/2, so the first
			// orbit position is about (0, -R) from the anchor.
			JaltaBexAction move1 = JaltaBexAction.moveY (y - R, t * 2);
			JaltaBexAction seq = JaltaBexAction.sequence (scale1, scale2, move1);
			runAction (seq, onComplete);
			alpha = 0.85f;
			JaltaBexFlyable.addScoreTxt (this);
		}

		/// <summary>
		/// Passed to runAction as the sequence's completion callback; the spiral only starts after
		/// the pop-up finishes.
		/// </summary>
		private void onComplete(){ 
			bStartMoing = true;
		}

		public override void updateAction (GameTime time)
		{
			base.updateAction (time);
			// Once set, later updates only detach again and skip all motion.
			if (isDispose) {
				removeFromParent (true);
				return;
			}

			if (!bStartMoing)
				return;

			curRot += curRotSpeed;
			float r2 = curR * (float)Math.Sin (curRot);
			float r1 = curR * (float)Math.Cos (curRot);
			x = ancorPos.X + r1;
			y = ancorPos.Y + r2;

			if (!isFindTarget) {
				if(curRotSpeed < 0)
					this.rotation = curRot;
				else
					this.rotation = curRot+(float)Math.PI;

				// ang1 is the item's direction from the orbit centre and ang2 its direction from
				// the target; when they match, centre, target and item lie on one line with the
				// item beyond both.
				double ang1 = Math.Atan2 (r2, r1);
				r1 = x - targetPos.X;
				r2 = y - targetPos.Y;
				double ang2 = Math.Atan2 (r2, r1);
				double gapAng = Math.Abs (ang2 - ang1);
				if (gapAng < 0.025) {
					ancorPos = targetPos;
					// From here on targetPos holds the previous frame's position, used to face the
					// direction of travel.
					targetPos = position;
					curR = (float)Math.Sqrt (r1 * r1 + r2 * r2);
					// Keeps linear speed near rotSpeed × R: with R = 32, rotSpeed 0.32 gives about
					// 10.24 px per frame, so at a radius of 64 the angular step becomes 0.16.
					curRotSpeed = rotSpeed * R / curR;
					isFindTarget = true;
				}
			} else {
				r1 = x - targetPos.X;
				r2 = y - targetPos.Y;
				rotation = (float)Math.Atan2 (r2, r1) + (float)Math.PI/2;
				targetPos = position;
				// Radius shrinks by speedR each frame, tightening the orbit into a spiral around
				// the target.
				curR -= speedR;
				curRotSpeed = rotSpeed * R / curR;
				// Arrival: the handler runs first, then the item unregisters, stops its actions
				// and detaches.
				if (curR < 12f) {
					if(handler!=null)
						handler (this);
					JaltaBexFlyable.removeScoreTxt (this);
					removeAllActions ();
					removeFromParent (true);
					isDispose = true;
				}
			}
		}

		public override void dispose ()
		{
			handler = null;
			base.dispose ();
		}

		/// <summary>
		/// Logs when the garbage collector finalizes the text.
		/// </summary>
		~JaltaBexScoreTxt(){
			JaltaBexConsole.writeLine ("### JaltaBexScoreTxt has deinit...");
		}
	}




	/// <summary>
	/// Jaltabex rewards.
	/// </summary>
	public class JaltaBexRewardSprite : JaltaBexSprite
	{	
		public bool isDispose = false;
		private float R = 50f;
		private float curR = 0;
		private Vector2 ancorPos = new Vector2 ();
		private float curRot = -(float)Math.PI/2;
		private float rotSpeed = 0.25f;
		private float curRotSpeed = 0.1f;
		private float speedR;
		public int type = 1;
		private bool bStartMoing = false;
		private bool isFindTarget = false;
		private Vector2 targetPos;
		private event JaltaBexRewardSpriteHandler handler;
		/// <summary>
		/// Same pop-up and spiral motion as JaltaBexScoreTxt, applied to a sprite.
		/// </summary>
		public JaltaBexRewardSprite (string named) : base (named)
		{
		}

		public void show(Vector2 startPos, Vector2 targetPos, JaltaBexRewardSpriteHandler handler = null){ 
			this.handler = handler;
			ancorPos = startPos;
			position = startPos;
			this.targetPos = targetPos;
			R = JaltaBexRandom.getRandomNum (30, 35);
			curR = R;
			rotSpeed = R/100;
			speedR = JaltaBexRandom.getRandomNum (30, 50)/10;
			if (x < JaltaBexGame.gameWidth / 2) {
				rotSpeed = -rotSpeed;
			}
			curRotSpeed = rotSpeed;
			this.setScale (0.65f);
			float t = JaltaBexRandom.getRandomNum(25,35) / 100;
			JaltaBexAction scale1 = JaltaBexAction.scale (1.2f, t);
			JaltaBexAction scale2 = JaltaBexAction.scale (1, t);
			JaltaBexAction move1 = JaltaBexAction.moveY (y - R, t * 2);
			JaltaBexAction seq = JaltaBexAction.sequence (scale1, scale2, move1);
			runAction (seq, onComplete);
			this.alpha = 0.85f;
			// Duplicates are ignored by addRewardSprite, so calling show again does not register
			// twice.
			JaltaBexFlyable.addRewardSprite (this);
		}

		private void onComplete(){ 
			bStartMoing = true;
		}

		public override void updateAction (GameTime time)
		{
			base.updateAction (time);
			if (isDispose) {
				removeFromParent (true);
				return;
			}

			if (!bStartMoing)
				return;

			curRot += curRotSpeed;
			float r2 = curR * (float)Math.Sin (curRot);
			float r1 = curR * (float)Math.Cos (curRot);
			x = ancorPos.X + r1;
			y = ancorPos.Y + r2;

			if (!isFindTarget) {
				if(curRotSpeed < 0)
					this.rotation = curRot;
				else
					this.rotation = curRot+(float)Math.PI;

				double ang1 = Math.Atan2 (r2, r1);
				r1 = x - targetPos.X;
				r2 = y - targetPos.Y;
				double ang2 = Math.Atan2 (r2, r1);
				double gapAng = Math.Abs (ang2 - ang1);
				if (gapAng < 0.025) {
					ancorPos = targetPos;
					targetPos = position;
					curR = (float)Math.Sqrt (r1 * r1 + r2 * r2);
					// Same speed-preserving rescale as the score text, applied after switching the
					// centre to the target.
					curRotSpeed = rotSpeed * R / curR;
					isFindTarget = true;
				}
			} else {
				r1 = x - targetPos.X;
				r2 = y - targetPos.Y;
				rotation = (float)Math.Atan2 (r2, r1) + (float)Math.PI/2;
				targetPos = position;
				curR -= speedR;
				curRotSpeed = rotSpeed * R / curR;
				if (curR < 12f) {
					if(handler!=null)
						handler (this);
					// Unregistering before detaching means a later removeAllFlyable will not touch
					// this sprite.
					JaltaBexFlyable.removeRewardSprite (this);
					removeAllActions ();
					removeFromParent (true);
					isDispose = true;
				}
			}
		}

		public override void dispose ()
		{
			handler = null;
			base.dispose ();
		}

		/// <summary>
		/// Logs when the garbage collector finalizes the sprite.
		/// </summary>
		~JaltaBexRewardSprite(){
			JaltaBexConsole.writeLine ("### JaltaBexRewardSprite has deinit...");
		}
	}



	public class JaltaBexFlyable
	{
		public JaltaBexFlyable ()
		{
		}

		/// <summary>
		/// Shared by every flyable item: show() adds and arrival removes, so the lists hold the
		/// items still in flight.
		/// </summary>
		public static List<JaltaBexScoreTxt> txts = new List<JaltaBexScoreTxt>();
		public static List<JaltaBexRewardSprite> rewards = new List<JaltaBexRewardSprite>();
		public static void addScoreTxt(JaltaBexScoreTxt txt){
			if (!txts.Contains (txt)) {
				txts.Add (txt);
			}
		}

		public static void addRewardSprite(JaltaBexRewardSprite reward){
			if (!rewards.Contains (reward)) {
				rewards.Add (reward);
			}
		}

		public static void removeScoreTxt(JaltaBexScoreTxt txt){
			if(txts.Contains(txt)){
				txts.Remove(txt);
			}
		}

		public static void removeRewardSprite(JaltaBexRewardSprite reward){
			if (rewards.Contains (reward)) {
				rewards.Remove (reward);
			}
		}

		public static void removeAllFlyable(){
			foreach (JaltaBexScoreTxt t in txts) {
				t.removeFromParent (true);
			}

			foreach (JaltaBexRewardSprite r in rewards) {
				r.removeFromParent (true);
			}
			// The lists are emptied only after both loops, because changing a List inside its own
			// foreach throws.
			txts.RemoveRange (0, txts.Count);
			rewards.RemoveRange (0, rewards.Count);
		}
	}
}
