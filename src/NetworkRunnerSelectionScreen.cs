/*
 * Lets each of four local controllers join or leave a networked race, pick a color and character,
 * and then start the session's race. The constructor loads the menu art and one left-facing runner
 * texture per entry of Unlockables.characters. Render lays out one column per controller from
 * RunnerGame.humanRunners, whose slot index equals the controller index. Update toggles and cycles
 * fields on those slots and returns NetworkRacing on Start after filling the online runner list,
 * or MultiplayerSelection on Back. Otherwise it refreshes every slot's name and defers to the base
 * screen.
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
using Microsoft.Xna.Framework.Net;

using Spacewar;

#endregion

namespace Spacewar
{
    public class NetworkRunnerSelectionScreen : Screen
    {
        #region Class Variables

        Texture2D background;
        Texture2D selector;
        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;
        /// <summary>
        /// Built once in the constructor, in the order of Unlockables.characters. A slot's
        /// textureIndex selects its entry.
        /// </summary>
        List<Texture2D> runnerTexture;

        int[] selectionPositions = { 50, 110, 170, 230, 290, 350, 410, 470, 530, 590, 650 };
        int[] selectionColumnPositions = { 40, 615 };
        int[] playerPositions = { 50, 200, 400, 600 };
        
        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new NetworkRunnerSelectionScreen.
        /// </summary>
        public NetworkRunnerSelectionScreen(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;

            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\raceSelectionSelector");

            //Load all the textures of the runners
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

            // The header always says Normal here; only the button-mode word varies.
            SpriteBatch.DrawString(RunnerGame.mainFont, gameModeText + "Normal " + RunnerGame.raceLength, new Vector2(500, 75), Color.White);

            //Runner selection
            Vector2 currentPos = new Vector2(275, 250);
            // One column per controller, 200 pixels apart from X 275. A joined slot shows its name
            // at Y 275 and its tinted runner at Y 300; an unjoined slot shows only the A prompt at
            // Y 275.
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

            // The back icon sits at (85,75) and the start icon at (1109,75). The start icon is
            // drawn whatever the joined state, matching Update, which starts without checking any
            // slot.
            currentPos.X = 85;
            currentPos.Y = 75;
            SpriteBatch.Draw(RunnerGame.backTexture, currentPos, Color.White);
            currentPos.X += 1024;
            SpriteBatch.Draw(RunnerGame.startTexture, currentPos, Color.White);
            
            SpriteBatch.End();

            // This is reset after End, so the device leaves this screen with depth testing off
            // before the base render.
            device.DepthStencilState = DepthStencilState.None;

            base.Render();
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates the state of the selection. Needs to account for button presses, etc. to correctly modify the state.
        /// </summary>
        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // Controller i drives only humanRunners[i]. The checks run in order, so A and B
            // pressed in one frame leave the slot not playing.
            for (int i = 0; i < 4; i++)
            {
                if (XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    RunnerGame.humanRunners[i].isPlaying = true;
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    RunnerGame.humanRunners[i].isPlaying = false;
                }
                // X and Y change a slot even while it is not joined. The color wraps past the last
                // entry of Unlockables.characterColors; with four colors, for example, index 3
                // goes to 0.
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
                // Start from any controller leaves at once, and the later controllers are not
                // handled this frame. No joined player is needed. The host starts the session's
                // game, and every remote gamer gets its runner.
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed)
                {
                    // Only the host calls StartGame, but every machine still adds the remote
                    // gamers and switches to NetworkRacing locally.
                    if (RunnerGame.networkSession.IsHost)
                        RunnerGame.networkSession.StartGame();
                    foreach (NetworkGamer gamer in RunnerGame.networkSession.AllGamers)
                    {
                        if (!gamer.IsLocal)
                            RunnerGame.onlineRunners.Add(new RunnerData(0, 0, gamer).OnlineRunnerInfo);
                    }
                    return GameState.NetworkRacing;
                }
                // Back returns to multiplayer selection without touching the joined state of any
                // slot.
                if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed)
                {
                    return GameState.MultiplayerSelection;
                }
            }

            // Runs only when no controller left the screen this frame.
            foreach (HumanRunnerInfo hri in RunnerGame.humanRunners)
                hri.UpdateName();

            return base.Update(time, elapsedTime);
        }

        #endregion
    }
}
