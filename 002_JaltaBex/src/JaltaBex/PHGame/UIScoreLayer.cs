/*
 * Builds and runs the in-game header above the hexagon board: a score readout on a background
 * sprite, a time readout, an item layer, and restart and pause buttons. initLayer has to run once
 * before use. It places everything from the board position and size on the PopHexagon singleton,
 * so the board must already be laid out. Both buttons send touches to onMouseClick, which tells
 * them apart by node name. updateScore copies the singleton's score into the text, and bounceText
 * plays a short scale pulse on it.
 */
using JaltaBex.Platform;
using Microsoft.Xna.Framework;

namespace JaltaBex.PHGame
{
    public class UIScoreLayer : JaltaBexUILayer
    {
        public JaltaBexText scoreTxt = new JaltaBexText("");
        public JaltaBexText timeTxt = new JaltaBexText("TimeTxt");

        /// <summary>
        /// Static, so every instance shares it; each call to initLayer overwrites it with the
        /// newest layout.
        /// </summary>
        public static Vector2 scoreTxtPos;

        public int scoreColorType = 1;

        public JaltaBexButton restartBtn;
        public JaltaBexButton listBtn;

        /// <summary>
        /// Created with the layer but attached and initialised only inside initLayer.
        /// </summary>
        public UIItemLayer itemLayer = new UIItemLayer();

        public UIScoreLayer()
        {
        }

        public override void dispose()
        {
            // Drops the references to the texts and buttons before the base disposal runs.
            timeTxt = null;
            scoreTxt = null;
            restartBtn = null;
            listBtn = null;
            base.dispose();
        }

        public void initLayer()
        {
            var halfWidth = JaltaBexGame.gameWidth / 2f;

            var pos = PopHexagon.getInstance().boardPos;
            var size = PopHexagon.getInstance().boardSize;

            // One margin serves two spacings: the gap above the board's top edge, and the inset of
            // both buttons from the board's sides.
            var units = 35;
            // The board position is treated as the board's centre, so half the height is
            // subtracted. Example: Y 500 and height 400 give 500 - 200 - 35 = 265, and the score
            // then sits at 205.
            var scoreTopY = pos.Y - size.Y / 2 - units;

            // The score background and score text share this point, 60 above the item layer's row
            // at scoreTopY.
            scoreTxtPos = new Vector2(halfWidth, scoreTopY - 60);

            var scoreSprite = new JaltaBexSprite(PopHexagon.skin + "score_bg");
            addChild(scoreSprite);
            scoreSprite.position = scoreTxtPos;


            addChild(scoreTxt);
            scoreTxt.text = "0";
            scoreTxt.fontColor = GameColor.getSkinColor();
            scoreTxt.fontSize = 30;
            scoreTxt.position = scoreTxtPos;

            addChild(itemLayer);
            itemLayer.initLayer();
            itemLayer.position = new Vector2(halfWidth, scoreTopY);

            // 时间
            timeTxt.position = new Vector2(halfWidth, scoreSprite.y + 40);
            // The time text sits 40 units below the score background and uses the skin colour and
            // the global alpha.
            timeTxt.fontColor = GameColor.getSkinColor();
            timeTxt.fontSize = 20;
            timeTxt.alpha = PopHexagon.globalAlpha;
            //impl the restart & pause areas

            //restart areas
            string btnName = "icon_refresh";
            restartBtn = new JaltaBexButton(PopHexagon.skin + "btn_1", "icon_refresh", PopHexagon.skin + "btn_2");
            addChild(restartBtn);
            // Inset units + 1 from the board's left edge. Example: centre X 262.5 and width 450
            // give 262.5 - 225 + 36 = 73.5.
            restartBtn.x = pos.X - size.X / 2 + units + 1;
            restartBtn.y = scoreTxtPos.Y;

            // onMouseClick matches this name, so it must stay "icon_refresh".
            restartBtn.name = btnName;
            restartBtn.icon.alpha = PopHexagon.globalAlpha;
            restartBtn.addEventListener("touch_ended", onMouseClick);
            restartBtn.setScale(0.75f);


            //pause area      
            btnName = "icon_pause";
            listBtn = new JaltaBexButton(PopHexagon.skin + "btn_1", "icon_pause", PopHexagon.skin + "btn_2");
            addChild(listBtn);
            // Mirrors the restart button, inset the same amount from the board's right edge.
            listBtn.x = pos.X + size.X / 2 - units - 1;
            listBtn.y = scoreTxtPos.Y;


            // onMouseClick matches this name, so it must stay "icon_pause".
            listBtn.name = btnName;
            listBtn.icon.alpha = PopHexagon.globalAlpha;
            listBtn.addEventListener("touch_ended", onMouseClick);

            listBtn.setScale(0.75f);

            // Replaces the placeholder "0" with the current score straight away.
            updateScore();
        }

