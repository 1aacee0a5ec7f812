/*
 * Moves one shared runner only when every gamepad on its team has pressed the button for the
 * current leg, and saves its finish time under a name built from the race length, the button mode
 * and the team size. Each frame Update reads every listed pad, sets a flag for a right press and
 * calls BackStep at once for a wrong one. When all flags are set it calls Step and clears them.
 * Flags last across frames, so pads need not press together.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Spacewar
{
    #region MultiRunner
    class MultiRunner : Runner
    {
        #region Fields
        /// <summary>
        /// Pads that steer this runner: the same list object held by the MultiRunnerInfo passed in.
        /// </summary>
        List<PlayerIndex> playerIndex;
        /// <summary>
        /// One flag per pad, at the same position as in playerIndex, set once that pad has pressed
        /// the right button for the current step.
        /// </summary>
        List<bool> buttonPressed;
        #endregion

        #region Initialization
        public MultiRunner(Game game, RaceScreen iRace, int iRaceLength,
            Vector3 iStartPosition, Vector3 iFinishPosition, MultiRunnerInfo iRunnerInfo)
            : base(game, iRace, iRaceLength, iStartPosition, iFinishPosition, iRunnerInfo)
        {
            playerIndex = iRunnerInfo.playerIndex;
            // Filled with one false entry per pad so Update can index it with its pad counter.
            // RaceScreen only builds a MultiRunner for a non-empty list; with no pads the all-set
            // check in Update would pass every frame.
            buttonPressed = new List<bool>();
            foreach (PlayerIndex index in playerIndex)
            {
                buttonPressed.Add(false);
            }
        }
        #endregion

        #region Results Update

        /// <summary>
        /// Saves only finished runs, and only when the built file name is one of the known
        /// best-times files. For example, two players in a random-button race of length 100 use
        /// "2-r100.run", and a single player in a normal race uses "100.run".
        /// </summary>
        public override void SaveFinishTime()
        {
            if (finished)
            {
                // The random prefix is added before the player-count prefix, which gives
                // "2-r100.run" rather than "r2-100.run".
                String fileName = raceLength + ".run";
                if (RunnerGame.randomButtons)
                {
                    fileName = "r" + fileName;
                }
                if (playerIndex.Count > 1)
                {
                    fileName = playerIndex.Count.ToString() + "-" + fileName;
                }

                //Update leaderboards
                foreach (String file in RunnerGame.BestTimesFileNames)
                {
                    if (file == fileName)
                    {
                        Leaderboards.SaveFastestTime(fileName, runnerInfo.finishTime, runnerInfo.UpdateName());
                        break;
                    }
                }
            }
        }
        #endregion

        #region Update
        public override void Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // Input stops counting once raceLength steps are taken, but the base update still
            // runs.
            if (stepsTaken < raceLength)
            {
                int counter = 0;
                foreach (PlayerIndex index in playerIndex)
                {

                    // The else-if chain counts at most one button per pad per frame, checked in
                    // the order B, A, X, Y. A wrong button calls BackStep at once and leaves flags
                    // already set by any pad.
                    if (XInputHelper.GamePads[index].BPressed)
                    {
                        if (leg == Leg.BLeg)
                        { buttonPressed[counter] = true; }
                        else
                        { BackStep(); }
                    }
                    else if (XInputHelper.GamePads[index].APressed)
                    {
                        if (leg == Leg.ALeg)
                        { buttonPressed[counter] = true; }
                        else
                        { BackStep(); }
                    }
                    else if (XInputHelper.GamePads[index].XPressed)
                    {
                        if (leg == Leg.XLeg)
                        { buttonPressed[counter] = true; }
                        else
                        { BackStep(); }
                    }
                    else if (XInputHelper.GamePads[index].YPressed)
                    {
                        if (leg == Leg.YLeg)
                        { buttonPressed[counter] = true; }
                        else
                        { BackStep(); }
                    }
                    // counter follows the order of playerIndex, the same order in which the
                    // constructor filled buttonPressed.
                    counter++;
                }
                bool everyoneStepped = true;
                foreach (bool status in buttonPressed)
                {
                    if (!status)
                    {
                        everyoneStepped = false;
                        break;
                    }
                }
                // With three pads, if pads 1 and 3 press correctly in one frame and pad 2 a frame
                // later, the step happens on the later frame, and then all three must press again.
                if (everyoneStepped)
                {
                    Step();
                    for (int i = 0; i < buttonPressed.Count; i++)
                    {
                        buttonPressed[i] = false;
                    }
                }
            }
            base.Update(time, elapsedTime);
 
        }
        #endregion
    }
    #endregion
}
