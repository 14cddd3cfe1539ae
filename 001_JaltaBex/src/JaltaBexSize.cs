namespace JaltaBex
{
    /// <summary>
    /// A width and a height in game units.
    /// </summary>
    public class JaltaBexSize
    {
        public float width;
        public float height;

        public JaltaBexSize(float width, float height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
