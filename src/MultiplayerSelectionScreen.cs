/*
 * Shows the multiplayer menu and either returns a local race state or starts an asynchronous
 * network search, create or join and waits for it behind a message box. Any of the four pads can
 * move the selection with the D-pad or left thumbstick and choose with A or Start. A network
 * choice stores the pending IAsyncResult in asyncResult and the method to run on completion in
 * OperationCompleted; Update polls that result each frame and invokes the handler, which may start
 * the next step (search, then join). A handler that gets a session passes it to LoadLobbyScreen,
 * whose flag makes Update return the network race selection state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace Spacewar
{
    public class MultiplayerSelectionScreen : Screen
    {
        #region Fields

        // Textures
        private Texture2D background;
        private Texture2D selector;
        private IGraphicsDeviceService graphicsService;
        private GraphicsDevice device;

        // Position in the menu
        private int currentMenuSelection;
        int[] selectionPositions = { 50, 110, 170, 230, 290, 350 };
        int[] selectionColumnPositions = { 40, 615 };
        /// <summary>
        /// Seven entries: indexes 0 to 5 match the branches in Update, and index 6 falls to the
        /// last else and returns to the main menu. Render draws them in this order and
        /// updateSelection wraps at this length.
        /// </summary>
        string[] menuSelections = { "Local Race", "Xbox LIVE Quick Race", "Host Xbox LIVE Race", "Join Xbox LIVE Race", "Host System Link Race", "Join System Link Race", "Back" };
        /// <summary>
        /// One latch per pad index 0 to 3, set when that pad's left thumbstick leaves the ±0.1 dead
        /// zone and cleared when it returns inside it, so a held stick moves the selection once.
        /// </summary>
        bool[] thumbstickYPressed = new bool[4];
        GameState[] menuSelectionValues = { GameState.RaceSelection, GameState.RaceSelection, GameState.RaceSelection };

        // Message box for network games
        bool showMessageScreen;
        Texture2D messageScreen;
        string messageText = "";
        /// <summary>
        /// Holds one handler, replaced by each Begin call that does not throw. Every Begin call
        /// passes a null callback, so the handler is only ever invoked from Update.
        /// </summary>
        event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        // NetworkingHelper
        bool successfulNetworkGame;
        /// <summary>
        /// State that Update returns once successfulNetworkGame is set.
        /// </summary>
        GameState networkGameState;

        // Launching network game
        IAsyncResult asyncResult;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructs a new MultiplayerSelectionScreen
        /// </summary>
        public MultiplayerSelectionScreen(Game game) : base(game)
        {
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;
            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\raceSelectionSelector");
            messageScreen = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\Menus\\confirmationBackground");
            currentMenuSelection = 0;
        }
        #endregion

        #region Render
        public override void Render()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, new Vector2(0, 0), Color.White);

            SpriteBatch.DrawString(RunnerGame.mainFont, "Multiplayer", new Vector2(500, 75), Color.White);
            // Entries start at y 150 and are 50 pixels apart.
            Vector2 position = new Vector2(250, 150);
            foreach (string displayText in menuSelections)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, displayText, position, Color.White);
                position.Y += 50;
            }
            // The selector sits 25 pixels above its entry: selection 2 puts the text at y 250 and
            // the selector at y 225.
            SpriteBatch.Draw(selector, new Vector2(200, currentMenuSelection * 50 + 125), Color.White);

            // Drawn after the menu so the box covers it; the B prompt matches the cancel check in
            // Update.
            if(showMessageScreen)
            {
                SpriteBatch.Draw(messageScreen, new Vector2(320, 230), Color.White);
                position = new Vector2(500, 300);
                SpriteBatch.DrawString(RunnerGame.mainFont, messageText, position, Color.White);

                position.Y += 100;
                SpriteBatch.Draw(RunnerGame.BButtonTexture, position, Color.White);
                position.X += 100;
                SpriteBatch.DrawString(RunnerGame.mainFont, "Cancel", position, Color.White);
            }
            SpriteBatch.End();

            device.DepthStencilState = DepthStencilState.None;

            base.Render();
        }
        #endregion

        #region Update
        /// <summary>
        /// 0 moves down and 1 moves up, wrapping over the seven entries: down from 6 gives 0 and up
        /// from 0 gives 6. Any other value leaves the selection as it is.
        /// </summary>
        private void updateSelection(int buttonPressed)
        {
            if (buttonPressed == 0)          // Down
            {
                currentMenuSelection++;
                if (currentMenuSelection >= menuSelections.Length)
                    currentMenuSelection = 0;
            }
            else if (buttonPressed == 1)     // Up
            {
                currentMenuSelection--;
                if (currentMenuSelection < 0)
                    currentMenuSelection = menuSelections.Length - 1;
            }
        }

        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // The four pads are read in turn within one frame, so two pads pressing down in the
            // same frame move the selection two places.
            for (int index = 0; index < 4; index++)
            {

                bool thumbstickMovedUp = false, thumbstickMovedDown = false;
                //Process thumbstick input
                //Only recognize thumbstick input if the player has not already pushed it
                if (!thumbstickYPressed[index])
                {
                    // Negative Y counts as down: a stick value below -0.1 calls
                    // updateSelection(0), as D-pad down does.
                    if (XInputHelper.GamePads[(PlayerIndex)index].ThumbStickLeftY < -.1)
                    {
                        thumbstickMovedDown = true;
                        thumbstickYPressed[index] = true;
                    }
                    else if (XInputHelper.GamePads[(PlayerIndex)index].ThumbStickLeftY > .1)
                    {
                        thumbstickMovedUp = true;
                        thumbstickYPressed[index] = true;
                    }
                }
                else
                    // Reset once the thumbstick has been released
                    if (System.Math.Abs(XInputHelper.GamePads[(PlayerIndex)index].ThumbStickLeftY) <= .1)
                        thumbstickYPressed[index] = false;
                

                
                // While the box is shown, menu input is ignored and each pad can only cancel with
                // B.
                if (showMessageScreen)
                {
                    // This completion check sits inside the per-pad loop, but clearing asyncResult
                    // first means the handler runs at most once per operation.
                    if ((asyncResult != null) && (asyncResult.IsCompleted))
                    {
                        // The message box is cleared before the handler runs, so a handler that
                        // sets its own message or starts a follow-up operation keeps its box, and
                        // the new asyncResult it stores is polled.
                        IAsyncResult completedResult = asyncResult;
                        showMessageScreen = false;
                        messageText = "";
                        asyncResult = null;

                        if (OperationCompleted != null)
                            OperationCompleted.Invoke(this, new OperationCompletedEventArgs(completedResult));
                    }

                    // Cancelling hides the box and drops asyncResult, so the pending operation is
                    // no longer polled and its handler does not run. This is also the only way to
                    // close an error message, because asyncResult is already null then and no
                    // completion will clear it.
                    if (XInputHelper.GamePads[(PlayerIndex)index].BPressed)
                    {
                        showMessageScreen = false;
                        messageText = "";
                        asyncResult = null;
                    }
                }
                else
                {
                    if (XInputHelper.GamePads[(PlayerIndex)index].DownPressed || thumbstickMovedDown)
                        updateSelection(0);

                    if (XInputHelper.GamePads[(PlayerIndex)index].UpPressed || thumbstickMovedUp)
                        updateSelection(1);

                    // Back or B on any pad leaves at once, so later pads and base.Update are
                    // skipped this frame.
                    if (XInputHelper.GamePads[(PlayerIndex)index].BackPressed ||
                        XInputHelper.GamePads[(PlayerIndex)index].BPressed)
                    {
                        return GameState.MainMenu;
                    }

                    // A network choice sets showMessageScreen, so the remaining pads in this frame
                    // take the message-box branch instead of the menu.
                    if (XInputHelper.GamePads[(PlayerIndex)index].StartPressed ||
                        XInputHelper.GamePads[(PlayerIndex)index].APressed)
                    {
                        if (currentMenuSelection == 0)     // Local Race
                            return GameState.RaceSelection;
                        else if (currentMenuSelection == 1)     // Xbox Quick Match
                        {
                            QuickMatchSession();
                        }
                        else if (currentMenuSelection == 2)     // Host Xbox LIVE Game
                        {
                            CreateSession(NetworkSessionType.PlayerMatch);
                        }
                        else if (currentMenuSelection == 3)     // Join Xbox LIVE Game
                        {
                            FindSession(NetworkSessionType.PlayerMatch);
                        }
                        else if (currentMenuSelection == 4)     // Host System Link Game
                        {
                            CreateSession(NetworkSessionType.SystemLink);
                        }
                        else if (currentMenuSelection == 5)     // Join System Link Game
                        {
                            FindSession(NetworkSessionType.SystemLink);
                        }
                        else                               // Back
                            return GameState.MainMenu;
                    }
                }
            }
            // LoadLobbyScreen runs inside a handler invoked in the loop above, so the screen
            // changes in the same frame that the operation is seen to complete.
            if(successfulNetworkGame)
                return networkGameState;
            return base.Update(time, elapsedTime);
        }
        #endregion

        #region Network Methods

        /// <summary>
        /// Does the same search as FindSession with a player-match type: one local gamer, no
        /// session properties, no callback and no state, so completion is found only by polling in
        /// Update.
        /// </summary>
        private void QuickMatchSession()
        {
            try
            {
                // asyncResult is assigned before the box and the handler are set. If BeginFind
                // throws, those lines are skipped and the catch shows an error box with no pending
                // result.
                asyncResult = NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, 1,
                    null, null, null);

                showMessageScreen = true;
                messageText = "Searching for a session...";

                OperationCompleted =
                    new EventHandler<OperationCompletedEventArgs>(QuickMatchSearchCompleted);
            }
            catch (NetworkException ne)
            {
                showMessageScreen = true;
                messageText = "Failed searching for the session.";

                System.Console.WriteLine("Failed to search for session:  " +
                    ne.Message);
            }
            catch (GamerPrivilegeException e)
            {
                showMessageScreen = true;
                messageText = "You do not have permission to search for a session.";

                System.Console.WriteLine("Insufficient privilege to search for session:  " +
                    e.Message);
            }
        }

        private void CreateSession(NetworkSessionType sessionType)
        {
            try
            {
                // Arguments are the session type, one local gamer,
                // NetworkRaceScreen.MaximumPlayers gamers in total, and no callback or state.
                asyncResult = NetworkSession.BeginCreate(sessionType, 1,
                    NetworkRaceScreen.MaximumPlayers, null, null);

                showMessageScreen = true;
                messageText = "Creating a session...";

                OperationCompleted =
                    new EventHandler<OperationCompletedEventArgs>(SessionCreated);
            }
            catch (NetworkException ne)
            {
                showMessageScreen = true;
                messageText = "Failed creating the session.";

                System.Console.WriteLine("Failed to create session:  " +
                    ne.Message);
            }
            catch (GamerPrivilegeException e)
            {
                showMessageScreen = true;
                messageText = "You do not have permission to create a session.";

                System.Console.WriteLine("Insufficient privilege to create session:  " +
                    e.Message);
            }
        }

        /// <summary>
        /// Starts a search of the given type for one local gamer; like quick match, it joins the
        /// first result through QuickMatchSearchCompleted.
        /// </summary>
        private void FindSession(NetworkSessionType sessionType)
        {
            try
            {
                asyncResult = NetworkSession.BeginFind(sessionType,
                    1, null, null, null);

                showMessageScreen = true;
                messageText = "Searching for a session...";

                OperationCompleted =
                    new EventHandler<OperationCompletedEventArgs>(QuickMatchSearchCompleted);
            }
            catch (NetworkException ne)
            {
                showMessageScreen = true;
                messageText = "Failed searching for the session.";

                System.Console.WriteLine("Failed to search for session:  " +
                    ne.Message);
            }
            catch (GamerPrivilegeException e)
            {
                showMessageScreen = true;
                messageText = "You do not have permission to search for a session.";

                System.Console.WriteLine("Insufficient privilege to search for session:  " +
                    e.Message);
            }
        }

        /// <summary>
        /// Runs from Update after a search completes. With at least one session found, it joins the
        /// first and installs QuickMatchSessionJoined as the next handler, keeping the box up with
        /// a new message. Update cleared asyncResult before calling this, so the BeginJoin result
        /// stored here is the one polled on later frames.
        /// </summary>
        private void QuickMatchSearchCompleted(object sender, OperationCompletedEventArgs e)
        {

            
            // A network or privilege error raised by EndFind is shown in the box, as one raised
            // by BeginFind is.
            AvailableNetworkSessionCollection availableSessions = null;
            try
            {
                availableSessions = NetworkSession.EndFind(e.AsyncResult);
            }
            catch (NetworkException ne)
            {
                showMessageScreen = true;
                messageText = "Failed searching for the session.";

                System.Console.WriteLine("Failed to search for session:  " +
                    ne.Message);
                return;
            }
            catch (GamerPrivilegeException ex)
            {
                showMessageScreen = true;
                messageText = "You do not have permission to search for a session.";

                System.Console.WriteLine("Insufficient privilege to search for session:  " +
                    ex.Message);
                return;
            }

            // An empty result ends the chain with a message that only B closes, since no operation
            // is pending.
            if ((availableSessions != null) && (availableSessions.Count > 0))
            {
                try
                {
                    // Join the first session found
                    asyncResult = NetworkSession.BeginJoin(
                        availableSessions[0],
                        null,
                        null);

                    showMessageScreen = true;
                    messageText = "Joining the session...";

                    OperationCompleted =
                        new EventHandler<OperationCompletedEventArgs>(QuickMatchSessionJoined);
                }
                catch (NetworkException ne)
                {
                    showMessageScreen = true;
                    messageText = "Failed joining the session.";

                    System.Console.WriteLine("Failed to join session:  " +
                        ne.Message);
                }
                catch (GamerPrivilegeException ex)
                {
                    showMessageScreen = true;
                    messageText = "You do not have permission to join a session.";

                    System.Console.WriteLine("Insufficient privilege to join session:  " +
                        ex.Message);
                }
            }
            else
            {
                showMessageScreen = true;
                messageText = "No matches were found.";
            }
        }

        /// <summary>
        /// Runs from Update after BeginCreate completes. If EndCreate throws, networkSession stays
        /// null, so only the error box remains and no lobby is loaded.
        /// </summary>
        private void SessionCreated(object sender, OperationCompletedEventArgs e)
        {
            NetworkSession networkSession = null;
            try
            {
                networkSession = NetworkSession.EndCreate(e.AsyncResult);
            }
            catch (NetworkException ne)
            {
                showMessageScreen = true;
                messageText = "Failed creating the session.";

                System.Console.WriteLine("Failed to create session:  " +
                    ne.Message);
            }
            catch (GamerPrivilegeException ex)
            {
                showMessageScreen = true;
                messageText = "You do not have permission to create a session.";

                System.Console.WriteLine("Insufficient privilege to create session:  " +
                    ex.Message);
            }

            if (networkSession != null)
            {
                // By the XNA session properties, another machine may take over as host if the host
                // leaves, and gamers cannot join while gameplay is in progress.
                networkSession.AllowHostMigration = true;
                networkSession.AllowJoinInProgress = false;
                LoadLobbyScreen(networkSession);
            }
        }

        /// <summary>
        /// Last step of both join paths; it follows the same pattern as SessionCreated but changes
        /// no session settings.
        /// </summary>
        private void QuickMatchSessionJoined(object sender, OperationCompletedEventArgs e)
        {

            NetworkSession networkSession = null;
            try
            {
                networkSession = NetworkSession.EndJoin(e.AsyncResult);
            }
            catch (NetworkException ne)
            {
                showMessageScreen = true;
                messageText = "Failed joining the session.";

                System.Console.WriteLine("Failed to join session:  " +
                    ne.Message);
            }
            catch (GamerPrivilegeException ex)
            {
                showMessageScreen = true;
                messageText = "You do not have permission to join a session.";

                System.Console.WriteLine("Insufficient privilege to join session:  " +
                    ex.Message);
            }

            if (networkSession != null)
                LoadLobbyScreen(networkSession);
        }


        #endregion

        #region HelperScreenTransitions

        /// <summary>
        /// Stores the session for the lobby and the race, gives the lobby one runner per local
        /// pad, and marks the network game as ready so the next Update leaves this screen for the
        /// network race options, which lead on to the lobby.
        /// </summary>
        private void LoadLobbyScreen(NetworkSession networkSession)
        {
            if (networkSession != null)
            {
                // The session is kept on RunnerGame, not on this screen, which is left on the next
                // return from Update.
                RunnerGame.networkSession = networkSession;
                RunnerGame.ClearRunnerInfo();
                for (int j = 0; j < 4; j++)
                {
                    // One entry for each pad index 0 to 3, all built with the same zeros and
                    // false, whichever pads are connected.
                    RunnerGame.humanRunners.Add(new HumanRunnerInfo(0, 0, (PlayerIndex)j, false));
                }
                successfulNetworkGame = true;
                networkGameState = GameState.NetworkRaceSelection;
            }
        }

        #endregion
    }
}
