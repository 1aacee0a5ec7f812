/*
 * Lets up to four pads join the Three-Legged teams held in RunnerGame.multiRunners, choosing each
 * team's single colour and character, then hands control to the race. It keeps no team list of its
 * own: Update writes straight into the shared list and Render reads it, so that list must hold at
 * least four entries before the first frame. Each pad is read in turn for selector moves, join,
 * leave, colour and character. Start then returns Racing with the teams already in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Spacewar
{
    public class MultiRunnerSelectionScreen : Screen
    {
        Texture2D background;
        Texture2D selector;
        /// <summary>
        /// Indexed by character number, in the same order as Unlockables.characters.
        /// </summary>
        List<Texture2D> runnerTexture;

        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;

        /// <summary>
        /// Selected team, wrapped to the size of RunnerGame.multiRunners; one value shared by all
        /// pads.
        /// </summary>
        int currentRunnerIndex;

        int[] selectionPositions = new int[] { 50, 110, 170, 230, 290, 350, 410, 470, 530, 590, 650 };
        int[] selectionColumnPositions = new int[] { 40, 615 };

        int[] playerPositions = new int[] { 50, 200, 400, 600 };

        /// <summary>
        /// Per pad, true while the left stick is held past 0.1, so a held stick steps the selector
        /// only once.
        /// </summary>
        bool[] thumbstickXPressed = new bool[4];

        public MultiRunnerSelectionScreen(Game game)
            : base(game)
        {
            this.graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;

            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\runnerselector");

            runnerTexture = new List<Texture2D>();
            for (int i = 0; i < Unlockables.characters.Count; i++)
            {
                runnerTexture.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\Runners\\" + Unlockables.characters[i] + "\\left"));
            }
        }

        public override void Render()
        {
            this.SpriteBatch.Begin();

            this.SpriteBatch.Draw(background, new Vector2(0, 0), Color.White);

            string randomLabel = "Regular ";
            if (RunnerGame.randomButtons)
                randomLabel = "Random ";

            SpriteBatch.DrawString(RunnerGame.mainFont, randomLabel + "Three-Legged " + RunnerGame.raceLength.ToString(), new Vector2(500, 75), Color.White);

            SpriteBatch.DrawString(RunnerGame.mainFont, "Press left/right to choose a team and A to join the selected team.\nUp to four players can join the same team.", new Vector2(250, 150), Color.White);

            Vector2 pos = new Vector2(275, 250);

            for (int i = 0; i < 4; i++)
            {
                this.SpriteBatch.DrawString(RunnerGame.mainFont, "Team " + (i + 1).ToString(), pos, Color.White);
                pos.Y += 25;

                // Render reads teams 0 to 3 by index, so it needs at least four entries in
                // multiRunners.
                if (RunnerGame.multiRunners[i].playerIndex.Count > 0)
                {
                    for (int j = 0; j < RunnerGame.multiRunners[i].playerIndex.Count; j++)
                    {
                        // Member j's label is the j-th '+'-separated part of the team name, which
                        // UpdateName rebuilds at the end of Update.
                        SpriteBatch.DrawString(RunnerGame.mainFont, RunnerGame.multiRunners[i].name.Split(new char[] { '+' })[j].Trim(), pos, Color.White);
                        pos.Y += 25;
                    }
                    // Draws one figure per team, in the team's shared colour and character.
                    SpriteBatch.Draw(runnerTexture[RunnerGame.multiRunners[i].textureIndex], pos, Unlockables.characterColors[RunnerGame.multiRunners[i].colorIndex]);
                    pos.Y += 150;
                }
                else
                {
                    SpriteBatch.Draw(RunnerGame.AButtonTexture, pos, Color.White);
                }
                
                pos.X += 200;
                pos.Y = 250;
            }

            pos.X = 100;
            pos.Y = 550;

            this.SpriteBatch.Draw(RunnerGame.AButtonTexture, pos, Color.White);
            pos.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Join", pos, Color.White);
            pos.X += 180;

            SpriteBatch.Draw(RunnerGame.BButtonTexture, pos, Color.White);
            pos.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Leave", pos, Color.White);
            pos.X += 180;

            SpriteBatch.Draw(RunnerGame.XButtonTexture, pos, Color.White);
            pos.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Change Color", pos, Color.White);
            pos.X += 180;

            SpriteBatch.Draw(RunnerGame.YButtonTexture, pos, Color.White);
            pos.X += 90;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Change Character", pos, Color.White);

            // Uses the same 200-pixel stride as the team columns, offset 15 pixels left; team 3
            // gives x 860.
            SpriteBatch.Draw(selector, new Rectangle(260 + currentRunnerIndex * 200, 250, 200, 300), Color.White);

            pos.X = 85;
            pos.Y = 75;

            SpriteBatch.Draw(RunnerGame.backTexture, pos, Color.White);

            pos.X = 1109;

            // Shown only when a team has a player, the same condition Update requires before
            // accepting Start.
            if (HasPlayers())
            {
                SpriteBatch.Draw(RunnerGame.startTexture, pos, Color.White);
            }

            this.SpriteBatch.End();

            // Depth testing is switched off for whatever draws after this screen.
            this.device.DepthStencilState = DepthStencilState.None;
        
			base.Render();
        }

        /// <summary>
        /// Returns true once any team in the shared list has a player.
        /// </summary>
        private bool HasPlayers()
        {
            foreach (MultiRunnerInfo runnerInfo in RunnerGame.multiRunners)
            {
                if (runnerInfo.playerIndex.Count > 0)
                    return true;
            }

            return false;
        }

        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {   
            for (int i = 0; i < 4; i++)
            {
                bool right = false, left = false;
                // Edge detection with a 0.1 dead zone. A stick at 0.8 gives one right step, and
                // another step needs the stick back within ±0.1 first.
                if (!thumbstickXPressed[i])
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
                else if (Math.Abs(XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX) <= 0.1)
                {
                    thumbstickXPressed[i] = false;
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].LeftPressed||left)
                {
                    currentRunnerIndex--;

                    if (currentRunnerIndex < 0)
                    {
                        // Wraps to the last team of the shared list, so the selector follows its
                        // count rather than a fixed four.
                        currentRunnerIndex = RunnerGame.multiRunners.Count - 1;
                    }
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].RightPressed||right)
                {
                    currentRunnerIndex++;

                    if (currentRunnerIndex >= RunnerGame.multiRunners.Count)
                    {
                        currentRunnerIndex = 0;
                    }
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    // A pad already on any team cannot join another until it presses B.
                    bool join = true;
                    foreach (MultiRunnerInfo runnerInfo in RunnerGame.multiRunners)
                    {
                        foreach (PlayerIndex j in runnerInfo.playerIndex)
                        {
                            if ((int)j == i)
                            {
                                join = false;
                                break;
                            }
                        }
                    }                    

                    if (join)
                    {
                        // Only the player is added, since colour and character are team-wide and
                        // there are no per-member lists to extend.
                        RunnerGame.multiRunners[currentRunnerIndex].playerIndex.Add((PlayerIndex)i);
                    }
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    foreach (MultiRunnerInfo runnerInfo in RunnerGame.multiRunners)
                    {
                        foreach (PlayerIndex j in runnerInfo.playerIndex)
                        {
                            if ((int)j == i)
                            {
                                // The break right after Remove leaves the foreach before the
                                // changed list is enumerated again, which would throw.
                                runnerInfo.playerIndex.Remove((PlayerIndex)i);
                                break;
                            }
                        }
                    }
                }

                // Only pad i's own press counts here, so each press changes its team once.
                foreach (MultiRunnerInfo runnerInfo in RunnerGame.multiRunners)
                {
                    foreach (PlayerIndex j in runnerInfo.playerIndex)
                    {
                        if ((int)j == i && XInputHelper.GamePads[j].XPressed)
                        {
                            // Colour wraps at the count of Unlockables.characterColors; with six
                            // colours, index 5 returns to 0.
                            runnerInfo.colorIndex++;

                            if (runnerInfo.colorIndex >= Unlockables.characterColors.Count)
                            {
                                runnerInfo.colorIndex = 0;
                            }
                        }
                    }
                }

                foreach (MultiRunnerInfo runnerInfo in RunnerGame.multiRunners)
                {
                    foreach (PlayerIndex j in runnerInfo.playerIndex)
                    {
                        if ((int)j == i && XInputHelper.GamePads[j].YPressed)
                        {
                            // Character wraps the same way, at the count of Unlockables.characters
                            // that also sized runnerTexture.
                            runnerInfo.textureIndex++;

                            if (runnerInfo.textureIndex >= Unlockables.characters.Count)
                            {
                                runnerInfo.textureIndex = 0;
                            }
                        }
                    }
                }

                // The teams are already in RunnerGame.multiRunners, so nothing is copied.
                // Returning ends the pad loop for this frame and skips the name rebuild below.
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed && HasPlayers())
                {
                    return GameState.Racing;
                }
                else if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed)
                {
                    return GameState.RaceSelection;
                }
            }

            // Names are rebuilt after every pad has been handled, so Render's labels match this
            // frame's joins and leaves.
            foreach (MultiRunnerInfo runnerInfo in RunnerGame.multiRunners)
                runnerInfo.UpdateName();

            return base.Update(time, elapsedTime);
        }
    }
}
