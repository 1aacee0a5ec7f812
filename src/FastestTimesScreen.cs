/*
 * Shows one best-times table at a time and lets any of the four controllers page through the
 * tables, leave for the main menu, or clear the shown table after a confirmation prompt. The shown
 * table is fastestTimesIndex, which selects both the file name that GetRaceName turns into a
 * heading and the entry of RunnerGame.fastestTimeData that Render lists. Each page change also
 * sets the shared RunnerGame.raceLength used to work out steps per second. Update handles input
 * for every controller before Render draws the result.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace Spacewar
{
    public class FastestTimesScreen : Screen
    {

        private Texture2D background;

        private IGraphicsDeviceService graphicsService;

        private GraphicsDevice device;

        /// <summary>
        /// Index of the table shown, into both RunnerGame.BestTimesFileNames and
        /// RunnerGame.fastestTimeData; it wraps around at both ends.
        /// </summary>
        private int fastestTimesIndex;

        private String raceName = "50";

        private Boolean fastestTimesLoaded = true;

        /// <summary>
        /// Per-controller latches so a held stick counts as one press; a latch clears once the
        /// stick returns within 0.1 of center.
        /// </summary>
        private Boolean[] thumbstickXPressed = new Boolean[4];

        private Boolean[] thumbstickYPressed = new Boolean[4];

        private Texture2D confirmation;
        /// <summary>
        /// While true, Update only reads the confirm and cancel buttons and Render overlays the
        /// prompt.
        /// </summary>
        private Boolean confirmationBox;

        public FastestTimesScreen(Game game) : base(game)
        {

            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;
            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            confirmation = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\Menus\\confirmationBackground");
            // Matches the race length to table 0; page changes later pick raceLengths[index mod
            // its length], so table lengths are taken to cycle through raceLengths in order.
            RunnerGame.raceLength = RunnerGame.raceLengths[0];
            GetRaceName();
        }

        /// <summary>
        /// Turns the current table's file name into a heading by fixed character positions, which
        /// takes a one-digit team size. "r50.run" gives "random 50", "50.run" gives "regular 50",
        /// "2-alt-r100.run" gives "2 person alternate random 100" ("r" at index 6),
        /// "3-relay-50.run" gives "3 person relay 50" (the "r" would sit at index 8), and any other
        /// dashed name such as "2-r50.run" gives "4 legged random 50", doubling the leading digit.
        /// </summary>
        private void GetRaceName()
        {
            raceName = "";

            String s = RunnerGame.BestTimesFileNames[fastestTimesIndex];
            if (!s.Contains("-"))
            {
                if (s.Substring(0, 1) == "r")
                {
                    raceName += "random ";
                    raceName += s.Substring(1).Split('.')[0];
                }
                else
                {
                    raceName += "regular ";
                    raceName += s.Split('.')[0];
                }
            }
            else if (s.Contains("-alt-"))
            {
                raceName = int.Parse(s.Substring(0, 1)).ToString() + " person alternate ";

                if (s.Substring(6, 1) == "r")
                {
                    raceName += "random ";
                    raceName += s.Substring(7).Split('.')[0];
                }
                else
                {
                    raceName += s.Substring(6).Split('.')[0];
                }
            }
            else if (s.Contains("-relay-"))
            {
                raceName = int.Parse(s.Substring(0, 1)).ToString() + " person relay ";

                if (s.Substring(8, 1) == "r")
                {
                    raceName += "random ";
                    raceName += s.Substring(9).Split('.')[0];
                }
                else
                {
                    raceName += s.Substring(8).Split('.')[0];
                }
            }       
            else
                {

                raceName = (int.Parse(s.Substring(0, 1)) * 2).ToString() + " legged ";

                if (s.Substring(2, 1) == "r")
                {
                    raceName += "random ";
                    raceName += s.Substring(3).Split('.')[0];
                }
                else
                {
                    raceName += s.Substring(2).Split('.')[0];
                }
            }

        }

        public override void Render()
        {
            
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, new Vector2(0,0), null, Color.White);
            SpriteBatch.DrawString(RunnerGame.mainFont, raceName + " World Records", new Vector2(300, 75), Color.White);

            // spot is the moving cursor for the table: columns at x 100, 425, 650 and 925, and
            // each entry a new row 50 pixels lower.
            Vector2 spot = new Vector2(100, 125);
            if (fastestTimesLoaded)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Name", spot, Color.White);
                spot.X += 325;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Time", spot, Color.White);
                spot.X += 225;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Steps per Second", spot, Color.White);
                spot.X += 275;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Date", spot, Color.White);
                
                spot.Y += 30;
                spot.X = 100;
                // Lists at most ten entries and stops early once the cursor passes y 630, since
                // team rows take extra height.
                for (int i = 0; i < RunnerGame.fastestTimeData[fastestTimesIndex].Count && i < 10 && spot.Y < 630; i++)
                {
                    // FinishTime holds milliseconds as text; 83456 becomes 1 minute 23.456
                    // seconds, shown as 000:00:01:23.456 by the format below.
                    TimeSpan raceTime = TimeSpan.FromMilliseconds(Double.Parse(RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[i]));

                    


                    String []playerNames;
                    // Team names are joined with " + " by the runner info, so more than one part
                    // marks a team entry; that row's other columns are then drawn 25 pixels lower
                    // and the next row starts 75 rather than 50 below.
                    playerNames = RunnerGame.fastestTimeData[fastestTimesIndex].PlayerName[i].Split('+');

                    SpriteBatch.DrawString(RunnerGame.scoreFont, (i + 1) + ". " + RunnerGame.fastestTimeData[fastestTimesIndex].PlayerName[i], spot, Color.White);
                    if (playerNames.Length > 1)
                    {
                        spot.Y += 25;
                    }
                    spot.X += 325;
                    SpriteBatch.DrawString(RunnerGame.scoreFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}",
                        raceTime.Days,
                        raceTime.Hours,
                        raceTime.Minutes,
                        raceTime.Seconds,
                        raceTime.Milliseconds), spot, Color.White);
                    spot.X += 225;
                    // Steps per second is raceLength divided by the time in seconds: length 50 in
                    // 10000 ms gives 5. Rates of 0.01 or less show as text instead.
                    if (RunnerGame.raceLength / (Double.Parse(RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[i]) / 1000.0) > 0.01)
                    {
                        // Padding to 18 characters before taking 15 keeps Substring in range for
                        // short values and cuts long ones; a rate of 5 shows as "5" followed by
                        // spaces.
                        SpriteBatch.DrawString(RunnerGame.scoreFont, (RunnerGame.raceLength / (Double.Parse(RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[i]) / 1000.0)).ToString().PadRight(18, ' ').Substring(0, 15), spot, Color.White);
                    }
                    else
                    {
                        SpriteBatch.DrawString(RunnerGame.scoreFont, "less than .01", spot, Color.White);
                    }
                    spot.X += 275;
                    SpriteBatch.DrawString(RunnerGame.scoreFont, RunnerGame.fastestTimeData[fastestTimesIndex].DateRaced[i].ToString(), spot, Color.White);
                    spot.Y += 50;
                    spot.X = 100;

                }
            }
            

            // Left and right page arrows are drawn at the heading's height at both screen edges.
            spot.X = 110;
            spot.Y = 75;

            SpriteBatch.Draw(RunnerGame.leftButtonTexture, new Rectangle((int)spot.X, (int)spot.Y, 109,46), Color.White);
            spot.X = 1061;
            SpriteBatch.Draw(RunnerGame.rightButtonTexture, new Rectangle((int)spot.X, (int)spot.Y, 109, 46), Color.White);

            // Prompt labels match Update: Start keeps the times, Back deletes them for the table
            // named by raceName.
            if (confirmationBox)
            {
                SpriteBatch.Draw(confirmation, new Vector2(320, 230), null, Color.White);
                spot.X = 350;
                spot.Y = 300;
                SpriteBatch.Draw(RunnerGame.startTexture, spot, null, Color.White);
                spot.X += 100;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Do not reset fastest times", spot, Color.White);
                
                spot.X = 350;
                spot.Y += 150;
                SpriteBatch.Draw(RunnerGame.backTexture, spot, null, Color.White);
                spot.X += 100;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Reset fastest times for " + raceName, spot, Color.White);
            }

            SpriteBatch.End();
            // Leaves depth-stencil testing off on the device when base.Render runs.
            device.DepthStencilState = DepthStencilState.None;
            
            base.Render();
        }

        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // Each controller is read in turn with its own stick latches, so any player can drive
            // the screen; the first to press an exit button ends the loop.
            for (int i = 0; i < 4; i++)
            {
                Boolean thumbstickLeft = false;
                Boolean thumbstickRight = false;

                if (!thumbstickXPressed[i])
                {
                    // A stick pushed left pages backward, and pushed right pages forward.
                    if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX < -.1)
                    {
                        thumbstickLeft = true;
                        thumbstickXPressed[i] = true;
                    }
                    if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX > .1)
                    {
                        thumbstickRight = true;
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

                Boolean thumbstickUp = false;
                Boolean thumbstickDown = false;

                if (!thumbstickYPressed[i])
                {
                    // Stick down pages back twelve tables and stick up pages forward twelve, like
                    // D-pad Down and Up below.
                    if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY < -.1)
                    {
                        thumbstickDown = true;
                        thumbstickYPressed[i] = true;
                    }
                    if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY > .1)
                    {
                        thumbstickUp = true;
                        thumbstickYPressed[i] = true;
                    }
                }
                else
                {
                    if (Math.Abs(XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY) <= .1)
                    {
                        thumbstickYPressed[i] = false;
                    }
                }

                if (confirmationBox)
                {
                    // Start cancels; Back clears the times for the shown table through
                    // Leaderboards.DeleteFastestTimes. Both close the prompt in the same frame.
                    if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed)
                    {
                        confirmationBox = false;

                    }
                    if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed)
                    {
                        Leaderboards.DeleteFastestTimes(fastestTimesIndex);
                        confirmationBox = false;
                    }
                }
                else
                {
                    // Start, A, Back or B all leave; with the prompt closed, Back means leave
                    // rather than delete.
                    if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed || 
                        XInputHelper.GamePads[(PlayerIndex)i].APressed || 
                        XInputHelper.GamePads[(PlayerIndex)i].BackPressed ||
                        XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                    {
                        return GameState.MainMenu;
                    }
                    if (XInputHelper.GamePads[(PlayerIndex)i].XPressed)
                    {
                        confirmationBox = true;
                    }
                    // Right steps forward one table, wrapping from the last to 0, then resets
                    // raceLength and the heading for the new table.
                    if (XInputHelper.GamePads[(PlayerIndex)i].RightPressed || XInputHelper.GamePads[(PlayerIndex)i].RightShoulderPressed || thumbstickRight)
                    {
                        fastestTimesIndex++;
                        if (fastestTimesIndex >= RunnerGame.fastestTimeData.Count)
                        {
                            fastestTimesIndex = 0;
                        }
                        RunnerGame.raceLength = RunnerGame.raceLengths[fastestTimesIndex % RunnerGame.raceLengths.Length];
                        GetRaceName();
                    }
                    if (XInputHelper.GamePads[(PlayerIndex)i].LeftPressed || XInputHelper.GamePads[(PlayerIndex)i].LeftShoulderPressed || thumbstickLeft)
                    {
                        fastestTimesIndex--;
                        if (fastestTimesIndex < 0)
                        {
                            fastestTimesIndex = RunnerGame.fastestTimeData.Count - 1;
                        }
                        RunnerGame.raceLength = RunnerGame.raceLengths[fastestTimesIndex % RunnerGame.raceLengths.Length];
                        GetRaceName();
                    }
                    if (XInputHelper.GamePads[(PlayerIndex)i].UpPressed || thumbstickUp)
                    {
                        // Jumps twelve tables with one subtraction of the table count to wrap:
                        // with 30 tables, 25 becomes 37 and then 7.
                        fastestTimesIndex += 12;
                        if (fastestTimesIndex >= RunnerGame.fastestTimeData.Count)
                        {
                            fastestTimesIndex -= RunnerGame.fastestTimeData.Count;
                        }
                        RunnerGame.raceLength = RunnerGame.raceLengths[fastestTimesIndex % RunnerGame.raceLengths.Length];
                        GetRaceName();
                    }
                    if (XInputHelper.GamePads[(PlayerIndex)i].DownPressed || thumbstickDown)
                    {
                        // With 30 tables, 5 minus 12 gives -7, and adding the count lands on 23.
                        fastestTimesIndex -= 12;
                        if (fastestTimesIndex < 0)
                        {
                            fastestTimesIndex = RunnerGame.fastestTimeData.Count + fastestTimesIndex;
                        }
                        RunnerGame.raceLength = RunnerGame.raceLengths[fastestTimesIndex % RunnerGame.raceLengths.Length];
                        GetRaceName();
                    }
                }
            }
            return base.Update(time, elapsedTime);
        }
    }
}
