/*
 * A base racer whose constructor loads a character's four pose textures and tint from Unlockables.
 * Step and BackStep move a step count up and down, and Update turns that count into an X position
 * between the start and finish points. Step also picks the button expected next and records the
 * finish time once. Subclasses hook into pose changes, saving and drawing through the virtual
 * members.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Spacewar
{
    class Runner : SceneItem
    {
        public int stepsTaken, raceLength;
        public Vector3 startPosition;
        Vector3 finishPosition;
        /// <summary>
        /// Horizontal distance from start to finish, used to scale the step fraction into pixels.
        /// </summary>
        protected float raceDistance;
        protected RunnerInfo runnerInfo;
        public Leg leg;
        public Texture2D texture;
        public Texture2D startTexture, buttonTexture;
        protected Texture2D leftLeg, rightLeg, finishPose;
        public Color color;
        public bool finished;
        protected RaceScreen race;
        protected string textureFolder;
        Random random;
        public Runner(Game game, RaceScreen iRace, int iRaceLength, Vector3 iStartPosition, Vector3 iFinishPosition, RunnerInfo iRunnerInfo)
            : base(game)
        {
            runnerInfo = iRunnerInfo;
            // Both indexes refer to the filtered Unlockables lists, so LoadUnlockables must have
            // run first. The same index can name a different entry depending on what is unlocked.
            textureFolder = Unlockables.characters[runnerInfo.textureIndex];
            color = Unlockables.characterColors[runnerInfo.colorIndex];
            race = iRace;
            position = iStartPosition;
            startPosition = iStartPosition;
            finishPosition = iFinishPosition;
            raceDistance = finishPosition.X - startPosition.X;
            raceLength = iRaceLength;
            stepsTaken = 0;
            leg = Leg.ALeg;
            random = new Random();

            leftLeg = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\runners\" + textureFolder + @"\left");
            rightLeg = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\runners\" + textureFolder + @"\right");
            finishPose = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\runners\" + textureFolder + @"\finish");

            startTexture = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + @"textures\runners\" + textureFolder + @"\start");
            texture = startTexture;
            buttonTexture = RunnerGame.AButtonTexture;

            finished = false;
        }
        public void Step()
        {
            // No step counts while the countdown is above zero.
            if (race.countDown <= 0.0f)
            {
                if (race.randomButtons)
                {
                    // Random mode draws one of the four legs, from a value of 0 to 3, so the same
                    // button may be asked for twice in a row. The left and right poses alternate
                    // whichever button comes next.
                    leg = (Leg)random.Next(4);
                    if (leg == Leg.ALeg)
                    {
                        buttonTexture = RunnerGame.AButtonTexture;
                    }
                    else if (leg == Leg.BLeg)
                    {
                        buttonTexture = RunnerGame.BButtonTexture;
                    }
                    else if (leg == Leg.XLeg)
                    {
                        buttonTexture = RunnerGame.XButtonTexture;
                    }
                    else if (leg == Leg.YLeg)
                    {
                        buttonTexture = RunnerGame.YButtonTexture;
                    }
                    if (texture == rightLeg)
                    {
                        texture = leftLeg;
                        ToLeftLeg();
                    }
                    else
                    {
                        texture = rightLeg;
                        ToRightLeg();
                    }
                }
                else
                {
                    // Fixed mode alternates B and A. After a B press the runner shows the right
                    // leg and waits for A, and after an A press it shows the left leg and waits
                    // for B.
                    if (leg == Leg.BLeg)
                    {
                        leg = Leg.ALeg;
                        texture = rightLeg;
                        ToRightLeg();
                        buttonTexture = RunnerGame.AButtonTexture;
                    }
                    else
                    {
                        leg = Leg.BLeg;
                        texture = leftLeg;
                        ToLeftLeg();
                        buttonTexture = RunnerGame.BButtonTexture;
                    }
                }

                stepsTaken++;

                // Exact equality together with the finished flag records the finish time only
                // once; in a 50-step race the 50th step stores the current race time.
                if (stepsTaken == raceLength && !finished)
                {
                    texture = finishPose;
                    ToFinishPose();
                    runnerInfo.finishTime = race.raceTimeSpan;
                    finished = true;
                }
            }
        }
        public virtual void ToLeftLeg() { }
        public virtual void ToRightLeg() { }
        public virtual void ToFinishPose() { }
        /// <summary>
        /// Wrong buttons only cost a step in random-button races, and the count never drops below
        /// zero.
        /// </summary>
        public virtual void BackStep()
        {
            if (race.countDown <= 0.0f)
                if (race.randomButtons)
                    if (stepsTaken > 0)
                        stepsTaken--;
        }
        public virtual void SaveFinishTime() { }
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            DrawRunner(spriteBatch);
            if (!finished)
            {
                spriteBatch.Draw(buttonTexture, new Vector2(Position.X + 128, Position.Y), Color.White);
                // While running, this shows steps against length, such as "12:50". After
                // finishing, it shows the time as days:hours:minutes:seconds.milliseconds, for
                // example "000:00:01:05.250" for 65.25 seconds.
                spriteBatch.DrawString(RunnerGame.mainFont, String.Format("{0}:{1}", stepsTaken, raceLength), new Vector2(startPosition.X, startPosition.Y), Color.White);
            }
            else
            {
                spriteBatch.DrawString(RunnerGame.mainFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", runnerInfo.finishTime.Days, runnerInfo.finishTime.Hours, runnerInfo.finishTime.Minutes, runnerInfo.finishTime.Seconds, runnerInfo.finishTime.Milliseconds), new Vector2(startPosition.X, startPosition.Y), Color.White);
            }
        }
        public virtual void DrawRunner(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, new Vector2(Position.X, Position.Y), color);
        }
        public override void Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // Float division keeps the fraction fractional: a start X of 100, a finish X of 900
            // and 25 of 50 steps give 100 + 800 * 0.5 = 500. raceLength must be non-zero for the
            // fraction to be defined.
            position.X = startPosition.X + raceDistance * ((float)stepsTaken / raceLength);
        }
    }
}
