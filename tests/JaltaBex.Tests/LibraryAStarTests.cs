/*
 * Tests the A* path finder: a grid is built from rows of text, the search runs off the test
 * thread, and the path (or null) is handed to a callback. One helper turns the rows into nodes.
 * Another blocks until the callback has fired and records which thread ran it. The last test
 * disposes the finder in the middle of a long search and then reuses it on a new grid.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JaltaBex;
using Xunit;

namespace JaltaBexTests
{
    public class LibraryAStarTests
    {
        // 8 x 6, '#' is a wall; the way from the left to the right side is through row 5.
        private static readonly string[] grid =
        {
            "...#....",
            "...#....",
            "...#....",
            "...#....",
            "...#....",
            "........",
        };

        /// <summary>
        /// Adds nodes row by row, so the list is in row-major order. The width passed with it to
        /// initPathInfoArr is the row length, which is 8 for the grid above.
        /// </summary>
        private static List<JaltaBexAStarPathInfo> nodes(string[] rows)
        {
            var list = new List<JaltaBexAStarPathInfo>();
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    list.Add(new JaltaBexAStarPathInfo { X = x, Y = y, WalkAble = rows[y][x] != '#' });
            return list;
        }

        /// <summary>
        /// Turns the callback into a blocking call. The callback stores the path and its own thread
        /// id, then sets the event. A null path from the callback comes back here as null.
        /// </summary>
        private static List<JaltaBexAStarPathInfo> findAsync(JaltaBexAStarPathFinder finder, int sx, int sy, int ex, int ey, out int threadId)
        {
            List<JaltaBexAStarPathInfo> result = null;
            int thread = -1;
            var done = new ManualResetEventSlim();
            finder.findPathAsync(sx, sy, ex, ey, path =>
            {
                result = path;
                thread = Thread.CurrentThread.ManagedThreadId;
                done.Set();
            });
            // If the callback never runs within 5 s, the test fails here instead of hanging.
            Assert.True(done.Wait(5000));
            threadId = thread;
            return result;
        }

        [Fact]
        public void FindsTheShortestPathOnItsThreadAndHandsItToTheCallback()
        {
            var finder = new JaltaBexAStarPathFinder();
            finder.initPathInfoArr(nodes(grid), 8);
            int threadId;
            var path = findAsync(finder, 1, 0, 6, 0, out threadId);

            // The callback must run on a thread other than the test's own.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, threadId);
            // Down 5, right 5, up 5: 15 steps, 16 nodes, each next to the one before.
            Assert.Equal(16, path.Count);
            Assert.Equal(new[] { 1, 0 }, new[] { path[0].X, path[0].Y });
            Assert.Equal(new[] { 6, 0 }, new[] { path[15].X, path[15].Y });
            // Each step must land on a walkable node at Manhattan distance exactly 1, so diagonal
            // moves and jumps fail the test.
            for (int i = 1; i < path.Count; i++)
            {
                Assert.True(path[i].WalkAble);
                Assert.Equal(1, Math.Abs(path[i].X - path[i - 1].X) + Math.Abs(path[i].Y - path[i - 1].Y));
            }
            // Once the callback has run, the finder no longer reports a search in progress.
            Assert.False(finder.isFinding);
        }

        [Fact]
        public void HandsNoPathToTheCallbackWhenTheGoalIsWalledOff()
        {
            var rows = (string[])grid.Clone();
            // Row 5 now also has a wall at x = 3, so that column blocks every row and no path can
            // reach the right side.
            rows[5] = "...#....";
            var finder = new JaltaBexAStarPathFinder();
            finder.initPathInfoArr(nodes(rows), 8);
            int threadId;
            Assert.Null(findAsync(finder, 1, 0, 6, 0, out threadId));
        }

        [Fact]
        public void DisposeDuringASearchLeavesTheFinderReadyForANewGrid()
        {
            // 80 x 80 with the goal walled off: the search runs through the whole grid.
            var rows = new string[80];
            // Each row is 78 open cells, a wall at x = 78, then an open cell at x = 79. The goal
            // (79, 0) is cut off, and all 78 × 80 reachable nodes get searched.
            for (int y = 0; y < rows.Length; y++)
                rows[y] = new string('.', 78) + "#.";
            var finder = new JaltaBexAStarPathFinder();
            finder.initPathInfoArr(nodes(rows), 80);
            // The callback ignores its result; the search is only started so that dispose meets it
            // still running.
            finder.findPathAsync(0, 0, 79, 0, path => { });
            finder.dispose();
            Assert.False(finder.isFinding);

            // Reusing the finder on the 8-wide grid must give the normal 16-node path, so nothing
            // from the 80 × 80 search may be left over.
            finder.initPathInfoArr(nodes(grid), 8);
            int threadId;
            Assert.Equal(16, findAsync(finder, 1, 0, 6, 0, out threadId).Count);
        }
    }
}
