using System;

namespace Spacewar
{
    /// <summary>
    /// Something a screen's scene holds and updates every frame, placed at position.
    /// </summary>
    public class SceneItem
    {
        protected Game game;
        protected Vector3 position;

        public SceneItem(Game game)
        {
            this.game = game;
        }

        public Vector3 Position
        {
            get { return position; }
        }

        public virtual void Update(TimeSpan time, TimeSpan elapsedTime)
        {
        }
    }
}
