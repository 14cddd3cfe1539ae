using System.Collections.Generic;

namespace JaltaBex.PHGame
{
    /// <summary>
    /// The pieces. A piece is an int[7] over a 7-cell hexagon: slot 3 is the centre, 2 and 4 its
    /// left and right neighbours, 5 and 6 the upper pair and 0 and 1 the lower pair on screen.
    /// 0 is an empty slot and 1..5 the brick type, one type per piece.
    /// </summary>
    public class BrickData
    {
        private static BrickData instance = null;

        public static int[] all = new int[] { 1, 1, 1, 1, 1, 1, 1 };

        // Where each slot's value goes in one clockwise turn on screen: 0 to 2, 1 to 0, 2 to 5,
        // 3 stays, 4 to 1, 5 to 6 and 6 to 4.
        private static int[] clockwiseTo = new int[] { 2, 0, 5, 3, 1, 6, 4 };

        private List<int[]> shapes = new List<int[]>();
        private List<int[]> pool = new List<int[]>();

        public static BrickData getInstance()
        {
            if (instance == null)
            {
                instance = new BrickData();
            }
            return instance;
        }

        /// <summary>
        /// The shapes, each in one position; getRandomBrick turns them.
        /// </summary>
        public void initData()
        {
            shapes.Clear();
            shapes.Add(new int[] { 0, 0, 0, 1, 0, 0, 0 }); // one cell
            shapes.Add(new int[] { 0, 0, 0, 1, 1, 0, 0 }); // two cells
            shapes.Add(new int[] { 0, 0, 1, 1, 1, 0, 0 }); // line of three
            shapes.Add(new int[] { 0, 1, 0, 1, 1, 0, 0 }); // triangle
            shapes.Add(new int[] { 0, 0, 1, 1, 0, 0, 1 }); // bent three
            shapes.Add(new int[] { 1, 1, 0, 1, 1, 0, 0 }); // rhombus
            shapes.Add(new int[] { 0, 0, 1, 1, 1, 0, 1 }); // line with a hook
            shapes.Add(new int[] { 1, 0, 0, 1, 0, 0, 1 }); // line through the centre, slanted
            resetBrick();
        }

        /// <summary>
        /// Refills the pool, so the next pieces drawn are different shapes.
        /// </summary>
        public void resetBrick()
        {
            pool.Clear();
            pool.AddRange(shapes);
        }

        public int[] getRandomBrick()
        {
            if (pool.Count == 0)
            {
                resetBrick();
            }
            int[] shape = pool[JaltaBexRandom.getRandomInt(0, pool.Count)];
            pool.Remove(shape);

            int type = JaltaBexRandom.getRandomInt(1, 6);
            int[] arr = new int[7];
            for (int i = 0; i < 7; i++)
            {
                arr[i] = shape[i] * type;
            }
            for (int r = JaltaBexRandom.getRandomInt(0, 6); r > 0; r--)
            {
                arr = rotateBrick(arr, true);
            }
            return arr;
        }

        /// <summary>
        /// Returns a new array turned by 60 degrees; the one passed in is left as it is.
        /// </summary>
        public int[] rotateBrick(int[] arr, bool isClockwise)
        {
            int[] result = new int[7];
            for (int i = 0; i < 7; i++)
            {
                if (isClockwise)
                {
                    result[clockwiseTo[i]] = arr[i];
                }
                else
                {
                    result[i] = arr[clockwiseTo[i]];
                }
            }
            return result;
        }
    }
}
