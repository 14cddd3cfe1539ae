/*
 * MonoGame host that passes each update and draw to a PHGame built for Android with 525 by 768
 * sizes, and saves game data on deactivation and on exit.
 */
using Microsoft.Xna.Framework;

namespace PopHexagon
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        private JaltaBex.PHGame.PHGame game;

        public Game1()
        {

            game=new JaltaBex.PHGame.PHGame(this,new JaltaBex.JaltaBexSize(525, 768),new JaltaBex.JaltaBexSize(525, 768),JaltaBex.JaltaBexAPIPlatform.ANDROID);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Game logic advances before the base update runs.
            game.updateAction(gameTime);          
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            game.updateDraw(gameTime);
            base.Draw(gameTime);
        }

		protected override void OnDeactivated(object sender, System.EventArgs args)
		{
            // Saving here as well covers a backgrounded app that is later stopped without a normal
            // exit.
            game.saveGameData();
			base.OnDeactivated(sender, args);
		}

		protected override void OnExiting(object sender, System.EventArgs args)
		{	
              game.saveGameData();
			base.OnExiting(sender, args);
		}
    }
}
