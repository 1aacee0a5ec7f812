/*
 * Lets up to four pads form four mixed teams, each of which can be a Relay, Alternate or
 * Three-Legged runner, and turns the finished teams into the game's runner lists. Every team is
 * held as a RelayRunnerInfo in runnerInfos, and its type string sits at the same position in
 * runnerTypes. Update reads each pad in turn to move the shared selector, join or leave teams, and
 * cycle team type, colour and character. On Start it copies each non-empty team into
 * RunnerGame.multiRunners, alternateRunners or relayRunners by type, and Render draws from the
 * same two lists.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Spacewar
{
    public class MixedRunnerSelectionScreen : Screen
    {
        Texture2D background;
        Texture2D selector;
        /// <summary>
        /// Holds one texture per entry of Unlockables.characters, in the same order, so a character
        /// index selects its texture directly.
        /// </summary>
        List<Texture2D> runnerTexture;

        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;

        /// <summary>
        /// Column of the selector, 0 to 3; every pad moves this one shared value.
        /// </summary>
        int currentRunnerIndex;

        int[] selectionPositions = new int[] { 50, 110, 170, 230, 290, 350, 410, 470, 530, 590, 650 };
        int[] selectionColumnPositions = new int[] { 40, 615 };
        /// <summary>
        /// Each team keeps a team-wide colour and character, used for Three-Legged and Alternate,
        /// and per-member colour and character lists parallel to playerIndex, used for Relay.
        /// </summary>
        List<RelayRunnerInfo> runnerInfos = new List<RelayRunnerInfo>();
        List<string> runnerTypes = new List<string>();      
        /// <summary>
        /// Per team, the member who last joined or last changed colour or character; Render shows
        /// that member's look for a Relay team.
        /// </summary>
        int[] lastPressedIndex = new int[4];
        int[] playerPositions = new int[] { 50, 200, 400, 600 };

        /// <summary>
        /// Per pad, true while the left stick is held past the dead zone, so one push moves the
        /// selector only one step.
        /// </summary>
        bool[] thumbstickXPressed = new bool[4];

        public MixedRunnerSelectionScreen(Game game)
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

            // Creates four empty teams of type Relay, each starting with team colour 0 and
            // character 0.
            for (int i = 0; i < 4; i++)
            {
                runnerInfos.Add(new RelayRunnerInfo(0, 0, new List<PlayerIndex>()));
                runnerTypes.Add("Relay");
            }
        }

        public override void Render()
        {
            this.SpriteBatch.Begin();

            this.SpriteBatch.Draw(background, new Vector2(0, 0), Color.White);

            string randomLabel = "Regular ";
            if (RunnerGame.randomButtons)
                randomLabel = "Random ";

            SpriteBatch.DrawString(RunnerGame.mainFont, randomLabel + "Mixed " + RunnerGame.raceLength.ToString(), new Vector2(500, 75), Color.White);
                        
            SpriteBatch.DrawString(RunnerGame.mainFont, "Press left/right to choose a team and A to join the selected team.\nUp to four players can join the same team.\nPress Right Bumper to change your team's type.", new Vector2(250, 140), Color.White);

            Vector2 pos = new Vector2(275, 250);

            for (int i = 0; i < 4; i++)
            {
                this.SpriteBatch.DrawString(RunnerGame.mainFont, runnerTypes[i], pos, Color.White);
                pos.Y += 25;

                if (runnerInfos[i].playerIndex.Count > 0)
                {
                    for (int j = 0; j < runnerInfos[i].playerIndex.Count; j++)
                    {
                        // Member j's label is the j-th '+'-separated part of the team name, so the
                        // name needs at least one part per member; UpdateName at the end of Update
                        // rebuilds it.
                        SpriteBatch.DrawString(RunnerGame.mainFont, runnerInfos[i].name.Split(new char[] { '+' })[j].Trim(), pos, Color.White);
                        pos.Y += 25;
                    }

                    // A Relay team shows the look of member lastPressedIndex[i]; other types show
                    // the team-wide colour and character.
                    if (runnerTypes[i] == "Relay")
                        SpriteBatch.Draw(runnerTexture[runnerInfos[i].textureIndexes[lastPressedIndex[i]]], pos, Unlockables.characterColors[runnerInfos[i].colorIndexes[lastPressedIndex[i]]]);
                    else
                        SpriteBatch.Draw(runnerTexture[runnerInfos[i].textureIndex], pos, Unlockables.characterColors[runnerInfos[i].colorIndex]);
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

            // The selector sits 15 pixels left of its team's column. For example, team 2 is drawn
            // at x 675 and its selector at 260 + 2 * 200 = 660.
            SpriteBatch.Draw(selector, new Rectangle(260 + currentRunnerIndex * 200, 250, 200, 300), Color.White);

            pos.X = 85;
            pos.Y = 75;

            SpriteBatch.Draw(RunnerGame.backTexture, pos, Color.White);

            pos.X = 1109;

            // Start is shown only when some team has a player, the same test Update applies before
            // accepting Start.
            if (HasPlayers())
            {
                SpriteBatch.Draw(RunnerGame.startTexture, pos, Color.White);
            }

            this.SpriteBatch.End();

            // Depth reads and writes are switched off for whatever draws after this screen.
            this.device.DepthStencilState = DepthStencilState.None;
        
			base.Render();
        }

        /// <summary>
        /// Returns true once any of the four teams has at least one player.
        /// </summary>
        private bool HasPlayers()
        {
            foreach (RelayRunnerInfo runnerInfo in runnerInfos)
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
                // Edge detection with a 0.1 dead zone. A stick at -0.5 gives one left step and
                // sets the flag; holding it does nothing more, and the flag clears only once the
                // stick is back within ±0.1.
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

                // D-pad and stick both step the selector, and it wraps, so left from team 0 goes
                // to team 3.
                if (XInputHelper.GamePads[(PlayerIndex)i].LeftPressed||left)
                {
                    currentRunnerIndex--;

                    if (currentRunnerIndex < 0)
                    {
                        currentRunnerIndex = 3;
                    }
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].RightPressed||right)
                {
                    currentRunnerIndex++;

                    if (currentRunnerIndex >= 4)
                    {
                        currentRunnerIndex = 0;
                    }
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    // A pad may be on only one team; if it is found on any team, A does nothing.
                    bool join = true;
                    foreach (RunnerInfo runnerInfo in runnerInfos)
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
                        // The new member gets colour 0 and character 0 in the parallel lists and
                        // becomes the member shown for a Relay team.
                        runnerInfos[currentRunnerIndex].playerIndex.Add((PlayerIndex)i);
                        runnerInfos[currentRunnerIndex].colorIndexes.Add(0);
                        runnerInfos[currentRunnerIndex].textureIndexes.Add(0);
                        lastPressedIndex[currentRunnerIndex] = runnerInfos[currentRunnerIndex].playerIndex.Count - 1;
                    }
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    // teamIndex tracks the foreach position, so the lastPressedIndex reset below
                    // applies to the team being left.
                    int teamIndex = 0;
                    foreach (RelayRunnerInfo runnerInfo in runnerInfos)
                    {
                        int memberIndex = 0;
                        foreach (PlayerIndex j in runnerInfo.playerIndex)
                        {
                            if ((int)j == i)
                            {
                                // memberIndex is the leaving player's position, taken before Remove,
                                // so the same slot is removed from the parallel lists.
                                runnerInfo.playerIndex.Remove((PlayerIndex)i);
                                runnerInfo.colorIndexes.RemoveAt(memberIndex);
                                runnerInfo.textureIndexes.RemoveAt(memberIndex);
                                lastPressedIndex[teamIndex] = 0;
                                // The break must follow Remove at once, since continuing a foreach
                                // over a List that has changed throws.
                                break;
                            }
                            memberIndex++;
                        }
                        teamIndex++;
                    }
                }

                // A right-shoulder press by any member of team j cycles its type from Three-Legged
                // to Alternate to Relay and back.
                for (int j = 0; j < 4; j++ )
                {
                    foreach (PlayerIndex k in runnerInfos[j].playerIndex)
                    {

                        if (XInputHelper.GamePads[k].RightShoulderPressed)
                        {
                            if (runnerTypes[j] == "Three-Legged")
                                runnerTypes[j] = "Alternate";
                            else if (runnerTypes[j] == "Alternate")
                                runnerTypes[j] = "Relay";
                            else if (runnerTypes[j] == "Relay")
                                runnerTypes[j] = "Three-Legged";
                        }
                    }
                }

                int runnerIndex = 0;
                foreach (RelayRunnerInfo runnerInfo in runnerInfos)
                {
                    int memberIndex = 0;
                    foreach (PlayerIndex j in runnerInfo.playerIndex)
                    {
                        if ((int)j == i && XInputHelper.GamePads[j].XPressed)
                        {
                            // Both the team-wide colour and the member's own colour advance and
                            // wrap; with five colours, index 4 becomes 0.
                            runnerInfo.colorIndex++;

                            if (runnerInfo.colorIndex >= Unlockables.characterColors.Count)
                            {
                                runnerInfo.colorIndex = 0;
                            }
                            runnerInfo.colorIndexes[memberIndex]++;

                            if (runnerInfo.colorIndexes[memberIndex] >= Unlockables.characterColors.Count)
                            {
                                runnerInfo.colorIndexes[memberIndex] = 0;
                            }
                            lastPressedIndex[runnerIndex] = memberIndex;
                        }
                        memberIndex++;
                    }
                    runnerIndex++;
                }

                runnerIndex = 0;
                foreach (RelayRunnerInfo runnerInfo in runnerInfos)
                {
                    int memberIndex = 0;
                    foreach (PlayerIndex j in runnerInfo.playerIndex)
                    {
                        if ((int)j == i && XInputHelper.GamePads[j].YPressed)
                        {
                            // As with colour, the team-wide and per-member character indexes both
                            // advance, wrapping at the count of Unlockables.characters.
                            runnerInfo.textureIndex++;

                            if (runnerInfo.textureIndex >= Unlockables.characters.Count)
                            {
                                runnerInfo.textureIndex = 0;
                            }

                            runnerInfo.textureIndexes[memberIndex]++;

                            if (runnerInfo.textureIndexes[memberIndex] >= Unlockables.characters.Count)
                            {
                                runnerInfo.textureIndexes[memberIndex] = 0;
                            }
                            lastPressedIndex[runnerIndex] = memberIndex;
                        }
                        memberIndex++;
                    }
                    runnerIndex++;
                }

                // Start needs some team to have a player, and empty teams are skipped, so only
                // joined teams reach the race lists.
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed && HasPlayers())
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (runnerTypes[j]=="Three-Legged")
                        {
                            if (runnerInfos[j].playerIndex.Count > 0)
                                RunnerGame.multiRunners.Add(new MultiRunnerInfo(runnerInfos[j].colorIndex, runnerInfos[j].textureIndex, runnerInfos[j].playerIndex));
                        }
                        else if (runnerTypes[j]=="Alternate")
                        {
                            if (runnerInfos[j].playerIndex.Count > 0)
                                RunnerGame.alternateRunners.Add(new AlternateRunnerInfo(runnerInfos[j].colorIndex, runnerInfos[j].textureIndex, runnerInfos[j].playerIndex));
                        }
                        else if (runnerTypes[j]=="Relay")
                        {
                            // A Relay team is added as the same object, keeping its per-member
                            // lists, while the other types get new info objects built from the
                            // team-wide colour and character.
                            if (runnerInfos[j].playerIndex.Count > 0)
                                RunnerGame.relayRunners.Add(runnerInfos[j]);
                        }
                    }
                    // Returning here ends the pad loop, so later pads are not read this frame and
                    // names are not rebuilt.
                    return GameState.Racing;
                }
                else if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed)
                {
                    return GameState.RaceSelection;
                }
            }

            // Names are rebuilt after all pads are handled, so Render's per-member labels match
            // this frame's joins and leaves.
            foreach (RelayRunnerInfo runnerInfo in runnerInfos)
                runnerInfo.UpdateName();

            return base.Update(time, elapsedTime);
        }
    }
}
