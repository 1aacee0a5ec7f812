/*
 * Drives a computer-controlled runner on a timer instead of player input. The constructor turns
 * the info's stepsPerSecond into a step interval and loads the runner's four pose textures from
 * its folder. Update adds frame time to an accumulator and, each time it reaches the interval,
 * takes one step forward or, with a chance set by wrongFactor, one step back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Spacewar
{
    class ComputerRunner : Runner
    {
        private ComputerRunnerInfo computerRunnerInfo = null;

        private TimeSpan nextStepTime = TimeSpan.Zero; // how long until i take my next step
        private TimeSpan stepTime;

	    private double wrongFactor = 0;

        public ComputerRunner(Game game, RaceScreen iRace, int iRaceLength, Vector3 iStartPosition, Vector3 iFinishPosition, ComputerRunnerInfo iRunnerInfo, double iWrongFactor)
            : base(game, iRace, iRaceLength, iStartPosition, iFinishPosition, iRunnerInfo)
        {
            computerRunnerInfo = iRunnerInfo;
            // For example, 4 steps per second gives a stepTime of 0.25 seconds.
            stepTime = TimeSpan.FromSeconds(1.0 / computerRunnerInfo.stepsPerSecond);
	        wrongFactor = iWrongFactor;

            textureFolder = computerRunnerInfo.textureFolder;
            color = computerRunnerInfo.characterColor;

            leftLeg = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\runners\\" + textureFolder + "\\left");
            rightLeg = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\runners\\" + textureFolder + "\\right");
            finishPose = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\runners\\" + textureFolder + "\\finish");
            texture = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\runners\\" + textureFolder + "\\start");
        }

        public override void Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // make any steps
            if (stepsTaken < raceLength)
            {
                nextStepTime += elapsedTime;

                if (nextStepTime >= stepTime)
                {
	                // NextDouble returns a value in [0, 1), so a wrongFactor of 0.2 sends about
	                // one step in five backwards.
	                if (RunnerGame.random.NextDouble() > wrongFactor)
                    {
						Step();
	                }
	                else
	                {
		                BackStep();
	                }
                    // Subtracting the interval instead of zeroing keeps the leftover time; only
                    // one step is taken per Update, so after a long frame the surplus carries into
                    // the following frames.
                    nextStepTime -= stepTime;
                }
            }

            base.Update(time, elapsedTime);
        }
    }
}
