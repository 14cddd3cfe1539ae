namespace JaltaBex
{
    /// <summary>
    /// One cell of a match board: its grid index, its position, what it holds and its score.
    /// </summary>
    public class JaltaBexMatchObjectInfo
    {
        public int type;
        public object data;
        public int ix;
        public int iy;
        public float posX;
        public float posY;
        public int score;
        public int totalScore;
    }
}
