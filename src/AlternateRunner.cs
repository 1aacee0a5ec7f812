/*
 * Runs one racer shared by a team of controllers that press in turn. Only the controller whose
 * turn it is, pressing the button for the current leg, moves the runner forward; a correct button
 * from anyone else, or any wrong button, steps it back. Update polls each team controller while
 * race time remains and steps are short of raceLength, then hands off to the base Runner. Draw
 * labels the runner with whose turn is next, and a finished time is saved to a best-times table
 * named after team size, button mode and length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Spacewar
{
    class AlternateRunner : Runner
    {
        /// <summary>
        /// Team controllers in turn order; this is the list object held by the runner info passed
        /// in, not a copy.
        /// </summary>
        List<PlayerIndex> playerIndex;
        List<String> playerNames;
        /// <summary>
        /// Index into playerIndex of the controller that must press next; starts at 0 so the first
        /// listed controller goes first.
        /// </summary>
        int currentPlayer;

        public AlternateRunner(Game game,RaceScreen iRace, int iRaceLength, Vector3 iStartPosition, Vector3 iFinishPosition, AlternateRunnerInfo iRunnerInfo) : base(game, iRace, iRaceLength, iStartPosition, iFinishPosition, iRunnerInfo)
        {
            playerIndex = iRunnerInfo.playerIndex;
            currentPlayer = 0;
            UpdateNames();
        }

        /// <summary>
        /// Rebuilds playerNames in the same order as playerIndex, so playerNames[currentPlayer]
        /// labels the player whose turn it is. Each slot defaults to "Player N", with N one more
        /// than the index (PlayerIndex.Two gives "Player 2"), and is replaced by the gamertag of a
        /// gamer signed in on that controller.
        /// </summary>
        public void UpdateNames()
        {
            playerNames = new List<String>();
            String playerName;
            foreach (PlayerIndex pi in playerIndex)
            {
                playerName = "Player " + ((int)pi + 1);
                foreach (SignedInGamer player in Gamer.SignedInGamers)
                {
                    if (player.PlayerIndex == pi)
                    {
                        playerName = player.Gamertag;
                    }
                }
                playerNames.Add(playerName);
            }
        }

        /// <summary>
        /// Saves only when the race type has a best-times table. For example a 2-player alternate
        /// random race of length 100 becomes "2-alt-r100.run"; a name not in BestTimesFileNames is
        /// not saved.
        /// </summary>
        public override void SaveFinishTime()
        {
            if (finished)
            {
                String fileName = raceLength + ".run";

                if (RunnerGame.randomButtons)
                {
                    // The "r" goes in front of the length, before the team prefixes, and the
                    // parsing in FastestTimesScreen depends on that order.
                    fileName = "r" + fileName;
                }
                // A one-controller list gets no team prefix, so a solo random race of length 100
                // is just "r100.run".
                if (playerIndex.Count > 1)
                {
                    fileName = "alt-" + fileName;
                    fileName = playerIndex.Count.ToString() + "-" + fileName;
                }
                foreach (String s in RunnerGame.BestTimesFileNames)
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
        /// Advances only for the controller whose turn it is, then passes the turn on, wrapping
        /// after the last; with three controllers the turn goes 0, 1, 2, 0.
        /// </summary>
        void TryStep(PlayerIndex pi)
        {
            if (playerIndex[currentPlayer] == pi)
            {
                Step();
                currentPlayer++;
                if (currentPlayer >= playerIndex.Count)
                {
                    currentPlayer = 0;
                }
            }
            else
            {
                BackStep();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            spriteBatch.DrawString(RunnerGame.mainFont, playerNames[currentPlayer], new Vector2(Position.X + 225, Position.Y), Color.White);
        }
        public override void Update(TimeSpan time, TimeSpan elapsedTime)
        {


            #region Steps
            if (race.raceTimeSpan > TimeSpan.Zero && stepsTaken < raceLength)
            {
                #region Button Logic
                // Buttons are tested B, A, X, Y with else-if, so each controller contributes at
                // most one press per frame, and controllers pressing in the same frame are each
                // handled in list order.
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
                #endregion
            }
            #endregion
            base.Update(time, elapsedTime);
        }
    }
}
