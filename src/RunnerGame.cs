/*
 * Runs the game loop as a state machine of screens, holding the state that every screen reads in
 * static fields: runner lists, settings, fonts, button textures, the camera, the keyboard snapshot
 * and race options. Each Update takes a keyboard snapshot, polls XInputHelper and updates the
 * current screen. The GameState that Update returns is handed to ChangeState, which shuts down the
 * old screen and builds the new one. Drawing goes BeginDraw, Draw, EndDraw. When draw scaling is
 * on, frames are drawn into a fixed 1280x720 render target and then stretched, letterboxed, onto
 * the back buffer. BeginRun must enter MainMenu first, because only that branch of ChangeState
 * copes with a null current screen.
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
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Spacewar
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    class RunnerGame : Microsoft.Xna.Framework.Game
    {
        // Constant
        private const int FixedDrawingWidth = 1280;
        /// <summary>
        /// 1280x720 is a 16:9 frame, which matches the 16/9 aspect ratio hard-coded in BeginRun and
        /// EndDrawScaling; changing one without the others would stretch the image.
        /// </summary>
        private const int FixedDrawingHeight = 720;

        /// <summary>
        /// These lists are static, so every screen shares them. ClearRunnerInfo swaps in new empty
        /// lists, so a screen that kept a reference to an old list still sees the old contents.
        /// </summary>
        public static List<HumanRunnerInfo> humanRunners = new List<HumanRunnerInfo>();
        public static List<MultiRunnerInfo> multiRunners = new List<MultiRunnerInfo>();
        public static List<OnlineRunnerInfo> onlineRunners = new List<OnlineRunnerInfo>();
        public static List<ComputerRunnerInfo> computerRunners = new List<ComputerRunnerInfo>();
        public static List<AlternateRunnerInfo> alternateRunners = new List<AlternateRunnerInfo>();
        public static List<RelayRunnerInfo> relayRunners = new List<RelayRunnerInfo>();

        // static world state
        private static ContentManager contentManager;
        /// <summary>
        /// Until Initialize replaces it with the loaded file, this returns a default-constructed
        /// Settings.
        /// </summary>
        public static Settings Settings
        {
            get { return settings; }
        }
        static Settings settings = new Settings();
        public static ContentManager ContentManager
        {
            get { return contentManager; }
        }
        /// <summary>
        /// Set true on entering CampaignSelection, and false on entering RaceSelection,
        /// MultiplayerSelection or NetworkRunnerSelection. Every other transition leaves it as it
        /// was.
        /// </summary>
        public static bool campaign = false;
        /// <summary>
        /// Assigned in the constructor, so it stays null until the game object exists.
        /// </summary>
        public static Random random;

        // top level game objects
        private static Camera camera;
        public static Camera Camera
        {
            get { return camera; }
        }

        /// <summary>
        /// Nothing in this class assigns or disposes the session.
        /// </summary>
        public static NetworkSession networkSession;



        // Rendering state
        private GraphicsDeviceManager graphics;
        /// <summary>
        /// Read in three places: PreparingDeviceSettings decides the depth format, LoadContent
        /// decides whether to create drawBuffer and spriteBatch, and Begin/EndDrawScaling decide
        /// whether to redirect drawing. If it were turned on after LoadContent, drawBuffer would
        /// still be null and the null checks would skip scaling.
        /// </summary>
        private bool enableDrawScaling;
        private RenderTarget2D drawBuffer;
        private SpriteBatch spriteBatch;

        // Screen state
        // Allow clear & draw to flow smoothly
        // while providing support for ChangeState
        // in the middle of an Update. Change State
        // will apply after the Update.
        private static Screen currentScreen;

        /// <summary>
        /// Filled in Initialize from Environment.OSVersion.Platform; it holds its default value
        /// before then.
        /// </summary>
        private static System.PlatformID currentPlatform;
        public static System.PlatformID CurrentPlatform
        {
            get { return currentPlatform; }
        }

        // global keyboard state
        private static KeyboardState keyState;
        /// <summary>
        /// Refreshed once at the start of each Update, so every reader during that frame sees the
        /// same snapshot.
        /// </summary>
        public static KeyboardState KeyState
        {
            get { return keyState; }
        }

        // Global State
        private static GameState gameState = GameState.Started;
        /// <summary>
        /// Holds the last state entered through ChangeState. It stays Started until BeginRun
        /// switches to MainMenu.
        /// </summary>
        public static GameState GameState
        {
            get { return gameState; }
        }

        // Shared fonts and textures
        public static SpriteFont mainFont;
        public static SpriteFont scoreFont;
        public static Texture2D trackTexture;
        public static int currentLevel;
        public static Texture2D AButtonTexture;
        public static Texture2D BButtonTexture;
        public static Texture2D XButtonTexture;
        public static Texture2D YButtonTexture;
        public static Texture2D startTexture;
        public static Texture2D backTexture;
        public static Texture2D rightButtonTexture;
        public static Texture2D leftButtonTexture;

        /// <summary>
        /// Ten rows of 24 names each, 240 in all. Each row lists the twelve lengths of raceLengths
        /// in order, then the same twelve with an "r" before the number. The rows go unprefixed,
        /// "2-", "3-" and "4-", then the "-alt-" and "-relay-" forms for 2 to 4.
        /// </summary>
        public static readonly string[] BestTimesFileNames = {
            "50.run", "100.run", "200.run", "400.run", "800.run", "1337.run", "1600.run", "3200.run", "5000.run","10000.run","42195.run","100000.run", "r50.run", "r100.run", "r200.run", "r400.run", "r800.run", "r1337.run", "r1600.run", "r3200.run", "r5000.run","r10000.run","r42195.run","r100000.run",
            "2-50.run", "2-100.run", "2-200.run", "2-400.run", "2-800.run", "2-1337.run", "2-1600.run", "2-3200.run", "2-5000.run","2-10000.run","2-42195.run","2-100000.run", "2-r50.run", "2-r100.run", "2-r200.run", "2-r400.run", "2-r800.run", "2-r1337.run", "2-r1600.run", "2-r3200.run", "2-r5000.run","2-r10000.run","2-r42195.run","2-r100000.run",
            "3-50.run", "3-100.run", "3-200.run", "3-400.run", "3-800.run", "3-1337.run", "3-1600.run", "3-3200.run", "3-5000.run","3-10000.run","3-42195.run","3-100000.run", "3-r50.run", "3-r100.run", "3-r200.run", "3-r400.run", "3-r800.run", "3-r1337.run", "3-r1600.run", "3-r3200.run", "3-r5000.run","3-r10000.run","3-r42195.run","3-r100000.run",
            "4-50.run", "4-100.run", "4-200.run", "4-400.run", "4-800.run", "4-1337.run", "4-1600.run", "4-3200.run", "4-5000.run","4-10000.run","4-42195.run","4-100000.run", "4-r50.run", "4-r100.run", "4-r200.run", "4-r400.run", "4-r800.run", "4-r1337.run", "4-r1600.run", "4-r3200.run", "4-r5000.run", "4-r10000.run","4-r42195.run","4-r100000.run",
            "2-alt-50.run", "2-alt-100.run", "2-alt-200.run", "2-alt-400.run", "2-alt-800.run", "2-alt-1337.run", "2-alt-1600.run", "2-alt-3200.run", "2-alt-5000.run","2-alt-10000.run","2-alt-42195.run","2-alt-100000.run", "2-alt-r50.run", "2-alt-r100.run", "2-alt-r200.run", "2-alt-r400.run", "2-alt-r800.run", "2-alt-r1337.run", "2-alt-r1600.run", "2-alt-r3200.run", "2-alt-r5000.run", "2-alt-r10000.run", "2-alt-r42195.run", "2-alt-r100000.run",
            "3-alt-50.run", "3-alt-100.run", "3-alt-200.run", "3-alt-400.run", "3-alt-800.run", "3-alt-1337.run", "3-alt-1600.run", "3-alt-3200.run", "3-alt-5000.run","3-alt-10000.run","3-alt-42195.run","3-alt-100000.run", "3-alt-r50.run", "3-alt-r100.run", "3-alt-r200.run", "3-alt-r400.run", "3-alt-r800.run", "3-alt-r1337.run", "3-alt-r1600.run", "3-alt-r3200.run", "3-alt-r5000.run", "3-alt-r10000.run", "3-alt-r42195.run", "3-alt-r100000.run",
            "4-alt-50.run", "4-alt-100.run", "4-alt-200.run", "4-alt-400.run", "4-alt-800.run", "4-alt-1337.run", "4-alt-1600.run", "4-alt-3200.run", "4-alt-5000.run","4-alt-10000.run","4-alt-42195.run","4-alt-100000.run", "4-alt-r50.run", "4-alt-r100.run", "4-alt-r200.run", "4-alt-r400.run", "4-alt-r800.run", "4-alt-r1337.run", "4-alt-r1600.run", "4-alt-r3200.run", "4-alt-r5000.run", "4-alt-r10000.run", "4-alt-r42195.run", "4-alt-r100000.run",
            "2-relay-50.run", "2-relay-100.run", "2-relay-200.run", "2-relay-400.run", "2-relay-800.run", "2-relay-1337.run", "2-relay-1600.run", "2-relay-3200.run", "2-relay-5000.run", "2-relay-10000.run", "2-relay-42195.run", "2-relay-100000.run", "2-relay-r50.run", "2-relay-r100.run", "2-relay-r200.run", "2-relay-r400.run", "2-relay-r800.run", "2-relay-r1337.run", "2-relay-r1600.run", "2-relay-r3200.run", "2-relay-r5000.run", "2-relay-r10000.run", "2-relay-r42195.run", "2-relay-r100000.run",
            "3-relay-50.run", "3-relay-100.run", "3-relay-200.run", "3-relay-400.run", "3-relay-800.run", "3-relay-1337.run", "3-relay-1600.run", "3-relay-3200.run", "3-relay-5000.run", "3-relay-10000.run", "3-relay-42195.run", "3-relay-100000.run","3-relay-r50.run", "3-relay-r100.run", "3-relay-r200.run", "3-relay-r400.run", "3-relay-r800.run", "3-relay-r1337.run", "3-relay-r1600.run", "3-relay-r3200.run", "3-relay-r5000.run", "3-relay-r10000.run", "3-relay-r42195.run", "3-relay-r100000.run",
            "4-relay-50.run", "4-relay-100.run", "4-relay-200.run", "4-relay-400.run", "4-relay-800.run", "4-relay-1337.run", "4-relay-1600.run", "4-relay-3200.run", "4-relay-5000.run", "4-relay-10000.run", "4-relay-42195.run", "4-relay-100000.run", "4-relay-r50.run", "4-relay-r100.run", "4-relay-r200.run", "4-relay-r400.run", "4-relay-r800.run", "4-relay-r1337.run", "4-relay-r1600.run", "4-relay-r3200.run", "4-relay-r5000.run", "4-relay-r10000.run", "4-relay-r42195.run", "4-relay-r100000.run",
        };

        // Our default values
        private int preferredWindowWidth = FixedDrawingWidth;
        /// <summary>
        /// The window starts at the fixed drawing size; the constructor assigns these fields again
        /// with the same values.
        /// </summary>
        private int preferredWindowHeight = FixedDrawingHeight;

        public static StorageDevice StorageDevice = null;
        /// <summary>
        /// While this is true, Update calls Leaderboards.LoadFastestTimes on every frame.
        /// </summary>
        public static bool tryLoadFastestTimes = true;
        public static List<Leaderboards.FastestTimeData> fastestTimeData = new List<Leaderboards.FastestTimeData>();
        public static Leaderboards.LevelsUnlockedData levelsUnlockedData = new Leaderboards.LevelsUnlockedData(0);
        public static bool fastestTimesLoaded = false;
        /// <summary>
        /// Read only at the moment ChangeState builds a RaceScreen or NetworkRaceScreen. Being an
        /// int, it is passed by value, so changing it afterwards does not affect a race already
        /// under way.
        /// </summary>
        public static int raceLength = 50;
        /// <summary>
        /// Twelve lengths, in the same order as each twelve-name run in BestTimesFileNames.
        /// </summary>
        public static int[] raceLengths = { 50, 100, 200, 400, 800, 1337, 1600, 3200, 5000, 10000, 42195, 100000 };
        /// <summary>
        /// Like raceLength, handed to the race screen constructors when a race state is entered.
        /// </summary>
        public static bool randomButtons = false;
        //For Mixed Mode
        public static PlayerIndex lastPressed = PlayerIndex.One;

        /// <summary>
        /// Default constructor
        /// </summary>
        public RunnerGame()
        {
            // Set our initial window resolution from our settings.
            preferredWindowWidth = FixedDrawingWidth;
            // The back buffer size is taken from these two fields just below.
            preferredWindowHeight = FixedDrawingHeight;

            // With this false, no offscreen buffer is created and the game draws straight to the
            // back buffer.
            enableDrawScaling = false;

            // Create graphics device with un-scaled initial resolution and un-scaled depth buffer
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = preferredWindowWidth;
            graphics.PreferredBackBufferHeight = preferredWindowHeight;
            // Subscribed before the device exists, so the handler can still change the
            // presentation parameters when the device is created.
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(PreparingDeviceSettings);

            // Turning off fixed steps makes Update run once per frame with the real elapsed time,
            // which the screens receive directly.
            IsFixedTimeStep = false;

            // A single shared generator, seeded from the clock by the parameterless constructor.
            random = new Random();
        }

        // Prepare graphics device settings. If we are scaled, we peel off the depth buffer.
        private void PreparingDeviceSettings(Object sender, PreparingDeviceSettingsEventArgs e)
        {
            // With scaling on, the back buffer gets no depth buffer of its own; drawBuffer carries
            // the fixed-size one instead. With scaling off, the back buffer must keep its own,
            // because Draw clears the depth buffer every frame.
            if (enableDrawScaling)
                e.GraphicsDeviceInformation.PresentationParameters.DepthStencilFormat = DepthFormat.None;
        }

        /// <summary>
        /// Replaces all six runner lists rather than emptying them in place, so lists that other
        /// code still references keep their contents.
        /// </summary>
        public static void ClearRunnerInfo()
        {
            humanRunners = new List<HumanRunnerInfo>();
            multiRunners = new List<MultiRunnerInfo>();
            onlineRunners = new List<OnlineRunnerInfo>();
            computerRunners = new List<ComputerRunnerInfo>();
            alternateRunners = new List<AlternateRunnerInfo>();
            relayRunners = new List<RelayRunnerInfo>();
        }

        /// <summary>
        /// Allows the game to initialize.
        /// </summary>
        protected override void Initialize()
        {
            // Added before base.Initialize, so the component is initialized and updated together
            // with the other components.
            this.Components.Add(new GamerServicesComponent(this));

            // Load our settings.
            settings = Settings.Load("settings.xml");

            // Must come after Settings.Load above, although nothing here depends on that order.
            currentPlatform = Environment.OSVersion.Platform;

            // Audio is set up before base.Initialize, which also runs LoadContent.
            Sound.Initialize();

            // Reads the settings just loaded, so it has to follow the Load call.
            Window.Title = Settings.WindowTitle;

            // The XNA base Initialize calls LoadContent. Fonts, textures, campaign data and
            // unlockables are therefore loaded before SeedFastestTimes runs and before BeginRun
            // creates the first screen.
            base.Initialize();

            // Seeding happens after all content is loaded and before the first Update, where
            // LoadFastestTimes may be called.
            Leaderboards.SeedFastestTimes();
        }

        /// <summary>
        /// Runs once, after Initialize and before the first Update. ChangeState(MainMenu) comes
        /// before the camera is built, so the static Camera is still null while the MainmenuScreen
        /// constructor runs on first start.
        /// </summary>
        protected override void BeginRun()
        {
            // Update our state with our current state passed in
            ChangeState(GameState.MainMenu);

            // Setup our rendering world
            float fieldOfView = MathHelper.PiOver4;
            // Matches the 1280x720 fixed frame, so the projection agrees with the scaled output.
            float aspectRatio = 16.0f / 9.0f;
            // Geometry closer than 10 units or farther than 700 units from the camera is clipped.
            float nearPlane = 10.0f;
            float farPlane = 700.0f;

            camera = new Camera(fieldOfView, aspectRatio, nearPlane, farPlane);
            // The camera sits 500 units along +Z; with a far plane of 700, only objects within 700
            // units of that point are drawn.
            camera.ViewPosition = new Vector3(0, 0, 500);

            base.BeginRun();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The screen receives both the total run time and this frame's delta; timeDelta is a
            // seconds value derived from the delta.
            TimeSpan elapsedTime = gameTime.ElapsedGameTime;
            TimeSpan totalTime = gameTime.TotalGameTime;
            double timeDelta = elapsedTime.TotalSeconds;

            // None means stay on the current screen; any other value triggers a transition after
            // the screen's update.
            GameState NextState = GameState.None;

            // Cache our keyboard snapshot and force our XInput queries.
            keyState = Keyboard.GetState();
            // XInputHelper gets the same keyboard snapshot that screens read through KeyState.
            XInputHelper.Update(this, keyState);
       

            // Update our current logic.
                NextState = currentScreen.Update(totalTime, elapsedTime);

                // Sound is updated every frame, after the screen has had a chance to start or stop
                // sounds.
                Sound.Update();

            // Run our state change if needed
            if (NextState != GameState.None)
            {
                // The switch happens only after the old screen's Update has returned, so a screen
                // never shuts down in the middle of its own Update. Draw usually follows in the
                // same tick, so the new screen may render once before its first Update.
                ChangeState(NextState);
            }

            if (tryLoadFastestTimes)
            {
                // Called again every frame for as long as tryLoadFastestTimes stays true.
                Leaderboards.LoadFastestTimes();
            }

            // Updates game components, including GamerServicesComponent.
            base.Update(gameTime);
        }

        protected override bool BeginDraw()
        {
            // When the base returns false, XNA skips Draw and EndDraw for this frame. Returning
            // before BeginDrawScaling keeps the render target from being set without a matching
            // reset.
            if (!base.BeginDraw())
            {
                return false;
            }

            // Redirects this frame into drawBuffer when scaling is on; EndDrawScaling undoes it.
            BeginDrawScaling();

            return true;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Only the depth buffer is cleared, to depth 1 and stencil 0. The colour argument has
            // no effect with these options, so the screen must paint its own background.
            graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.CornflowerBlue, 1, 0);

            // Components draw first, so the screen's Render output lands on top of them.
            base.Draw(gameTime);

            // Draws into whatever target BeginDrawScaling left active: drawBuffer or the back
            // buffer.
            currentScreen.Render();
        }

        protected override void EndDraw()
        {
            // The scaled copy has to reach the back buffer before base.EndDraw presents it.
            EndDrawScaling();
            base.EndDraw();
        }

        /// <summary>
        /// Transition to the next game state
        /// </summary>
        /// <param name="NextState">State to transition to</param>
        internal void ChangeState(GameState NextState)
        {
            // MainMenu is the only branch that checks for a null screen; every other branch calls
            // Shutdown directly, so the first transition must be MainMenu. A value that matches no
            // branch, such as None or Started, leaves the screen and gameState unchanged.
            if (NextState == GameState.MainMenu)
            {
                if (currentScreen != null)
                    currentScreen.Shutdown();
                // In every branch the old screen is shut down before the new one is constructed,
                // so the two never run side by side.
                currentScreen = new MainmenuScreen(this);
                gameState = GameState.MainMenu;
            }
            else if (NextState == GameState.RaceSelection)
            {
                // Leaving campaign mode here means screens after race selection see campaign as
                // false until CampaignSelection sets it again.
                campaign = false;
                currentScreen.Shutdown();
                currentScreen = new RaceSelectionScreen(this);
                gameState = GameState.RaceSelection;
            }
            else if (NextState == GameState.RunnerSelection)
            {
                currentScreen.Shutdown();
                currentScreen = new RunnerSelectionScreen(this);
                gameState = GameState.RunnerSelection;
            }
            else if (NextState == GameState.MultiRunnerSelection)
            {
                currentScreen.Shutdown();
                currentScreen = new MultiRunnerSelectionScreen(this);
                gameState = GameState.MultiRunnerSelection;
            }
            else if (NextState == GameState.RelayRunnerSelection)
            {
                currentScreen.Shutdown();
                currentScreen = new RelayRunnerSelectionScreen(this);
                gameState = GameState.RelayRunnerSelection;
            }
            else if (NextState == GameState.AlternateRunnerSelection)
            {
                currentScreen.Shutdown();
                currentScreen = new AlternateRunnerSelectionScreen(this);
                gameState = GameState.AlternateRunnerSelection;
            }
            else if (NextState == GameState.MixedRunnerSelection)
            {
                currentScreen.Shutdown();
                currentScreen = new MixedRunnerSelectionScreen(this);
                gameState = GameState.MixedRunnerSelection;
            }
            else if (NextState == GameState.FastestTimes)
            {
                currentScreen.Shutdown();
                currentScreen = new FastestTimesScreen(this);
                gameState = GameState.FastestTimes;
            }
            else if (NextState == GameState.Racing)
            {
                // Race music starts before the old screen shuts down and the race screen is built.
                Sound.PlayRaceMusic();
                currentScreen.Shutdown();
                // raceLength and randomButtons are read now; later changes reach only the next
                // race.
                currentScreen = new RaceScreen(this, raceLength, randomButtons);
                gameState = GameState.Racing;
            }
            else if (NextState == GameState.NetworkRacing)
            {
                Sound.PlayRaceMusic();
                currentScreen.Shutdown();
                // The network race takes the same two race options as the local race.
                currentScreen = new NetworkRaceScreen(this, raceLength, randomButtons);
                gameState = GameState.NetworkRacing;
            }
            else if (NextState == GameState.RaceResults)
            {
                // Results go back to menu music, which stays on through the following menus until
                // another race starts.
                Sound.PlayMenuMusic();
                currentScreen.Shutdown();
                currentScreen = new RaceResultsScreen(this);
                gameState = GameState.RaceResults;
            }
            else if (NextState == GameState.CampaignSelection)
            {
                // Set before the old screen shuts down, so the campaign screens and later race
                // screens read true.
                campaign = true;
                currentScreen.Shutdown();
                currentScreen = new CampaignSelectionScreen(this);
                gameState = GameState.CampaignSelection;
            }
            else if (NextState == GameState.CampaignRunnerSelection)
            {
                currentScreen.Shutdown();
                currentScreen = new CampaignRunnerSelectionScreen(this);
                gameState = GameState.CampaignRunnerSelection;
            }
            else if (NextState == GameState.Credits)
            {
                currentScreen.Shutdown();
                currentScreen = new CreditsScreen(this);
                gameState = GameState.Credits;
            }
            else if (NextState == GameState.MultiplayerSelection)
            {
                campaign = false;
                currentScreen.Shutdown();
                currentScreen = new MultiplayerSelectionScreen(this);
                gameState = GameState.MultiplayerSelection;
            }
            else if (NextState == GameState.NetworkRaceSelection)
            {
                currentScreen.Shutdown();
                // Unlike the other network entries, this branch leaves campaign untouched.
                currentScreen = new NetworkRaceSelection(this);
                gameState = GameState.NetworkRaceSelection;
            }
            else if (NextState == GameState.NetworkRunnerSelection)
            {
                campaign = false;
                currentScreen.Shutdown();
                // Clears campaign so a network race is not treated as a campaign race.
                currentScreen = new NetworkRunnerSelectionScreen(this);
                gameState = GameState.NetworkRunnerSelection;
            }

        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load all of
        /// your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new content manager to load content
            base.LoadContent();
            // Everything loaded below goes through this manager, and UnloadContent disposes it.
            contentManager = new ContentManager(Services);

            // Load the fonts
            mainFont = ContentManager.Load<SpriteFont>( Settings.MediaPath + @"Fonts\Lindsey" );
            // The score font is a second face loaded from the same fonts folder.
            scoreFont = ContentManager.Load<SpriteFont>(Settings.MediaPath + @"Fonts\Lindsey18");
            // Controller button textures are stored in static fields so every screen can draw
            // button prompts without loading its own copy.
            AButtonTexture = ContentManager.Load<Texture2D>(Settings.MediaPath + @"textures\Controller\A");
            BButtonTexture = ContentManager.Load<Texture2D>(Settings.MediaPath + @"textures\Controller\B");
            XButtonTexture = ContentManager.Load<Texture2D>(Settings.MediaPath + @"textures\Controller\X");
            YButtonTexture = ContentManager.Load<Texture2D>(Settings.MediaPath + @"textures\Controller\Y");
            startTexture = ContentManager.Load<Texture2D>(Settings.MediaPath + @"textures\Controller\Start");
            backTexture = ContentManager.Load<Texture2D>(Settings.MediaPath + @"textures\Controller\Back");
            rightButtonTexture = ContentManager.Load<Texture2D>(Settings.MediaPath + @"textures\Controller\Right");
            leftButtonTexture = ContentManager.Load<Texture2D>(Settings.MediaPath + @"textures\Controller\Left");

            // load campaign
            Campaign.LoadCampaign();

            // Unlockables are loaded after the campaign, and both come after the shared fonts and
            // textures.
            Unlockables.LoadUnlockables();

            // Alert our current screen
            if (currentScreen != null)
            {
                // On the first call this is null, because LoadContent runs inside base.Initialize
                // before BeginRun creates a screen.
                currentScreen.OnCreateDevice();
            }

            // Create rendering support objects if we are scaling
            if (enableDrawScaling)
            {
                // The back buffer's multisample count is copied so the offscreen frame is sampled
                // the same way.
                PresentationParameters pp = graphics.GraphicsDevice.PresentationParameters;

                // The offscreen frame is always 1280x720 and uses the back buffer's multisampling,
                // with a depth buffer of its own in the graphics manager's preferred format.
                drawBuffer = new RenderTarget2D(
                    graphics.GraphicsDevice,
                    FixedDrawingWidth,
                    FixedDrawingHeight,
                    false,
                    SurfaceFormat.Color,
                    graphics.PreferredDepthStencilFormat,
                    pp.MultiSampleCount,
                    RenderTargetUsage.DiscardContents);

                // Used only by EndDrawScaling to copy drawBuffer onto the back buffer.
                spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Each object is disposed and then set to null, so the null guards elsewhere skip it
            // and a second unload does no harm.
            base.UnloadContent();

            if (drawBuffer != null)
            {
                // With drawBuffer null, BeginDrawScaling and EndDrawScaling do nothing.
                drawBuffer.Dispose();
                drawBuffer = null;
            }

            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }

            if (contentManager != null)
            {
                // Disposing the manager unloads the fonts and textures it loaded; the static
                // fields that point to them are not cleared.
                contentManager.Dispose();
                contentManager = null;
            }
        }

        // Set initial render target and depth buffer support for scaling
        private void BeginDrawScaling()
        {
            // Both checks are needed: the flag may be on while drawBuffer is missing, before
            // LoadContent or after UnloadContent.
            if (enableDrawScaling && drawBuffer != null)
            {
                graphics.GraphicsDevice.SetRenderTarget(drawBuffer);
            }
        }

        // Rescale our main render target to back buffer
        private void EndDrawScaling()
        {
            // Mirrors the check in BeginDrawScaling, so the render target is reset only when it
            // was set.
            if (!enableDrawScaling || drawBuffer == null)
            {
                return;
            }

            // Set our render target to the screen
            graphics.GraphicsDevice.SetRenderTarget(null);

            // The presentation parameters give the real back buffer size that the 1280x720 frame
            // is fitted into.
            PresentationParameters pp = graphics.GraphicsDevice.PresentationParameters;

            // Fit the game frame into the back buffer, keeping its aspect ratio, and center it.

            float windowAspectRatio = (float)pp.BackBufferWidth / pp.BackBufferHeight;
            // This equals the fixed drawing size, 1280/720.
            float gameAspectRatio = 16.0f / 9.0f;

            Rectangle destRect;

            // For a 1024x768 back buffer, 1.333 <= 1.778, so height = (int)(1024/1.7778 + 0.5) =
            // 576 and y = (768 - 576) / 2 = 96, giving (0, 96, 1024, 576). An exact 16:9 buffer
            // also takes this branch and fills the screen.
            if (windowAspectRatio <= gameAspectRatio)
            {
                // Back buffer is narrower than game frame. Win on width. In this case,
                // just take the full back buffer width and center vertically.
                int height = (int)(pp.BackBufferWidth / gameAspectRatio + 0.5f);
                // Odd leftover rows round down, leaving the bottom bar one pixel taller than the
                // top.
                int y = (pp.BackBufferHeight - height) / 2;

                destRect = new Rectangle(0, y, pp.BackBufferWidth, height);
            }
            else
            {
                // Back buffer is wider than game frame. Win on height.
                int width = (int)(pp.BackBufferHeight * gameAspectRatio + 0.5f);
                // For 2560x1080: width = (int)(1080 * 1.7778 + 0.5) = 1920 and x = (2560 - 1920) /
                // 2 = 320, giving (320, 0, 1920, 1080). The +0.5 keeps float error from truncating
                // 1920 down to 1919.
                int x = (pp.BackBufferWidth - width) / 2;

                // The strips outside destRect stay black, because the clear that follows fills the
                // whole back buffer before the frame is drawn.
                destRect = new Rectangle(x, 0, width, pp.BackBufferHeight);
            }

            // Clear, preserving the stencil buffer (to catch bugs)
            graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1.0f, 0);

            // Draw scaled image
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            // The render target is read only after SetRenderTarget(null) above; reading it while
            // it is still bound is not allowed.
            spriteBatch.Draw(drawBuffer, destRect, Color.White);
            // In Deferred mode nothing reaches the device until End. The opaque blend overwrites
            // the black clear inside destRect.
            spriteBatch.End();
        }
    }
}
