/*
 * Masked viewport that lays JaltaBexScrollItem nodes out in a fixed-column grid inside an inner
 * container and scrolls that container vertically by dragging. updateTouchEvent records where a
 * drag starts and hit-tests the items. Each frame, updateAction follows the current touch point,
 * clamps the target between the top and the bottom of the content, and eases the container toward
 * it. Item taps are reported as "touch_item" events that carry the phase, and currentClickItem
 * links a began to its later ended or cancel.
 */
using System;
using Microsoft.Xna.Framework;


namespace JaltaBex
{
	public class JaltaBexScrollLayer : JaltaBexMaskNode
	{
		/// <summary>
		/// Layer's top-left corner in its own coordinates (half the size, negated) and the
		/// container's rest position.
		/// </summary>
		private float _offsetX;
		private float _offsetY;
		/// <summary>
		/// How far up the content may scroll; always zero or negative after addScorllItem.
		/// </summary>
		private float _minY;

		private float _width = 0f;
		private float _height = 0f;

		private JaltaBexContainer _container = null;
		/// <summary>
		/// When true, touches are also forwarded to the children of each scroll item.
		/// </summary>
		public Boolean touchChildren = false;

		private Vector2 _startPos = Vector2.Zero;
		private Vector2 _curPos = Vector2.Zero;
		private Vector2 _orgPos = Vector2.Zero;
		private Boolean _bMouseDown = false;

		private int _wGrids = 0;
		private float _gridWidth = 0f;
		private float _gridHeight = 0f;
		private JaltaBexSize _containerSize = new JaltaBexSize (0f, 0f);
		public JaltaBexScrollItem currentClickItem = null;

		/// <summary>
		/// _curTargetY is the eased, possibly over-dragged value; _targetY is that value clamped to
		/// the scroll range.
		/// </summary>
		private float _targetY = 0f;
		private float _curTargetY = 0f;

		public JaltaBexScrollLayer (float width, float height, float gridWidth, float gridHeight, int wGrids, JaltaBexNode maskNode = null):base(width,height,maskNode)
		{
			_width = width;
			_height = height;

			_wGrids = wGrids;
			_gridWidth = gridWidth;
			_gridHeight = gridHeight;
			

			_container = new JaltaBexContainer ();
			addChild (_container);
			_offsetX = -width / 2;
			_offsetY = -height / 2;

			_container.x = _offsetX;
			_container.y = _offsetY;
			_targetY = _offsetY;
			_curTargetY = _offsetY;

		}

		public override void dispose() {
			if (_container != null) {
				_container.removeFromParent (true);
				_container = null;
			}
			base.dispose ();
		}

		public void addChildToInnerContainer(JaltaBexNode node) {
			_container.addChild (node);
		}

		public void removeAllScrollItem() {
			_container.removeAllChildren (true);
		}

		/// <summary>
		/// Places the new item by its index, e.g. wGrids 3, gridWidth 100, gridHeight 100 and
		/// _width 400: offsetX is 50, and index 4 lands in column 1, row 1 at x 200, y 150, giving
		/// a content height of 200.
		/// </summary>
		public void addScorllItem(JaltaBexScrollItem item) {
			int index = _container.children.Count;
			 
			_containerSize.width = _wGrids * _gridWidth;
			float offsetX = (_width - _containerSize.width) / 2 ;

			// The id is the child count before adding, so it matches the grid slot that
			// checkOnTouchItem computes.
			item.id = index;
			addChildToInnerContainer (item);
			item.x = index % _wGrids * _gridWidth + _gridWidth / 2 + offsetX;
			item.y = (float)( _gridHeight / 2 + Math.Floor((float)index / _wGrids) * _gridHeight);

			_containerSize.height = item.y + _gridHeight / 2;

			// With a layer height of 150 and content of 200, this gives -50; shorter content
			// clamps to 0, so it cannot scroll.
			_minY = _height - _containerSize.height ;
			if (_minY > 0) {
				_minY = 0;
			}
		}

		public Boolean isUserinteractiveEnabled() {
			return isTouchEnabled;
		}

		public System.Collections.Generic.List<JaltaBexNode> getChildren() {
			return _container.children;
		}

		public override void  updateAction (GameTime time)
		{
			base.updateAction (time);

			// While dragging, the target is the container's y at touch start plus the finger's
			// vertical travel, in the layer's scale.
			if (_bMouseDown) {
				_curPos = JaltaBexGame.getTouchPos() * JaltaBexGame.gameScale / worldScale;
				_curTargetY = _orgPos.Y + (_curPos.Y - _startPos.Y);
			} 

			// Lowest y the container may reach: the rest position moved up by the scroll range.
			float topY = _minY + _offsetY;

			if (_curTargetY > _offsetY) {
				_targetY = _offsetY;
			} else if (_curTargetY < topY) {
				_targetY = topY;
			} else {
				_targetY = _curTargetY;
			} 

			// Two-stage easing: _curTargetY moves 25% toward the clamped target each frame, which
			// pulls an over-drag back, and the container moves 25% toward _curTargetY.
			float ts = _targetY - _curTargetY;
			_curTargetY += ts * 0.25f;
			float cs = _curTargetY - _container.y;
			_container.y += cs * 0.25f;
		}

