/*
 * Splits a sprite's texture into a 3×3 grid of slices so that the corners keep their pixel size
 * while the edges and the centre stretch to a requested size. updateRect cuts the source
 * rectangles from an inner rectangle and the texture size captured at construction. updateSize
 * then scales the slices and places them around an origin taken from the parent's anchor.
 * updateRect must run first, because updateSize indexes slices 0 to 8.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace JaltaBex
{

	public class JaltaBexScale9Grid
	{
		/// <summary>
		/// Only its texture size and anchor are read; the grid never draws through it.
		/// </summary>
		private JaltaBexSprite parent;
		public Rectangle scale9Grid;
		/// <summary>
		/// Texture width and height captured once in the constructor; updateRect cuts against these
		/// even if the texture changes later.
		/// </summary>
		private int w;
		private int h;
		/// <summary>
		/// Row-major order: 0–2 top row, 3–5 middle, 6–8 bottom, left to right.
		/// </summary>
		public List <JaltaBexSpriteSlice> sliceList = new List <JaltaBexSpriteSlice> ();
		public Vector2 size = Vector2.Zero;
		public Vector2 origin = Vector2.Zero;

		public JaltaBexScale9Grid (JaltaBexSprite parent) {
			this.parent = parent;
			w = parent.texture.Width;
			h = parent.texture.Height;
			size.X = w;
			size.Y = h;
		}
	
		/// <summary>
		/// Later calls reuse the existing slice object and replace only its rect, so its scale and
		/// position carry over until updateSize runs again.
		/// </summary>
		private void addSlice(int index, Rectangle rect) {
			if (index >= sliceList.Count) {
				JaltaBexSpriteSlice slice = new JaltaBexSpriteSlice (rect);
				sliceList.Add (slice);
			} else {
				sliceList [index].rect = rect;
			}
		}

		public void updateSize(Vector2 size) {
			this.size = size;
			origin.X = size.X * parent.anchorX;
			origin.Y = size.Y * parent.anchorY;

			float xs = sliceList [0].width;
			float ys = sliceList [0].height;

			// Stretchable middle extent, e.g. size.X 100 with corner widths 10 and 10 gives ws =
			// 80; a size smaller than both corners makes it negative.
			float ws = size.X - sliceList[0].width - sliceList[8].width;
			float hs = size.Y - sliceList[0].height - sliceList[8].height;

			// Every position is offset by the origin, so an anchor of 0.5 centres the whole grid
			// on the sprite's position.
			sliceList [0].position = Vector2.Zero - origin;

			sliceList [1].width = ws;
			sliceList [1].setPosition (xs - origin.X, 0 - origin.Y);

			sliceList [2].setPosition (xs + ws - origin.X, 0 - origin.Y);
			sliceList [3].height = hs;
			sliceList [3].setPosition (0 - origin.X, ys - origin.Y);

			sliceList [4].setSize (ws, hs);
			sliceList [4].setPosition (xs - origin.X, ys - origin.Y);

			sliceList [5].height = hs;
			sliceList [5].setPosition (xs + ws - origin.X, ys - origin.Y);

			sliceList [6].setPosition (0 - origin.X, ys + hs - origin.Y);

			sliceList [7].width = ws;
			sliceList [7].setPosition (xs - origin.X, ys + hs - origin.Y);

			sliceList [8].setPosition (xs + ws - origin.X, ys + hs - origin.Y);
		}

		/// <summary>
		/// value is the stretchable inner rectangle in texture pixels; for a 30-pixel-wide texture
		/// with X 10 and Width 10, the columns cover 0–10, 10–20 and 20–30.
		/// </summary>
		public void updateRect(Rectangle value) {
			scale9Grid = value;
			addSlice (0, new Rectangle (0, 0, value.X, value.Y));
			addSlice (1, new Rectangle (value.X, 0, value.Width, value.Y));
			addSlice (2, new Rectangle (value.X + value.Width, 0, w - value.X - value.Width, value.Y));
			addSlice (3, new Rectangle (0, value.Y, value.X, value.Height));
			addSlice (4, new Rectangle (value.X, value.Y, value.Width, value.Height));
			addSlice (5, new Rectangle (value.X + value.Width, value.Y, w - value.X - value.Width, value.Height));
			addSlice (6, new Rectangle (0, value.Y + value.Height, value.X, h - value.Y - value.Height));
			addSlice (7, new Rectangle (value.X, value.Y + value.Height, value.Width, h - value.Y - value.Height));
			addSlice (8, new Rectangle (value.X + value.Width, value.Y + value.Height, w - value.X - value.Width, h - value.Y - value.Height));
		}

		/// <summary>
		/// Empties the slice list before dropping it, so any caller still holding this grid will
		/// fail on sliceList instead of reading stale slices.
		/// </summary>
		public void dispose() {
			parent = null;
			sliceList.RemoveRange (0, sliceList.Count);
			sliceList = null;
		} 

	}

}
