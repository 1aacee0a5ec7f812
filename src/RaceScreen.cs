/*
 * Runs one race: builds a lane for each runner in RunnerGame's runner lists, then each frame draws
 * the track, clock, countdown and pause box and moves the race on. The countdown starts at 5000
 * ms, and once it reaches zero the race clock starts counting. Start on any pad opens a pause box,
 * from which Back ends the race early. When every runner has finished, or the race is ended from
 * the pause box, finish times are saved and Update returns the results state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Spacewar
{
    public class RaceScreen : Screen
    {
        //Textures, sprites, and graphics tools
        private IGraphicsDeviceService graphicsService;
        private GraphicsDevice device;

        //Print pieces
        List<Runner> runners;

        //Race variables
        int raceLength;
        Vector3 startPosition;
        Vector3 finishPosition;

        //Race time
        public TimeSpan raceTimeSpan;
        /// <summary>
        /// Milliseconds left before the start: from 5000 down to 1500 the first overlay shows, from
        /// 1500 to 0 the second, and below 0 down to -1000 the go image. Update stops lowering it
        /// once it is at or below -1000.
        /// </summary>
        public double countDown = 5000;

        //Countdown
        Texture2D onYourMarks;
        Texture2D set;
        Texture2D go;
        Texture2D confirmation;
        /// <summary>
        /// True while the pause box is open; Start toggles it in Update.
        /// </summary>
        bool confirmationBox;

        //Is it a random race
        public bool randomButtons;



        /// <summary>
        /// Constructs a new RaceScreen
        /// </summary>
        public RaceScreen(Game game, int iRaceLength, bool iRandomButtons)
            : base(game)
        {
            //Set up race specific textures
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;
            onYourMarks = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\race\\onYourMarks");
            set = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\race\\set");
            go = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\race\\go");
            confirmation = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\Menus\\confirmationBackground");

            //Set locations
            startPosition = new Vector3(100, 150, 0);
            finishPosition = new Vector3(1000, 150, 0);

            randomButtons = iRandomButtons;

            //Set race length
            raceLength = iRaceLength;

            //Start the clock
            raceTimeSpan = TimeSpan.Zero; 

            runners = new List<Runner>();

            // Each lane is 100 pixels below the one before, starting at y 150.
            float currentY = startPosition.Y;

            foreach (HumanRunnerInfo runnerInfo in RunnerGame.humanRunners)
            {
                // Human entries that are not playing get neither a runner nor a lane.
                if (runnerInfo.isPlaying)
                {
                    runners.Add(new HumanRunner(game, this, raceLength,
                        new Vector3(startPosition.X, currentY, startPosition.Z),
                        new Vector3(finishPosition.X, currentY, finishPosition.Z),
                        runnerInfo));
                    currentY += 100;
                }
            }

            foreach (RunnerInfo runnerInfo in RunnerGame.onlineRunners)
            {
                runners.Add(new Runner(game, this, raceLength,
                    new Vector3(startPosition.X, currentY, startPosition.Z),
                    new Vector3(finishPosition.X, currentY, finishPosition.Z),
                    runnerInfo));
                currentY += 100;
            }

            // Each computer runner steps wrong with its campaign opponent's own randomFactor.
            foreach (ComputerRunnerInfo runnerInfo in RunnerGame.computerRunners)
            {
                runners.Add(new ComputerRunner(game, this, raceLength,
                    new Vector3(startPosition.X, currentY, startPosition.Z),
                    new Vector3(finishPosition.X, currentY, finishPosition.Z),
                    runnerInfo, runnerInfo.randomFactor));
                currentY += 100;
            }

            foreach (MultiRunnerInfo runnerInfo in RunnerGame.multiRunners)
            {
                // A team entry with no pads gets no runner but still uses a lane: after two humans
                // at y 150 and 250, an empty multi entry leaves y 350 empty and the next entry is
                // placed at 450.
                if (runnerInfo.playerIndex.Count > 0)
                {
                    runners.Add(new MultiRunner(game, this, raceLength,
                      new Vector3(startPosition.X, currentY, startPosition.Z),
                      new Vector3(finishPosition.X, currentY, finishPosition.Z),
                      runnerInfo));
                }
                currentY += 100;
            }

            foreach (AlternateRunnerInfo runnerInfo in RunnerGame.alternateRunners)
            {
                if (runnerInfo.playerIndex.Count > 0)
                {
                    runners.Add(new AlternateRunner(game, this, raceLength,
                      new Vector3(startPosition.X, currentY, startPosition.Z),
                      new Vector3(finishPosition.X, currentY, finishPosition.Z),
                      runnerInfo));
                }
                currentY += 100;
            }

            foreach (RelayRunnerInfo runnerInfo in RunnerGame.relayRunners)
            {
                if (runnerInfo.playerIndex.Count > 0)
                {
                    runners.Add(new RelayRunner(game, this, raceLength,
                      new Vector3(startPosition.X, currentY, startPosition.Z),
                      new Vector3(finishPosition.X, currentY, finishPosition.Z),
                      runnerInfo));
                }
                currentY += 100;
            }
    

            foreach (Runner runner in runners)
            {
                scene.Add(runner);

            }
        }

        /// <summary>
        /// Draws the race screen
        /// </summary>
        public override void Render()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(RunnerGame.trackTexture, new Vector2(0, 0), Color.White);
            // Prints days, hours, minutes, seconds and milliseconds, so 83.5 seconds shows as
            // "000:00:01:23.500".
            SpriteBatch.DrawString(RunnerGame.mainFont, string.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", 
                raceTimeSpan.Days, raceTimeSpan.Hours, raceTimeSpan.Minutes, raceTimeSpan.Seconds, 
                raceTimeSpan.Milliseconds ),
                new Vector2(500, 125), Color.White);

            foreach (Runner runner in runners)
            {
                runner.Draw(SpriteBatch);
            }

            // On the first frame countDown is exactly 5000, so no overlay is drawn until it drops
            // below that.
            if (countDown > -1000)
            {
                if (countDown < 0)
                {
                    SpriteBatch.Draw(go, new Vector2(320, 230), Color.White);
                }
                else if (countDown < 1500)
                {
                    SpriteBatch.Draw(set, new Vector2(320, 230), Color.White);
                }
                else if (countDown < 5000)
                {
                    SpriteBatch.Draw(onYourMarks, new Vector2(320, 230), Color.White);
                }
            }
            if (confirmationBox)
            {
                //Draw the text band
                SpriteBatch.Draw(confirmation, new Vector2(320, 230), Color.White);

                //Draw continue race instructions
                Vector2 position = new Vector2(500, 300);
                // The Start and Back prompts match the buttons Update checks while the box is
                // open.
                SpriteBatch.Draw(RunnerGame.startTexture, position, Color.White);
                position.X += 100;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Continue the race", position, Color.White);

                position.X = 500;
                position.Y += 150;
                SpriteBatch.Draw(RunnerGame.backTexture, position, Color.White);
                position.X += 100;
                SpriteBatch.DrawString(RunnerGame.mainFont, "End race", position, Color.White);

            }
            SpriteBatch.End();

            device.DepthStencilState = DepthStencilState.None;


            base.Render();

        }

        /// <summary>
        /// Returns true only when every runner has finished. With no runners at all it returns
        /// true, so such a race ends on the first unpaused Update.
        /// </summary>
        public bool RaceFinished()
        {
            bool finished = true;

            foreach (Runner runner in runners)
            {
                if (!runner.finished)
                {
                    finished = false;
                }
            }
            return finished;
        }

        /// <summary>
        /// Updates race screen
        /// </summary>
        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // Pads are read in order 0 to 3 and the box state changes as they go, so if two pads
            // press Start in the same frame the box opens and closes again.
            for (int index = 0; index < 4; index++)
            {
                if (confirmationBox)
                {
                    if (XInputHelper.GamePads[(PlayerIndex)index].StartPressed)
                    {
                        confirmationBox = false;
                    }
                    // Checked even after Start closed the box for this pad, so Start and Back
                    // pressed together still end the race. Only runners that have finished save a
                    // time here.
                    if (XInputHelper.GamePads[(PlayerIndex)index].BackPressed)
                    {
                        //Save winning race positions
                        foreach (Runner runner in runners)
                        {
                            if (runner.finished)
                            {
                                runner.SaveFinishTime();
                            }
                        }
                        return GameState.RaceResults;
                    }
                }
                else
                {
                    if (XInputHelper.GamePads[(PlayerIndex)index].StartPressed)
                    {
                        confirmationBox = true;
                    }
                }
            }

            // The countdown, the race clock and the runners stand still while the pause box is
            // open, so paused time is not counted in any finish time.
            if (confirmationBox)
            {
                return GameState.None;
            }

            if (RaceFinished())
            {
                //Save winning race positions
                foreach(Runner runner in runners)
                {
                    // Every runner has finished at this point, so SaveFinishTime is called on all
                    // of them.
                    runner.SaveFinishTime();
                }
                return GameState.RaceResults;
            }
            else
            {
                // With 20 ms frames, countDown reaches 0 after 250 frames. On the frames after
                // that the clock gains 20 ms each while countDown keeps falling, and after 50 more
                // frames it reaches -1000, the go image disappears and countDown stops changing.
                if (countDown > 0)
                {
                    countDown -= elapsedTime.TotalMilliseconds;
                }
                else
                {
                    if (countDown > -1000)
                    {
                        countDown -= elapsedTime.TotalMilliseconds;
                    }
                    raceTimeSpan += elapsedTime;
                }
            }
            // Reached only on frames that are neither paused nor ending the race.
            return base.Update(time, elapsedTime);

        }


    }
}
