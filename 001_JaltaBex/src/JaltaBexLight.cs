/*
 * Lights for a 2D lighting pass: each instance holds a texture, tint, brightness and scale, and
 * the renderer draws it additively into a light mask that later modulates the game layer. The
 * static factories build global, point and spot lights, and point and spot lights share one lazily
 * loaded texture per kind. The position is in unscaled game units, offset by an attached tile
 * map's scroll, and multiplied by the game scale at draw time. An optional day-time range switches
 * the light off automatically, and dispose unregisters it from the renderer's light list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JaltaBex.Embed;
using JaltaBex.TileMap;

namespace JaltaBex
{
    //// 참고: https://gamedevelopment.tutsplus.com/tutorials/how-to-create-a-custom-2d-lighting-engine-with-xna--gamedev-9157
    public class JaltaBexLight
    {
        /// <summary>
        /// Loaded on the first createPointLight call and reused by every later point light, so the
        /// embedded image is fetched once.
        /// </summary>
        public static Texture2D pointLightTexture = null;
        public static Texture2D spotLightTexture = null;

        /// <summary>
        /// When set, the map's mapX/mapY scroll offset is added to position, so the light moves
        /// with the map.
        /// </summary>
        public JaltaBexTileMap map = null;
        public Texture2D texture;

        public Color color;
        public Vector2 scale;
        public Vector2 origin;

        public Vector2 position; //lt 기준
        private Vector2 renderPos;
        /// <summary>
        /// On-screen size in pixels (texture size times scale), used for culling and for the size
        /// property.
        /// </summary>
        private Vector2 _gSize;

        public JaltaBexLightType type;
        private JaltaBexDayTime time = null;
        private JaltaBexDayTimeRange timeRange;
        private bool _isDispose = false;
        private bool _isClosed = false;
        public float brightness = 1.0f;
        public float rotation = 0f;

        /// <summary>
        /// Example: a 256x256 texture with gameScale 2 and strength 1 gives scale 2 and an
        /// on-screen size of 512x512. Brightness is clamped to 0..1 because it multiplies the
        /// color.
        /// </summary>
        public JaltaBexLight(Texture2D texture, Color color, float brightness = 1.0f, float strength = 1f)
        {
            this.texture = texture;
            _gSize = new Vector2(texture.Width, texture.Height);
            // The pivot is the texture centre, so position marks the light's centre rather than a
            // corner.
            origin = _gSize / 2f;
            this.color = color;

            scale.X = scale.Y = JaltaBexGame.gameScale * strength;
            _gSize *= scale;

            if (brightness < 0f)
            {
                brightness = 0f;
            }
            else if (brightness > 1f)
            {
                brightness = 1f;
            }

            this.brightness = brightness;
        }

        public bool isDispose
        {
            get { return _isDispose; }
        }

        /// <summary>
        /// Overwritten on every draw while a day-time range is set, so a manual value only holds
        /// for lights without one.
        /// </summary>
        public bool isClosed
        {
            get { return _isClosed; }
            set { _isClosed = value; }
        }

        /// <summary>
        /// From here on, draw checks time.hour and time.min against range each frame to decide
        /// whether the light is closed.
        /// </summary>
        public void setClosedTime(JaltaBexDayTime time, JaltaBexDayTimeRange range)
        {
            this.time = time;
            this.timeRange = range;
        }

        public void draw(SpriteBatch batch)
        {
            if (time != null)
            {
                if (timeRange.checkInRange(time.hour, time.min))
                {
                    _isClosed = true;
                }
                else
                {
                    _isClosed = false;
                }
            }

            if (_isClosed) return;

            // Example: position (10,20), mapX -5, mapY 0 and gameScale 2 give renderPos (10,40).
            if (map != null)
            {
                renderPos.X = (this.position.X + map.mapX) * JaltaBexGame.gameScale;
                renderPos.Y = (this.position.Y + map.mapY) * JaltaBexGame.gameScale;
            }
            else
            {
                renderPos = position * JaltaBexGame.gameScale;
            }

            // The light is culled unless it lies within the screen widened by its full on-screen
            // size on every side.
            if (renderPos.X+_gSize.X > 0f && (renderPos.X-_gSize.X) < JaltaBexGame.screenWidth &&
                renderPos.Y+_gSize.Y > 0f && (renderPos.Y - _gSize.Y) < JaltaBexGame.screenHeight)
            {
                // color * brightness scales all four channels, so dimming also fades the light's
                // contribution to the additive mask.
                batch.Draw(texture, new Vector2(renderPos.X, renderPos.Y), null, color * brightness, rotation, origin, scale, SpriteEffects.None, 1f);
            }
        }

        /// <summary>
        /// Example: size (100,50) on a 4x4 texture with gameScale 2 gives scale (50,25) and an
        /// on-screen size of 200x100. Origin is not recomputed and stays at the texture centre.
        /// </summary>
        public void setSize(Vector2 size)
        {
            scale.X = size.X / texture.Width * JaltaBexGame.gameScale;
            scale.Y = size.Y / texture.Height * JaltaBexGame.gameScale;
            _gSize = size * JaltaBexGame.gameScale;
        }

        public Vector2 size
        {
            get { return _gSize/JaltaBexGame.gameScale; }
            set { setSize(value); }
        }

        public void setPosition(Vector2 pos)
        {       
            position = pos;
        }

        /// <summary>
        /// Removing the light from the renderer stops it from being drawn into later light masks.
        /// </summary>
        public void dispose()
        {
            time = null;
            map = null;
            texture = null;            
            JaltaBexRender.current.removeLight(this);
            _isDispose = true;           
        }

        /// <summary>
        /// Stretches the shared white texture over the whole game size and centres it, so it lights
        /// the entire screen evenly.
        /// </summary>
        public static JaltaBexLight createGlobalLight(Color color, float brightness = 1.0f)
        {
            Texture2D tex = JaltaBexGame.whiteTexture;
            Vector2 size = JaltaBexGame.gameSize;

            var light = new JaltaBexLight(tex, color, brightness);
            light.setSize(size);
            light.setPosition(JaltaBexGame.centerPos);
            light.type = JaltaBexLightType.globalLight;

            return light;
        }

        public static JaltaBexLight createPointLight(Color color, Vector2 pos, float brightness = 1.0f, float strength = 1f)
        {
            Texture2D tex = pointLightTexture != null ? pointLightTexture : pointLightTexture = JaltaBexEmbedResource.getTexture("image_point_light", "png");

            var light = new JaltaBexLight(tex, color, brightness, strength);
            light.setPosition(pos);
            light.type = JaltaBexLightType.pointLight;

            return light;
        }

        public static JaltaBexLight createSpotLight(Color color, Vector2 pos, float brightness = 1.0f, float strength = 1f)
        {
            Texture2D tex = spotLightTexture != null ? spotLightTexture : spotLightTexture = JaltaBexEmbedResource.getTexture("image_spot_light", "png");

            var light = new JaltaBexLight(tex, color, brightness, strength);
            light.setPosition(pos);
            // Fixed pivot inside the spot texture, replacing the centre origin set by the
            // constructor.
            light.origin = new Vector2(115f, 75f);
            light.type = JaltaBexLightType.spotLight;

            return light;
        }
    }
}
