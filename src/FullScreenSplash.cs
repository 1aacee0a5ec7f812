/*
 * Shows one full-screen texture and, once a timeout passes or pad one or two presses A, returns
 * the stored next game state; until then it returns what the base Screen.Update returns. The
 * deadline is fixed on the first Update call, so the countdown starts when the screen first
 * updates, not when it is built.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Spacewar
{
    public class FullScreenSplash : Screen
    {
        string textureName;

        double timeout;
        /// <summary>
        /// Below zero means no deadline has been set yet; the first Update replaces it with a real
        /// time.
        /// </summary>
        double endTime = -1;
        GameState nextState;

        /// <summary>
        /// Leaves timeout at zero and nextState unset, so with this constructor the timeout alone
        /// never triggers the switch.
        /// </summary>
        protected FullScreenSplash(Game game, string textureName)
            : base(game)
        {
            this.setTexture(textureName);
        }

        public FullScreenSplash(Game game, string textureName, TimeSpan timeoutSpan, GameState nextState)
            : base(game)
        {
            this.setTexture(textureName);
            this.timeout = timeoutSpan.TotalSeconds;
            this.nextState = nextState;
        }

        private void setTexture(string textureName)
        {
            this.textureName = textureName;
        }

        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            if (endTime < 0)
            {
                endTime = time.TotalSeconds + this.timeout;
            }

            if (nextState != GameState.Loop)
            {
                // Parsed as (timeout set and past the deadline) or A on pad one or A on pad two.
                // For example, a 3 s timeout first seen at 10 s gives endTime 13, so the switch
                // happens at 13.02 s.
                if (this.timeout != 0 && time.TotalSeconds > this.endTime || XInputHelper.GamePads[PlayerIndex.One].APressed || XInputHelper.GamePads[PlayerIndex.Two].APressed)
                {
                    return this.nextState;
                }
            }

            return base.Update(time, elapsedTime);
        }

		public override void Render()
        {
            IGraphicsDeviceService graphicsService = (IGraphicsDeviceService)this.GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            GraphicsDevice device = graphicsService.GraphicsDevice;

            this.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);

            device.DepthStencilState = DepthStencilState.DepthRead;
            this.SpriteBatch.Draw(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + this.textureName), Vector2.Zero, Color.White);

            this.SpriteBatch.End();
			base.Render();
        }
    }
}
