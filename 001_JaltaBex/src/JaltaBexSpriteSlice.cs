/*
 * One rectangular region of a texture, drawn with its own scale and offset; JaltaBexScale9Grid
 * uses nine of them. Width and height are stored as scale factors of the source rectangle, so
 * replacing rect later changes the reported size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
	/**
	 * @signature r(a,d)=b
	 * @class JaltaBexSpriteSlice
	 * @description[cn] JaltaBexSpriteSlice切片类
	 * @description[en] slice class
	 * @example
	 *	JaltaBexSpriteSlice slice = new JaltaBexSpriteSlice(rect);
	 * @param[rect:Rectangle] rect:切片区域
	 * @param[rect:Rectangle] rect:slice Rectangle
	 * @return[JaltaBexSpriteSlice] JaltaBexSpriteSlice实例
	 * @return[JaltaBexSpriteSlice] JaltaBexSpriteSlice Instance
	 * @theme Sprite
	 **/
	public class JaltaBexSpriteSlice
	{
		/// <summary>
		/// Source region in texture pixels; width and height scale against its size.
		/// </summary>
		public Rectangle rect;
		public Vector2 worldScale;
		public Vector2 worldPosition;
		/// <summary>
		/// Starts at 1, so the slice's size equals its rect until width or height is set.
		/// </summary>
		public Vector2 scale = new Vector2(1,1);
		public Vector2 position = Vector2.Zero;
		public JaltaBexSpriteSlice (Rectangle rect) 
		{
			this.rect = rect;
		}
		/**
		 * @description[cn] 宽度
		 * @description[en] width
		 * @return[float]
		 **/
		public float width {
			// Stores a scale factor, e.g. rect width 20 with width set to 80 gives scale.X 4; a
			// zero-width rect produces an infinite or NaN scale.
			set {
				scale.X = value / rect.Width;
			}
			get {
				return scale.X * rect.Width;
			}
		}
		/**
		 * @description[cn] 高度
		 * @description[en] height
		 * @return[float]
		 **/
		public float height {
			set {
				scale.Y = value / rect.Height;
			}
			get {
				return scale.Y * rect.Height;
			}
		}

		/**
		 * @method setSize
		 * @description[cn] 设置size
		 * @description[en] set size
		 * @param[x:float]
		 * @param[y:float]
		 **/	
		public void setSize (float x, float y) {
			this.width = x;
			this.height = y;
		}

		/**
		 * @method setPosition
		 * @description[cn] 设置坐标
		 * @description[en] set position
		 * @example
		 *	node.setPosition(x, y);
		 * @param[x:float]
		 * @param[y:float]
		 * @return[Void]
		 **/	
		public void setPosition (float x,float y) {
			this.position.X = x;
			this.position.Y = y;
		}
	}
	
}
