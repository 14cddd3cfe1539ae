/*
 * Settings screen for choosing the rotation control mode, one of three skins and five hexagon
 * colours, then confirming. initLayer lays everything out around the layer's origin and then moves
 * the layer to the screen centre. createButton, createColorButton and createBrickMode add the
 * pieces and route touches to onMouseClick or onSelectColor. Choices go straight into PopHexagon's
 * static preSaveControl and preSaveSkin and the singleton's preSaveColors. isChange records that a
 * selection happened, so confirm saves only then. updateAction animates the two control previews
 * in turn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JaltaBex.PHGame
{
    public class UISettings : JaltaBexUILayer
    {
        public System.Array selectedColor = new int[] { 1, 2, 3, 4, 5 };

        public int rotSpeed = 6;

        /// <summary>
        /// Picks which preview turns next: true means the ring preview, false the button preview.
        /// </summary>
        public bool isButtonDown = false;
        public float rotR = 40;

        /// <summary>
        /// Counts updateAction calls; every 30th one rotates a preview.
        /// </summary>
        public int frameCnt = 0;

        public int curRot = 0;

        /// <summary>
        /// Spinning marker sprites that createButton and onMouseClick move onto the current choice.
        /// </summary>
        public JaltaBexSprite controlSelect = new JaltaBexSprite(PopHexagon.skin + "mode_rot_1");

        public JaltaBexSprite skinSelect = new JaltaBexSprite(PopHexagon.skin + "mode_rot_1");

        public BrickMode ringMode;
        public JaltaBexSprite ringImg = new JaltaBexSprite("ring");
        public JaltaBexSprite fingureImg1 = new JaltaBexSprite("icon_tap");

        public BrickMode buttonMode;
        public JaltaBexSprite buttonImg = new JaltaBexSprite(PopHexagon.skin + "btn_1");
        public JaltaBexSprite fingureImg2 = new JaltaBexSprite("icon_tap");

        /// <summary>
        /// Set by any control, skin or colour interaction; confirm saves settings only when it is
        /// true.
        /// </summary>
        public bool isChange = false;

        public override void updateAction(GameTime time)
        {
            // Trace: at frame 30 with isButtonDown false, the button preview rotates and the flag
            // flips to true; at frame 60 the ring preview rotates. Each preview therefore turns
            // once every 60 frames.
            frameCnt++;

            base.updateAction(time);

            if (frameCnt % 30 == 0)
            {
                if (isButtonDown)
                {
                    var a = BrickData.getInstance().rotateBrick(ringMode.modeArr, true);
                    // initMode gets the rotated array, so the next rotation starts from the shape
                    // now shown.
                    ringMode.initMode(a);
                    isButtonDown = false;
                }
                else
                {
                    var a = BrickData.getInstance().rotateBrick(buttonMode.modeArr, false);
                    buttonMode.initMode(a);
                    isButtonDown = true;
                }
            }
        }

        public void initLayer()
        {
            var bgSprite = new JaltaBexSprite(PopHexagon.skin + "background");
            addChild(bgSprite);

            // Titles at y -320, -140 and 40 head the control row (-230), the skin row (-50) and
            // the colour row (120); confirm sits at 250. All are relative to the layer origin.
            var rotationTitle = new JaltaBexText(Key.RotDre);
            rotationTitle.fontSize = 30;
            rotationTitle.y = -320;
            addChild(rotationTitle);
            rotationTitle.fontColor = GameColor.getSkinColor();
            rotationTitle.showShadow(GameColor.shadow);

            var skinTitle = new JaltaBexText("Skin");
            skinTitle.fontSize = 30;
            addChild(skinTitle);
            skinTitle.y = -140;
            skinTitle.fontColor = GameColor.getSkinColor();
            skinTitle.showShadow(GameColor.shadow);

            var colorTitle = new JaltaBexText("HexColor");
            colorTitle.fontSize = 30;
            addChild(colorTitle);
            colorTitle.y = 40;
            colorTitle.fontColor = GameColor.getSkinColor();
            colorTitle.showShadow(GameColor.shadow);


            // Both markers start at the origin. createButton moves them onto the saved control and
            // skin, overriding the control position set below.
            addChild(controlSelect);
            addChild(skinSelect);

            //control
            controlSelect.position = new Vector2(-100, 150);
            // Each marker turns by minus π per unit of duration and repeats forever, so it spins
            // continuously.
            var a1 = JaltaBexAction.rotateBy(-3.1415925f, 1);
            var a2 = JaltaBexAction.rotateBy(-3.1415925f, 1);

            controlSelect.runAction(JaltaBexAction.repeatForever(a1));
            skinSelect.runAction(JaltaBexAction.repeatForever(a2));


            // The names "ring" and "button" are also the values stored in preSaveControl, which
            // lets createButton put the marker on the saved mode.
            var ringNode = createButton("ring", PopHexagon.skin + "btn_mode", new Vector2(-60, -230), "mode_bg", 0.75f);
            var buttonNode = createButton("button", PopHexagon.skin + "btn_mode", new Vector2(60, -230), "mode_bg", 0.75f);


            // Resets BrickData before the two previews draw their random bricks from it.
            BrickData.getInstance().resetBrick();

            ringMode = createBrickMode("ringMode", ringNode.position, 0.15f);
            buttonMode = createBrickMode("buttonMode", buttonNode.position, 0.15f);

            // Names s1_, s2_ and s3_ are the values stored in preSaveSkin; textures resolve to
            // e.g. "s1_btn_skin_1" and "s1_btn_skin_2".
            createButton("s1_", "s1_btn_skin", new Vector2(-120, -50), "mode_bg", 0.75f);
            createButton("s2_", "s2_btn_skin", new Vector2(0, -50), "mode_bg", 0.75f);
            createButton("s3_", "s3_btn_skin", new Vector2(120, -50), "mode_bg", 0.75f);


            // Buttons hex_1 to hex_5 sit at x -128, -64, 0, 64 and 128. Each shows the texture of
            // its saved colour type, so preSaveColors needs at least five entries.
            for (var i = 1; i <= 5; i++)
            {
                var hexType = PopHexagon.getInstance().preSaveColors[i - 1];
                var pos = new Vector2((i - 3) * 64, 120);
                createColorButton("hex_" + i + "", "hex_" + hexType + "", pos, 0.6f);
            }

            // A null background image means no backing sprite, and scale falls back to 1.
            var confirmBtn = createButton("confirmBtn", PopHexagon.skin + "btn_confirm",
                new Vector2(0, 250), null);
            confirmBtn.setLocalizeText("Confirm");
            confirmBtn.setTextColor(GameColor.getSkinColor());

            // Centring happens last, after every child has been placed in layer-relative
            // coordinates.
            position = JaltaBexGame.centerPos;
        }

        /// <summary>
        /// The backing sprite is turned 90 degrees and scaled to 0.75 of the button. The button has
        /// a single texture and reports to onSelectColor instead of onMouseClick.
        /// </summary>
        public JaltaBexButton createColorButton(string name, string type, Vector2 pos, float scale = 1)
        {
            var bgSprite = new JaltaBexSprite(PopHexagon.skin + "mode_bg");
            addChild(bgSprite);
            bgSprite.setPosition(pos);
            bgSprite.rotation = 1.5707963f;
            bgSprite.setScale(scale * 0.75f);


            var button = new JaltaBexButton(type);
            addChild(button);
            button.position = pos;
            button.name = name;

            button.addEventListener("touch_ended", onSelectColor);
            button.setScale(scale);
            return button;
        }

        public BrickMode createBrickMode(string name, Vector2 pos, float scale)
        {
            // The all-cells backing is added before the random brick, so it is the earlier child
            // at the same position and scale.
            createBgBrickMode(pos, scale);

            var a = BrickData.getInstance().getRandomBrick();

            var m = new BrickMode();
            addChild(m);
            m.initMode(a);
            m.setScale(scale);
            m.setPosition(pos);
            m.isTouchEnabled = false;
            m.name = name;

            return m;
        }

        public void createBgBrickMode(Vector2 pos, float scale)
        {
            var m = new BrickMode();
            addChild(m);
            m.initMode(BrickData.all, true);
            m.setScale(scale);
            m.setPosition(pos);
            m.isTouchEnabled = false;
        }

        /// <summary>
        /// Up and down textures come from type plus "_1" and "_2", with an optional background at
        /// the same spot. If name equals the saved skin or control, the matching marker moves here.
        /// </summary>
        public JaltaBexButton createButton(string name, string type, Vector2 pos, string bgImg, float scale = 1)
        {
            if (bgImg != null)
            {
                var bgSprite = new JaltaBexSprite(PopHexagon.skin + bgImg);
                addChild(bgSprite);
                bgSprite.setPosition(pos);
                bgSprite.setScale(scale);
            }


            var button = new JaltaBexButton(type + "_1", null, type + "_2");
            addChild(button);
            button.setPosition(pos);
            button.name = name;

            button.addEventListener("touch_ended", onMouseClick);
            button.setScale(scale);

            if (name == PopHexagon.preSaveSkin)
            {
                skinSelect.setPosition(pos);
                skinSelect.setScale(scale);
            }
            else if (name == PopHexagon.preSaveControl)
            {
                controlSelect.setPosition(pos);
                controlSelect.setScale(scale);
            }

            return button;
        }

        /// <summary>
        /// index is zero-based but the button names are one-based. Example: index 2 with type 4
        /// stores 4 in preSaveColors[2], and button hex_3 then shows texture hex_4.
        /// </summary>
        public void setHexColor(int index, int type)
        {
            PopHexagon.getInstance().preSaveColors[index] = type;
            (getChildByName("hex_" + (index + 1)) as JaltaBexButton).setTextureUp("hex_" + type + "");
        }

        public void onSelectColor(JaltaBexEvent e)
        {
            if (e.type == "touch_ended")
            {
                // Substring(4) strips "hex_", so "hex_3" gives index 2.
                var index = int.Parse((e.target.name.Substring(4))) - 1;
                PopHexagon.getInstance().showUIColorSelect(index, PopHexagon.getInstance().preSaveColors, this);
                // Marked as changed as soon as the picker opens, before any colour is actually
                // chosen.
                isChange = true;
            }
        }

        public void onMouseClick(JaltaBexEvent e)
        {
            if (e.type == "touch_ended")
            {
                var target = e.target as JaltaBexNode;
                var name = target.name;
                var pos = target.position;

                if (name == "confirmBtn")
                {
                    // Saves only after some change, then shows the mask layer and detaches this
                    // screen.
                    if (isChange) PopHexagon.getInstance().saveSettingsData();

                    PopHexagon.getInstance().showMaskLayer(1);
                    removeFromParent(true);
                }
                else if (name == "ring")
                {
                    // Ring mode sets clockwise rotation; button mode below sets it off.
                    PopHexagon.preSaveControl = name;
                    controlSelect.setPosition(pos);
                    PopHexagon.getInstance().setIsClockwise(true);

                    isChange = true;
                }
                else if (name == "button")
                {
                    PopHexagon.preSaveControl = name;
                    controlSelect.setPosition(pos);
                    PopHexagon.getInstance().setIsClockwise(false);
                    isChange = true;
                }
                else if (name == "s1_")
                {
                    // Skin choices only record the name and move the marker; nothing here reloads
                    // the skin.
                    skinSelect.setPosition(pos);
                    isChange = true;
                    PopHexagon.preSaveSkin = name;
                }
                else if (name == "s2_")
                {
                    skinSelect.setPosition(pos);
                    PopHexagon.preSaveSkin = name;
                    isChange = true;
                }
                else if (name == "s3_")
                {
                    skinSelect.setPosition(pos);
                    PopHexagon.preSaveSkin = name;
                    isChange = true;
                }
            }
        }


        /// <summary>
        /// Only logs when the garbage collector finalises the layer.
        /// </summary>
        ~UISettings()
        {
            JaltaBexConsole.writeLine("###UISettings has deinit...");
        }
    }
}
