/*
 * Base scene that sizes itself from the global game size and scale and stacks three child layers:
 * game, UI and top. Touches reach the top layer first and reach the UI layer only when the top
 * layer returns false; drawing is handed to JaltaBexRender.current. The optional close button
 * changes scene behind a black mask that fades in, runs the change and fades out. Game data is
 * read and written through JaltaBexGameData.current. dispose marks the scene as disposed first,
 * saves that data, then removes the layers and clears listeners on the keyboard and platform
 * managers, so later touch and action updates return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using JaltaBex.Embed;

namespace JaltaBex
{
    public class JaltaBexGameScene : JaltaBexContainer
    {
        public JaltaBexGameLayer gameLayer; //游戏场景图层
        public JaltaBexUILayer uiLayer; //游戏ui图层
        public JaltaBexTopLayer topLayer; //顶层用于显示加载及弹出对话

        public float gameWidth;
        public float gameHeight;
        /// <summary>
        /// Not set by the constructor; navigateTo calls through it, and dispose sets it to null.
        /// </summary>
        public JaltaBexGame game;

        public String dir;
        public String font;  //字体资源目录
        public String lan;   //语言 cn: en zh-Hant


        private JaltaBexFPSText _fpsText;
        private Boolean bShowFPS=false;


        /// <summary>
        /// 跳转场景
        /// </summary>
        public string navigateToScene = null;

        /// <summary>
        /// Set first in dispose; updateTouchEvent and updateAction check it so no input or action
        /// runs on a scene whose layers are gone.
        /// </summary>
        private Boolean _isDisposed = false;

        /// <summary>
        /// Order matters: gameWidth is set before setNavigateToScene places the close button from
        /// it, and topLayer exists before the button is added to it. The layers are added as
        /// gameLayer, then uiLayer, then topLayer.
        /// </summary>
        public JaltaBexGameScene(String dir = "Content", String font = "font", String lan = "en", string navigateTo=null) : base()
        {
            Vector2 gameSize = JaltaBexGame.gameSize;
            float gameScale = JaltaBexGame.gameScale;
            this.dir = dir;
            this.font = font;
            this.lan = lan;

            this.setOriginalSize(gameSize);//画布

            this.setScale(gameScale);
            this.updateParamters();

            this.gameWidth = gameSize.X;
            this.gameHeight = gameSize.Y;

            gameLayer = new JaltaBexGameLayer();
            gameLayer.name = "gameLayer";
            this.addChild(gameLayer);

            uiLayer = new JaltaBexUILayer();
            uiLayer.name = "uiLayer";
            this.addChild(uiLayer);


            topLayer = new JaltaBexTopLayer();
            topLayer.name = "topLayer";
            this.addChild(topLayer);

            setNavigateToScene(navigateTo);
        }

        public virtual void initScene()
        {

        }



        /// <summary>
        /// Only a non-null name adds the button. It sits 24 units in from the right edge and the
        /// top, for example at (1256, 24) for a game 1280 wide, scaled to 0.35.
        /// </summary>
        private void setNavigateToScene(string name)
        {
            this.navigateToScene = name;

            if (this.navigateToScene != null)
            {
                //创建切换场景按钮
                Texture2D sceneCommonBtn = JaltaBexEmbedResource.getTexture("scene_close_btn_1", "png");
                Texture2D sceneCommonBtn2 = JaltaBexEmbedResource.getTexture("scene_close_btn_2", "png");
                JaltaBexButton btn = new JaltaBexButton(sceneCommonBtn, sceneCommonBtn2);
                btn.x = this.gameWidth - 24;
                btn.y = 24;
                btn.setScale(0.35f);
                this.topLayer.addChild(btn);
                btn.name = "close";
                btn.addEventListener("touch_ended", this.onTouchHandler);

            }


        }

        /// <summary>
        /// Reacts only to touch_ended from the node named "close". It starts a one-second mask with
        /// onNavigateToScene as the action at its midpoint.
        /// </summary>
        private void onTouchHandler(JaltaBexEvent e)
        {
            if (e.type == "touch_ended")
            {
                //触摸结束
                String name = e.target.name;
                if (name == "close")
                {
                    this.showMask(1 , onNavigateToScene);
                }


            }
        }



        private void onNavigateToScene()
        {
            this.navigateTo(this.navigateToScene);
        }

        public void navigateTo(String scene)
        {
            //跳转后会造成当前场景被释放
            this.game.onChangeScene(scene);
        }

        public void showMaskLayer(float time=1)
        {
            this.showMask(time);
        }

        public void showMaskLayer(JaltaBexHandler handler=null)
        {
            this.showMask(1, handler);
        }

        /// <summary>
        /// Adds a full-screen black sprite to topLayer. With a handler, the sprite starts
        /// transparent, fades in over half of time, runs the handler, fades out over the other half
        /// and removes itself: time 1 gives 0.5 s in and 0.5 s out. Without a handler, it fades
        /// from its starting alpha to 0 over the whole time, then removes itself.
        /// </summary>
        public void showMask(float time, JaltaBexHandler handler=null)
        {
            JaltaBexSprite sprite = new JaltaBexSprite(Color.Black);
            sprite.isTouchEnabled = true;
            sprite.size = JaltaBexGame.gameSize;
            sprite.setPosition(JaltaBexGame.centerPos);
            this.topLayer.addChild(sprite);

            if (handler != null)
            {
                sprite.alpha = 0;
                double stime = time / 2;
                JaltaBexAction action1 = JaltaBexAction.fadeAlpha(1, stime);
                JaltaBexAction action2 = JaltaBexAction.runBlock(handler, 0);
                JaltaBexAction action3 = JaltaBexAction.fadeAlpha(0, stime);
                JaltaBexAction action4 = JaltaBexAction.removeFromParent();
                JaltaBexAction action = JaltaBexAction.sequence(action1, action2, action3, action4);
                sprite.runAction(action);
            }
            else
            {
                JaltaBexAction action1 = JaltaBexAction.fadeAlpha(0, time);
                JaltaBexAction action2 = JaltaBexAction.removeFromParent();
                JaltaBexAction action = JaltaBexAction.sequence(action1, action2);
                sprite.runAction(action);
            }
        }

        public Texture2D getResource(String name)
        {
            return JaltaBexGame.getResource(name);
        }

        public void addLight(JaltaBexLight light)
        {
            //添加光效
            JaltaBexRender.current.addLight(light);
        }

        public void removeLight(JaltaBexLight light)
        {
            //移除光效
            light.dispose();
        }


        /// <summary>
        /// Creates the counter only when none exists, so fontSize applies only when it is first
        /// created. Turning it off removes and drops the counter, so a later true builds a new one
        /// with the new size.
        /// </summary>
        public void showFPS(Boolean b,float fontSize=16)
        {

            if (b)
            {
                if (_fpsText == null)
                {
                    _fpsText = new JaltaBexFPSText();
                    _fpsText.setFontSize(fontSize);
                    topLayer.addChild(_fpsText);
                }
            }
            else
            {
                if (_fpsText != null)
                {
                    _fpsText.removeFromParent(true);
                    _fpsText = null;
                }
            }
            this.bShowFPS = b;
            JaltaBexConsole.writeLine("showFPS:"+bShowFPS);
        }


        public void addGameObject(JaltaBexNode node)
        {
            gameLayer.addChild(node);
        }


        public void addUIObject(JaltaBexNode node)
        {
            uiLayer.addChild(node);
        }

        public void addUIObjectAt(JaltaBexNode node, int index)
        {
            uiLayer.addChildAt(node, index);
        }

        public JaltaBexNode getUIObjectByName(string name)
        {
            return uiLayer.getChildByName(name);
        }

        public void addUIAtTopLayer(JaltaBexNode node)
        {
            this.topLayer.addChild(node);
        }







        /// <summary>
        /// Every touch type, including touch_move, is first dispatched as an event on the scene
        /// itself, and touch_move goes no further. Other types go to topLayer and, only if it
        /// returns false, to uiLayer; gameLayer gets no touches here. A topLayer handler can change
        /// scene and dispose this one, which sets uiLayer to null, so the flag is checked again
        /// before uiLayer. The result is false in every case.
        /// </summary>
        public override bool updateTouchEvent(String type, Vector2 pos)
        {
            if (_isDisposed == false)
            {

                this.dispatchEvent(type, pos);

                if (type != "touch_move")
                {
                    //优先处理topLayer
                    if (this.topLayer.updateTouchEvent(type, pos) == false)
                    {
                        //然后处理uiLayer
                        if (_isDisposed == false)
                        {
                            //Updat方法回释放game导致为null
                            this.uiLayer.updateTouchEvent(type, pos);
                        }
                    }


                }

            }

            return false;

        }


        /// <summary>
        /// The batch argument is not used; JaltaBexRender.current draws the whole scene tree.
        /// </summary>
        public override void updateDraw(SpriteBatch batch)
        {

            JaltaBexRender.current.render(this);

        }

        public override void updateAction(GameTime gameTime)
        {
            if (_isDisposed)
            {
                return;
            }
            base.updateAction(gameTime);

        }


        public bool isDisposed
        {
            get
            {
                return _isDisposed;
            }
        }

        /// <summary>
        /// The flag is set before anything else so that touch and action updates arriving during
        /// teardown return early. Data is saved first through the virtual saveGameData, which
        /// subclasses can override. The default save uses the one-second throttle, so it is skipped
        /// if a save happened within the last second of game time. Finally, every listener is
        /// removed from the keyboard and the ad, dialog and IAP managers, whoever added it.
        /// </summary>
        public override void dispose()
        {
            _isDisposed = true;
             
            //存储数据
            saveGameData();

            // _tipsArr is null from here on, so showTips must not be called on a disposed scene.
            _tipsArr.RemoveRange(0, _tipsArr.Count);
            _tipsArr = null;

            this.game = null;

            // Removes the FPS counter while topLayer still exists to hold it.
            showFPS(false);

            if (gameLayer != null)
            {
                gameLayer.removeFromParent(true);
                gameLayer = null;
            }
            if (uiLayer != null)
            {
                uiLayer.removeFromParent(true);
                uiLayer = null;
            }
            if (topLayer != null)
            {
                topLayer.removeFromParent(true);
                topLayer = null;
            }


            JaltaBexKeyBoard.current.removeAllEventListeners();

            JaltaBex.Platform.JaltaBexAdManager.getInstance().removeAllEventListeners();
            JaltaBex.Platform.JaltaBexDialogManager.current.removeAllEventListeners();
            JaltaBex.Platform.JaltaBexIAPManager.current.removeAllEventListeners();



        }


        /// <summary>
        /// Runs only when the garbage collector reclaims the scene, and only logs.
        /// </summary>
        ~JaltaBexGameScene()
        {
            JaltaBexConsole.writeLine("### JaltaBexGameScene has deinit...");
        }


        /// <summary>
        /// Thin wrappers over JaltaBexGameData.current that read and write the active folder's
        /// in-memory dictionary.
        /// </summary>
        public object readGameData(string key)
        {
            return JaltaBexGameData.current.getGameData(key);
        }

        public void saveGameData(string key, object value, bool bSave = false)
        {
            JaltaBexGameData.current.setGameData(key, value, bSave);
        }

        /// <summary>
        /// Called by dispose; the default saves through saveCurGameData with its one-second
        /// throttle.
        /// </summary>
        public virtual void saveGameData()
        {
            JaltaBexGameData.current.saveCurGameData();
        }

        public void showLaunchScreen()
        {
            //显示启动屏幕
            JaltaBexLaunchScreen launchScreen = new JaltaBexLaunchScreen();
            launchScreen.initLayer();
            this.topLayer.addChild(launchScreen);
        }


        /// <summary>
        /// Runs only when the scene has no running action, so calls made during a shake, or during
        /// any other action on the scene, do nothing. The scene moves to two random points and
        /// back. Each point is offset from the current position by getRandomNum(0, 11) - 5 on each
        /// axis. Each move takes duration / 3: the default 0.125 gives about 0.042 s per move. The
        /// three moves repeat repeatCount times.
        /// </summary>
        public void shake(double duration=0.125, int repeatCount=1)
        {

            if (this.hasActions() == false)
            {//防止震动未完成重复震动
                Vector2 pos1 = this.position;
                Vector2 pos2 = new Vector2(pos1.X + JaltaBexRandom.getRandomNum(0, 11) - 5, pos1.Y + JaltaBexRandom.getRandomNum(0, 11) - 5);
                Vector2 pos3 = new Vector2(pos1.X + JaltaBexRandom.getRandomNum(0, 11) - 5, pos1.Y + JaltaBexRandom.getRandomNum(0, 11) - 5);

                JaltaBexAction action1 = JaltaBexAction.move(pos2, duration / 3);
                JaltaBexAction action2 = JaltaBexAction.move(pos3, duration / 3);
                JaltaBexAction action3 = JaltaBexAction.move(pos1, duration / 3);
                JaltaBexAction action4 = JaltaBexAction.sequence(action1, action2, action3);
                JaltaBexAction action5 = JaltaBexAction.repeat(action4, repeatCount);
                this.runAction(action5);
            }

        }

        /// <summary>
        /// Texts of the tips now on screen; a text listed here is not shown again until its tip
        /// finishes.
        /// </summary>
        private List<string> _tipsArr = new List<string>();

        /// <summary>
        /// Example: fontSize 16 gives a background 22 high, while fontSize 8 gives 14, which is
        /// raised to 16. The width is the text width plus 6, at least 16. The tip rises to 200
        /// above the centre over 2.5 s, fades over 1.25 s and is removed, 3.75 s in all.
        /// </summary>
        public void showTips(string msg,Color color ,float fontSize=16)
        {
            int sameInd = this._tipsArr.IndexOf(msg);

            if (sameInd >= 0)
            {
            }
            else
            {
                this._tipsArr.Add(msg);

                float px = this.gameWidth / 2;
                float py = this.gameHeight / 2;
                //出现提示语句
                JaltaBexUILayer layer = new JaltaBexUILayer();
                layer.isTouchEnabled = false;
                this.addUIObject(layer);
                layer.position = new Vector2(px, py);

                //背景
                Texture2D bgTexture = JaltaBexEmbedResource.getTexture("tips_bg_1", "png");
                JaltaBexSprite bg = new JaltaBexSprite(bgTexture);
                bg.scale9Grid = new Rectangle(8, 8, 16, 16);//单图多尺寸
                bg.color = Color.Black;
                bg.alpha = 0.5f;
                bg.height = fontSize + 6;
                layer.addChild(bg);
                if (bg.height < 16)
                {
                    bg.height = 16;
                }
                JaltaBexText text = new JaltaBexText(msg);
                text.fontColor = color;
                layer.addChild(text);

                text.fontSize = fontSize;
                text.alpha = 0.85f;

                // Measured after fontSize is set, so the background fits the final text size.
                bg.width = text.width + 6;
                if (bg.width < 16)
                {
                    bg.width = 16;
                }



                JaltaBexAction action1 = JaltaBexAction.moveY(py - 200, 2.5);
                JaltaBexAction action2 = JaltaBexAction.fadeAlpha(0, 1.25);
                JaltaBexAction action3 = JaltaBexAction.removeFromParent();
                JaltaBexAction action4 = JaltaBexAction.sequence(action1, action2, action3);

                layer.runAction(action4,delegate {


                    // Looked up again at completion, because other tips may have been removed in
                    // the meantime and shifted the indexes.
                    sameInd = this._tipsArr.IndexOf(msg);
                    if (sameInd >= 0)
                    {
                        //移除掉相同的提示
                        this._tipsArr.RemoveAt(sameInd);
                    }
                });
            }
        }



    }
}
