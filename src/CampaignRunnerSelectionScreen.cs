/*
 * Sets up and shows the pre-race screen for one campaign level, where a single human faces that
 * level's computer opponent. The constructor reads the level's entry in
 * Campaign.computerCharacters to load the track and set the race length and button mode on
 * RunnerGame, then resets the shared runner lists and adds one human and one computer runner.
 * Render draws both runners, the opponent's chatter, the track preview and the button legend from
 * that shared state. Update lets any of four gamepads change the human's color or character, go
 * back, or claim the runner and start the race.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Spacewar
{
    public class CampaignRunnerSelectionScreen : Screen
    {
        Texture2D background;

        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;

        /// <summary>
        /// Holds one "left" texture per entry in Unlockables.characters, loaded in the same order,
        /// so a runner's textureIndex picks its preview here.
        /// </summary>
        List<Texture2D> runnerTexture;

        String raceName;

        public CampaignRunnerSelectionScreen(Game game) : base(game)
        {
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;

            // Load any resources not loaded by ScreenManager
            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");

            runnerTexture = new List<Texture2D>();
            for (int j = 0; j < Unlockables.characters.Count; j++)
            {
                runnerTexture.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\Runners\\" + Unlockables.characters[j] + "\\left"));
            }

            // load computer track first, because the human can toggle when they play it.
            RunnerGame.trackTexture = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\tracks\\" + Campaign.computerCharacters[RunnerGame.currentLevel - 1].track);
            RunnerGame.raceLength = Campaign.computerCharacters[RunnerGame.currentLevel - 1].raceLength;
            RunnerGame.randomButtons = Campaign.computerCharacters[RunnerGame.currentLevel - 1].randomRace;

            // The shared lists are emptied first so this screen starts with exactly one human and
            // one computer runner, which Render and Update reach as index 0.
            RunnerGame.ClearRunnerInfo();

            RunnerGame.humanRunners.Add(new HumanRunnerInfo(0, 0, RunnerGame.lastPressed, true));
            RunnerGame.computerRunners.Add(new ComputerRunnerInfo(RunnerGame.currentLevel - 1));

            // Builds a title such as "Level 3: Random 50" for level 3 with random buttons and a
            // race length of 50.
            raceName = "Level " + RunnerGame.currentLevel.ToString() + ": ";

            if (RunnerGame.randomButtons)
            {
                raceName += "Random ";
            }
            else
            {
                raceName += "Standard ";
            }

            raceName += RunnerGame.raceLength.ToString();
        }

        public override void Render()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, new Vector2(0, 0), Color.White);

            SpriteBatch.DrawString(RunnerGame.mainFont, raceName, new Vector2(475, 75), Color.White);

            Vector2 position = new Vector2(200, 125);
            // PlayerIndex values start at 0, so adding 1 shows PlayerIndex.One as "Controller 1".
            SpriteBatch.DrawString(RunnerGame.mainFont, "Controller " + ((int)(RunnerGame.humanRunners[0].humanPlayerIndex + 1)).ToString(), position, Color.White);
            position.Y += 25;
            SpriteBatch.DrawString(RunnerGame.mainFont, RunnerGame.humanRunners[0].name, position, Color.White);
            position.Y += 25;
            // textureIndex selects the preview and colorIndex its tint, so both must stay inside
            // the Unlockables lists, which Update's wrap-around ensures.
            SpriteBatch.Draw(runnerTexture[RunnerGame.humanRunners[0].textureIndex], position, Unlockables.characterColors[RunnerGame.humanRunners[0].colorIndex]);

            position.X = 800;
            position.Y = 125;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Computer", position, Color.White);
            position.Y += 25;
            SpriteBatch.DrawString(RunnerGame.mainFont, RunnerGame.computerRunners[0].name, position, Color.White);
            position.Y += 25;
            SpriteBatch.Draw(RunnerGame.computerRunners[0].characterTextures[1], position, RunnerGame.computerRunners[0].characterColor);
            position.Y += 150;
            // "You:" becomes the human's name plus a colon and every "playername" becomes the
            // name, so for a runner named Ace "You: hi playername" reads "Ace: hi Ace".
            SpriteBatch.DrawString(RunnerGame.mainFont, Campaign.computerCharacters[RunnerGame.currentLevel - 1].chatter.Replace("You:", RunnerGame.humanRunners[0].name + ":").Replace("playername",RunnerGame.humanRunners[0].name), position, Color.White);

            SpriteBatch.DrawString(RunnerGame.mainFont, Campaign.computerCharacters[RunnerGame.currentLevel - 1].track + " track", new Vector2(500, 360), Color.White);
            SpriteBatch.Draw(RunnerGame.trackTexture, new Rectangle(400, 175, 320, 180), Color.White);

            position.X = 100;
            position.Y = 550;

            // Each icon's label sits 90 pixels to its right, and the next icon starts 180 pixels
            // after that label.
            SpriteBatch.Draw(RunnerGame.AButtonTexture, position, Color.White);
            position.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Race", position, Color.White);
            position.X += 180;
            SpriteBatch.Draw(RunnerGame.BButtonTexture, position, Color.White);
            position.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Back", position, Color.White);
            position.X += 180;
            SpriteBatch.Draw(RunnerGame.XButtonTexture, position, Color.White);
            position.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Change Color", position, Color.White);
            position.X += 180;
            SpriteBatch.Draw(RunnerGame.YButtonTexture, position, Color.White);
            position.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Change Character", position, Color.White);

            position.X = 85;
            position.Y = 75;

            SpriteBatch.Draw(RunnerGame.backTexture, position, Color.White);

            position.X = 1109;

            SpriteBatch.Draw(RunnerGame.startTexture, position, Color.White);

            SpriteBatch.End();

            device.DepthStencilState = DepthStencilState.None; // disable so the sprites render properly
            base.Render();
        }

        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // find out which player wants to play
            for (int j = 0; j < 4; j++)
            {
                // Pads are checked from index 0 upwards and the first A or Start press returns at
                // once, so if two pads press A in one frame the lower-numbered pad gets the
                // runner, and B or Back on an earlier pad wins over A on a later one.
                if (XInputHelper.GamePads[(PlayerIndex)j].APressed || XInputHelper.GamePads[(PlayerIndex)j].StartPressed)
                {
                    RunnerGame.humanRunners[0].humanPlayerIndex = (PlayerIndex)j;
                    return GameState.Racing;
                }
                else if (XInputHelper.GamePads[(PlayerIndex)j].BPressed || XInputHelper.GamePads[(PlayerIndex)j].BackPressed)
                {
                    return GameState.CampaignSelection;
                }
                else if (XInputHelper.GamePads[(PlayerIndex)j].XPressed)
                {
                    // toggle the player's color
                    RunnerGame.humanRunners[0].humanPlayerIndex = (PlayerIndex)j;
                    // Color cycles with wrap-around: with 4 colors, colorIndex 3 becomes 4, fails
                    // the bound check and returns to 0.
                    RunnerGame.humanRunners[0].colorIndex++;
                    if (RunnerGame.humanRunners[0].colorIndex >= Unlockables.characterColors.Count)
                    {
                        RunnerGame.humanRunners[0].colorIndex = 0;
                    }
                }
                // This is a separate if, not another else-if, so X and Y pressed on one pad in the
                // same frame change both color and character.
                if (XInputHelper.GamePads[(PlayerIndex)j].YPressed)
                {
                    // toggle the player's character type
                    RunnerGame.humanRunners[0].humanPlayerIndex = (PlayerIndex)j;
                    RunnerGame.humanRunners[0].textureIndex++;
                    if (RunnerGame.humanRunners[0].textureIndex >= Unlockables.characters.Count)
                    {
                        RunnerGame.humanRunners[0].textureIndex = 0;
                    }
                }
            }
            // Names are recomputed every frame after any controller change made above.
            foreach (HumanRunnerInfo info in RunnerGame.humanRunners)
            {
                info.UpdateName();
            }
            return base.Update(time, elapsedTime);
        }
    }
}
