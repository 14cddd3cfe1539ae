/*
 * One character's glyph record: its char, bounding rectangle, width, and x/y draw offsets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex
{
    public struct Glyph
    {
        public Char c;
		public Rectangle bound;
        public float width;
		public float xOffset;
		public float yOffset;
    }
}
