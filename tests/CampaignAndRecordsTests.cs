/*
 * Plays the campaign and the best-times table through the shared game and reads back what each
 * step saved. Both tests run on the game's thread through fixture.Run. Each starts with Reset,
 * which sets trial mode, the unlocked level count, the unlockables and the campaign afresh. Saved
 * reads the files the game wrote under the fixture's data folder.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Spacewar.Tests
{
    [Collection("game")]
    public class CampaignAndRecordsTests
    {
        readonly GameFixture fixture;

        public CampaignAndRecordsTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        string Saved(string fileName)
        {
            return File.ReadAllText(Path.Combine(fixture.DataFolder, "SavedGames", "1337Runner", fileName));
        }

        [Fact]
        public void BeatingALevelUnlocksAndSavesTheNext()
        {
            fixture.Run(() =>
            {
                // The trial lists the unlocked levels but selects no further than level 5.
                fixture.Reset(trial: true, levelsUnlocked: 7);
                fixture.Enter(GameState.CampaignSelection);
                // With 7 levels unlocked the list holds 8; after level 9 is beaten, with 9
                // unlocked, it holds 10, one more than the unlocked count each time.
                Assert.Equal(8, GameFixture.Field<int>(GameFixture.Screen, "totalLevels"));
                fixture.Press(Keys.Down);
                fixture.Render();
                fixture.Press(Keys.Enter);
                Assert.Equal(5, RunnerGame.currentLevel);

                fixture.Reset(trial: false, levelsUnlocked: 8);
                Assert.DoesNotContain("Pirate", Unlockables.characters);
                // This opponent now always steps wrong, so it never gets off the line.
                Campaign.CampaignComputer pirates = Campaign.computerCharacters[8];
                // The entry is read, changed and written back; index 8 is the opponent of level 9,
                // named Pirates below.
                pirates.randomFactor = 1;
                Campaign.computerCharacters[8] = pirates;
                fixture.Enter(GameState.CampaignSelection);
                // With 8 levels unlocked and no move, Enter picks level 9 at once.
                Assert.Equal(GameState.CampaignRunnerSelection, fixture.Press(Keys.Enter));
                Assert.Equal(9, RunnerGame.currentLevel);
                Assert.Equal("Pirates", RunnerGame.computerRunners[0].name);
                fixture.Render();
                Assert.Equal(GameState.Racing, fixture.Press(Keys.Enter));
                Runner human = GameFixture.Runners[0], computer = GameFixture.Runners[1];
                fixture.PassCountdown();
                while (!human.finished)
                    fixture.Step(human, 0);
                Assert.Equal(0, computer.stepsTaken);
                // Start (Enter) opens the pause box and Back (Escape) from it ends the race, which
                // reaches RaceResults although the computer never moved.
                fixture.Press(Keys.Enter);
                Assert.Equal(GameState.RaceResults, fixture.Press(Keys.Escape));

                // Beating level 9 raises the count to 9, writes it to the CampaignLevelsUnlocked
                // file and unlocks the Pirate character, the water track and a colour.
                Assert.Equal(9, RunnerGame.levelsUnlockedData.LevelsUnlocked);
                Assert.Contains("<LevelsUnlocked>9</LevelsUnlocked>", Saved("CampaignLevelsUnlocked"));
                Assert.Contains("Pirate", Unlockables.characters);
                Assert.Contains("water", Unlockables.tracks);
                Assert.Contains(Color.PapayaWhip, Unlockables.characterColors);
                fixture.Render();
                Assert.Equal(GameState.CampaignSelection, fixture.Press(Keys.Enter));
                Assert.Equal(10, GameFixture.Field<int>(GameFixture.Screen, "totalLevels"));
            });
        }

        [Fact]
        public void AFinishTimeIsRecordedSavedReloadedAndReset()
        {
            fixture.Run(() =>
            {
                fixture.Reset(trial: false);
                fixture.Enter(GameState.RaceSelection);
                // Nine presses down reach the 10000 length, whose best times are table 9.
                for (int i = 0; i < 9; i++)
                    fixture.Press(Keys.Down);
                Assert.Equal(10000, RunnerGame.raceLength);
                // The first Enter opens runner selection with pad One joined; the second starts
                // the race.
                fixture.Press(Keys.Enter);
                fixture.Press(Keys.Enter);
                Runner runner = GameFixture.Runners[0];
                fixture.PassCountdown();
                fixture.Finish(runner, 0);
                Assert.Equal(GameState.RaceResults, RunnerGame.GameState);

                const int table = 9;
                Assert.Equal("10000.run", RunnerGame.BestTimesFileNames[table]);
                // The finish time is stored as its milliseconds in text, and the name is Player 1
                // because nobody is signed in.
                string time = RunnerGame.humanRunners[0].finishTime.TotalMilliseconds.ToString();
                Assert.Equal("Player 1", RunnerGame.fastestTimeData[table].PlayerName[0]);
                Assert.Equal(time, RunnerGame.fastestTimeData[table].FinishTime[0]);
                Assert.Contains("<string>Player 1</string>", Saved("10000.run"));

                // A restart seeds empty tables and loads the saved ones on the first frame.
                RunnerGame.StorageDevice = null;
                RunnerGame.fastestTimesLoaded = false;
                RunnerGame.fastestTimeData.Clear();
                Leaderboards.SeedFastestTimes();
                RunnerGame.tryLoadFastestTimes = true;
                fixture.Game.Tick();
                Assert.True(RunnerGame.fastestTimesLoaded);
                Assert.Equal(time, RunnerGame.fastestTimeData[table].FinishTime[0]);

                fixture.Enter(GameState.FastestTimes);
                // Nine presses right from the first table show table 9, which also sets the race
                // length to 10000.
                for (int i = 0; i < table; i++)
                    fixture.Press(Keys.Right);
                Assert.Equal("regular 10000", GameFixture.Field<string>(GameFixture.Screen, "raceName"));
                Assert.Equal(10000, RunnerGame.raceLength);
                fixture.Render();

                // Pad One's X (U) and then Back reset the shown table: row 0 returns to a seeded
                // name, the file loses Player 1, and the screen stays on FastestTimes.
                fixture.Press(Keys.U);
                fixture.Render();
                fixture.Press(Keys.Escape);
                Assert.Equal("Pat", RunnerGame.fastestTimeData[table].PlayerName[0]);
                Assert.DoesNotContain("Player 1", Saved("10000.run"));
                Assert.Equal(GameState.FastestTimes, RunnerGame.GameState);
            });
        }
    }
}
