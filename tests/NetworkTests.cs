/*
 * Runs the game's network flows through the shared GameFixture, using key presses and direct calls
 * on the XNA networking API. The first test hosts a System Link race from the multiplayer menu
 * through the lobby and runner selection to the results. The second tries three joining entries
 * and checks each shows a dismissable "no matches" message. The third builds a two-gamer session
 * by hand, then checks position packets in both directions and the RunnerData colour and texture
 * round trip. Each test begins with a fixture reset, and the classes in the "game" collection
 * share one fixture and never run in parallel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Spacewar.Tests
{
    [Collection("game")]
    public class NetworkTests
    {
        readonly GameFixture fixture;

        public NetworkTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// From the main menu to the multiplayer menu's entry at that position.
        /// </summary>
        GameState Choose(int entry)
        {
            // Every call starts from a fresh trial-mode reset, so entry counts from the top of the
            // multiplayer menu no matter where an earlier test left the game.
            fixture.Reset(trial: true);
            fixture.Press(Keys.Down);
            // One Down from the main menu's first entry, then Enter, must open the multiplayer
            // menu, or every later press would be counted from the wrong menu.
            Assert.Equal(GameState.MultiplayerSelection, fixture.Press(Keys.Enter));
            for (int i = 0; i < entry; i++)
                fixture.Press(Keys.Down);
            return fixture.Press(Keys.Enter);
        }

        [Fact]
        public void HostingASystemLinkRaceGoesThroughTheLobbyToTheResults()
        {
            fixture.Run(() =>
            {
                Assert.Equal(GameState.RaceSelection, Choose(0));

                // The host picks the race, and its track, on the network race options, then
                // enters the lobby. On a fresh start no track has been picked before.
                RunnerGame.trackTexture = null;
                // The fifth multiplayer entry opens the network race options and must already have
                // created the session, still in the Lobby state.
                Assert.Equal(GameState.NetworkRaceSelection, Choose(4));
                NetworkSession session = RunnerGame.networkSession;
                Assert.NotNull(session);
                Assert.Equal(NetworkSessionState.Lobby, session.SessionState);
                fixture.Press(Keys.Down);
                // The frame is drawn between presses so each screen's Draw runs at least once.
                fixture.Render();
                Assert.Equal(GameState.NetworkRunnerSelection, fixture.Press(Keys.Enter));
                Assert.Equal(4, RunnerGame.humanRunners.Count);
                // J is pad one's A button, which marks the local runner as ready before Enter
                // starts the race.
                fixture.Press(Keys.J);
                fixture.Render();
                Assert.Equal(GameState.NetworkRacing, fixture.Press(Keys.Enter));
                Assert.Equal(NetworkSessionState.Playing, session.SessionState);
                NetworkRaceScreen race = Assert.IsType<NetworkRaceScreen>(GameFixture.Screen);
                Assert.True(race.Initialized);

                Runner runner = GameFixture.Runners[0];
                Assert.Equal(100, runner.raceLength);
                // The screen's private list is read by reflection, because the only public runner
                // is the one the fixture exposes.
                HumanRunner local = GameFixture.Field<List<HumanRunner>>(race, "localRunners")[0];
                fixture.PassCountdown();
                fixture.Render();
                fixture.Finish(runner, 0);
                // Finishing the fixture's runner must carry its step count over to the screen's
                // local runner.
                Assert.Equal(runner.stepsTaken, local.stepsTaken);
                Assert.Equal(GameState.RaceResults, RunnerGame.GameState);
                fixture.Render();
            });
        }

        [Fact]
        public void JoiningReportsThatNoSessionWasFound()
        {
            fixture.Run(() =>
            {
                foreach (int entry in new[] { 1, 3, 5 })
                {
                    // GameState.None means the menu stayed put: the join search does not change
                    // the state but queues a message for the next frame.
                    Assert.Equal(GameState.None, Choose(entry));
                    fixture.Frame(0.016);
                    Assert.True(GameFixture.Field<bool>(GameFixture.Screen, "showMessageScreen"));
                    Assert.Equal("No matches were found.", GameFixture.Field<string>(GameFixture.Screen, "messageText"));
                    fixture.Render();
                    // K is pad one's B button, which dismisses the message; the next pass resets
                    // the game again.
                    fixture.Press(Keys.K);
                    Assert.False(GameFixture.Field<bool>(GameFixture.Screen, "showMessageScreen"));
                }
            });
        }

        [Fact]
        public void PacketsCarryRunnerPositionsAndRunnerData()
        {
            fixture.Run(() =>
            {
                fixture.Reset(trial: true);
                // Two local gamers and at most 16 in all give the test both ends of the connection
                // in one process.
                NetworkSession session = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.SystemLink, 2, 16, null, null));
                LocalNetworkGamer here = session.LocalGamers[0], there = session.LocalGamers[1];
                Assert.Equal("Player 2", there.Gamertag);
                RunnerGame.networkSession = session;
                // Clearing first leaves exactly one human and one online runner, so index 0 in
                // each list is the runner added here.
                RunnerGame.ClearRunnerInfo();
                RunnerGame.humanRunners.Add(new HumanRunnerInfo(0, 0, Microsoft.Xna.Framework.PlayerIndex.One, true));
                RunnerGame.onlineRunners.Add(new RunnerData(3, 1, there).OnlineRunnerInfo);
                Assert.Equal(3, RunnerGame.onlineRunners[0].colorIndex);
                Assert.Equal(1, RunnerGame.onlineRunners[0].textureIndex);
                // The session must be playing before the state change, so the race screen sets up
                // its network runners.
                session.StartGame();
                fixture.Game.ChangeState(GameState.NetworkRacing);
                Runner runner = GameFixture.Runners[0];
                fixture.PassCountdown();

                // Our runner's steps reach the other gamer...
                for (int i = 0; i < 10; i++)
                    fixture.Step(runner, 0);
                // Seventeen frames of 0.016 s, 0.272 s of game time, give the screen time to send
                // at least one position packet.
                for (int i = 0; i < 17; i++)
                    fixture.Frame(0.016);
                PacketReader reader = new PacketReader();
                NetworkGamer sender = null;
                // Draining every pending packet leaves the reader on the last one, so the steps
                // checked are the latest sent.
                while (there.IsDataAvailable)
                    there.ReceiveData(reader, out sender);
                Assert.Same(here, sender);
                // Each packet opens with its type as an Int32, read before the payload.
                Assert.Equal((int)NetworkRaceScreen.PacketTypes.RunnerPosition, reader.ReadInt32());
                Assert.Equal(runner.stepsTaken, new RunnerPosition(reader).StepsTaken);

                // ...and the other gamer's steps move its runner here.
                PacketWriter writer = new PacketWriter();
                new RunnerPosition(7).Serialize(writer);
                there.SendData(writer, SendDataOptions.InOrder);
                fixture.Frame(0.016);
                // One frame lets the screen read the packet and move the runner matched to the
                // sending gamer.
                OnlineRunner online = GameFixture.Field<List<OnlineRunner>>(GameFixture.Screen, "onlineRunners")[0];
                Assert.Same(there, online.networkGamer);
                Assert.Equal(7, online.stepsTaken);

                // RunnerData travels as its colour and texture bytes and refuses indexes past its lists.
                new RunnerData(4, 1, there).Serialize(writer);
                there.SendData(writer, SendDataOptions.InOrder);
                here.ReceiveData(reader, out sender);
                // Zero indexes are only a starting value; Deserialize overwrites both with the
                // received bytes, 4 and 1.
                RunnerData received = new RunnerData(0, 0, sender);
                received.Deserialize(reader);
                Assert.Equal(4, received.OnlineRunnerInfo.colorIndex);
                Assert.Equal(1, received.OnlineRunnerInfo.textureIndex);
                // A list's Count is one past its last valid index, so each of these is the
                // smallest value that must be refused.
                Assert.Throws<ArgumentOutOfRangeException>(() => new RunnerData(Unlockables.allCharacterColors.Count, 0, there));
                Assert.Throws<ArgumentOutOfRangeException>(() => new RunnerData(0, Unlockables.allCharacters.Count, there));
                fixture.Game.ChangeState(GameState.MainMenu);
            });
        }
    }
}
