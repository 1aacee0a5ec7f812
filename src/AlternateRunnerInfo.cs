/*
 * Runner info for a team that takes turns; it adds nothing to MultiRunnerInfo and passes its
 * colour, texture and controller list through.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace Spacewar
{
    class AlternateRunnerInfo : MultiRunnerInfo
    {
        public AlternateRunnerInfo(int iColorIndex, int iTextureIndex, List<PlayerIndex> iPlayerIndex) : base(iColorIndex, iTextureIndex, iPlayerIndex)
        { }
    }
}
