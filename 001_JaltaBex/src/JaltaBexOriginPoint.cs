/*
 * Two origin corners for coordinates: top-left (0) and bottom-left (1).
 */
namespace JaltaBex
{
    public enum JaltaBexOriginPoint
    {
        TOP_LEFT,
        BOTTOM_LEFT,
    }
}
