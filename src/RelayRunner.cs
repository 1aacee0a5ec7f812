/*
 * Runs a relay team as a single racer that several gamepads share. The race is split into equal
 * shares of steps, and only the member whose turn it is may advance it. Once that member passes
 * their share, the race time is logged as a split and control moves on. RelayRunnerInfo holds the
 * per-member colour and texture indexes, the joined team name and the split list. RelayRunner
 * keeps per-member step counts, textures and names in lists that share the member's position in
 * the player list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Spacewar
{
    class RelayRunnerInfo : RunnerInfo
    {
        /// <summary>
        /// Both lists are indexed by the member's position in the player list. They must hold at
        /// least one entry per member, because RelayRunner reads them by that index.
        /// </summary>
        public List<int> colorIndexes = new List<int>();
        public List<int> textureIndexes = new List<int>();
        /// <summary>
        /// One race time is appended per hand-off, so entry i is when member i passed control on,
        /// and the last member adds none.
        /// </summary>
        public List<TimeSpan> splits;
        public RelayRunnerInfo(int iColorIndex, int iTextureIndex, List<PlayerIndex> iPlayerIndex) : base (iColorIndex, iTextureIndex)
        {
            playerIndex = iPlayerIndex;
            UpdateName();
            splits = new List<TimeSpan>();
        }
        /// <summary>
        /// Builds "A + B + ..." from each member in order. Each member is named "Player N", where N
        /// is one above the PlayerIndex value, unless a gamer is signed in on that index, in which
        /// case the gamertag is used. For example, PlayerIndex.One unsigned and PlayerIndex.Two
        /// signed in give "Player 1 + " followed by the second gamer's gamertag.
        /// </summary>
        public override string UpdateName()
        {
            name = "";
            string playerName;
            foreach (PlayerIndex i in playerIndex)
            {
                playerName = "Player " + ((int)i + 1).ToString();
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == i)
                        playerName = gamer.Gamertag;
                }
                if (name == "")
                    name = playerName;
                else
                    name = name + " + " + playerName;
            }
            return name;
        }
    }

    class RelayRunner : Runner
    {
        List<PlayerIndex> playerIndex; // Human player index of the player controlling the runner
        List<string> playerNames;
        /// <summary>
        /// Position in playerIndex of the member whose turn it is; it only moves forward, in
        /// TryStep.
        /// </summary>
        int currentPlayer;
        /// <summary>
        /// Steps taken by each member during their own leg. BackStep never lowers an entry below
        /// zero, so a penalty cannot reach back into an earlier member's leg.
        /// </summary>
        List<int> relayStepsTaken;
        RelayRunnerInfo relayRunnerInfo;

        /// <summary>
        /// The texture currently shown for each member. Every entry starts at the start pose, and
        /// the leg hooks overwrite only the active member's entry.
        /// </summary>
        public List<Texture2D> textures = new List<Texture2D>();
        public List<Texture2D> startTextures = new List<Texture2D>();
        protected List<Texture2D> leftLegs = new List<Texture2D>(), rightLegs = new List<Texture2D>(), finishPoses = new List<Texture2D>();
        public RelayRunner(Game game, RaceScreen iRace, int iRaceLength, Vector3 iStartPosition, Vector3 iFinishPosition, RelayRunnerInfo iRunnerInfo) : base(game, iRace, iRaceLength, iStartPosition, iFinishPosition, iRunnerInfo)
        {
            relayRunnerInfo = iRunnerInfo;
            playerIndex = iRunnerInfo.playerIndex;
            currentPlayer = 0;
            UpdateNames();
            relayStepsTaken = new List<int>();
            int i = 0;
            foreach (PlayerIndex pi in playerIndex)
            {
                relayStepsTaken.Add(0);
                leftLegs.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\runners\" + Unlockables.characters[relayRunnerInfo.textureIndexes[i]] + @"\left"));
                rightLegs.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\runners\" + Unlockables.characters[relayRunnerInfo.textureIndexes[i]] + @"\right"));
                finishPoses.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\runners\" + Unlockables.characters[relayRunnerInfo.textureIndexes[i]] + @"\finish"));
                startTextures.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\runners\" + Unlockables.characters[relayRunnerInfo.textureIndexes[i]] + @"\start"));
                textures.Add(startTextures[i]);
                i++;
            }
        }
        public void UpdateNames()
        {
            playerNames = new List<string>();
            string name;
            foreach (PlayerIndex i in playerIndex)
            {
                name = "Player " + ((int)i + 1).ToString();
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == i)
                        name = gamer.Gamertag;
                }
                playerNames.Add(name);
            }
        }
        /// <summary>
        /// Team races use files like "3-relay-50.run", with "r" before the length for random
        /// buttons ("3-relay-r50.run"); one-player relays share the solo file name.
        /// </summary>
        public override void SaveFinishTime() // On finish, saves the finish time
        {
            if (finished)
            {
                string fileName = raceLength.ToString() + ".run";
                if (RunnerGame.randomButtons)
                    fileName = "r" + fileName;
                if (playerIndex.Count > 1)
                {
                    fileName = "relay-" + fileName;
                    fileName = playerIndex.Count.ToString() + "-" + fileName;
                }
                // Nothing is saved unless the built name matches a known best-time file, and the
                // loop stops at the first match.
                foreach (string s in RunnerGame.BestTimesFileNames)
                {
                    if (s == fileName)
                    {
                        Leaderboards.SaveFastestTime(fileName, runnerInfo.finishTime, runnerInfo.UpdateName());
                        break;
                    }

                }
            }
        }
        /// <summary>
        /// Called only when a pad pressed the expected button. If a team member other than the
        /// active one presses it, BackStep runs instead of a step.
        /// </summary>
        private void TryStep(PlayerIndex pi) // Steps the runner only if it is the right player
        {
            if (playerIndex[currentPlayer] == pi) // If the player whose turn it is pushed the right button
            {
                Step();
                relayStepsTaken[currentPlayer]++;
                // Integer division sets the share before multiplying. With 50 steps and 3 members
                // each share is 16, so member 0 hands off when stepsTaken reaches 17 and member 1
                // at 33. The last member runs to the finish, because the second test keeps
                // currentPlayer from moving past the end of the list.
                if (stepsTaken > raceLength / playerIndex.Count * (currentPlayer + 1) && currentPlayer < playerIndex.Count - 1) // When the runner has completed 1/nth of the race, pass off to the next player
                {
                    // The split is the race time at the moment of hand-off, and Draw shows it for
                    // members whose own count has reached their share.
                    relayRunnerInfo.splits.Add(race.raceTimeSpan);
                    currentPlayer++;
                }
            }
            else
            {
                BackStep();
            }
        }
        /// <summary>
        /// Runner.Step sets its own texture field and then calls this hook. The override swaps only
        /// the active member's entry, so each member keeps their own character's pose.
        /// </summary>
        public override void ToLeftLeg() // Changes to left leg (from start pose)
        {
            textures[currentPlayer] = leftLegs[currentPlayer];
        }
        public override void ToRightLeg() // Changes to right leg (from start pose)
        {
            textures[currentPlayer] = rightLegs[currentPlayer];
        }
        public override void ToFinishPose() // changes to the finish pose (from leg pose)
        {
            textures[currentPlayer] = finishPoses[currentPlayer];
        }
        public override void BackStep()
        {
            // As in Runner.BackStep, only random-button races take a penalty, and only after the
            // countdown. The team count and the active member's count drop together, so the
            // positions Draw computes stay in step.
            if (race.countDown <= 0.0f)
                if (race.randomButtons)
                    if (relayStepsTaken[currentPlayer] > 0)
                    {
                        relayStepsTaken[currentPlayer]--;
                        stepsTaken--;
                    }
        }
        /// <summary>
        /// Non-active members are drawn first. Then base.Draw draws the active runner through the
        /// overridden DrawRunner, together with the button and the step counter.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {for (int i = 0; i < playerIndex.Count; i++)
            {
                if (i != currentPlayer)
                {
                    // Each member is placed at the start of their own segment plus their own
                    // steps. With 50 steps, 3 members and member 1 holding 10 steps, the fraction
                    // is (10 + 16) / 50 = 0.52 of the track.
                    float distance = startPosition.X + raceDistance * ((float)(relayStepsTaken[i] + (raceLength / playerIndex.Count * i)) / raceLength);
                    // A member whose own count has reached the share is shown in the finish pose
                    // with their split. Members whose turn has not come have zero steps and wait
                    // in the start pose at the start of their segment.
                    if (relayStepsTaken[i] >= raceLength / playerIndex.Count)
                    {
                        spriteBatch.Draw(finishPoses[i], new Vector2(distance, Position.Y), Unlockables.characterColors[relayRunnerInfo.colorIndexes[i]]);
                        spriteBatch.DrawString(RunnerGame.scoreFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", relayRunnerInfo.splits[i].Days, relayRunnerInfo.splits[i].Hours, relayRunnerInfo.splits[i].Minutes, relayRunnerInfo.splits[i].Seconds, relayRunnerInfo.splits[i].Milliseconds), new Vector2(distance, startPosition.Y + 70), Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(startTextures[i], new Vector2(distance, Position.Y), Unlockables.characterColors[relayRunnerInfo.colorIndexes[i]]);
                    }
                    spriteBatch.DrawString(RunnerGame.mainFont, playerNames[i], new Vector2(distance, Position.Y + 50), Color.White);
                }
            }
            base.Draw(spriteBatch);
            spriteBatch.DrawString(RunnerGame.mainFont, playerNames[currentPlayer], new Vector2(Position.X + 225, Position.Y), Color.White);
        }
        public override void DrawRunner(SpriteBatch spriteBatch) // Same as runner draw, but has the current runners texture
        {
            spriteBatch.Draw(textures[currentPlayer], new Vector2(Position.X, Position.Y), Unlockables.characterColors[relayRunnerInfo.colorIndexes[currentPlayer]]);
        }
        public override void Update(TimeSpan time, TimeSpan elapsedTime)
        { // Same as Runner, only it checks for the correct player pushing the button rather than any player
            if (race.raceTimeSpan > TimeSpan.Zero)
            {
                if (stepsTaken < raceLength)
                {
                    // Every team pad is polled, and each pad acts on at most one button per frame,
                    // checked in the order B, A, X, Y. A step made by one pad changes the expected
                    // leg before the next pad is checked.
                    foreach (PlayerIndex pi in playerIndex)
                    {
                        if (XInputHelper.GamePads[pi].BPressed)
                        {
                            if (leg == Leg.BLeg)
                            {
                                TryStep(pi);
                            }
                            else
                            {
                                BackStep();
                            }
                        }
                        else if (XInputHelper.GamePads[pi].APressed)
                        {
                            if (leg == Leg.ALeg)
                            {
                                TryStep(pi);
                            }
                            else
                            {
                                BackStep();
                            }
                        }
                        else if (XInputHelper.GamePads[pi].XPressed)
                        {
                            if (leg == Leg.XLeg)
                            {
                                TryStep(pi);
                            }
                            else
                            {
                                BackStep();
                            }
                        }
                        else if (XInputHelper.GamePads[pi].YPressed)
                        {
                            if (leg == Leg.YLeg)
                            {
                                TryStep(pi);
                            }
                            else
                            {
                                BackStep();
                            }
                        }
                    }
                }
            }
            base.Update(time, elapsedTime);
        }
    }
}
