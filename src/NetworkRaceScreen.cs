/*
 * Runs a race over a network session, with this machine's runners driven locally and the other
 * players' runners moved by position packets. The constructor lays out one lane per playing local
 * runner and per online runner, and seeds the send counter from where the first local gamer sits
 * in the session's gamer list. Each Update first drains incoming packets into the matching online
 * runners, then, only while the session is Playing, updates the local runners and periodically
 * sends the first local runner's step count. Render draws the track, race clock, runners and
 * countdown, and Dispose closes the packet reader and writer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;

namespace Spacewar
{
    public class NetworkRaceScreen : RaceScreen, IDisposable
    {
        /// <summary>
        /// The first Int32 of each packet holds one of these values; ProcessPackets acts only on
        /// RunnerPosition.
        /// </summary>
        public enum PacketTypes
        {
            RunnerData,
            RunnerPosition,
        }

        List<HumanRunner> localRunners = new List<HumanRunner>();
        List<OnlineRunner> onlineRunners = new List<OnlineRunner>();

        public const int MaximumPlayers = 16;
        private bool initialized = false;

        public bool Initialized
        {
            get { return initialized; }
        }

        private bool gameWon = false;

        public bool GameWon
        {
            get { return gameWon; }
            set { gameWon = value; }
        }

        /// <summary>
        /// -1 means no winner has been recorded; Initialize restores it.
        /// </summary>
        private int winnerIndex = -1;

        public int WinnerIndex
        {
            get { return winnerIndex; }
        }

        private bool gameExited = false;

        public bool GameExited
        {
            get { return gameExited; }
            set { gameExited = value; }
        }

	    private NetworkSession networkSession;
	    /// <summary>
	    /// The writer and reader are reused for every packet sent and received, and Dispose closes
	    /// and nulls them.
	    /// </summary>
	    private PacketWriter packetWriter = new PacketWriter();
	    private PacketReader packetReader = new PacketReader();
	    private const int updatesBetweenWorldDataSend = 30;
	    private int updatesSinceWorldDataSend = 0;
	    /// <summary>
	    /// Position packets go out when updatesSinceStatusPacket reaches this value; Update shows
	    /// the resulting rate.
	    /// </summary>
	    private const int updatesBetweenStatusPackets = 16;
	    private int updatesSinceStatusPacket = 0;

        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;

        int raceLength;

        Vector3 startPosition;
        Vector3 finishPosition;

        Texture2D onYourMarks;
        Texture2D set;
        Texture2D go;

        Texture2D confirmation;
        bool confirmationBox = false;

        public NetworkRaceScreen(Game game, int iRaceLength, bool iRandomButtons) : base(game, iRaceLength, iRandomButtons)
        {
            networkSession = RunnerGame.networkSession;

            // The counter starts at the index of the first local gamer in AllGamers, so with that
            // gamer at index 3 the first send comes on the 14th Playing update instead of the
            // 17th, offsetting this machine from one whose local gamer sits at another index.
            for (int j = 0; j < networkSession.AllGamers.Count; j++)
            {
                if (networkSession.AllGamers[j].IsLocal)
                {
                    updatesSinceStatusPacket = j;
                    break;
                }
            }

            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;

            onYourMarks = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\race\\onYourMarks");
            set = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\race\\set");
            go = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\race\\go");

            confirmation = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\Menus\\confirmationBackground");

            startPosition = new Vector3(100, 100, 0);
            finishPosition = new Vector3(1000, 100, 0);

            randomButtons = iRandomButtons;
            raceLength = iRaceLength;

            raceTimeSpan = TimeSpan.Zero;

            localRunners = new List<HumanRunner>();

            // add each connected human player
            float position = startPosition.Y;
            foreach (HumanRunnerInfo info in RunnerGame.humanRunners)
            {
                if (info.isPlaying)
                {
                    localRunners.Add(new HumanRunner(game, this, raceLength, new Vector3(startPosition.X, position, startPosition.Z), new Vector3(finishPosition.X, position, finishPosition.Z), info));
                    position += 150;
                }
            }

            // add networked users
            foreach (OnlineRunnerInfo info in RunnerGame.onlineRunners)
            {
                onlineRunners.Add(new OnlineRunner(game, this, raceLength, new Vector3(startPosition.X, position, startPosition.Z), new Vector3(finishPosition.X, position, finishPosition.Z), info));
                position += 150;
            }

            Initialize();
        }

        /// <summary>
        /// Resets the win and exit flags and sets initialized, which Update requires before it
        /// moves runners or sends data.
        /// </summary>
        public void Initialize()
        {
            gameWon = false;
            winnerIndex = -1;
            gameExited = false;
            initialized = true;
        }

        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // Packets are read before the Playing check, so the incoming queue is emptied on every
            // Update, including before the race starts.
            ProcessPackets();

            // Our network session might have been disposed at the start of the
            // Update method.
            if (initialized && networkSession != null && networkSession.SessionState == NetworkSessionState.Playing)
            {
                // Lobby has ended, the game can now begin!
                // Update human racers
                foreach (HumanRunner runner in localRunners)
                {
                    runner.Update(time, elapsedTime);
                }

                // periodically send out our data
                if (updatesSinceStatusPacket >= updatesBetweenStatusPackets)
                {
                    updatesSinceStatusPacket = 0;

                    SendLocalRunnerPosition();
                }
                else
                {
                    updatesSinceStatusPacket++;
                }
            }

            return base.Update(time, elapsedTime);
        }

        void SendLocalRunnerPosition()
        {
            // Only the first local gamer sends, and only the first local runner's step count is
            // sent.
            if ((networkSession != null) && (networkSession.LocalGamers.Count > 0))
            {
                if (localRunners.Count > 0)
                {
                    RunnerPosition position = new RunnerPosition(localRunners[0].stepsTaken);
                    position.Serialize(packetWriter);

                    // InOrder keeps step counts from being applied out of sequence, without
                    // guaranteeing that each one arrives.
                    networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder);
                }
            }
        }

        private void ProcessPackets()
        {
            if ((networkSession != null) && (networkSession.LocalGamers.Count > 0))
            {
                // The loop runs until the first local gamer's queue is empty, so all packets
                // waiting this frame are handled at once.
                while (networkSession.LocalGamers[0].IsDataAvailable)
                {
                    NetworkGamer sender;

                    // Read a single network packet from the local gamer.
                    networkSession.LocalGamers[0].ReceiveData(packetReader, out sender);

                    // The type is read first, in the order Serialize writes; packets of any other
                    // type, including RunnerData, fall through the switch untouched.
                    PacketTypes type = (PacketTypes)packetReader.ReadInt32();

                    RunnerPosition? data;

                    switch (type)
                    {
                        case PacketTypes.RunnerPosition:
                            // Packets with no sender are skipped.
                            if (sender != null)
                            {
                                // The steps follow the type, as RunnerPosition.Serialize wrote
                                // them.
                                data = new RunnerPosition(packetReader);

                                if (data != null)
                                {
                                    // update
                                    foreach (OnlineRunner runner in onlineRunners)
                                    {
                                        // Runners are matched to the sender by their networkGamer,
                                        // so a packet moves only the lane of the player who sent
                                        // it.
                                        if ((runner.networkGamer == sender) && data != null)
                                        {
                                            runner.UpdatePosition(((RunnerPosition)data).StepsTaken);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }

        public override void Render()
        {
            SpriteBatch.Begin();
            // Draw the track
            SpriteBatch.Draw(RunnerGame.trackTexture, new Vector2(0, 0), Color.White);

            // Each part is zero-padded, so 1 minute 5.25 seconds shows as 000:00:01:05.250.
            SpriteBatch.DrawString(RunnerGame.mainFont, string.Format("{0:000}:{1:00}:{2:00}:{3:00}.{4:000}", raceTimeSpan.Days, raceTimeSpan.Hours, raceTimeSpan.Minutes, raceTimeSpan.Seconds, raceTimeSpan.Milliseconds), new Vector2(500, 30), Color.White);

            // Draw human racers
            foreach (HumanRunner runner in localRunners)
            {
                runner.Draw(SpriteBatch);
            }

            // Draw online racers
            foreach (OnlineRunner runner in onlineRunners)
            {
                runner.Draw(SpriteBatch);
            }

            // At 5000 or above no banner shows, from 1500 to below 5000 "on your marks" shows,
            // from 0 to below 1500 "set", below 0 but above -1000 "go", and at -1000 or below
            // nothing.
            if (countDown > -1000) // not timed out
            {
                if (countDown < 0) // button pressed GO!
                {
                    SpriteBatch.Draw(go, new Vector2(320, 230), Color.White);
                }
                else if (countDown < 1500) // button is not yet set.
                {
                    SpriteBatch.Draw(set, new Vector2(320, 230), Color.White);
                }
                else if (countDown < 5000)
                {
                    SpriteBatch.Draw(onYourMarks, new Vector2(320, 230), Color.White);
                }
            }

            // When confirmationBox is set, a dialog over the race pairs the start icon with
            // continuing and the back icon with ending the race.
            if (confirmationBox)
            {
                SpriteBatch.Draw(confirmation, new Vector2(320, 230), Color.White);

                Vector2 position = new Vector2(500, 300);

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
            device.DepthStencilState = DepthStencilState.None; // disable so the sprites render properly
            base.Render();
        }




        /// <summary>
        /// The finalizer passes false, and Dispose(bool) does work only when disposing is true, so
        /// finalization closes nothing.
        /// </summary>
        ~NetworkRaceScreen()
        {
            Dispose(false);
        }

        // Implement IDisposable
        public void Dispose()
        {
            // cleans up behind this instance of NetworkRaceScreen

            // disposing == true indicates the call is coming through Dispose() method
            Dispose(true);

            // Take this object off the finalization(Queue) and prevent finalization code 
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // the Dispose() function can be called more than once, 
            // objects should only be cleaned up once
            if (disposing)
            {
                // Each stream is nulled after closing, so a later call finds null and skips it.
                lock (this)
                {
                    if (packetReader != null)
                    {
                        packetReader.Close();
                        packetReader = null;
                    }

                    if (packetWriter != null)
                    {
                        packetWriter.Close();
                        packetWriter = null;
                    }
                }
            }
        }
    }
}
