/*
 * Scrolls its children horizontally as a stepped carousel: items sit offsetX apart, a drag moves
 * them with easing, and a release snaps the row to the nearest step. Each frame scales and fades
 * items by distance from the centre and reports a newly centred item with step_index_change. The
 * constructor subscribes to the scene's touch_move and dispose unsubscribes, so dispose must run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex {
    /**
	* 这个组件是封装好的带步伐拖动的滚动层
	*/
    public class JaltaBexStepScrollLayer : JaltaBexMaskNode
    {
		private int _maxShowNum = 5;
		private float _halfWidth = 0f;
		private float _halfHeight = 0f;
		public bool touchChildren = false;
		private float _curX = 0f;
		private bool _bMouseDown = false;
		private float maxX = 0f;
		private float minX = 0f;
		private float offsetX = 0f;
		private Vector2 _containerSize = new Vector2 (0, 0);
		public JaltaBexScrollItem currentSelectItem = null;

		private float _targetX = 0f;
		private float _curTargetX = 0f;
		private int currentSelectIndex = 0;

		public JaltaBexStepScrollLayer(int maxShowNum, float width, float height):base(width, height)
		{
			_maxShowNum = maxShowNum;
			_halfWidth = width / 2f;
			_halfHeight = height / 2f;
			// Item spacing; e.g. width 500 and maxShowNum 5 give halfWidth 250 and offsetX 50.
			offsetX = _halfWidth / maxShowNum;

			JaltaBexGame.current.scene.addEventListener ("touch_move", onTouchMove);
		}

		public override void dispose ()
		{
			JaltaBexGame.current.scene.removeEventListener ("touch_move", onTouchMove);
			base.dispose ();
		}

		public void onTouchMove(JaltaBexEvent e)
		{
			if (_bMouseDown == false) {
				return;
			}
			JaltaBexTouchEvent te = e as JaltaBexTouchEvent;
			_targetX = te.pos.X;
		}

		/**
		 * @ 是用来添加item的
		 */
		public void addScorllItem(JaltaBexScrollItem item)
		{
			int count = children.Count;
			item.x = count * offsetX;
			addChild (item);

			// The row can scroll left until the newest item reaches x 0; maxX stays 0, so the
			// first item stops at the centre.
			minX = -item.x;
		}

		public override void updateAction(GameTime time)
		{
			// Both trackers move 10% of the remaining gap to _targetX each frame, so _curX follows
			// the finger with easing.
			float dis = (_targetX - _curTargetX) * 0.1f;
			_curTargetX += dis;
			_curX += dis;

			if (_curX > maxX) {
				_curX = maxX;
			}
			else if (_curX < minX) {
				_curX = minX;
			}

			float pcX = _curX;

			for (int i = 0; i < children.Count; i++) {
				JaltaBexNode child = children [i];
				child.x = pcX + offsetX * i;

				dis = Math.Abs (child.x) - offsetX;
				// sv equals (2 * offsetX - |x|) / offsetX, so a centred item draws at scale 2 and
				// alpha 1, and any item offsetX or farther away at scale 1 and alpha 0.5.
				float sv = (offsetX - dis) / offsetX;
				if (sv < 1)
					sv = 1;
				child.scaleX = sv;
				child.scaleY = sv;
				child.alpha = sv / 2f;
				
				if (Math.Abs (child.x) < offsetX / 2) {
					if (currentSelectIndex != i) {
						currentSelectIndex = i;
						dispatchEvent ("step_index_change", i);
					}
				}
			}
		}

		public void setSelectIndex(int index)
		{
			if (index >= 0) {
				currentSelectIndex = index;
				_targetX = -offsetX * index;
				_curTargetX = _targetX + offsetX;
				_curX = _curTargetX;
			}
		}

		public override bool updateTouchEvent (string type, Vector2 pos)
		{
			float ox = -_halfWidth;
			float oy = -_halfHeight;
			float ox1 = _halfWidth;
			float oy1 = _halfHeight;

			Vector2 local = globalToLocal (pos);
			if (local.X >= ox && local.X <= ox1 && local.Y >= oy && local.Y <= oy1) {
				if (type == "touch_began") {
					_targetX = pos.X;
					_curTargetX = _targetX;
					_bMouseDown = true;
				}
			}

			if (type == "touch_ended" && _bMouseDown == true) {
				_bMouseDown = false;
				// Projects where _curX will stop, rounds it to a whole step and moves the target
				// by the difference; e.g. offsetX 50 and a projection of -70 round to -50, so
				// _targetX gains 20. A release anywhere is accepted.
				float moveDis = _curX + (_targetX - _curTargetX);
				double targetIdx = Math.Round (moveDis / offsetX);
				float addX = offsetX * (float)targetIdx - moveDis;
				_targetX += addX;
			}
			return false;
		}

		~JaltaBexStepScrollLayer()
		{
			JaltaBexConsole.writeLine ("### JaltaBexStepScrollLayer has  deinit...");
		}
	}
}
