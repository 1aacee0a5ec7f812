/*
 * Holds a networked runner's gamer and playing flag, with the display name taken from that gamer's
 * Gamertag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Spacewar
{
    /// <summary>
    /// Information about a networked runner.
    /// </summary>
    public class OnlineRunnerInfo : RunnerInfo
    {
        public NetworkGamer networkGamer;

        public bool isPlaying;

        public OnlineRunnerInfo(int iColorIndex, int iTextureIndex, NetworkGamer iNetworkGamer, bool iIsPlaying) : base(iColorIndex, iTextureIndex)
        {
            networkGamer = iNetworkGamer;
            isPlaying = iIsPlaying;

            // Calling UpdateName here fills name at construction, which needs iNetworkGamer to be
            // non-null.
            UpdateName();
        }

        public override string UpdateName()
        {
            name = networkGamer.Gamertag;

            return name;
        }
    }
}
