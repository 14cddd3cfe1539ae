/*
 * Holds the game's fixed RGB palette as static colors. They are reached by position through
 * colorArr and by skin prefix through a dictionary that getSkinColor fills on first use.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
    struct GameColor
    {
        public static Color purple = new Color(164,151,170);
        public static Color green = new Color(117,153,115);
        public static Color yellow = new Color(216,175,135);
        public static Color red = new Color(215,100,100);
        public static Color blue = new Color(105,139,173);
        public static Color gray = new Color(178,178,178);
        public static Color darkGray = new Color(128,128,128);
        public static Color shadow = new Color(12, 12, 12);
        
        /// <summary>
        /// Order sets the index: getColorByIndex(0) is gray, 1 green, 2 purple; indexes outside 0-5
        /// throw.
        /// </summary>
        public static Color[] colorArr = new Color[]{gray,green,purple,yellow,red,blue};
        public static Dictionary<string, Color> colorDict = new Dictionary<string, Color>();

        public static Color TIPS = new Color(216,216,216);

        public static Color getSkinColor()
        {
            // Filled only while empty, so repeat calls add no duplicate keys; a skin other than
            // the three prefixes throws KeyNotFoundException.
            if(colorDict.Count==0)
            {
                colorDict.Add("s1_", gray);
                colorDict.Add("s2_", purple);
                colorDict.Add("s3_", darkGray);
            }
            return colorDict[PopHexagon.skin];
        }

        public static Color getColorByIndex(int index)
        {
            return colorArr[index];
        }
    }
}
