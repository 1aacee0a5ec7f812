using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Spacewar.Tests
{
    [Collection("game")]
    public class LocalRaceTests
    {
        readonly GameFixture fixture;

        public LocalRaceTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Row 0 of the best-times table of that file, after a race saved into it.
        /// </summary>
        static string BestName(string fileName)
        {
            // An unknown file name gives index -1, so the lookup throws rather than returning a
            // name.
            return RunnerGame.fastestTimeData[Array.IndexOf(RunnerGame.BestTimesFileNames, fileName)].PlayerName[0];
        }

        [Fact]
        public void RaceSelectionSetsLengthTypeTrackAndButtonsAndTheTrialLimitsThem()
        {
            fixture.Run(() =>
            {
                fixture.Reset(trial: false);
                fixture.Enter(GameState.RaceSelection);
                fixture.Press(Keys.Down);
                Assert.Equal(100, RunnerGame.raceLength);
                fixture.Press(Keys.Up);
                fixture.Press(Keys.Up);
                // From 100, two presses up pass the first length, 50, and wrap round to 100000.
                Assert.Equal(100000, RunnerGame.raceLength);
                // Right moves on to the race type; after two presses down, the next Right and Down
                // choose the grass track. Assert.Same holds because ContentManager hands back the
                // asset it already loaded.
                fixture.Press(Keys.Right);
                fixture.Press(Keys.Down);
                fixture.Press(Keys.Down);
                fixture.Press(Keys.Right);
                fixture.Press(Keys.Down);
                Assert.Same(RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\tracks\\grass"), RunnerGame.trackTexture);
                // P is pad One's right shoulder, which here turns random buttons on.
                fixture.Press(Keys.P);
                Assert.True(RunnerGame.randomButtons);
                fixture.Render();
                // The chosen type opens multi-runner selection, which fills four entries, and the
                // length chosen earlier stays.
                Assert.Equal(GameState.MultiRunnerSelection, fixture.Press(Keys.Enter));
                Assert.Equal(4, RunnerGame.multiRunners.Count);
                Assert.Equal(100000, RunnerGame.raceLength);

                // The trial keeps the first length and only Normal and Relay.
                fixture.Reset(trial: true);
                fixture.Enter(GameState.RaceSelection);
                fixture.Press(Keys.Left);
                fixture.Press(Keys.Down);
                Assert.Equal(50, RunnerGame.raceLength);
                fixture.Press(Keys.Right);
                fixture.Press(Keys.Up);
                Assert.Equal(GameState.RunnerSelection, fixture.Press(Keys.Enter));
                // Every Enter leaves the screen, so each further choice starts by entering race
                // selection again. One press down opens relay selection; two come back to runner
                // selection.
                fixture.Enter(GameState.RaceSelection);
                fixture.Press(Keys.Down);
                Assert.Equal(GameState.RelayRunnerSelection, fixture.Press(Keys.Enter));
                fixture.Enter(GameState.RaceSelection);
                fixture.Press(Keys.Down);
                fixture.Press(Keys.Down);
                Assert.Equal(GameState.RunnerSelection, fixture.Press(Keys.Enter));
                // Pad One starts joined and pad Two does not.
                Assert.True(RunnerGame.humanRunners[0].isPlaying);
                Assert.False(RunnerGame.humanRunners[1].isPlaying);
            });
        }

        [Fact]
        public void NormalRaceRunsFromJoiningToPlacedResults()
        {
            fixture.Run(() =>
            {
                fixture.Reset(trial: true);
                fixture.Enter(GameState.RaceSelection);
                fixture.Press(Keys.Enter);
                Assert.IsType<RunnerSelectionScreen>(GameFixture.Screen);
                // F, pad Two's A, joins pad Two, and U, pad One's X, moves pad One to colour 1.
                fixture.Press(Keys.F);
                fixture.Press(Keys.U);
                Assert.Equal(1, RunnerGame.humanRunners[0].colorIndex);
                fixture.Render();
                Assert.Equal(GameState.Racing, fixture.Press(Keys.Enter));
                Runner one = GameFixture.Runners[0], two = GameFixture.Runners[1];

                // Before the countdown has run, a press takes no step.
                fixture.Press(Keys.J);
                Assert.Equal(0, one.stepsTaken);
                fixture.PassCountdown();
                // With regular buttons pad One waits for A and then B. The first J steps, the
                // second J is wrong and changes nothing, and K steps again; pad Two's F steps its
                // own runner.
                fixture.Press(Keys.J);
                fixture.Press(Keys.J);
                Assert.Equal(1, one.stepsTaken);
                fixture.Press(Keys.K);
                fixture.Press(Keys.F);
                Assert.Equal(2, one.stepsTaken);
                Assert.Equal(1, two.stepsTaken);

                // Start pauses and again resumes; the race goes on. While paused the clock and
                // the runners stand still.
                fixture.Press(Keys.Enter);
                Assert.True(GameFixture.Field<bool>(GameFixture.Screen, "confirmationBox"));
                TimeSpan pausedAt = ((RaceScreen)GameFixture.Screen).raceTimeSpan;
                fixture.Frame(60.0);
                fixture.Step(one, 0);
                Assert.Equal(pausedAt, ((RaceScreen)GameFixture.Screen).raceTimeSpan);
                Assert.Equal(2, one.stepsTaken);
                fixture.Render();
                // Space is pad Two's Start, so the other pad can resume.
                fixture.Press(Keys.Space);
                Assert.False(GameFixture.Field<bool>(GameFixture.Screen, "confirmationBox"));
                while (!one.finished)
                    fixture.Step(one, 0);
                Assert.True(RunnerGame.humanRunners[0].finishTime > TimeSpan.Zero);
                fixture.Render();
                // Pad Two has not finished, so the race screen stays on.
                Assert.Equal(GameState.Racing, RunnerGame.GameState);

                // Back from the pause box ends the race; the finisher is placed first.
                fixture.Press(Keys.Enter);
                Assert.Equal(GameState.RaceResults, fixture.Press(Keys.Escape));
                // Results list the finisher first and pad Two's unfinished runner second, and the
                // 50-length best time goes to Player 1.
                List<RunnerInfo> places = GameFixture.Field<List<RunnerInfo>>(GameFixture.Screen, "allRunners");
                Assert.Same(RunnerGame.humanRunners[0], places[0]);
                Assert.Same(RunnerGame.humanRunners[1], places[1]);
                Assert.Equal("Player 1", BestName("50.run"));
                fixture.Render();
                Assert.Equal(GameState.RaceSelection, fixture.Press(Keys.Enter));

                // With random buttons a wrong button costs a step.
                fixture.Press(Keys.P);
                fixture.Press(Keys.Enter);
                fixture.Press(Keys.Enter);
                one = GameFixture.Runners[0];
                fixture.PassCountdown();
                fixture.Step(one, 0);
                fixture.Step(one, 0);
                Assert.Equal(2, one.stepsTaken);
                // The key one past the awaited leg, wrapping Y back to A, is wrong: with XLeg
                // awaited it presses I, pad One's Y, and the count falls from 2 to 1.
                fixture.Press(GameFixture.LegKeys[0][((int)one.leg + 1) % 4]);
                Assert.Equal(1, one.stepsTaken);
            });
        }

        [Fact]
        public void RelayHandsOffAfterEachShareAndShowsTheSplits()
        {
            fixture.Run(() =>
            {
                fixture.Reset(trial: true);
                fixture.Enter(GameState.RaceSelection);
                // Down picks Relay, P turns random buttons on, and J and F put both pads on team
                // 0.
                fixture.Press(Keys.Down);
                fixture.Press(Keys.P);
                Assert.Equal(GameState.RelayRunnerSelection, fixture.Press(Keys.Enter));
                fixture.Press(Keys.J);
                fixture.Press(Keys.F);
                // One press of X or Y changes the presser's own colour or character once.
                fixture.Press(Keys.U);
                fixture.Press(Keys.T);
                RelayRunnerInfo team = RunnerGame.relayRunners[0];
                // Index 0 of each array is pad One's and index 1 is pad Two's.
                Assert.Equal(new[] { 1, 0 }, team.colorIndexes);
                Assert.Equal(new[] { 0, 1 }, team.textureIndexes);
                fixture.Render();
                fixture.Press(Keys.Enter);
                Runner relay = GameFixture.Runners[0];
                fixture.PassCountdown();

                // Pad Two's right button out of turn costs pad One a step.
                fixture.Step(relay, 0);
                fixture.Step(relay, 0);
                relay.leg = Leg.XLeg;
                fixture.Step(relay, 1);
                Assert.Equal(1, relay.stepsTaken);
                // The loop stops at 26, just past step 25. By then one split is recorded and
                // currentPlayer is 1, so pad Two runs on, and pad One's press leaves the count at
                // 26.
                while (relay.stepsTaken <= 25)
                    fixture.Step(relay, 0);
                Assert.Single(team.splits);
                Assert.Equal(1, GameFixture.Field<int>(relay, "currentPlayer"));
                fixture.Step(relay, 0);
                Assert.Equal(26, relay.stepsTaken);
                fixture.Render();
                // Pad Two alone finishes the race, and the team's finish time comes after its
                // first split.
                fixture.Finish(relay, 1);
                Assert.Equal(GameState.RaceResults, RunnerGame.GameState);
                Assert.True(team.finishTime > team.splits[0]);
                Assert.Equal("Player 1 + Player 2", BestName("2-relay-r50.run"));
                fixture.Render();
            });
        }

        [Fact]
        public void TeamRacesStepByTheirOwnRules()
        {
            fixture.Run(() =>
            {
                // Three-legged: the team steps once everyone has pressed.
                fixture.Reset(trial: false);
                fixture.Enter(GameState.RaceSelection);
                // P turns random buttons on, Right moves to the type, and two presses down pick
                // three-legged, which opens multi-runner selection.
                fixture.Press(Keys.P);
                fixture.Press(Keys.Right);
                fixture.Press(Keys.Down);
                fixture.Press(Keys.Down);
                fixture.Press(Keys.Enter);
                fixture.Press(Keys.J);
                fixture.Press(Keys.F);
                // U and T, pad One's X and pad Two's Y, both set the one shared team's colour and
                // character to 1.
                fixture.Press(Keys.U);
                fixture.Press(Keys.T);
                Assert.Equal(1, RunnerGame.multiRunners[0].colorIndex);
                Assert.Equal(1, RunnerGame.multiRunners[0].textureIndex);
                fixture.Render();
                fixture.Press(Keys.Enter);
                Runner legs = GameFixture.Runners[0];
                fixture.PassCountdown();
                fixture.Step(legs, 0);
                Assert.Equal(0, legs.stepsTaken);
                fixture.Step(legs, 1);
                Assert.Equal(1, legs.stepsTaken);
                // Finish alternates the pads 0, 1, so each step gets both presses.
                fixture.Finish(legs, 0, 1);
                Assert.Equal("Player 1 + Player 2", BestName("2-r50.run"));

                // Alternate: the players press in turn; the right button out of turn costs a step.
                fixture.Press(Keys.Enter);
                fixture.Press(Keys.P);
                fixture.Press(Keys.Right);
                fixture.Press(Keys.Up);
                fixture.Press(Keys.Up);
                fixture.Press(Keys.Enter);
                fixture.Press(Keys.J);
                fixture.Press(Keys.F);
                fixture.Press(Keys.Enter);
                Runner turns = GameFixture.Runners[0];
                fixture.PassCountdown();
                fixture.Step(turns, 0);
                fixture.Step(turns, 1);
                Assert.Equal(2, turns.stepsTaken);
                // For each leg, a player's own step is followed by a second press with the leg
                // forced, which comes out of turn and takes the step back. The count runs 2, 3, 2,
                // 3, 2, so every round ends at 2 and all four buttons are tried out of turn.
                foreach (Leg leg in new[] { Leg.ALeg, Leg.XLeg, Leg.YLeg, Leg.BLeg })
                {
                    fixture.Step(turns, 0);
                    turns.leg = leg;
                    fixture.Step(turns, 0);
                    fixture.Step(turns, 1);
                    turns.leg = leg;
                    fixture.Step(turns, 1);
                    Assert.Equal(2, turns.stepsTaken);
                }
                fixture.Render();
                // Finish alternates pads 0 and 1, the turn order this race needs.
                fixture.Finish(turns, 0, 1);
                Assert.Equal("Player 1 + Player 2", BestName("2-alt-r50.run"));

                // Mixed: each team races by the type chosen for it.
                fixture.Press(Keys.Enter);
                // Right and Up here lead to mixed runner selection.
                fixture.Press(Keys.Right);
                fixture.Press(Keys.Up);
                Assert.Equal(GameState.MixedRunnerSelection, fixture.Press(Keys.Enter));
                // J and F join pads One and Two, with P and D pressed between them. U then sets
                // pad One's team colour and T pad Two's character, as the asserts on runnerInfos
                // show.
                fixture.Press(Keys.J);
                fixture.Press(Keys.P);
                fixture.Press(Keys.D);
                fixture.Press(Keys.F);
                fixture.Press(Keys.U);
                fixture.Press(Keys.T);
                List<RelayRunnerInfo> mixed = GameFixture.Field<List<RelayRunnerInfo>>(GameFixture.Screen, "runnerInfos");
                Assert.Equal(1, mixed[0].colorIndex);
                Assert.Equal(new[] { 1 }, mixed[1].textureIndexes);
                fixture.Render();
                fixture.Press(Keys.Enter);
                // The two teams race as one MultiRunner and one RelayRunner, in that order among
                // the race's runners.
                Assert.Single(RunnerGame.multiRunners);
                Assert.Single(RunnerGame.relayRunners);
                Runner three = GameFixture.Runners[0], relay = GameFixture.Runners[1];
                Assert.IsType<MultiRunner>(three);
                Assert.IsType<RelayRunner>(relay);
                fixture.PassCountdown();
                // Each team has one member, and one right press from its pad steps each team.
                fixture.Step(three, 0);
                fixture.Step(relay, 1);
                Assert.Equal(1, three.stepsTaken);
                Assert.Equal(1, relay.stepsTaken);
                fixture.Render();
            });
        }
    }
}
