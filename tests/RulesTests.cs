/*
 * Checks the race rules through the shared fixture: the order and places on the results screen,
 * where a new fastest time goes in a saved table, how the world-record pages are named and cycled,
 * and how the game recovers from an unreadable save. The tests set the game's static data
 * directly, switch state, and read private screen fields by reflection. The last test puts a
 * broken file in the save folder and deletes it in a finally block, so the next frame, and any
 * later test, loads from a clean folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Spacewar.Tests
{
    [Collection("game")]
    public class RulesTests
    {
        readonly GameFixture fixture;

        public RulesTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ResultsPlaceTheFastestFirstTiesTogetherAndNonFinishersLast()
        {
            fixture.Run(() =>
            {
                fixture.Reset(trial: true);
                RunnerGame.ClearRunnerInfo();
                // Runner 1's zero time counts as not finishing, so it goes last even though zero
                // is the smallest number; runners 2 and 3 tie at 10 s ahead of runner 0 at 12 s.
                int[] seconds = { 12, 0, 10, 10 };
                for (int i = 0; i < 4; i++)
                {
                    RunnerGame.humanRunners.Add(new HumanRunnerInfo(0, 0, (PlayerIndex)i, true));
                    RunnerGame.humanRunners[i].finishTime = TimeSpan.FromSeconds(seconds[i]);
                }
                fixture.Game.ChangeState(GameState.RaceResults);
                List<RunnerInfo> order = GameFixture.Field<List<RunnerInfo>>(GameFixture.Screen, "allRunners");
                string[] places = GameFixture.Field<string[]>(GameFixture.Screen, "places");
                Assert.Equal(new RunnerInfo[] { RunnerGame.humanRunners[2], RunnerGame.humanRunners[3], RunnerGame.humanRunners[0], RunnerGame.humanRunners[1] }, order);
                // Tied runners share 1st, and the next runner is placed 3rd rather than 2nd,
                // because two runners finished ahead of it.
                Assert.Equal(new[] { "1st", "1st", "3rd" }, places[0..3]);
                fixture.Render();
            });
        }

        [Fact]
        public void ANewTimeGoesAboveSlowerRowsAndBelowEqualOnes()
        {
            fixture.Run(() =>
            {
                fixture.Reset(trial: true);
                int table = Array.IndexOf(RunnerGame.BestTimesFileNames, "3-alt-r800.run");
                // Deleting first refills the table with default rows, so only the three saves
                // below decide the top rows.
                Leaderboards.DeleteFastestTimes(table);
                Leaderboards.SaveFastestTime("3-alt-r800.run", TimeSpan.FromSeconds(90), "A");
                Leaderboards.SaveFastestTime("3-alt-r800.run", TimeSpan.FromSeconds(60), "B");
                Leaderboards.SaveFastestTime("3-alt-r800.run", TimeSpan.FromSeconds(90), "C");
                Leaderboards.FastestTimeData data = RunnerGame.fastestTimeData[table];
                // The 60 s time goes above both 90 s times, and C, equal to A, goes below A, so an
                // earlier equal time keeps its place.
                Assert.Equal(new[] { "B", "A", "C", "Pat" }, data.PlayerName[0..4]);
                // The table stays at 25 rows after three inserts, so the last default row remains
                // in place while rows past 25 drop off.
                Assert.Equal(25, data.Count);
                Assert.Equal("Pat", data.PlayerName[24]);
            });
        }

        [Fact]
        public void WorldRecordPagesAreNamedAfterTheirTables()
        {
            fixture.Run(() =>
            {
                fixture.Reset(trial: true);
                fixture.Enter(GameState.FastestTimes);
                Dictionary<int, string> names = new Dictionary<int, string>
                {
                    { 0, "regular 50" }, { 17, "random 1337" }, { 24 + 3, "4 legged 400" }, { 72 + 12, "8 legged random 50" },
                    { 96 + 2, "2 person alternate 200" }, { 144 + 23, "4 person alternate random 100000" },
                    { 168 + 10, "2 person relay 42195" }, { 216 + 21, "4 person relay random 10000" },
                };
                // Each block of 24 pages is one race mode: 12 plain lengths, then the same 12
                // random; for example page 17 is 17 % 12 = 5, length 1337, random.
                for (int page = 0; page < RunnerGame.BestTimesFileNames.Length; page++)
                {
                    if (names.ContainsKey(page))
                        Assert.Equal(names[page], GameFixture.Field<string>(GameFixture.Screen, "raceName"));
                    Assert.Equal(RunnerGame.raceLengths[page % 12], RunnerGame.raceLength);
                    fixture.Press(Keys.Right);
                }
                // Right from the last page wraps to the first, and Left from the first wraps to
                // the last.
                Assert.Equal("regular 50", GameFixture.Field<string>(GameFixture.Screen, "raceName"));
                fixture.Press(Keys.Left);
                Assert.Equal("4 person relay random 100000", GameFixture.Field<string>(GameFixture.Screen, "raceName"));
            });
        }

        [Fact]
        public void AnUnreadableSaveResetsProgressAndShowsTheStorageNotice()
        {
            fixture.Run(() =>
            {
                fixture.Reset(trial: true, levelsUnlocked: 4);
                string folder = Path.Combine(fixture.DataFolder, "SavedGames", "1337Runner");
                Directory.CreateDirectory(folder);
                string broken = Path.Combine(folder, "r5000.run");
                File.WriteAllText(broken, "not a table");
                try
                {
                    // Asking for a load makes the next Tick read every table, which reaches the
                    // broken file.
                    RunnerGame.tryLoadFastestTimes = true;
                    fixture.Game.Tick();
                    Assert.False(RunnerGame.fastestTimesLoaded);
                    // A failed load also resets the unlocked levels, 4 before the Tick, to zero.
                    Assert.Equal(0, RunnerGame.levelsUnlockedData.LevelsUnlocked);
                    Color[] frame = fixture.Render();
                    // The notice is drawn in the bottom band, the same band the start test finds
                    // empty on the main menu.
                    Assert.True(StartTests.Count(frame, new Rectangle(250, 560, 1000, 100), StartTests.White) > 100, "the storage notice is shown");
                }
                finally
                {
                    // The broken file is removed even when an assertion fails, so later tests
                    // sharing the data folder are not affected.
                    File.Delete(broken);
                }
                // The load is tried again on the next frame.
                fixture.Game.Tick();
                Assert.True(RunnerGame.fastestTimesLoaded);
                Assert.Equal(RunnerGame.BestTimesFileNames.Length, RunnerGame.fastestTimeData.Count);
            });
        }
    }
}
