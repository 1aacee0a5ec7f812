/*
 * Lets each of four local controllers join or leave a local race and pick a color and character
 * for its slot in RunnerGame.humanRunners, where slot i belongs to controller i. Runner textures
 * are loaded in the order of Unlockables.characters. The count seen at load time is kept so Update
 * can reload the textures, before handling the frame's input, when that list's size has changed.
 * Render shows one column per controller and shows the start icon only when someone has joined.
 * Update returns Racing on Start with a joined player or RaceSelection on Back; otherwise it
 * refreshes every slot's name and defers to the base screen.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Spacewar
{
    public class RunnerSelectionScreen : Screen
    {
        #region Class Variables

        Texture2D background;
        Texture2D selector;
        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;
        List<Texture2D> runnerTexture;
        /// <summary>
        /// Number of characters when runnerTexture was last built; a different count makes Update
        /// rebuild the list.
        /// </summary>
        int originalCharCount;
        
        int[] selectionPositions = { 50, 110, 170, 230, 290, 350, 410, 470, 530, 590, 650 };
        int[] selectionColumnPositions = { 40, 615 };
        int[] playerPositions = { 50, 200, 400, 600 };
        
        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new RunnerSelectionScreen.
        /// </summary>
        public RunnerSelectionScreen(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;

            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\raceSelectionSelector");

            loadRunnerTextures();
        }

        /// <summary>
        /// Load all the textures of the runners.
        /// </summary>
        private void loadRunnerTextures()
        {
            // The count is stored alongside a freshly built list, not an appended one, so the
            // list's indices keep matching Unlockables.characters.
            originalCharCount = Unlockables.characters.Count;
            runnerTexture = new List<Texture2D>();
            for (int i = 0; i < Unlockables.characters.Count; i++)
            {
                runnerTexture.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\Runners\\" + Unlockables.characters[i] + "\\left"));
            }
        }
        #endregion

        #region Render
        /// <summary>
        /// Draws a frame of the selection screen.
        /// </summary>
        public override void Render()
        {
            SpriteBatch.Begin();

            SpriteBatch.Draw(background, new Vector2(0, 0), null, Color.White);

            string gameModeText = "Regular ";
            if (RunnerGame.randomButtons)
                gameModeText = "Random ";

            SpriteBatch.DrawString(RunnerGame.mainFont, gameModeText + "Normal " + RunnerGame.raceLength, new Vector2(500, 75), Color.White);

            //Runner selection
            Vector2 currentPos = new Vector2(275, 250);
            // One column per controller, 200 pixels apart from X 275. A joined slot shows its name
            // at Y 275 and its tinted runner at Y 300; an unjoined slot shows the A prompt at Y
            // 275.
            for (int i = 0; i < 4; i++)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Controller " + (i + 1), currentPos, Color.White);
                currentPos.Y += 25;
                if (RunnerGame.humanRunners[i].isPlaying)
                {
                    SpriteBatch.DrawString(RunnerGame.mainFont, RunnerGame.humanRunners[i].name, currentPos, Color.White);
                    currentPos.Y += 25;
                    SpriteBatch.Draw(runnerTexture[RunnerGame.humanRunners[i].textureIndex], currentPos, Unlockables.characterColors[RunnerGame.humanRunners[i].colorIndex]);
                    currentPos.Y += 150;
                }
                else
                {
                    SpriteBatch.Draw(RunnerGame.AButtonTexture, currentPos, Color.White);
                }
                currentPos.X += 200;
                currentPos.Y = 250;
            }

            //Instructions
            currentPos.X = 100;
            // Legend at Y 550: icons at X 100, 370, 640 and 910, each label 90 pixels after its
            // icon.
            currentPos.Y = 550;
            SpriteBatch.Draw(RunnerGame.AButtonTexture, currentPos, Color.White);
            currentPos.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Join", currentPos, Color.White);
            currentPos.X += 180;
            SpriteBatch.Draw(RunnerGame.BButtonTexture, currentPos, Color.White);
            currentPos.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Leave", currentPos, Color.White);
            currentPos.X += 180;
            SpriteBatch.Draw(RunnerGame.XButtonTexture, currentPos, Color.White);
            currentPos.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Change Color", currentPos, Color.White);
            currentPos.X += 180;
            SpriteBatch.Draw(RunnerGame.YButtonTexture, currentPos, Color.White);
            currentPos.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Change Character", currentPos, Color.White);

            // The back icon sits at (85,75). The start icon at (1109,75) appears only while
            // HasPlayers holds, the same condition Update needs before Start works.
            currentPos.X = 85;
            currentPos.Y = 75;
            SpriteBatch.Draw(RunnerGame.backTexture, currentPos, Color.White);
            currentPos.X += 1024;
            if (HasPlayers())
                SpriteBatch.Draw(RunnerGame.startTexture, currentPos, Color.White);
            
            SpriteBatch.End();

            // This is reset after End, so the device leaves this screen with depth testing off
            // before the base render.
            device.DepthStencilState = DepthStencilState.None;

            base.Render();
        }

        /// <summary>
        /// Returns true once any slot is joined, and false when none is.
        /// </summary>
        private bool HasPlayers()
        {
            foreach (HumanRunnerInfo hri in RunnerGame.humanRunners)
            {
                if (hri.isPlaying)
                    return true;
            }
            return false;
        }
        #endregion

        #region Update

        /// <summary>
        /// Updates the state of the selection. Needs to account for button presses, etc. to correctly modify the state.
        /// </summary>
        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            //If the characters have changed, reload the runner textures
            if (originalCharCount != Unlockables.characters.Count)
                loadRunnerTextures();

            // The reload above runs before any input, so a Y press this frame and the next Render
            // both index the refreshed list. Only a change in count triggers it.
            for (int i = 0; i < 4; i++)
            {
                // B is checked after A, so pressing both in one frame leaves the slot not playing.
                // X and Y below also work on a slot that has not joined.
                if (XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    RunnerGame.humanRunners[i].isPlaying = true;
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    RunnerGame.humanRunners[i].isPlaying = false;
                }
                // The color wraps past the last entry of Unlockables.characterColors; with four
                // colors, for example, index 3 goes to 0.
                if (XInputHelper.GamePads[(PlayerIndex)i].XPressed)
                {
                    RunnerGame.humanRunners[i].colorIndex++;
                    if (RunnerGame.humanRunners[i].colorIndex >= Unlockables.characterColors.Count)
                    {
                        RunnerGame.humanRunners[i].colorIndex = 0;
                    }
                }
                // The character wraps the same way, by the count of Unlockables.characters.
                if (XInputHelper.GamePads[(PlayerIndex)i].YPressed)
                {
                    RunnerGame.humanRunners[i].textureIndex++;
                    if (RunnerGame.humanRunners[i].textureIndex >= Unlockables.characters.Count)
                    {
                        RunnerGame.humanRunners[i].textureIndex = 0;
                    }
                }
                // Start needs at least one joined slot. Returning here skips the remaining
                // controllers and the name refresh for this frame.
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed && HasPlayers())
                {
                    return GameState.Racing; 
                }
                // Back goes to race selection and leaves every slot's joined state as it is.
                if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed)
                {
                    return GameState.RaceSelection;
                }
            }

            // Refreshes each slot's displayed name; this runs only when no controller left the
            // screen this frame.
            foreach (HumanRunnerInfo hri in RunnerGame.humanRunners)
                hri.UpdateName();

            return base.Update(time, elapsedTime);
        }

        #endregion
    }
}
