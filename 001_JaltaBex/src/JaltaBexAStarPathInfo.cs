/*
 * Holds one cell of an A* search: its path costs, grid position, walkability and the Parent link
 * used to walk a found path back. CompareTo sorts cells by F, lowest first.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex{
	public class JaltaBexAStarPathInfo : IComparable<JaltaBexAStarPathInfo>{

		public int F = 0;
		public int G = 0;
		public int H = 0;
		public int X = 0;
		public int Y = 0;
		public JaltaBexAStarPathInfo Parent = null;
		public bool WalkAble = true;
		public int state = 0;
		public object data = null;

		public bool bLeft = false;
		public int type = 0;

		public JaltaBexAStarPathInfo()
		{
		}

		/// <summary>
		/// Orders by F, lowest first, so the open list's head is the cheapest node.
		/// </summary>
		public int CompareTo(JaltaBexAStarPathInfo info){
			if(this.F<info.F){
				return -1;
			}
			return this.F > info.F ? 1 : 0;
		}

		/// <summary>
		/// Drops the Parent and data references so this cell no longer keeps other cells or
		/// payloads reachable.
		/// </summary>
		public void dispose() {
			Parent = null;
			data = null;
		}
		~JaltaBexAStarPathInfo() {

		}
	}
}
