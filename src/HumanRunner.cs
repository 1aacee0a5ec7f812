/*
 * Drives a racer from one gamepad. Each frame the expected face button advances it, any other face
 * button calls BackStep, and the base class then moves the sprite to match the step count. On
 * finishing, the time is saved to a leaderboard, but only when the file name built from the race
 * length is one of the known best-time files. A small EventArgs type carries an IAsyncResult for
 * an operation-completed event.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Spacewar
{
    class OperationCompletedEventArgs : EventArgs
    {
        private IAsyncResult asyncResult;
        public IAsyncResult AsyncResult
        {
            get
            {
                return asyncResult;
            }
            set
            {
                asyncResult = value;
            }
        }
        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }
    }

    class HumanRunner : Runner
    {
        PlayerIndex playerIndex;
        public HumanRunner(Game game, RaceScreen iRace, int iRaceLength, Vector3 iStartPosition, Vector3 iFinishPosition, HumanRunnerInfo iRunnerInfo)
            : base(game, iRace, iRaceLength, iStartPosition, iFinishPosition, iRunnerInfo)
        {
            playerIndex = iRunnerInfo.humanPlayerIndex;
        }
        public override void SaveFinishTime() // Saves the finish time
        {
            if (finished)
            {
                // For example, a 50-step race gives "50.run", or "r50.run" with random buttons.
                // Nothing is saved unless that name is among RunnerGame.BestTimesFileNames, and
                // the loop stops at the first match, so a listed name is saved once.
                string fileName = raceLength.ToString() + ".run";
                if (RunnerGame.randomButtons)
                    fileName = "r" + fileName;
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
        public override void Update(TimeSpan time, TimeSpan elapsedTime) // checks for input, steps the player, then updates position
        {
            // Input is ignored once the step count reaches the race length, and Step itself does
            // nothing while the countdown is above zero.
            if (stepsTaken < raceLength)
            {
                // Only one button is acted on per frame, checked in the order B, A, X, Y. A wrong
                // button only reaches Runner.BackStep, which changes nothing unless random buttons
                // are on.
                if (XInputHelper.GamePads[playerIndex].BPressed)
                {
                    if (leg == Leg.BLeg)
                    {
                        Step();
                    }
                    else
                    {
                        BackStep();
                    }
                }
                else if (XInputHelper.GamePads[playerIndex].APressed)
                {
                    if (leg == Leg.ALeg)
                    {
                        Step();
                    }
                    else
                    {
                        BackStep();
                    }
                }
                else if (XInputHelper.GamePads[playerIndex].XPressed)
                {
                    if (leg == Leg.XLeg)
                    {
                        Step();
                    }
                    else
                    {
                        BackStep();
                    }
                }
                else if (XInputHelper.GamePads[playerIndex].YPressed)
                {
                    if (leg == Leg.YLeg)
                    {
                        Step();
                    }
                    else
                    {
                        BackStep();
                    }
                }
            }
            // This runs even after finishing, so the position keeps tracking stepsTaken.
            base.Update(time, elapsedTime);
        }
    }
}
