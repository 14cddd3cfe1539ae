/*
 * Holds the game instance in static fields and runs one scene at a time on a
 * Microsoft.Xna.Framework Game. The constructor sets up the GraphicsDeviceManager. Once the device
 * exists, onCreateDevice records the screen size, derives the design-space game size and scale,
 * starts rendering and events, and then calls initGame, which is expected to start a scene through
 * runGameScene. Each scene switch disposes the previous scene and points the shared content
 * manager and the JSON, localisation, game-data and audio loaders at the new scene's directory.
 * Every frame the host calls updateAction, which turns mouse or touch input into touch events in
 * game coordinates and advances timers and the scene, and then updateDraw, which renders it. The
 * static helpers load content through the shared manager and log failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

using JaltaBex.Embed;
using JaltaBex.Platform;

namespace JaltaBex
{
    /* This the main game manager class. It can run different scenes and global setting for game. */
    public class JaltaBexGame : JaltaBexEventDispatcher
    {
        /// <summary>
        /// The constructor overwrites this with its api argument, so DirectX only holds until the
        /// first instance is built.
        /// </summary>
        public static JaltaBexAPIPlatform apiPlatform = JaltaBexAPIPlatform.DirectX;
        /* Store current JaltaBexGame instance*/
        public static JaltaBexGame current = null;
        /// <summary>
        /// Viewport size in pixels, read in onCreateDevice. updateMouseEvent checks the cursor
        /// against these bounds.
        /// </summary>
        private static int _fullWidth = 0;

        private static int _fullHeight = 0;

        /// <summary>
        /// Game size in design units. One axis equals the design size and the other follows the
        /// viewport aspect ratio; see onCreateDevice.
        /// </summary>
        private static float _gameWidth = 0;
        private static float _gameHeight = 0;

        private static float _aspectRatio = 0;
        /// <summary>
        /// Screen pixels per game unit. Every input position is divided by it to get game
        /// coordinates. It stays 1 until the device is created.
        /// </summary>
        private static float _gameScale = 1.0f;
        public static GraphicsDevice device;   // Store current graphic device
        /// <summary>
        /// Replaced by setContentDirectory on each scene switch. The static loaders below read it,
        /// so before the first scene they fall into their catch branch.
        /// </summary>
        public static JaltaBexContentManager contentManager;   // Store current content
        /// <summary>
        /// Reloaded from the scene's font name on every scene switch.
        /// </summary>
        public static SpriteFont defaultFont = null;
        public GraphicsDeviceManager gdm;
        public Game game;

        public JaltaBexPlatformInfo platformInfo
        {
            get
            {
                // Delegates to the game manager singleton. The constructor already reads it
                // through setPlatform, before initGameManager has run.
                return JaltaBexGameManager.current.platformInfo;
            }
        }

        public float timeScale
        {
            get { return _timeScale; }
            set
            {
                _timeScale = value;
                // Turns the scale into a tick count out of 60: 1 gives 0, 0.5 gives 30, and 0.25
                // gives 45.
                _frameTickCount = (int)Math.Round((1f - value) * 60f);
            }
        }

        public float frameRate
        {
            get { return _frameRate; }
            set
            {
                // The 30 default is only stored. TargetElapsedTime changes only when this setter
                // runs while a game is attached, for example 30 gives fixed steps of about 33.3
                // ms.
                _frameRate = value;
                if (game != null)
                {
                    game.TargetElapsedTime = System.TimeSpan.FromSeconds(1f / _frameRate);
                    game.IsFixedTimeStep = true;
                }
            }
        }

        public static double getTimer()
        {
            // Returns the seconds cached by updateAction, so the value is 0 before the first
            // update and constant within a frame.
            return _curGameTime;
        }

        /// <summary>
        /// Content managers cached by scene directory, so returning to a directory reuses its
        /// manager and whatever it has already loaded.
        /// </summary>
        public Dictionary<string, JaltaBexContentManager> contentManagers = new Dictionary<string, JaltaBexContentManager>();
        public static Vector2 gameSize
        {
            get
            {
                // Builds a new Vector2 on each call, so changing the result does not change the
                // stored size.
                return new Vector2(_gameWidth, _gameHeight);
            }
        }

        public static Vector2 screenSize
        {
            get { return new Vector2(_fullWidth, _fullHeight); }
        }

        public static Vector2 centerPos
        {
            get { return new Vector2(_gameWidth / 2.0f, _gameHeight / 2.0f); }
        }

        public static int screenWidth
        {
            get { return _fullWidth; }
        }

        public static int screenHeight
        {
            get { return _fullHeight; }
        }

        public static double curGameTime
        {
            get { return _curGameTime; }
        }

        public static float gameWidth
        {
            get { return _gameWidth; }
        }

        public static float gameHeight
        {
            get { return _gameHeight; }
        }

        public static float aspectRatio
        {
            get { return _aspectRatio; }
        }

        public static float gameScale
        {
            get { return _gameScale; }
        }

        /// <summary>
        /// Background colour handed to each scene started by runGameScene and kept in step by
        /// setBackgroundColor.
        /// </summary>
        public Color color = Color.DarkGray;

        public bool isGamePause
        {
            get { return _bGamePause; }
            set
            {
                // Dispatches on every assignment, even when the value is unchanged, so listeners
                // can receive repeated game_pause or game_resume events.
                _bGamePause = value;
                if (value)
                {
                    dispatchEvent("game_pause", null, null);
                }
                else
                {
                    dispatchEvent("game_resume", null, null);
                }
            }
        }

        public JaltaBexGameScene scene { get { return _scene; } }

        /// <summary>
        /// Read in onCreateDevice to switch to point sampling. Changes made after the device exists
        /// go through setPixelGame.
        /// </summary>
        public bool isPixelGame = false;

        public SamplerState samplerState = SamplerState.LinearClamp;

        private JaltaBexOriginPoint _originPos = JaltaBexOriginPoint.TOP_LEFT;

        public void setOriginPoint(JaltaBexOriginPoint pos)
        {
            _originPos = pos;
        }

        /// <summary>
        /// Design size in game units. onCreateDevice keeps either its height or its width fixed,
        /// depending on _bFixedHeight.
        /// </summary>
        private JaltaBexSize _designSize = new JaltaBexSize(800, 480);
        /// <summary>
        /// Becomes the back buffer size on desktop only. On other platforms the device decides the
        /// viewport.
        /// </summary>
        private JaltaBexSize _windowSize = new JaltaBexSize(800, 480);

        /// <summary>
        /// Kept so that runGameScene can reapply the FPS display to each new scene.
        /// </summary>
        private bool bShowFPS = false;
        private bool _bGamePause = false;

        private bool _bRequestFullScreen = false;
        private bool _bFixedHeight = true; // 如果是true 设计尺寸按高度换算　false则按宽度换算
        private bool _bOrientLandScape = true;
        private JaltaBexGameScene _scene;

        /// <summary>
        /// Set at the end of onCreateDevice. Until then updateAction only records the time.
        /// </summary>
        private bool _isGameInit = false; //is init opengl context.
        private float _timeScale = 1.0f;
        private int _frameTickCount = 0;
        private float _frameRate = 30.0f;

        private string language = "en";

        public static JaltaBexGame getInstatnce()
        {
            return current;
        }

        /// <summary>
        /// True until the first scene runs, so the launch screen appears once per game instance.
        /// </summary>
        private bool _isFirstRun = true;

        private static bool _isDesktop = true;

        public static bool isDesktop
        {
            get
            {
                return _isDesktop;
            }
        }

        private void setPlatform()
        {
            // Linux, Windows and macOS count as desktop, which means mouse and keyboard input and
            // a windowed back buffer. Every other platform uses touch input.
            _isDesktop = false;
            if (platformInfo.platform == JaltaBexPlatform.Linux || platformInfo.platform == JaltaBexPlatform.Windows || platformInfo.platform == JaltaBexPlatform.macOS)
            {
                _isDesktop = true;
            }
        }

        /// <summary>
        /// Platform detection runs first because desktop forces full screen off and shows the
        /// mouse. On desktop the back buffer is sized from windowSize and onCreateDevice is called
        /// directly after ApplyChanges. Other platforms wait for the DeviceCreated event. Either
        /// way, all device-dependent setup goes through onCreateDevice.
        /// </summary>
        public JaltaBexGame(Game game,
                          JaltaBexSize designSize,
                          JaltaBexSize windowSize,
                          JaltaBexAPIPlatform api,
                          bool bFixedHeight = true,
                          bool bOrientLandscape = true,
                          bool bRequestFullScreen = true)

        {
            apiPlatform = api;
            setPlatform();
            Console.WriteLine("Platform:" + platformInfo.platform + " isDesktop:" + _isDesktop);
            if (isDesktop)
            {
                bRequestFullScreen = false;
                game.IsMouseVisible = true;
            }
            _bRequestFullScreen = bRequestFullScreen;
            _designSize = designSize;
            _windowSize = windowSize;
            _bFixedHeight = bFixedHeight;
            _bOrientLandScape = bOrientLandscape;
            // Published before the device exists, so getInstatnce already returns this instance
            // during onCreateDevice and initGame.
            JaltaBexGame.current = this;
            gdm = new GraphicsDeviceManager(game);
            Console.WriteLine("DepthFormat:" + gdm.PreferredDepthStencilFormat);

            if (_bOrientLandScape)
            {
                // Landscape allows both landscape rotations; otherwise only portrait is allowed.
                gdm.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            }
            else
            {
                gdm.SupportedOrientations = DisplayOrientation.Portrait;
            }

            this.game = game;
            if (isDesktop)
            {
                gdm.PreferredBackBufferWidth = (int)_windowSize.width;
                gdm.PreferredBackBufferHeight = (int)_windowSize.height;
            }
            else
            {
                gdm.DeviceCreated += onCreateDevice;
            }
            gdm.IsFullScreen = _bRequestFullScreen;
            gdm.ApplyChanges();

            if (isDesktop)
            {
                // Passes null EventArgs, which onCreateDevice never reads.
                onCreateDevice(this, null);
            }
        }

        /// <summary>
        /// _scene is cleared before the old scene is disposed, so any forwarding method called
        /// during disposal (addGameObject, showTips, showMask and so on) finds no scene and does
        /// nothing. The new scene then gets this game and the current colour, and the FPS setting
        /// is reapplied. Content directories are switched before initScene, so the scene loads from
        /// its own directory.
        /// </summary>
        public void runGameScene(JaltaBexGameScene scene)
        {
            if (_scene != null)
            {
                JaltaBexGameScene lastScene = _scene;
                _scene = null;
                lastScene.dispose();
            }
            _scene = scene;
            _scene.game = this;
            _scene.color = color;
            showFPS(bShowFPS);

            setContentDirectory(_scene);
            _scene.initScene();
            if (_isFirstRun)
            {
                _scene.showLaunchScreen();
                _isFirstRun = false;
            }
        }

        /// <summary>
        /// Does nothing in this class. Switching scenes by name only happens through an override.
        /// </summary>
        public virtual void onChangeScene(String name)
        {
            //load next scene.
        }

        // Override in derived class, and  init JaltaBexGameManager, as in JaltaBexGameManager.current.initJaltaBexGame(this, gameID, false);
        public virtual void initGame()
        {
            // Fallback: with no scene yet, it runs a plain scene on the Content directory with the
            // font named font and English text. It logs the reminder on every call, even when a
            // scene already exists.
            if (_scene == null)
            {
                runGameScene(new JaltaBexGameScene("Content", "font", "en"));
            }
            JaltaBexConsole.writeLine("Please override initGame function and call initGameManager!");
        }

        public void initGameManager(String appId, bool bShowGameAd = false, float volume = 0.5f)
        {
            // Registers with the game manager under appId, then sets the shared audio volume
            // (default 0.5) and names ButtonClick as the sound played on touch.
            JaltaBexGameManager.current.initJaltaBexGame(this, appId, bShowGameAd);
            JaltaBexAudioManager.getInstance().setVolume(volume);
            JaltaBexAudioManager.getInstance().setTouchSound("ButtonClick");
        }

        void setBlendState(GraphicsDevice device)
        {
            // A new BlendState is built on each call and assigned to the device. onCreateDevice
            // sets it once after creation.
            BlendState blendState = new BlendState();
            blendState.AlphaSourceBlend = Blend.One;
            blendState.AlphaDestinationBlend = Blend.Zero;
            blendState.ColorSourceBlend = Blend.Zero;
            blendState.ColorDestinationBlend = Blend.One;
            blendState.AlphaBlendFunction = BlendFunction.Add;

            /*
              Zero	                The blend factor is (0, 0, 0, 0).
              One	                The blend factor is (1, 1, 1, 1).
              SourceColor	        The blend factor is the source color.
              InverseSourceColor	The blend factor is the inverted source color (1 - sourceColor).
              SourceAlpha	        The blend factor is the source alpha.
              InverseSourceAlpha	The blend factor is the inverted source alpha.
              DestinationColor	    The blend factor is the destination color.
              InverseDestinationColor	The blend factor is inverted destination color (1 - destinationColor).
              DestinationAlpha	    The blend factor is the destination alpha.
              InverseDestinationAlpha	The blend factor is the inverted destination alpha (1 - destinationAlpha). 
             */
            device.BlendState = blendState;
        }
        void onCreateDevice(Object sender, EventArgs e)
        {
            // Unsubscribing first means a recreated device does not run game setup and initGame a
            // second time. On desktop, where nothing subscribed, the removal has no effect.
            gdm.DeviceCreated -= onCreateDevice;
            device = game.GraphicsDevice;
            JaltaBexGame.errorTexture = JaltaBexEmbedResource.getTexture("image_not_found", "png");
            JaltaBexGame.whiteTexture = JaltaBexEmbedResource.getTexture("image_full_white", "png");
            _fullWidth = device.Viewport.Width;
            _fullHeight = device.Viewport.Height;
            _aspectRatio = device.Viewport.AspectRatio;
            setBlendState(device);
            // Example: an 800x480 design on a 1920x1080 viewport (aspect 1.7778). Fixed height
            // gives a game size of 853.3 by 480 and a scale of 1080 over 480. Fixed width gives
            // 800 by 450 and a scale of 1920 over 800.
            if (_bFixedHeight)
            {
                _gameScale = _fullHeight / _designSize.height;
                _gameWidth = _designSize.height * _aspectRatio;
                _gameHeight = _designSize.height;
            }
            else
            {
                _gameScale = _fullWidth / _designSize.width;
                _gameWidth = _designSize.width;
                _gameHeight = _designSize.width / _aspectRatio;
            }

            JaltaBexConsole.writeLine("Full Screen Size:" + _fullWidth + "," + _fullHeight + " AspectRatio:" + _aspectRatio);
            if (isPixelGame)
            {
                // Point sampling draws texels without interpolation, which keeps pixel art sharp.
                // samplerState is also kept for the renderer.
                device.SamplerStates[0] = SamplerState.PointClamp;
                samplerState = SamplerState.PointClamp;
            }

            // Events and the renderer are initialised before _isGameInit is set and initGame runs,
            // so the first scene finds both ready.
            JaltaBexEventManager.init();
            JaltaBexRender.current.init(device, _fullWidth, _fullHeight);
            // From here on, updateAction handles input and scene updates.
            _isGameInit = true;
            dispatchEvent("game_init");
            initGame();
            JaltaBexConsole.writeLine("Design Size:" + _designSize.width + "," + _designSize.height + " Game Size:"
            + gameWidth + "," + gameHeight + " AspectRatio:" + aspectRatio + " GameScale:" + _gameScale);
        }

        public static void setDefaultFont(String name)
        {
            // Goes through getSpriteFont, so a missing font sets defaultFont to null instead of
            // throwing.
            defaultFont = getSpriteFont(name);
        }

        public void setDefaultTexture(string error, string blackBg)
        {
            // Replaces the shared error and white textures with named content. A null result
            // leaves the embedded texture in place.
            Texture2D errorTexture = getResource(error);
            if (errorTexture != null)
            {
                JaltaBexGame.errorTexture = errorTexture;
            }
            Texture2D blackBackTexture = getResource(blackBg);
            if (blackBackTexture != null)
            {
                JaltaBexGame.whiteTexture = blackBackTexture;
            }
        }

        public void showFPS(bool b, float fontSize = 20)
        {
            if (_scene != null)
            {
                _scene.showFPS(b, fontSize);
            }
            // Stored even when no scene exists, so the next runGameScene applies it.
            bShowFPS = b;
        }

        public String getAppLanguage()
        {
            return JaltaBexLocalizedString.currentLanguage;
        }

        public void setAppLanguage(String lan)
        {
            JaltaBexLocalizedString.setCurrentLocalized(lan);
        }

        public void addGameObject(JaltaBexNode node)
        {
            // These forwarders pass nodes to the current scene. With no scene, the node is dropped
            // without notice.
            if (_scene != null)
            {
                _scene.addGameObject(node);
            }
        }

        public void addUIObject(JaltaBexNode node)
        {
            if (_scene != null)
            {
                _scene.addUIObject(node);
            }
        }

        public void addUIObjectAt(JaltaBexNode node, int index)
        {
            if (_scene != null)
            {
                _scene.addUIObjectAt(node, index);
            }
        }

        public JaltaBexNode getUIObjectByName(string name)
        {
            if (_scene != null)
            {
                // Searches the scene's UI layer only; returns null when no scene is running.
                return _scene.uiLayer.getChildByName(name);
            }
            return null;
        }

        // remove all children;
        public virtual void removeAllGameObject()
        {
            if (_scene != null)
            {
                _scene.gameLayer.removeAllChildren(true);
            }
        }

        public virtual void removeAllUIObject()
        {
            if (_scene != null)
            {
                _scene.uiLayer.removeAllChildren(true);
            }
        }

        public void setPixelGame(bool b)
        {
            isPixelGame = b;
            if (b)
            {
                // With no device yet only the flag is set, and onCreateDevice applies point
                // sampling when the device appears. With a device, the renderer is also updated at
                // once.
                if (device != null)
                {
                    device.SamplerStates[0] = SamplerState.PointClamp;
                    samplerState = SamplerState.PointClamp;
                    JaltaBexRender.current.setSamplerState(samplerState);
                }
            }
        }

        void setContentDirectory(JaltaBexGameScene scene)
        {
            //如果指定mod名称,loadImage等函数将调用content/mod/image , content/mod/map 等.
            if (contentManagers.ContainsKey(scene.dir))
            {
                // Reuses or creates the manager for the scene's directory and makes it both the
                // static contentManager and game.Content.
                contentManager = contentManagers[scene.dir];
            }
            else
            {
                //content父类 基类不能删除.
                contentManager = new JaltaBexContentManager(game.Services, scene.dir);
                contentManagers[scene.dir] = contentManager;
            }
            language = scene.lan;
            game.Content = contentManager;
            // Timers are cleared on every scene switch, before the new scene is initialised.
            JaltaBexTime.removeAllTime();
            JaltaBexJSON.setContentDirectory(scene.dir);
            JaltaBexLocalizedString.setContentDirectory(scene.dir);
            JaltaBexGameData.current.setContentDirectory(scene.dir);
            // The JSON, localisation and game-data loaders get the new directory before the
            // language is set and saved data is read, so both resolve under it. The font loads
            // last because getSpriteFont uses the manager just assigned.
            JaltaBexLocalizedString.setCurrentLocalized(language); //国际化　文本读取文件夹.
            JaltaBexGameData.current.readCurGameData(this);
            JaltaBexAudioManager.getInstance().setContentDirectory(scene.dir);
            setDefaultFont(scene.font);
            JaltaBexConsole.writeLine("setContentDirectory:" + scene.dir);
        }

        public void setBackgroundColor(Color color)
        {
            this.color = color;
            if (_scene != null)
            {
                // Also stored on the game, so scenes started later get the same colour.
                _scene.color = color;
            }
        }

        public static Song getSong(String songNamed)
        {
            Song song = null;
            try
            {
                // Returns null after logging if loading throws for any reason, so callers must
                // check the result.
                song = contentManager.Load<Song>(songNamed);
            }
            catch
            {
                JaltaBexConsole.writeLine("Song [" + songNamed + "] Not Found!");
            }
            return song;
        }

        public static SoundEffect getSoundEffect(String effectNamed)
        {
            SoundEffect sound = null;
            try
            {
                // Same contract as getSong: null after a logged failure.
                sound = contentManager.Load<SoundEffect>(effectNamed);
            }
            catch
            {
                JaltaBexConsole.writeLine("SoundEffect [" + effectNamed + "] Not Found!");
            }
            return sound;
        }

        public static void addResource(String imageNamed, Object obj)
        {
            // Hands obj to the current manager's replaceContent under that name. Ignored before
            // any scene has set a manager.
            if (contentManager != null)
            {
                contentManager.replaceContent(imageNamed, obj);
            }
        }

        /// <summary>
        /// Fallback returned by getResource on failure. onCreateDevice loads it from an embedded
        /// image, and setDefaultTexture can replace it.
        /// </summary>
        public static Texture2D errorTexture;

        /// <summary>
        /// showMask requires this texture and does nothing while it is null.
        /// </summary>
        public static Texture2D whiteTexture;

        public static Texture2D getResource(String imageNamed)
        {
            Texture2D texture = null;
            try
            {
                texture = contentManager.Load<Texture2D>(imageNamed);
            }
            catch (Exception ex)
            {
                // Unlike the other loaders, a failure here gives the error texture rather than
                // null, unless errorTexture itself is null. The exception message is logged.
                texture = errorTexture;
                JaltaBexConsole.writeLine("Texture [" + imageNamed + "] Not Found! Exception:" + ex.Message);
            }
            return texture;
        }

        public static SpriteFont getSpriteFont(String fontNamed)
        {
            SpriteFont font = null;
            try
            {
                // A missing font gives null, so defaultFont can end up null; the log tells why.
                font = contentManager.Load<SpriteFont>(fontNamed);
            }
            catch
            {
                JaltaBexConsole.writeLine("SpriteFont [" + fontNamed + "] Not Found!");
            }
            return font;
        }

        public static T getJsonObject<T>(String json)
        {
            T jsonTData = default(T);
            try
            {
                // Reads through JaltaBexJSON, whose directory follows the current scene. Any
                // failure gives default(T), which is null for reference types.
                jsonTData = JaltaBexJSON.getTObjectFromFile<T>(json);
            }
            catch
            {
                JaltaBexConsole.writeLine("Json Object [" + json + "] Not Found!");
            }
            return jsonTData;
        }

        /// <summary>
        /// Mouse state kept between frames so that button changes become touch began and ended
        /// events.
        /// </summary>
        MouseState lastMouseState;
        ButtonState lastButtonState;
        Vector2 curTouchPos;

        private void updateMouseEvent()
        {
            MouseState mouseState = Mouse.GetState();
            ButtonState isButtonDown = mouseState.LeftButton;
            // Trace: pressing inside the window sends touch_began. Dragging sends touch_move.
            // Leaving the window while held sends touch_ended at the outside position and marks
            // the button released. Staying held outside sends nothing, because the first branch
            // needs inWindow while pressed. Coming back still held sees Released versus Pressed
            // inside the window and sends a fresh touch_began.
            bool inWindow = mouseState.Position.X >= 0 && mouseState.Position.Y >= 0 && mouseState.Position.X <= _fullWidth && mouseState.Position.Y <= _fullHeight;
            // A button still held outside the window begins no new touch; the touch it had was
            // ended when the cursor left.
            if (lastButtonState != isButtonDown && (inWindow || isButtonDown == ButtonState.Released))
            {
                if (isButtonDown == ButtonState.Pressed)
                {
                    curTouchPos = mouseState.Position.ToVector2() / _gameScale;
                    if (_scene != null)
                    {
                        _scene.updateTouchEvent("touch_began", curTouchPos);
                    }
                }
                else if (isButtonDown == ButtonState.Released)
                {
                    Vector2 pos = mouseState.Position.ToVector2() / _gameScale;
                    if (_scene != null)
                    {
                        _scene.updateTouchEvent("touch_ended", pos);
                    }
                }
                lastButtonState = isButtonDown;
            }
            else
            {
                if (!inWindow)
                {
                    if (lastButtonState == ButtonState.Pressed)
                    {
                        Vector2 pos = mouseState.Position.ToVector2() / _gameScale;
                        if (_scene != null)
                        {
                            _scene.updateTouchEvent("touch_ended", pos);
                        }
                        lastButtonState = ButtonState.Released;
                    }
                }

                if (lastButtonState == ButtonState.Pressed)
                {
                    Vector2 pos = mouseState.Position.ToVector2() / _gameScale;
                    // Moves are sent only when the scaled position changed since the last event,
                    // so a still cursor raises nothing.
                    if (curTouchPos != pos)
                    {
                        curTouchPos = pos;
                        if (_scene != null)
                        {
                            _scene.updateTouchEvent("touch_move", pos);
                        }
                    }
                }
            }
        }

        private void updateTouchEvent()
        {

            // Checks state of multi touch
            TouchCollection touchCollection = TouchPanel.GetState();
            // Only the first touch is read; other fingers are ignored. Pressed, Released and Moved
            // map to began, ended and move, each divided by gameScale.
            if (touchCollection.Count > 0)
            {
                TouchLocation location = touchCollection[0];
                if (location.State == TouchLocationState.Pressed)
                {
                    Vector2 pos = location.Position / _gameScale;
                    if (_scene != null)
                    {
                        _scene.updateTouchEvent("touch_began", pos);
                    }
                }
                else if (location.State == TouchLocationState.Released)
                {
                    Vector2 pos = location.Position / _gameScale;
                    if (_scene != null)
                    {
                        _scene.updateTouchEvent("touch_ended", pos);
                    }
                }
                else if (location.State == TouchLocationState.Moved)
                {
                    if (_scene != null)
                    {
                        Vector2 pos = location.Position / _gameScale;
                        _scene.updateTouchEvent("touch_move", pos);
                    }
                }
            }
        }

        public static Vector2 getTouchPos()
        {
            // On touch platforms this gives the first touch, or Vector2.Zero when nothing touches
            // the screen. On desktop it gives the cursor, even with no button pressed.
            if (!_isDesktop)
            {
                TouchCollection touchCollection = TouchPanel.GetState();
                if (touchCollection.Count > 0)
                {
                    return touchCollection[0].Position / _gameScale;
                }
                return Vector2.Zero;
            }
            return Mouse.GetState().Position.ToVector2() / _gameScale;
        }

        public virtual void updateAction(GameTime gameTime)
        {

            // Time is recorded before the init check, so getTimer works during startup. Input is
            // polled before timers and the scene update, so touch handlers run ahead of this
            // frame's scene update.
            _curGameTime = gameTime.TotalGameTime.TotalSeconds;
            if (!_isGameInit)
            {
                return;
            }

            if (_isDesktop)
            {
                updateMouseEvent();
                JaltaBexKeyBoard.current.updateKeyBoardState();
            }
            else
            {
                updateTouchEvent();
            }
            JaltaBexTime.updateTime(_curGameTime);
            if (_scene != null)
            {
                _scene.updateAction(gameTime);
            }
        }

        public void updateDraw(GameTime gameTime)
        {
            // Renders only when a scene exists; the frame is otherwise left as it is.
            if (_scene != null)
            {
                JaltaBexRender.current.render(_scene);
            }
        }

        void traversalChildren(JaltaBexContainer node)
        {
            // Adds each container's direct children and recurses into containers. Example: a scene
            // with two layers holding three and four leaf nodes gives 2 + 3 + 4 = 9.
            nodeCount += node.children.Count;
            foreach (JaltaBexNode child in node.children)
            {
                if (child is JaltaBexContainer)
                {
                    traversalChildren(child as JaltaBexContainer);
                }

            }
        }

        static int nodeCount = 0;
        public int getNodeCount()
        {
            // The static counter is reset on each call. The scene itself is not counted, only its
            // descendants.
            nodeCount = 0;
            if (_scene != null)
            {
                traversalChildren(_scene);
            }
            return nodeCount;
        }

        public long getTotalMemory()
        {
            // Private memory of the whole process in bytes, not just the game's objects.
            Process process = Process.GetCurrentProcess();
            return process.PrivateMemorySize64;
        }

        static double _curGameTime = 0;

        public long getUTCTime()
        {
            // Milliseconds since the Unix epoch in UTC, taken from the system clock rather than
            // game time.
            DateTimeOffset dto = DateTimeOffset.UtcNow;
            return dto.ToUnixTimeMilliseconds();
        }

        public void showTips(string msg, Color color, float fontSize = 20)
        {
            if (_scene != null)
            {
                _scene.showTips(msg, color, fontSize);
            }
        }

        public void presenceNodeAsRotate(JaltaBexNode node, float scale)
        {
            // Clears existing actions, then loops forever. Each cycle grows the node to 1.2 times
            // scale over 0.35 s while it wobbles through five 0.1 s rotations ending at 0, waits,
            // shrinks to 0.85 times scale over 0.2 s, returns to scale over 0.1 s, and waits
            // again.
            node.removeAllActions();
            JaltaBexAction zoomIn = JaltaBexAction.scale(scale * 1.2f, 0.35f);
            JaltaBexAction zoomOut = JaltaBexAction.scale(scale * 0.85f, 0.2f);

            JaltaBexAction change1 = JaltaBexAction.rotate(0.35f, 0.1f);
            JaltaBexAction change2 = JaltaBexAction.rotate(-0.35f, 0.1f);
            JaltaBexAction change3 = JaltaBexAction.rotate(0.35f, 0.1f);
            JaltaBexAction change4 = JaltaBexAction.rotate(-0.35f, 0.1f);
            JaltaBexAction change5 = JaltaBexAction.rotate(0f, 0.1f);
            JaltaBexAction rotateAction = JaltaBexAction.sequence(change1, change2, change3, change4, change5);
            JaltaBexAction action1 = JaltaBexAction.group(zoomIn, rotateAction);
            JaltaBexAction zoomInZoomOut = JaltaBexAction.scale(scale, 0.1f);

            // Runs no block and serves as the 0.75 s pause used twice per cycle.
            JaltaBexAction wait = JaltaBexAction.runBlock(null, 0.75f);
            JaltaBexAction action = JaltaBexAction.repeatForever(JaltaBexAction.sequence(action1, wait, zoomOut, zoomInZoomOut, wait));

            node.runAction(action);
        }

        public void presenceUI(JaltaBexNode layer, float scale = 1.0f)
        {
            // Starts invisible at 75% of scale. Over 0.2 s it grows to 105% and then settles at
            // 100%, fading to full opacity during the first 0.1 s.
            layer.removeAllActions();
            layer.alpha = 0.0f;
            layer.setScale(scale * 0.75f);
            JaltaBexAction zoomIn = JaltaBexAction.scale(scale * 1.05f, 0.1f);
            JaltaBexAction zoomIn1 = JaltaBexAction.scale(scale * 1.0f, 0.1f);
            JaltaBexAction seq = JaltaBexAction.sequence(zoomIn, zoomIn1);
            JaltaBexAction alpha = JaltaBexAction.fadeAlpha(1.0f, 0.1f);
            JaltaBexAction action1 = JaltaBexAction.group(seq, alpha);
            layer.runAction(action1);
        }

        public void disappearUI(JaltaBexNode layer, float scale = 1.0f)
        {
            // Grows to 110% and then shrinks to 75% over 0.225 s, while alpha drops to 0.95 and
            // then 0.75. Nothing here hides or removes the node.
            layer.removeAllActions();
            JaltaBexAction zoomIn = JaltaBexAction.scale(scale * 1.1f, 0.125f);
            JaltaBexAction zoomOut = JaltaBexAction.scale(scale * 0.75f, 0.1f);
            JaltaBexAction seq = JaltaBexAction.sequence(zoomIn, zoomOut);
            JaltaBexAction alpha1 = JaltaBexAction.fadeAlpha(0.95f, 0.125f);
            JaltaBexAction alpha2 = JaltaBexAction.fadeAlpha(0.75f, 0.1f);
            JaltaBexAction seqAlpha = JaltaBexAction.sequence(alpha1, alpha2);
            JaltaBexAction action1 = JaltaBexAction.group(seq, seqAlpha);
            layer.runAction(action1);
        }


        public bool isChinese()
        {
            return false;
        }

        public bool isPad()
        {
            // Wider-than-tall screens count as pads below an aspect of 1.67, so 4:3 (1.33) is true
            // and 16:9 (1.78) is false. Taller screens count as pads above 0.6, so 3:4 (0.75) is
            // true and 9:16 (0.56) is false.
            if (gameWidth > gameHeight)
            {
                if (aspectRatio < 1.67f)
                {
                    return true;
                }
            }
            else
            {
                if (aspectRatio > 0.6f)
                {
                    return true;
                }
            }
            return false;
        }

        public void showMaskLayer(float time = 1.0f)
        {
            // Convenience overload with no completion handler and a one-second default.
            showMask(time);
        }

        public void showMask(float time, JaltaBexHandler handler = null)
        {
            // Without the white texture the mask cannot be drawn, so the call only logs and
            // returns.
            if (whiteTexture == null)
            {
                Console.WriteLine("black background is null!");
                return;
            }
            if (_scene != null)
            {
                _scene.showMask(time, handler);
            }
        }

        public object readGameData(string key)
        {
            // Reads from the shared game data, which setContentDirectory loads for the current
            // scene's directory.
            return JaltaBexGameData.current.getGameData(key);
        }

        public void saveGameData(string key, object value, bool bSave = false)
        {
            // bSave defaults to false and is passed to setGameData unchanged.
            JaltaBexGameData.current.setGameData(key, value, bSave);
        }

        public void saveGameData()
        {
            // The overload with no arguments leaves saving to the current scene and does nothing
            // when no scene is running.
            if (scene != null)
            {
                scene.saveGameData();
            }
        }
    }
}