        public void showItemLayer(bool b)
        {
            itemLayer.isVisible = b;
        }

        /// <summary>
        /// A negative time clears the text. Otherwise the value is shown to two decimals, e.g. 3.5
        /// gives "3.50".
        /// </summary>
        public void updateTimeTxt(double time)
        {
            if (time >= 0) timeTxt.text = time.ToString("f2");
            else timeTxt.text = "";
        }

        /// <summary>
        /// Adds a 180 by 40 mask node holding the score_mask sprite at pos, named "gameBoard" and
        /// kept out of touch handling.
        /// </summary>
        private void createScoreDoor(Vector2 pos)
        {
            var dialogMaskNode = new JaltaBexMaskNode(180, 40,
                new JaltaBexSprite(PopHexagon.skin + "score_mask"));
            addChild(dialogMaskNode);
            dialogMaskNode.position = pos;
            dialogMaskNode.name = "gameBoard";
            dialogMaskNode.isTouchEnabled = false;
        }

        private void restartGameCallback(JaltaBexEvent e)
        {
            // A null event is the desktop path, which restarts with no dialog; otherwise only the
            // dialog's OK restarts.
            if (e == null || (int)e.data == (int)JaltaBexDialogState.OK)
            {
                PopHexagon.getInstance().restartGame();
            }
        }

        private void onMouseClick(JaltaBexEvent e)
        {
            if (e.type == "touch_ended")
            {
                // Both buttons are ignored while the game is about to end or an item is in use, so
                // neither restart nor pause can interrupt those states.
                if (PopHexagon.getInstance().isReadyGameOver) return;
                if (UIItemLayer.isItemUsing == true) return;

                var btnName = e.target.name;
                if (btnName == "icon_refresh")
                {
                    // Desktop restarts at once. Other platforms show a localized confirm dialog
                    // whose result comes back through restartGameCallback.
                    if (JaltaBexGame.isDesktop)
                    {
                        restartGameCallback(null);
                    }
                    else
                    {
                        var restart = JaltaBexLocalizedString.getString(Key.ALERT_TITLE);
                        var msg = JaltaBexLocalizedString.getString(Key.RESTART_ALERT_MSG);
                        JaltaBexDialogManager.current.showDialog(restart, msg, restartGameCallback);
                    }
                }
                else if (btnName == "icon_pause")
                {
                    // Pause does nothing once the game is over; otherwise the pause screen opens
                    // through the game-over UI path.
                    if (PopHexagon.getInstance().isGameOver) return;

                    PopHexagon.getInstance().showUIGameOver(UIType.Pause);
                }
            }
        }


        /// <summary>
        /// Showing the score door means hiding the item layer; hideScoreDoor does the reverse.
        /// </summary>
        public void showScoreDoor()
        {
            showItemLayer(false);
        }

        public void hideScoreDoor()
        {
            showItemLayer(true);
        }

        public void showLayer()
        {
            updateScore();
        }

        public void hideLayer()
        {
        }

        public void bounceBestScore()
        {
        }

        public void bounceScore()
        {
            bounceText(scoreTxt);
        }

        public void bounceText(JaltaBexText txt)
        {
            // Returns early while any action is running, so repeated score changes don't stack
            // pulses.
            if (txt.hasActions()) return;

            // Snaps to 0.8, grows to 1.125 over 0.035, then settles at 1 over another 0.035.
            txt.setScale(0.8f);
            var a1 = JaltaBexAction.scale(1.125f, 0.035f);
            var a2 = JaltaBexAction.scale(1, 0.035f);
            var b = JaltaBexAction.sequence(a1, a2);
            txt.runAction(b);
        }

        public void updateScore()
        {
            // Appending "" turns the integer score into its text form.
            scoreTxt.text = PopHexagon.getInstance().score + "";
        }

        /// <summary>
        /// Only logs when the garbage collector finalises the layer.
        /// </summary>
        ~UIScoreLayer()
        {
            JaltaBexConsole.writeLine("### UIScoreLayer has deinit...");
        }
    }
}
