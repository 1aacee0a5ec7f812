using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Spacewar
{
    /// <summary>
    /// Base of every screen. The base Update updates the items in scene and keeps the current
    /// state; Render, Shutdown and OnCreateDevice are hooks for the screens.
    /// </summary>
    public class Screen
    {
        protected Game game;
        protected List<SceneItem> scene = new List<SceneItem>();
        private SpriteBatch spriteBatch;

        public Screen(Game game)
        {
            this.game = game;
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
        }

        public Game GameInstance
        {
            get { return game; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public virtual GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            foreach (SceneItem item in scene)
            {
                item.Update(time, elapsedTime);
            }
            return GameState.None;
        }

        public virtual void Render()
        {
        }

        public virtual void Shutdown()
        {
            spriteBatch.Dispose();
        }

        public virtual void OnCreateDevice()
        {
        }
    }
}
