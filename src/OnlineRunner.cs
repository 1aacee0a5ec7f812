/*
 * A runner tied to a networked gamer, whose step count is set through UpdatePosition and whose
 * finished race is recorded in the local leaderboard through Leaderboards.SaveFastestTime.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace Spacewar
{
    class OnlineRunner : Runner
    {
        public NetworkGamer networkGamer;

        public OnlineRunner(Game game, RaceScreen iRace, int iRaceLength, Vector3 iStartPosition, Vector3 iFinishPosition, OnlineRunnerInfo iRunnerInfo)
            :base(game, iRace, iRaceLength, iStartPosition, iFinishPosition, iRunnerInfo)
        {
            networkGamer = iRunnerInfo.networkGamer;
        }

        /// <summary>
        /// Builds the table name from the race length plus ".run", with an "r" prefix in
        /// random-button mode, so length 100 in that mode gives "r100.run". Only a name found in
        /// BestTimesFileNames is saved, so any other length records nothing.
        /// </summary>
        public override void SaveFinishTime()
        {
            if (finished)
            {
                string fileName = raceLength.ToString() + ".run";
                if (RunnerGame.randomButtons)
                    fileName = "r" + fileName;
                for(int i = 0; i < RunnerGame.BestTimesFileNames.Length; i++)
                {
                    if (RunnerGame.BestTimesFileNames[i] == fileName)
                    {
                        Leaderboards.SaveFastestTime(fileName, runnerInfo.finishTime, runnerInfo.UpdateName());
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the pose from the given count: exactly raceLength shows the finish pose, an even
        /// count shows the left leg and an odd count shows the right leg. At 0 or below, the
        /// texture is left unchanged.
        /// </summary>
        public void UpdatePosition(int iStepsTaken)
        {
            stepsTaken = iStepsTaken;
            if (stepsTaken == raceLength)
            {
                texture = finishPose;
            }
            else
            {
                if (stepsTaken > 0)
                {
                    if (stepsTaken % 2 == 0)
                    {
                        texture = leftLeg;
                    }
                    else
                    {
                        texture = rightLeg;
                    }
                }
            }
        }

        public override void Update(TimeSpan time, TimeSpan elapsedTime)
        {
            base.Update(time, elapsedTime);
        }
    }
}
