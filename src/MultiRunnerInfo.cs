/*
 * Runner info for a team of controllers, whose display name joins each member's name in list
 * order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace Spacewar
{
    class MultiRunnerInfo : RunnerInfo
    {
        public MultiRunnerInfo(int iColorIndex, int iTextureIndex, List<PlayerIndex> iPlayerIndex) : base(iColorIndex, iTextureIndex)
        {
            // Set before UpdateName, which reads this list to build the name.
            playerIndex = iPlayerIndex;
            UpdateName();
        }

       /// <summary>
       /// Each member is "Player N" (index plus one) or the gamertag of a gamer signed in on that
       /// controller, joined with " + ": PlayerIndex.One and Three with nobody signed in give
       /// "Player 1 + Player 3".
       /// </summary>
       public override String UpdateName()
        {
            name = "";

            foreach (PlayerIndex pi in playerIndex)
            {
                String playerName = "Player " + ((int)pi + 1);
                foreach (SignedInGamer player in Gamer.SignedInGamers)
                {
                    if (player.PlayerIndex == pi)
                    {
                        playerName = player.Gamertag;
                    }
                }
                if (name == "")
                {
                    name = playerName;
                }
                else
                {
                    name = name + " + " + playerName;
                }
            }
            return name;
        }
    }
}
