/*
 * Flies a reward sprite from where it appears to a target node. show shrinks the sprite, pops it
 * up by scaling, lifts it by R, and then sets bStartMoing. From then on, updateAction swings it
 * half a circle around ancorPos and then steers it onto targetPos, speeding up each frame. Within
 * 25 units of targetPos it pulses the target, adds 1 to the game data keyed by its name, refreshes
 * the item layer and removes itself.
 */
using System;
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
	public class Reward : JaltaBexSprite
	{
		public  bool  isDispose;
		public  bool  isRotate;
		public  int  score;
		public  float  R = 50;
		/// <summary>
		/// Starting at π/2 puts the first orbit point at (0, R) above ancorPos, which is the same
		/// y, ancorPos.Y - R, that the moveY in show sends the sprite to.
		/// </summary>
		public  float  curRot = (float)Math.PI/2;
		public  float  rotSpeed = 0.1f;
		public  float  minRot = -(float)Math.PI/2;
		public Vector2  ancorPos;
		public  float  maxRot;
		public  Vector2  targetPos = UIScoreLayer.scoreTxtPos;
		public  float  movSpeed = 2.5f;

		public JaltaBexNode target;

		public int scoreColorType = 1;

		public bool bStartMoing = false;

		public Reward(string imageNamed):base(imageNamed)
		{
		}
		public void show(JaltaBexNode target)
		{
			this.target = target;
			targetPos = target.parent.localToGlobal(target.position);
			maxRot = (float)Math.PI*3/2;
			// With n from getRandomNum(15, 20), the half circle takes about n updates; n = 20
			// gives rotSpeed ≈ 0.157 and movSpeed ≈ 2.5 + 1.57 = 4.07.
			rotSpeed = (float)Math.PI/JaltaBexRandom.getRandomNum(15, 20);
			movSpeed += rotSpeed*10;

			ancorPos = position;
			R = JaltaBexRandom.getRandomNum(50, 75);

			// Sprites on the right half of the screen swing to the right, and those on the left
			// half swing to the left.
			if (this.position.X > JaltaBexGame.gameWidth/2)
			{
				rotSpeed = -rotSpeed;
			}

			setScale(0.1f);

			float t = JaltaBexRandom.getRandomNum(25, 35)/100f;
			JaltaBexAction a1 = JaltaBexAction.scale(0.3f, t);
			JaltaBexAction a2 = JaltaBexAction.scale(0.25f, t);
			JaltaBexAction a3 = JaltaBexAction.moveY(y - R, t*2);

			JaltaBexAction seq = JaltaBexAction.sequence(a1, a2, a3);


			runAction(seq,delegate
				{
					bStartMoing = true;  
				});

			alpha = 0.95f;
		}

		public override void updateAction (GameTime gameTime)
		{
			base.updateAction (gameTime);
			if(isDispose)
			{
				removeFromParent(true);
				return;
			}

			if (!bStartMoing) {
				return;
			}

			// 轨迹部分
			if(curRot > maxRot || curRot<minRot)  // update X,Y
			{
				// 距离
				float disX = targetPos.X - position.X;
				float disY = targetPos.Y - position.Y;
				float dis = (float)Math.Sqrt(disX*disX + disY*disY);

				// 角度
				float rot = (float)Math.Atan2(disY, disX);

				rotation   = rot - (float)Math.PI/2;

				// 设置位置
				x += (disX/dis)*movSpeed;
				y += (disY/dis)*movSpeed;

				movSpeed += 1;
				if(dis<25)
				{
					if (target != null)
					{
						if (!target.hasActions ())
						{
							float scale = target.scaleX;
							JaltaBexAction a1 = JaltaBexAction.scale (scale * 1.2f, 0.075);
							JaltaBexAction a2 = JaltaBexAction.scale (scale, 0.1);
							JaltaBexAction seq = JaltaBexAction.sequence (a1, a2);
							target.runAction (seq);
						}
						target = null;
					}


					// ######## 更新分数  ########
					PopHexagon.getInstance().changeGameDataDict(name,1);
					PopHexagon.getInstance().scoreLayer.itemLayer.update(null);

					removeAllActions();
					removeFromParent(true); 
				}
			}else
			{
				// 当前角度小于某个角度， 切换到定点旋转
				curRot += rotSpeed;
				float Y = (float)(R * Math.Sin(curRot));
				float X = (float)(R * Math.Cos(curRot));
				float rot = (float)Math.Atan2(Y, X);
				if(rotSpeed<0)
					rotation = (float)Math.PI- rot;
				else
					rotation   = -rot ;
				x = ancorPos.X + X;
				y = ancorPos.Y - Y;
			}
		}

		public override void dispose ()
		{
			target = null;
			base.dispose ();
		} 

		~Reward ()
		{
			JaltaBexConsole.writeLine ("### Reward has deinit...");
		}
	}
}
