/*
 * Describes a computer-controlled racer. The constructor copies the name, pace, texture folder,
 * tint and randomness of the campaign character for the current level, then loads that character's
 * four pose textures into a list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Spacewar
{
    class ComputerRunnerInfo : RunnerInfo // RunnerInfo for computer players. Stores the character info for the player, along with their times and names
    {
        public int computerIndex;
        public double stepsPerSecond;
        public string textureFolder;
        public Color characterColor;
        public List<Texture2D> characterTextures;
        public double randomFactor;
        /// <summary>
        /// The base is given colour and texture index 0, and the campaign entry supplies this
        /// runner's own look.
        /// </summary>
        public ComputerRunnerInfo(int iComputerIndex)
            : base(0, 0)
        {
            computerIndex = iComputerIndex;
            // Level numbers start at 1, so level 1 reads entry 0. RunnerGame.currentLevel must be
            // between 1 and the number of campaign characters, or the indexer throws.
            name = Campaign.computerCharacters[RunnerGame.currentLevel - 1].name;
            stepsPerSecond = Campaign.computerCharacters[RunnerGame.currentLevel - 1].stepsPerSecond;
            textureFolder = Campaign.computerCharacters[RunnerGame.currentLevel - 1].characterFolder;
            characterColor = Campaign.computerCharacters[RunnerGame.currentLevel - 1].characterColor;
            randomFactor = Campaign.computerCharacters[RunnerGame.currentLevel - 1].randomFactor;

            // Textures sit at fixed positions: 0 is the start pose, 1 the left leg, 2 the right
            // leg and 3 the finish pose.
            characterTextures = new List<Texture2D>();
            characterTextures.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\Runners\" + textureFolder + @"\start"));
            characterTextures.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\Runners\" + textureFolder + @"\left"));
            characterTextures.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\Runners\" + textureFolder + @"\right"));
            characterTextures.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\Runners\" + textureFolder + @"\finish"));
        }
    }
}
