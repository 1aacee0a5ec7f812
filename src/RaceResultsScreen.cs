/*
 * Builds and draws the results screen shown after a race, then waits for Start to leave it. The
 * constructor refreshes the names of every active runner entry, gathers human, multi, relay,
 * alternate and computer entries into one list, and sorts that list by place. It also picks which
 * stored record table matches the race and may raise the unlocked campaign level. Render lays out
 * one 225-pixel column per entry, looks up each finisher's place in the sorted list, and draws up
 * to five record rows underneath. Update returns to campaign or race selection on a Start press
 * from any of four gamepads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Spacewar
{
    public class RaceResultsScreen : Screen
    {
        public RaceResultsScreen(Game game)
            : base(game)
        {
            // The device is kept so Render can reset its depth-stencil state after the sprite
            // batch ends.
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;
            this.background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            // One finish texture per unlockable character, in the same order as
            // Unlockables.characters, so a runner's textureIndex selects its image in Render.
            runnerTexture = new List<Texture2D>();
            for (int i = 0; i < Unlockables.characters.Count; i++)
            {
                runnerTexture.Add(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\Runners\\" + Unlockables.characters[i] + "\\finish"));
            }
            // Names are refreshed before the ranking below is built, so Render draws current
            // names. Team entries count as active only when at least one player index is assigned;
            // human entries use isPlaying instead.
            foreach (HumanRunnerInfo info in RunnerGame.humanRunners)
            {
                if (info.isPlaying)
                    info.UpdateName();
            }
            foreach (MultiRunnerInfo multiRunner in RunnerGame.multiRunners)
            {
                if (multiRunner.playerIndex.Count > 0)
                    multiRunner.UpdateName();
            }
            foreach (AlternateRunnerInfo alternateRunner in RunnerGame.alternateRunners)
            {
                if (alternateRunner.playerIndex.Count > 0)
                    alternateRunner.UpdateName();
            }
            foreach (RelayRunnerInfo relayRunner in RunnerGame.relayRunners)
            {
                if (relayRunner.playerIndex.Count > 0)
                    relayRunner.UpdateName();
            }
            {
                // Finds where the current race length sits in raceLengths to choose a record
                // table. Random-button races use a second block of tables after the regular ones.
                // For example, with four lengths and a match at i = 1, a regular race uses table 1
                // and a random one uses table 5. With no match, fastestTimesLoaded stays false and
                // Render skips the records section.
                for(int i = 0; i < RunnerGame.raceLengths.Length; i++)
                    if (RunnerGame.raceLength == RunnerGame.raceLengths[i])
                    {
                        fastestTimesIndex = i;
                        if (RunnerGame.randomButtons)
                            fastestTimesIndex = i + RunnerGame.raceLengths.Length;
                        fastestTimesLoaded = true;
                        break;
                    }
                raceName = RunnerGame.raceLength.ToString();
                if (RunnerGame.randomButtons)
                    raceName += " Random";

                // Every active entry of every kind goes into one list so that places are computed
                // across all of them together. Computer runners are always included.
                allRunners = new List<RunnerInfo>();
                foreach (HumanRunnerInfo info in RunnerGame.humanRunners)
                {
                    if (info.isPlaying)
                        allRunners.Add(info);
                }
                foreach (MultiRunnerInfo info in RunnerGame.multiRunners)
                {
                    if (info.playerIndex.Count > 0)
                        allRunners.Add(info);
                }
                foreach (RelayRunnerInfo info in RunnerGame.relayRunners)
                {
                    if (info.playerIndex.Count > 0)
                        allRunners.Add(info);
                }
                foreach (AlternateRunnerInfo info in RunnerGame.alternateRunners)
                {
                    if (info.playerIndex.Count > 0)
                        allRunners.Add(info);
                }
                foreach (ComputerRunnerInfo info in RunnerGame.computerRunners)
                    allRunners.Add(info);
                // The list is sorted through an array with the SortPlaces comparer and then
                // rebuilt, so list position equals finishing order. Render depends on this when it
                // turns an entry's position into a place label.
                RunnerInfo[] ordered = allRunners.ToArray();
                Array.Sort(ordered, RunnerInfo.SortPlaces());
                allRunners = new List<RunnerInfo>();
                allRunners.AddRange(ordered);
                int index = 0;
                RunnerInfo lastOne = null;
                // Ties share a label by overwriting this instance's places array. When two runners
                // tie for positions 1 and 2, places[2] becomes "2nd", so both show "2nd". The next
                // runner still shows "4th" because position counting is unchanged. A run of ties
                // copies the first label forward through every tied position.
                foreach (RunnerInfo runner in allRunners)
                {
                    if (index != 0)
                        if (runner.finishTime == lastOne.finishTime)
                            places[index] = places[index - 1];
                    lastOne = runner;
                    index++;
                }
                // Campaign unlock check: it needs at least one computer runner and a first human
                // runner who finished. That human must beat the first computer runner, or that
                // computer must not have finished.
                if (RunnerGame.computerRunners.Count > 0 && RunnerGame.humanRunners.Count > 0 && RunnerGame.humanRunners[0].finishTime > TimeSpan.Zero)
                {
                    if (RunnerGame.humanRunners[0].finishTime < RunnerGame.computerRunners[0].finishTime || RunnerGame.computerRunners[0].finishTime == TimeSpan.Zero)
                        if (RunnerGame.levelsUnlockedData.LevelsUnlocked < RunnerGame.currentLevel)
                        {
                            RunnerGame.levelsUnlockedData.LevelsUnlocked = RunnerGame.currentLevel;
                            Leaderboards.SaveCampaignLevels();
                            Unlockables.LoadUnlockables();
                        }
                }
                
            }
        }

        Texture2D background;
        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;
        /// <summary>
        /// Place labels indexed by position in the sorted allRunners list. The constructor may
        /// overwrite entries to show ties.
        /// </summary>
        string[] places = new string[] { "1st", "2nd", "3rd", "4th", "5th", "6th", "7th", "8th" };
        string raceName = "";
        List<Texture2D> runnerTexture;

        /// <summary>
        /// Set only when the race length matched an entry in raceLengths. fastestTimesIndex is
        /// meaningful only while this is true.
        /// </summary>
        bool fastestTimesLoaded;
        int fastestTimesIndex;

        List<RunnerInfo> allRunners;

        public override void Render()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, new Vector2(0, 0), null, Color.White);
            string raceType = "Regular ";
            if (RunnerGame.randomButtons)
                raceType = "Random ";
            SpriteBatch.DrawString(RunnerGame.mainFont, raceType + RunnerGame.raceLength, new Vector2(500, 75), Color.White);
            Vector2 pos = new Vector2(175, 100);

            // Each entry type below follows the same column layout. A finisher's place label is at
            // the top. Then come the name rows, the character image, which takes 128 pixels, and
            // the time or "DNF". pos.X then moves 225 pixels right and Y resets to 100 for the
            // next column.
            int place;
            foreach (HumanRunnerInfo info in RunnerGame.humanRunners)
            {
                if (info.isPlaying)
                {
                    // A zero finish time means the runner did not finish, so no place is drawn.
                    // The place is the entry's position in the sorted list, found by reference
                    // comparison.
                    if (info.finishTime != TimeSpan.Zero)
                    {
                        place = 0;
                        foreach (RunnerInfo ranked in allRunners)
                        {
                            if (ranked == info)
                            {
                                SpriteBatch.DrawString(RunnerGame.mainFont, places[place], pos, Color.White);
                                break;
                            }
                            place++;
                        }
                    }
                    pos.Y += 25;
                    SpriteBatch.DrawString(RunnerGame.mainFont, info.name, pos, Color.White);
                    pos.Y += 25;
                    SpriteBatch.Draw(runnerTexture[info.textureIndex], pos, Unlockables.characterColors[info.colorIndex]);
                    pos.Y += 128;
                    if (info.finishTime == TimeSpan.Zero)
                    {
                        SpriteBatch.DrawString(RunnerGame.scoreFont, "DNF", pos, Color.White);
                    }
                    else
                    {
                        // The time is shown as days:hours:minutes:seconds.milliseconds. For
                        // example, 75.5 seconds becomes "000:00:01:15.500".
                        SpriteBatch.DrawString(RunnerGame.scoreFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", info.finishTime.Days, info.finishTime.Hours, info.finishTime.Minutes, info.finishTime.Seconds, info.finishTime.Milliseconds), pos, Color.White);
                        pos.Y += 25;
                        // Steps per second is the race length divided by the finish time in
                        // seconds. Padding to 18 characters before taking 12 keeps Substring from
                        // throwing on short results. For example, 100 steps in 12.5 seconds gives
                        // "8" followed by 11 spaces.
                        SpriteBatch.DrawString(RunnerGame.scoreFont, (RunnerGame.raceLength / (info.finishTime.TotalMilliseconds / 1000)).ToString().PadRight(18, ' ').Substring(0, 12), pos, Color.White);
                    }
                    pos.X += 225;
                    pos.Y = 100;
                }
            }

            foreach (MultiRunnerInfo info in RunnerGame.multiRunners)
            {
                if (info.playerIndex.Count > 0)
                {
                    if (info.finishTime != TimeSpan.Zero)
                    {
                        place = 0;
                        foreach (RunnerInfo ranked in allRunners)
                        {
                            if (ranked == info)
                            {
                                SpriteBatch.DrawString(RunnerGame.mainFont, places[place], pos, Color.White);
                                break;
                            }
                            place++;
                        }
                    }
                    pos.Y += 25;
                    // Team names are stored joined with '+'. Each player gets a name line, using
                    // the part at the same position as that player's index.
                    for(int i = 0; i < info.playerIndex.Count; i++)
                    {
                        SpriteBatch.DrawString(RunnerGame.mainFont, info.name.Split('+')[i].Trim(), pos, Color.White);
                        pos.Y += 25;
                    }
                    SpriteBatch.Draw(runnerTexture[info.textureIndex], pos, Unlockables.characterColors[info.colorIndex]);
                    pos.Y += 128;
                    if (info.finishTime == TimeSpan.Zero)
                    {
                        SpriteBatch.DrawString(RunnerGame.scoreFont, "DNF", pos, Color.White);
                    }
                    else
                    {
                        SpriteBatch.DrawString(RunnerGame.scoreFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", info.finishTime.Days, info.finishTime.Hours, info.finishTime.Minutes, info.finishTime.Seconds, info.finishTime.Milliseconds), pos, Color.White);
                        pos.Y += 25;
                        SpriteBatch.DrawString(RunnerGame.scoreFont, (RunnerGame.raceLength / (info.finishTime.TotalMilliseconds / 1000)).ToString().PadRight(18, ' ').Substring(0, 12), pos, Color.White);
                    }
                    pos.X += 225;
                    pos.Y = 100;
                }
            }
            foreach (AlternateRunnerInfo info in RunnerGame.alternateRunners)
            {
                if (info.playerIndex.Count > 0)
                {
                    if (info.finishTime != TimeSpan.Zero)
                    {
                        place = 0;
                        foreach (RunnerInfo ranked in allRunners)
                        {
                            if (ranked == info)
                            {
                                SpriteBatch.DrawString(RunnerGame.mainFont, places[place], pos, Color.White);
                                break;
                            }
                            place++;
                        }
                    }
                    pos.Y += 25;
                    for (int i = 0; i < info.playerIndex.Count; i++)
                    {
                        SpriteBatch.DrawString(RunnerGame.mainFont, info.name.Split('+')[i].Trim(), pos, Color.White);
                        pos.Y += 25;
                    }
                    SpriteBatch.Draw(runnerTexture[info.textureIndex], pos, Unlockables.characterColors[info.colorIndex]);
                    pos.Y += 128;
                    if (info.finishTime == TimeSpan.Zero)
                    {
                        SpriteBatch.DrawString(RunnerGame.scoreFont, "DNF", pos, Color.White);
                    }
                    else
                    {
                        SpriteBatch.DrawString(RunnerGame.scoreFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", info.finishTime.Days, info.finishTime.Hours, info.finishTime.Minutes, info.finishTime.Seconds, info.finishTime.Milliseconds), pos, Color.White);
                        pos.Y += 25;
                        SpriteBatch.DrawString(RunnerGame.scoreFont, (RunnerGame.raceLength / (info.finishTime.TotalMilliseconds / 1000)).ToString().PadRight(18, ' ').Substring(0, 12), pos, Color.White);
                    }
                    pos.X += 225;
                    pos.Y = 100;
                }
            }
            foreach (RelayRunnerInfo info in RunnerGame.relayRunners)
            {
                if (info.playerIndex.Count > 0)
                {
                    if (info.finishTime != TimeSpan.Zero)
                    {
                        place = 0;
                        foreach (RunnerInfo ranked in allRunners)
                        {
                            if (ranked == info)
                            {
                                SpriteBatch.DrawString(RunnerGame.mainFont, places[place], pos, Color.White);
                                break;
                            }
                            place++;
                        }
                    }
                    pos.Y += 25;
                    // A relay entry with a single player is drawn like a human runner. With two or
                    // more players, each leg gets its own name and time, followed by the relay
                    // total.
                    if (info.playerIndex.Count < 2)
                    {
                        SpriteBatch.DrawString(RunnerGame.mainFont, info.name, pos, Color.White);
                        pos.Y += 25;
                        SpriteBatch.Draw(runnerTexture[info.textureIndex], pos, Unlockables.characterColors[info.colorIndex]);
                        pos.Y += 128;
                    }
                    else
                    {
                        for (int i = 0; i < info.playerIndex.Count; i++)
                        {
                            SpriteBatch.DrawString(RunnerGame.mainFont, info.name.Split('+')[i].Trim(), pos, Color.White);
                            pos.Y += 25;
                            // Leg times come from cumulative splits. The first leg is splits[0],
                            // middle legs are the difference between neighbouring splits, and any
                            // leg past the last split runs to the finish. For example, splits of
                            // 30s and 65s with a finish at 100s and three players give legs of
                            // 30s, 35s and 35s.
                            if (info.finishTime != TimeSpan.Zero)
                            {
                                TimeSpan relayTime;
                                if (i == 0)
                                    relayTime = info.splits[i];
                                else if (i < info.splits.Count)
                                    relayTime = info.splits[i] - info.splits[i - 1];
                                else
                                {
                                    relayTime = info.finishTime - info.splits[i - 1];
                                }
                                SpriteBatch.DrawString(RunnerGame.scoreFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", relayTime.Days, relayTime.Hours, relayTime.Minutes, relayTime.Seconds, relayTime.Milliseconds), pos, Color.White);
                                pos.Y += 25;
                            }
                        }
                        SpriteBatch.DrawString(RunnerGame.mainFont, "Relay Total", pos, Color.White);
                        pos.Y += 25;
                    }
                    if (info.finishTime == TimeSpan.Zero)
                    {
                        SpriteBatch.DrawString(RunnerGame.scoreFont, "DNF", pos, Color.White);
                    }
                    else
                    {
                        SpriteBatch.DrawString(RunnerGame.scoreFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", info.finishTime.Days, info.finishTime.Hours, info.finishTime.Minutes, info.finishTime.Seconds, info.finishTime.Milliseconds), pos, Color.White);
                        pos.Y += 25;
                        SpriteBatch.DrawString(RunnerGame.scoreFont, (RunnerGame.raceLength / (info.finishTime.TotalMilliseconds / 1000)).ToString().PadRight(18, ' ').Substring(0, 12), pos, Color.White);
                    }
                    pos.X += 225;
                    pos.Y = 100;
                }
            }
            // Computer entries always get a column. They are labelled "Computer" and drawn from
            // their own texture list and colour rather than from runnerTexture.
            foreach (ComputerRunnerInfo info in RunnerGame.computerRunners)
            {
                if(info.finishTime != TimeSpan.Zero)
                {
                    place = 0;
                    foreach (RunnerInfo ranked in allRunners)
                    {
                        if (ranked == info)
                        {
                            SpriteBatch.DrawString(RunnerGame.mainFont, places[place], pos, Color.White);
                            break;
                        }
                        place++;
                    }
                }
                pos.Y += 25;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Computer", pos, Color.White);
                pos.Y += 25;
                SpriteBatch.DrawString(RunnerGame.mainFont, info.name, pos, Color.White);
                pos.Y += 25;
                SpriteBatch.Draw(info.characterTextures[3], pos, info.characterColor);
                pos.Y += 128;
                if (info.finishTime == TimeSpan.Zero)
                {
                    SpriteBatch.DrawString(RunnerGame.scoreFont, "DNF", pos, Color.White);
                }
                else
                {
                    SpriteBatch.DrawString(RunnerGame.scoreFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", info.finishTime.Days, info.finishTime.Hours, info.finishTime.Minutes, info.finishTime.Seconds, info.finishTime.Milliseconds), pos, Color.White);
                    pos.Y += 25;
                    SpriteBatch.DrawString(RunnerGame.scoreFont, (RunnerGame.raceLength / (info.finishTime.TotalMilliseconds / 1000)).ToString().PadRight(18, ' ').Substring(0, 12), pos, Color.White);
                }
                pos.X += 225;
                pos.Y = 100;
            }

            if (fastestTimesLoaded)
            {
                pos = new Vector2(100, 450);
                SpriteBatch.DrawString(RunnerGame.mainFont, "World Records", pos, Color.White);
                pos.Y += 50;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Name", pos, Color.White);
                pos.X += 325;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Time", pos, Color.White);
                pos.X += 225;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Steps per Second", pos, Color.White);
                pos.X += 275;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Date", pos, Color.White);
                pos.Y += 30;
                pos.X = 100;
                // Shows at most five record rows, fewer if the table holds fewer. Record finish
                // times are stored as strings of milliseconds and are parsed again for each use.
                for (int i = 0; i < RunnerGame.fastestTimeData[fastestTimesIndex].Count && i < 5; i++)
                {
                    TimeSpan ts = TimeSpan.FromMilliseconds(double.Parse(RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[i]));
                    SpriteBatch.DrawString(RunnerGame.mainFont, (i + 1).ToString() + ". " + RunnerGame.fastestTimeData[fastestTimesIndex].PlayerName[i], pos, Color.White);
                    pos.X += 325;
                    SpriteBatch.DrawString(RunnerGame.scoreFont, String.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", ts.Days, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds), pos, Color.White);
                    pos.X += 225;
                    // The speed is printed only when it is above 0.01 steps per second; otherwise
                    // a fixed text is shown. This column keeps 15 characters of the padded number
                    // instead of 12.
                    if (RunnerGame.raceLength / (double.Parse(RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[i]) / 1000) > .01)
                        SpriteBatch.DrawString(RunnerGame.scoreFont, (RunnerGame.raceLength / (double.Parse(RunnerGame.fastestTimeData[fastestTimesIndex].FinishTime[i]) / 1000)).ToString().PadRight(18, ' ').Substring(0, 15), pos, Color.White);
                    else
                        SpriteBatch.DrawString(RunnerGame.scoreFont, "less than .01", pos, Color.White);
                    pos.X += 275;
                    SpriteBatch.DrawString(RunnerGame.scoreFont, RunnerGame.fastestTimeData[fastestTimesIndex].DateRaced[i].ToString(), pos, Color.White);
                    pos.Y += 25;
                    pos.X = 100;
                }
            }

            // The start button image sits at a fixed spot in the top right, independent of how
            // many runner columns were drawn.
            pos.Y = 75;
            pos.X = 1109;
            SpriteBatch.Draw(RunnerGame.startTexture, pos, Color.White);

            SpriteBatch.End();
            // Reset after SpriteBatch.End so that base.Render draws with no depth-stencil testing.
            device.DepthStencilState = DepthStencilState.None;
            base.Render();
        }
        /// <summary>
        /// Checks gamepads 0 to 3 in order, and the first with Start pressed ends the screen.
        /// Campaign races go back to campaign selection and all others to race selection. With no
        /// press, control passes to the base Update.
        /// </summary>
        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            for (int i = 0; i < 4; i++)
            {
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed)
                {
                    if (RunnerGame.campaign)
                        return GameState.CampaignSelection;
                    return GameState.RaceSelection;
                }
            }
            return base.Update(time, elapsedTime);
        }
    }
}
