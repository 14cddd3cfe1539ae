/*
 * Lays out a small hexagon cluster as a UI layer that takes no touch input. Each positive slot of
 * an int array becomes one sprite. initMode clears old children, stores the array, then runs
 * either the background path or the colored path. Both paths map a slot index to a fixed spot in a
 * 2-3-2 layout and hand it to createHexagon, which sets the sprite's height from its width and
 * whRate. Zero or negative slots leave their spot empty.
 */
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
    public class BrickMode:JaltaBexUILayer
    {
        public static float spaceRate = 1.1486486f;
        /// <summary>
        /// Width divided by height; createHexagon divides a width by it, so a hexagon 150 wide gets
        /// a height of about 165.
        /// </summary>
        public static float whRate = 0.90909094f;
        public static float hexBgWHRate = 0.92045456f;
        public static string key = "hex_";
        public int[]modeArr;

        public void initMode(int[]modeArr,bool isBg = false)
        {
            // Clearing first lets the same layer be rebuilt from a new array without stacking
            // sprites from the previous call.
            this.removeAllChildren(true);
            this.modeArr = modeArr;

            if (isBg)
            {
                initHexBg();
            }
            else
            {
                initHexagon();
            }
            isTouchEnabled=false;
        }

        private void initHexBg()
        {
            for (int i = 0; i < modeArr.Length; i++)
            {
                if (modeArr[i] > 0)
                {
                    int x=0;
                    int y=0;
                    // Slots 0-1 form the row at y -148 (x -85, 85), slots 2-4 the row at y 0 (x
                    // -170, 0, 170) and slots 5-6 the row at y 148; indexes past 6 keep extending
                    // that last row to the right.
                    if (i < 2)
                    {
                        x = i * 170 - 85;
                        y = -148;
                    }
                    else if (i >= 2 && i < 5)
                    {
                        x = (i - 3) * 170;
                    }
                    else
                    {
                        x = (i - 5) * 170 - 85;
                        y = 148;
                    }
                    this.createHexagon(x,y,PopHexagon.skin+"hex_bg",156);
                }
            }
        }

        private void initHexagon()
        {
            for (int i = 0; i < modeArr.Length; i++)
            {
                int idx = modeArr[i];
                if (idx > 0)
                {
                    int x = 0;
                    int y = 0;
                    // Same x positions as initHexBg but with the rows mirrored: slots 0-1 sit at y
                    // 148 and slots 5-6 at y -148.
                    if (i < 2)
                    {
                        x = i * 170 - 85;
                        y = 148;
                    }
                    else if (i >= 2 && i < 5)
                    {
                        x = (i - 3) * 170;
                    }
                    else
                    {
                        x = (i - 5) * 170 - 85;
                        y = -148;
                    }

                    // Slot values are 1-based: a value of 1 picks selectedColors[0], and that
                    // color index is appended to the hex_ prefix to form the texture name.
                    int colorIndex = PopHexagon.getInstance().selectedColors[idx-1];
                    this.createHexagon(x,y,BrickMode.key+colorIndex,150f);
                }
            }
        }

        private void createHexagon(int posX,int posY,string imageNamed,float ww)
        {
            float hh = ww / BrickMode.whRate;
            JaltaBexSprite spBg = new JaltaBexSprite(imageNamed);
            spBg.x = posX;
            spBg.y = posY;
            spBg.size = new Vector2(ww, hh);
            this.addChild(spBg);
        }

        private void initTwo()
        {
            int num = 2;
            for (int i = 0; i < num; i++)
            {
                for (int j = 0; j < num; j++)
                {
                    // Array rows are read bottom-up: for num 2, i=0, j=0 reads index 2 and places
                    // it at (-60, -60), while i=1, j=0 reads index 0 at y 60, so the array's first
                    // row lands at the higher y.
                    int index = (num - i - 1) * num + j;
                    int colorIndex = this.modeArr[index];

                    if (colorIndex > 0)
                    {
                        JaltaBexSprite spBg = new JaltaBexSprite(BrickMode.key+colorIndex);
                        this.addChild(spBg);
                        spBg.x = j * 120 - 60;
                        spBg.y = i * 120 - 60;
                    }
                }
            }
        }

        private void initThree()
        {
            int num = 3;
            for (int i = 0; i < num; i++)
            {
                for (int j = 0; j < num; j++)
                {
                    int index = (num - i - 1) * num + j;
                    int colorIndex = this.modeArr[index];

                    if (colorIndex > 0)
                    {
                        JaltaBexSprite spBg = new JaltaBexSprite(BrickMode.key + colorIndex);
                        this.addChild(spBg);
                        spBg.x = (j - 1) * 120;
                        spBg.y = (i - 1) * 120;
                    }
                }
            }
        }

        ~BrickMode()
        {
            modeArr = null;
            JaltaBexConsole.writeLine("### BrickMode has deinit...");
        }
    }
}