		/// <summary>
		/// p is in layer-local coordinates. Example: gridWidth 100, gridHeight 100, wGrids 3,
		/// container scrolled to y -80 and a point 150 right of the grid start at y 30. That gives
		/// column 1 and content y 110, so row 1 and index 4.
		/// </summary>
		public Boolean checkOnTouchItem(String type, Vector2 p) {
			// Items are centred in the layer, so the grid starts after the centring offset.
			float curX = this._container.x + (_width - _containerSize.width) / 2;
			if (p.X >= curX && p.X <= curX + _containerSize.width) {
				int column = (int)Math.Floor((p.X - curX) / _gridWidth);
				if (column < _wGrids) {
					// Converts the container's y into scrolled content coordinates, so that grid
					// rows are counted from the top of the content.
					float curY = -_container.y;
					float contentY = p.Y + curY;
					int row = (int)Math.Floor(contentY / _gridHeight);
					int index = column + row * _wGrids;

					if (index >= 0 && index < _container.children.Count) {
						JaltaBexNode item = _container.children[index];
						if(item != null) {
							JaltaBexScrollItem scrollItem = item as JaltaBexScrollItem;
							dispatchEvent ("touch_item", type, scrollItem);
							if (type == "touch_began") {
								currentClickItem = scrollItem;
							}
							return true;
						}
					}    
				}      
			}

			return false;
		}

		/// <summary>
		/// Visits items in order and each item's children from last to first, and stops at the
		/// first child that consumes the touch. Counts are re-checked because handlers may remove
		/// nodes during the loop.
		/// </summary>
		public Boolean updateChildrenTouchEvent(String type,Vector2 pos) {
			int children_count = _container.children.Count;

			for (int i = 0; i < children_count; i++) {
				if (i >= _container.children.Count) { 
					return false;
				}
				JaltaBexScrollItem node = _container.children [i] as JaltaBexScrollItem;

				if (node == null || !node.isTouchEnabled) {
					continue;
				}

				int end = node.children.Count - 1;
				for (int j = end; j >= 0; j--) {
					if (j < node.children.Count) {
						JaltaBexNode child = node.children [j];
						if (child.isTouchEnabled && child.isVisible) {
							Boolean res = child.updateTouchEvent (type, pos);
							if (res) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}  

		/// <summary>
		/// Scales the point to world units and measures it from the layer's world top-left corner;
		/// the inequalities are strict, so points on the edge count as outside.
		/// </summary>
		protected Boolean checkOnTouch(Vector2 pos) {
			pos *= JaltaBexGame.gameScale;

			Vector2 b = this.getWorldSize();

			float xx = pos.X - (this.worldPosition.X + _offsetX * this.worldScale.X);
			float yy = pos.Y - (this.worldPosition.Y + _offsetY * this.worldScale.Y);

			if (xx > 0 && xx < b.X && yy > 0 && yy < b.Y) {
				return true;
			} else return false;
		}

		/// <summary>
		/// Only a began inside the layer returns true. Every other path falls through, clears
		/// _bMouseDown and returns false.
		/// </summary>
		public override Boolean updateTouchEvent (string type, Vector2 pos)
		{
			if (!isTouchEnabled || !isVisible) {
				return false;
			}

			Boolean bInOwner = checkOnTouch (pos);

			if (touchChildren) {
				if (type == "touch_began") {
					if (bInOwner) {
						updateChildrenTouchEvent (type, pos);
					}
				} else {
					if (_bMouseDown && bInOwner) {
						updateChildrenTouchEvent (type, pos);
					}
				}
			}

			if (bInOwner) {
				if (type == "touch_began") {
					_startPos = pos * JaltaBexGame.gameScale / worldScale;
					_curPos = _startPos;
					_orgPos = _container.getPosition ();
					_curTargetY = _orgPos.Y + (_curPos.Y - _startPos.Y);
					_bMouseDown = true;

					// Item hit-testing needs local coordinates, while the drag start above is kept
					// in scaled world units.
					Vector2 localPos = this.globalToLocal (pos);

				    checkOnTouchItem(type,localPos);

					return true;
				} else if (type == "touch_ended") {
					// Movement under 10 units counts as a tap, so an ended after a real drag does
					// not select an item.
					Vector2 p = _curPos - _startPos;
					Boolean bItem = false;
					if (p.Length() < 10) {
						Vector2 localPos = this.globalToLocal (pos);
						 bItem = checkOnTouchItem(type,localPos);
					}

					// A press that did not end on an item tells the previously pressed item that
					// its touch was cancelled.
					if (!bItem && currentClickItem != null) {
						dispatchEvent ("touch_item", "touch_cancel", currentClickItem);
						currentClickItem = null;
					}
				} else {
					currentClickItem = null;
				}
			} else {
				// A touch that ends up outside the layer cancels any item pressed at touch start.
				if (_bMouseDown && currentClickItem != null) {
					dispatchEvent ("touch_item", "touch_cancel", currentClickItem);
					currentClickItem = null;
				}
			}

			_bMouseDown = false;
			return false;
		}

		/// <summary>
		/// Finalizer that only logs when the garbage collector reclaims the layer.
		/// </summary>
		~JaltaBexScrollLayer() {
			JaltaBexConsole.writeLine("### JaltaBexScrollLayer has deinit...");
		}
	}
}
