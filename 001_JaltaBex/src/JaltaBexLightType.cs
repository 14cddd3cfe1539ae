/*
 * Light kinds: global, point and spot, numbered 0 to 2 by default.
 */
namespace JaltaBex
{
    public enum JaltaBexLightType
    {
        globalLight,
         pointLight,
        spotLight
    }
}
