/*
 * Finds a shortest path on a grid of JaltaBexAStarPathInfo nodes kept in one flat row-major list,
 * where cell (x, y) is at index x + width * y. initPathInfoArr must supply the nodes and row width
 * before any search. findPath runs A* with the open list, coordinates and per-node scores held in
 * shared fields and nodes, so searches are serialized by a static lock. findPathAsync runs the
 * same search on a new thread, and dispose tears the grid down.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace JaltaBex
{
	public class JaltaBexAStarPathFinder
	{
		/// <summary>
		/// Static, so it serializes findPath across every instance, not only the one returned by
		/// current.
		/// </summary>
		static object lockObj = new object();
		static JaltaBexAStarPathFinder instance = null;
		Thread currentThread;

		public List<JaltaBexAStarPathInfo> pathNodes = new List<JaltaBexAStarPathInfo>();
		public List<JaltaBexAStarPathInfo> openList = new List<JaltaBexAStarPathInfo>();
		public int currentX = 0;
		public int currentY = 0;
		public int endX = 0;
		public int endY = 0;
		public JaltaBexAStarPathInfo currentNode = null;
		public int width = 0;
		public int height = 0;
		public int curDir = 4;
		bool _isFinding = false;
		public JaltaBexAStarPathFinder()
		{

		}
		public static JaltaBexAStarPathFinder current {
			get {
				if (instance == null) {
					instance = new JaltaBexAStarPathFinder ();
				}
				return instance;
			}
		}
		public bool isFinding{
			get {
				return _isFinding;
			}
		}

		public void initPathInfoArr(List<JaltaBexAStarPathInfo> pathNodeArr,int wGrids){
			pathNodes = pathNodeArr;
			width = wGrids;
			// Integer division drops a partial last row: 50 nodes with width 8 give height 6, and
			// the last 2 nodes are never reached because the bounds check rejects y 6.
			height = pathNodes.Count / width;
		}

		bool sortOpenList(JaltaBexAStarPathInfo info1,JaltaBexAStarPathInfo info2){
			if (info1.F < info2.F) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Needed because nodes are reused across searches; a stale state left from a previous
		/// search would keep a cell out of the open list.
		/// </summary>
		void resetMapNodes(){
			for (int i = 0, maxVal = pathNodes.Count; i < maxVal; i++) {
				JaltaBexAStarPathInfo info = pathNodes [i];
				info.F = 0;
				info.H = 0;
				info.state = 0;
				info.Parent = null;
			}
		}

		/// <summary>
		/// Only one background search runs at a time; a second call while one is running logs and
		/// returns without calling callBack.
		/// </summary>
		public void findPathAsync(int startX,int startY,int endX,int endY,JaltaBexAStarPathFinderEvent callBack,int dirs=4){
			if (_isFinding == false) {
				_isFinding = true;
			} else {
				Console.WriteLine ("findPathAsync is running!");
				return;
			}
			// The callback runs on this worker thread and gets null when no path exists.
			// _isFinding is cleared only after it returns, so findPathAsync called from inside the
			// callback logs and returns.
			currentThread = new Thread (delegate() {
				List<JaltaBexAStarPathInfo> retPath = findPath(startX,startY,endX,endY,dirs);
				callBack(retPath);
				_isFinding = false;
			});
			currentThread.Start ();
		}


		public List<JaltaBexAStarPathInfo> findPath(int startX,int startY,int endX,int endY,int dirs=4){
			lock (lockObj) {
				_isFinding = true;
				curDir = dirs;
				resetMapNodes ();
				openList.RemoveRange (0, openList.Count);
				currentX = startX;
				currentY = startY;
				this.endX = endX;
				this.endY = endY;

				// State 1 marks a node as open and 2 as closed; 0, set by the reset, means not yet
				// seen.
				int posIndex = currentX + width * currentY;
				currentNode = pathNodes [posIndex];
				openList.Add (currentNode);
				currentNode.state = 1;

				while (true) {
					addPathNodeToOpenList (currentX + 1, currentY, currentNode);
					addPathNodeToOpenList (currentX, currentY - 1, currentNode);
					addPathNodeToOpenList (currentX, currentY + 1, currentNode);
					addPathNodeToOpenList (currentX - 1, currentY, currentNode);
					if (dirs == 6) {
						// The two extra hex neighbours depend on bLeft: the left column's
						// diagonals when it is set, the right column's otherwise.
						if (currentNode.bLeft) {
							addPathNodeToOpenList (currentX - 1, currentY - 1, currentNode);
							addPathNodeToOpenList (currentX - 1, currentY + 1, currentNode);
						} else {
							addPathNodeToOpenList (currentX + 1, currentY - 1, currentNode);
							addPathNodeToOpenList (currentX + 1, currentY + 1, currentNode);
						}
					} else if (dirs == 8) {
						// Diagonal steps cost 14 against 10 for straight ones.
						addPathNodeToOpenList (currentX + 1, currentY + 1, currentNode,14);
						addPathNodeToOpenList (currentX + 1, currentY - 1, currentNode,14);
						addPathNodeToOpenList (currentX - 1, currentY + 1, currentNode,14);
						addPathNodeToOpenList (currentX - 1, currentY - 1, currentNode,14);
					}

					if (openList.Count > 0) {
						// Sorting with the node type's own comparison brings the next node to
						// expand to index 0, which is then removed and closed.
						openList.Sort ();
						currentNode = openList [0];
						openList.RemoveAt (0);
						currentX = currentNode.X;
						currentY = currentNode.Y;
						currentNode.state = 2;
						if (currentX == this.endX && currentY == this.endY) {
							JaltaBexConsole.writeLine ("找到路径");
							List<JaltaBexAStarPathInfo> retList = new List<JaltaBexAStarPathInfo> ();
							// Walks Parent links back from the goal to the start, whose Parent the
							// reset cleared, then reverses so the list runs from start to goal
							// with both ends included.
							while (currentNode != null) {
								retList.Add (currentNode);
								currentNode = currentNode.Parent;
							}
							retList.Reverse ();
							_isFinding = false;
							return retList;
						}
					} else {
						// An empty open list means every reachable cell was closed without meeting
						// the goal.
						_isFinding = false;
						return null;
					}
				}
			}
		}
		void addPathNodeToOpenList(int posX,int posY,JaltaBexAStarPathInfo parent,int valueG=10){
			if (posX >= width || posX < 0 || posY >= height || posY < 0) {
			} else {
				int posIndex = posX + posY * width;
				JaltaBexAStarPathInfo info = pathNodes [posIndex];
				if (info.WalkAble) {
					if (info.state == 0) {
						info.G = parent.G + valueG;
						// In six-direction mode H is not set here, so it stays 0 from the reset and
						// the search takes the cheapest G.
						if (curDir != 6) {
							// Manhattan distance in step units of 10: from (2, 3) to an end at (5,
							// 1), H is 3 * 10 + 2 * 10 = 50.
							info.H = Math.Abs (posX - endX) * 10 + Math.Abs (posY - endY) * 10;
						}
						info.F = info.G + info.H;
						info.Parent = parent;
						openList.Add (info);
						info.state = 1;
					} else if (info.state == 1) {
						// An open node is re-parented when this route reaches it with a lower G; H
						// is unchanged, so F drops by the same amount. Closed nodes are not
						// revisited.
						if (parent.G+valueG < info.G) {
							info.G = parent.G+valueG;
							info.Parent = parent;
							info.F = info.G + info.H;
						}
					}
				}
			}
		}

		/// <summary>
		/// Aborts a running background search (where the runtime has no Abort, waits for it to
		/// end), then disposes and removes all nodes, so initPathInfoArr must be called again
		/// before the next search.
		/// </summary>
		public void dispose(){
			if (currentThread != null && currentThread.IsAlive) {
				try {
					currentThread.Abort ();
				} catch (PlatformNotSupportedException) {
					currentThread.Join ();
				}
				currentThread = null;
				_isFinding = false;
			}
			foreach (JaltaBexAStarPathInfo info in pathNodes) {
				info.dispose ();
			}
			currentNode = null;
			openList.RemoveRange (0, openList.Count);
			pathNodes.RemoveRange (0, pathNodes.Count);
		}
	}
}
