/*
 * A relay team-selection screen where up to four gamepads move one shared cursor over the teams in
 * RunnerGame.relayRunners, join or leave the highlighted team, and cycle their own colour and
 * character. Update polls the pads in order, edits each team's membership lists, and returns a new
 * GameState on Start or Back; otherwise it refreshes every team name and defers to the base
 * screen. Render reads the same lists, plus the per-team lastPressedIndex, to draw member names,
 * one preview sprite per team and the cursor. Each team's playerIndex, colorIndexes and
 * textureIndexes lists are added to and removed from together, so position k in each refers to the
 * same player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Spacewar
{
    public class RelayRunnerSelectionScreen : Screen
    {

        private Texture2D background;
        private Texture2D selector;
        private IGraphicsDeviceService graphicsService;
        private GraphicsDevice device;
        /// <summary>
        /// One cursor shared by every pad, so any pad's left or right moves it for everyone;
        /// wrapping in Update keeps it within 0 to relayRunners.Count - 1.
        /// </summary>
        private int currentRunnerIndex = 0;

        private int[] selectionPositions = new int[] { 50, 110, 170, 230, 290, 350, 410, 470, 530, 590, 650 };
        private int[] selectionColumnPositions = new int[] { 40, 615 };
        private int[] playerPositions = new int[] { 50, 200, 400, 600 };
        /// <summary>
        /// Per-pad latch: set when the left stick leaves the ±0.1 dead zone and cleared only when
        /// it returns, so holding the stick moves the cursor once rather than every frame.
        /// </summary>
        private bool[] thumbstickXPressed = new bool[4];
        /// <summary>
        /// Filled in the same order as Unlockables.characters, so a player's textureIndexes value
        /// picks its sprite here directly.
        /// </summary>
        private List<Texture2D> runnerTexture;
        /// <summary>
        /// Indexed by team position, not by pad: holds which member of that team Render previews,
        /// set on join, colour change or character change and reset to 0 on leave.
        /// </summary>
        private int[] lastPressedIndex = new int[4];

        public RelayRunnerSelectionScreen(Game game)
            : base(game)
        {
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;
            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\runnerselector");
            runnerTexture = new List<Texture2D>();
            for (int i = 0; i < Unlockables.characters.Count; i++)
            {
                // Only each character's left-facing image is loaded, as the preview sprite.
                runnerTexture.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\Runners\\" + Unlockables.characters[i] + "\\left"));
            }
        }

        public override void Render()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, new Vector2(0, 0), null, Color.White);
            string title = "Regular ";
            if (RunnerGame.randomButtons)
            {
                title = "Random ";
            }
            // The title reflects the current mode and race length chosen on an earlier screen, for
            // example "Random Relay " followed by the length.
            SpriteBatch.DrawString(RunnerGame.mainFont, title + "Relay " + RunnerGame.raceLength.ToString(), new Vector2(500, 75), Color.White);
            SpriteBatch.DrawString(RunnerGame.mainFont, "Press left/right to choose a team and A to join the selected team.\nUp to four players can join the same team.", new Vector2(250, 150), Color.White);

            Vector2 pos = new Vector2(275, 250);
            // Four team columns are drawn 200 px apart from x = 275, with Y reset to 250 after
            // each, so team 3 sits at x = 675.
            for (int i = 0; i < 4; i++)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Team " + (i + 1).ToString(), pos, Color.White);
                pos.Y += 25;
                if (RunnerGame.relayRunners[i].playerIndex.Count > 0)
                {
                    for (int j = 0; j < RunnerGame.relayRunners[i].playerIndex.Count; j++)
                    {
                        // Relies on the team name holding one '+'-separated part per member, in
                        // member order; the j-th part labels the j-th player.
                        SpriteBatch.DrawString(RunnerGame.mainFont, RunnerGame.relayRunners[i].name.Split('+')[j].Trim(), pos, Color.White);
                        pos.Y += 25;
                    }
                    // The preview uses the member at lastPressedIndex[i]: their textureIndexes
                    // entry picks the sprite and their colorIndexes entry picks the tint from
                    // Unlockables.characterColors.
                    SpriteBatch.Draw(runnerTexture[RunnerGame.relayRunners[i].textureIndexes[lastPressedIndex[i]]], pos, Unlockables.characterColors[RunnerGame.relayRunners[i].colorIndexes[lastPressedIndex[i]]]);
                    pos.Y += 150;
                }
                else
                {
                    // An empty team shows only the A prompt, inviting a pad to join it.
                    SpriteBatch.Draw(RunnerGame.AButtonTexture, pos, Color.White);
                }

                pos.X += 200;
                pos.Y = 250;
            }

            // The button legend runs along y = 550: each label sits 90 px right of its icon, and
            // the next icon another 180 px on.
            pos.X = 100;
            pos.Y = 550;
            SpriteBatch.Draw(RunnerGame.AButtonTexture, pos, Color.White);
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

            // The cursor's left edge is 260 + index * 200, so index 2 gives 660, 15 px left of
            // that team's text at 675, covering a 200 by 300 column.
            SpriteBatch.Draw(selector, new Rectangle(260 + currentRunnerIndex * 200, 250, 200, 300), Color.White);

            pos.X = 85;
            pos.Y = 75;
            SpriteBatch.Draw(RunnerGame.backTexture, pos, Color.White);
            pos.X = 1109;
            // The Start prompt appears under the same condition Update checks before allowing
            // Start.
            if (HasPlayers())
            {
                SpriteBatch.Draw(RunnerGame.startTexture, pos, Color.White);
            }

            SpriteBatch.End();

            device.DepthStencilState = DepthStencilState.None;
            base.Render();
        }

        /// <summary>
        /// Returns true as soon as any team has at least one member, false when every team is
        /// empty.
        /// </summary>
        private bool HasPlayers()
        {
            foreach (var relayRunner in RunnerGame.relayRunners)
            {
                if (relayRunner.playerIndex.Count > 0)
                    return true;
            }
            return false;
        }

        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // Pads are handled one after another in a single frame; a Start or Back return stops
            // the loop early, so later pads and the name refresh are skipped that frame.
            for(int i=0; i<4; i++)
            {
                bool right = false;
                bool left = false;
                // Ensure we move exactly ONE option per stick action
                if (!thumbstickXPressed[i])
                {
                    if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX < -.1)
                    {
                        left = true;
                        thumbstickXPressed[i] = true;
                    }
                    else if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX > .1)
                    {
                        right = true;
                        thumbstickXPressed[i] = true;
                    }
                }
                else
                {
                    if (Math.Abs(XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX) <= .1)
                    {
                        thumbstickXPressed[i] = false;
                    }
                }

                // Left/right to choose.
                if (XInputHelper.GamePads[(PlayerIndex)i].LeftPressed || left)
                {
                    // D-pad and stick are combined with OR, so both in the same frame still move
                    // the cursor only one step.
                    currentRunnerIndex--;

                    // Wrap to the last team when moving past the first.
                    if (currentRunnerIndex < 0)
                    {
                        currentRunnerIndex = RunnerGame.relayRunners.Count - 1;
                    }
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].RightPressed || right)
                {
                    currentRunnerIndex++;

                    // Wrap to the first team when moving past the last.
                    if (currentRunnerIndex >= RunnerGame.relayRunners.Count)
                    {
                        currentRunnerIndex = 0;
                    }
                }

                // A to accept team.
                if (XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    // A pad already on any team is ignored, so each pad belongs to at most one
                    // team and must press B before joining another.
                    bool isNewPlayer = true;

                    // Move through each player on each team.
                    foreach (RelayRunnerInfo runner in RunnerGame.relayRunners)
                    {
                        foreach (PlayerIndex index in runner.playerIndex)
                        {
                            // If the player is found, mark it.
                            if ((int)index == i)
                            {
                                isNewPlayer = false;
                                break;
                            }
                        }
                    }
                    // If they haven't been found, add them to the team
                    if (isNewPlayer == true)
                    {
                        // The newcomer starts on colour 0 and character 0, and the team's preview
                        // switches to them.
                        RunnerGame.relayRunners[currentRunnerIndex].playerIndex.Add((PlayerIndex)i);
                        // Add a new color index for the player just added
                        RunnerGame.relayRunners[currentRunnerIndex].colorIndexes.Add(0);
                        RunnerGame.relayRunners[currentRunnerIndex].textureIndexes.Add(0);
                        lastPressedIndex[currentRunnerIndex] = RunnerGame.relayRunners[currentRunnerIndex].playerIndex.Count - 1;
                    }
                }

                // B to leave the team.
                if (XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    // Counts team position so the matching lastPressedIndex entry can be reset.
                    int runnerCount = 0;

                    // Move through each team.
                    foreach (RelayRunnerInfo runner in RunnerGame.relayRunners)
                    {
                        int playerCount = 0;
                        foreach (PlayerIndex index in runner.playerIndex)
                        {
                            // If the player is found, remove them.
                            if ((int)index == i)
                            {
                                // The pad occurs once in the team, so its position equals
                                // playerCount and the two RemoveAt calls drop the same player's
                                // entries; the break right after is needed because the list being
                                // enumerated has just changed.
                                runner.playerIndex.Remove((PlayerIndex)i);
                                // Remove their color and character indexes.
                                runner.colorIndexes.RemoveAt(playerCount);
                                runner.textureIndexes.RemoveAt(playerCount);
                                // Resetting to 0 keeps Render from indexing past the shrunken
                                // list; an emptied team is not previewed at all.
                                lastPressedIndex[runnerCount] = 0;
                                break;
                            }
                            playerCount++;
                        }
                        runnerCount++;
                    }
                }

                // X to change color
                int count = 0;
                // Checks pad i against each member, so each player can only recolour themselves,
                // once per press.
                foreach (RelayRunnerInfo runner in RunnerGame.relayRunners)
                {
                    // playerIndex here is the member's position within the team, not a pad number.
                    int playerIndex = 0;
                    foreach (PlayerIndex index in runner.playerIndex)
                    {
                        if ((int)index == i && XInputHelper.GamePads[index].XPressed)
                        {
                            // Color up.
                            runner.colorIndexes[playerIndex]++;
                            // Wraps around, for example with three colours: 2 becomes 3, which is
                            // reset to 0.
                            if (runner.colorIndexes[playerIndex] >= Unlockables.characterColors.Count)
                            {
                                runner.colorIndexes[playerIndex] = 0;
                            }
                            // count is the team's position, so this team's preview follows the
                            // player who just recoloured.
                            lastPressedIndex[count] = playerIndex;
                        }
                        playerIndex++;
                    }
                    count++;
                }

                // Y to change character texture
                count = 0;
                foreach (RelayRunnerInfo runner in RunnerGame.relayRunners)
                {
                    int playerIndex = 0;
                    foreach (PlayerIndex index in runner.playerIndex)
                    {
                        if ((int)index == i && XInputHelper.GamePads[index].YPressed)
                        {
                            // Character up.
                            runner.textureIndexes[playerIndex]++;
                            // Wrapping at the character count keeps the value a valid index into
                            // runnerTexture.
                            if (runner.textureIndexes[playerIndex] >= Unlockables.characters.Count)
                            {
                                runner.textureIndexes[playerIndex] = 0;
                            }
                            lastPressedIndex[count] = playerIndex;
                        }
                        playerIndex++;
                    }
                    count++;
                }

                // Start to play.
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed && HasPlayers())
                {
                    // Start is accepted from any pad, but only once at least one player has joined
                    // a team.
                    return GameState.Racing;
                }
                // Back to race selection.
                if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed)
                {
                    // Back leaves without clearing team membership.
                    return GameState.RaceSelection;
                }
            }

            // Names are rebuilt after every pad's changes this frame, so Render's '+' split
            // matches current membership.
            foreach (RelayRunnerInfo runner in RunnerGame.relayRunners)
            {
                runner.UpdateName();
            }

            return base.Update(time, elapsedTime);
        }
    }
}
