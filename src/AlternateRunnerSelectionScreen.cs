/*
 * Runs the team setup for alternate races. Up to four controllers share one selector over the team
 * slots in RunnerGame.alternateRunners; each can join or leave the highlighted team and cycle its
 * own team's color and character. The constructor loads the menu art and one left-facing texture
 * per entry of Unlockables.characters, which Render indexes by each team's textureIndex. Update
 * changes the shared team data and currentRunnerIndex, then calls UpdateName on every team so the
 * next Render can split each team name into one line per member. Update returns Racing or
 * RaceSelection to leave the screen; otherwise it returns whatever the base screen returns.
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
    public class AlternateRunnerSelectionScreen : Screen
    {
        #region Class Variables

        Texture2D background;
        Texture2D selector;
        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;

        /// <summary>
        /// Index of the highlighted team, shared by all four controllers, so any of them moves the
        /// same selector. The wrap in Update keeps it in 0..alternateRunners.Count-1.
        /// </summary>
        int currentRunnerIndex;
        /// <summary>
        /// One texture per character, in the order of Unlockables.characters when the screen was
        /// constructed. A team's textureIndex selects its entry.
        /// </summary>
        List<Texture2D> runnerTexture;

        int[] selectionPositions = { 50, 110, 170, 230, 290, 350, 410, 470, 530, 590, 650 };
        int[] selectionColumnPositions = { 40, 615 };
        int[] playerPositions = { 50, 200, 400, 600 };

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs a new AlternateRunnerSelectionScreen.
        /// </summary>
        public AlternateRunnerSelectionScreen(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            // The device is kept so Render can reset its depth-stencil state after the sprite
            // batch ends.
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;

            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\runnerselector");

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

            // With random buttons on, for example, the header reads "Random Alternate " followed
            // by the race length.
            SpriteBatch.DrawString(RunnerGame.mainFont, gameModeText + "Alternate " + RunnerGame.raceLength, new Vector2(500, 75), Color.White);

            SpriteBatch.DrawString(RunnerGame.mainFont, "Press left/right to choose a team and A to join the selected team.\nUp to four players can join the same team.", new Vector2(250, 150), Color.White);

            //Runner selection
            Vector2 currentPos = new Vector2(275, 250);
            // Draws one column per team, 200 pixels apart from X 275, and each column restarts at
            // Y 250. For team 2 with two members, the heading is at (475,250), the names at Y 275
            // and 300, and the tinted runner at Y 325.
            for (int i = 0; i < 4; i++)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Team " + (i + 1), currentPos, Color.White);
                currentPos.Y += 25;
                if (RunnerGame.alternateRunners[i].playerIndex.Count > 0)
                {
                    for (int j = 0; j < RunnerGame.alternateRunners[i].playerIndex.Count; j++)
                    {
                        // The team name is read as one '+'-separated part per member, and
                        // UpdateName rebuilds it at the end of Update. Part j is shown for the
                        // j-th member, and Trim drops any spaces around each '+'.
                        SpriteBatch.DrawString(RunnerGame.mainFont, RunnerGame.alternateRunners[i].name.Split('+')[j].Trim(), currentPos, Color.White);
                        currentPos.Y += 25;
                    }
                    SpriteBatch.Draw(runnerTexture[RunnerGame.alternateRunners[i].textureIndex], currentPos, Unlockables.characterColors[RunnerGame.alternateRunners[i].colorIndex]);
                    currentPos.Y += 150;
                }
                else
                {
                    // An empty team shows only the A button prompt where its runner would be.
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

            // The box is 200 wide to match the column spacing and starts 15 pixels left of the
            // column text. For example, index 1 gives X 460 against a column at 475.
            SpriteBatch.Draw(
                selector,
                new Rectangle(260 + (currentRunnerIndex * 200), 250, 200, 300),
                Color.White);

            // The back icon sits at (85,75). The start icon goes 1024 pixels to its right, at X
            // 1109, and appears only once some team has a member, the same condition Update needs
            // before it will start the race.
            currentPos.X = 85;
            currentPos.Y = 75;
            SpriteBatch.Draw(RunnerGame.backTexture, currentPos, Color.White);
            currentPos.X += 1024;
            if (HasPlayers())
                SpriteBatch.Draw(RunnerGame.startTexture, currentPos, Color.White);
            
            SpriteBatch.End();

            // This is set after End, so the device leaves this screen with depth testing off
            // before the base screen renders.
            device.DepthStencilState = DepthStencilState.None;

            base.Render();
        }

        /// <summary>
        /// Returns true as soon as any team has at least one controller; an empty team list gives
        /// false.
        /// </summary>
        private bool HasPlayers()
        {
            foreach (AlternateRunnerInfo ari in RunnerGame.alternateRunners)
            {
                if (ari.playerIndex.Count > 0)
                    return true;
            }
            return false;
        }
        #endregion

        #region Private Data

        /// <summary>
        /// Per-controller latch for the left stick, so holding it to one side moves the selector
        /// once instead of every frame.
        /// </summary>
        bool[] thumbstickXPressed = new bool[4];

        #endregion

        #region Update

        /// <summary>
        /// Updates the state of the selection. Needs to account for button presses, etc. to correctly modify the state.
        /// </summary>
        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // Handles the four controllers in turn, all acting on the same currentRunnerIndex. A
            // move by controller 0 is already in effect when controller 1 presses A in the same
            // frame.
            for (int i = 0; i < 4; i++)
            {
                bool right = false, left = false;
                // Edge detection with a 0.1 dead zone. At X -0.5 the stick counts as one left
                // press and latches; later frames ignore it until its magnitude drops to 0.1 or
                // less, which clears the latch without a move.
                if (thumbstickXPressed[i])
                {
                    if (Math.Abs(XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX) <= 0.1)
                        thumbstickXPressed[i] = false;
                }
                else
                {
                    if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX < -0.1)
                    {
                        left = true;
                        thumbstickXPressed[i] = true;
                    }
                    else if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX > 0.1)
                    {
                        right = true;
                        thumbstickXPressed[i] = true;
                    }
                }

                // Moving left from index 0 wraps to the last team, and moving right from the last
                // team wraps to 0.
                if (XInputHelper.GamePads[(PlayerIndex)i].LeftPressed || left)
                {
                    currentRunnerIndex--;
                    if (currentRunnerIndex < 0)
                        currentRunnerIndex = RunnerGame.alternateRunners.Count - 1;
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].RightPressed || right)
                {
                    currentRunnerIndex++;
                    if (currentRunnerIndex >= RunnerGame.alternateRunners.Count)
                        currentRunnerIndex = 0;
                }
                // A controller joins only if it is in no team yet, so pressing A while in another
                // team does nothing. To switch teams, a player leaves with B first.
                if (XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    bool join = true;
                    foreach (AlternateRunnerInfo ari in RunnerGame.alternateRunners)
                    {
                        foreach (PlayerIndex pi in ari.playerIndex)
                        {
                            if ((int)pi == i)
                            {
                                join = false;
                                break;
                            }
                        }
                    }
                    if (join)
                        RunnerGame.alternateRunners[currentRunnerIndex].playerIndex.Add((PlayerIndex)i);
                }
                // Removes this controller from whichever team holds it. The inner loop ends right
                // after Remove, so it does not keep enumerating the changed collection. If A and B
                // are pressed in the same frame, the join above is undone here.
                if (XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    foreach (AlternateRunnerInfo ari in RunnerGame.alternateRunners)
                    {
                        foreach (PlayerIndex pi in ari.playerIndex)
                        {
                            if ((int)pi == i)
                            {
                                ari.playerIndex.Remove((PlayerIndex)i);
                                break;
                            }
                        }
                    }
                }
                // X advances the color of the team this controller belongs to, wrapping to 0 past
                // the last entry of Unlockables.characterColors. Every member can change the
                // shared team color.
                foreach (AlternateRunnerInfo ari in RunnerGame.alternateRunners)
                {
                    foreach (PlayerIndex pi in ari.playerIndex)
                    {
                        if ((int)pi == i && XInputHelper.GamePads[pi].XPressed)
                        {
                            ari.colorIndex++;
                            if (ari.colorIndex >= Unlockables.characterColors.Count)
                            {
                                ari.colorIndex = 0;
                            }
                        }
                    }
                }
                
                // Y does the same for the team's character, wrapping by the count of
                // Unlockables.characters.
                foreach (AlternateRunnerInfo ari in RunnerGame.alternateRunners)
                {
                    foreach (PlayerIndex pi in ari.playerIndex)
                    {
                        if ((int)pi == i && XInputHelper.GamePads[pi].YPressed)
                        {
                            ari.textureIndex++;
                            if (ari.textureIndex >= Unlockables.characters.Count)
                            {
                                ari.textureIndex = 0;
                            }
                        }
                    }
                }

                // Returning here skips the remaining controllers and the name refresh below for
                // this frame. Start does nothing while no team has a member.
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed && HasPlayers())
                {
                    return GameState.Racing; 
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed)
                {
                    return GameState.RaceSelection;
                }
            }

            // Rebuilds each team's name from its current members, so Render's split has a part for
            // every member.
            foreach (AlternateRunnerInfo ari in RunnerGame.alternateRunners)
                ari.UpdateName();

            return base.Update(time, elapsedTime);
        }

        #endregion
    }
}
