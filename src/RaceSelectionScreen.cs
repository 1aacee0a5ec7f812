/*
 * Lets players pick a race length, one of five race types and a track, highlighting the current
 * choices in red and enforcing trial-mode limits. Update turns pad buttons and left-stick moves
 * into direction codes for updateSelection. updateSelection moves focus between three columns or
 * steps the focused list, and writes length and track back into RunnerGame's shared fields. On
 * Start or A, the screen calls RunnerGame.ClearRunnerInfo, seeds the runner list that matches the
 * race type, and returns that type's runner-selection state. In trial mode the length is pinned to
 * the first entry and only Normal and Relay can be chosen, and X calls BuyGame.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;

#endregion

namespace Spacewar
{
    public class RaceSelectionScreen : Screen
    {
        Texture2D background;
        Texture2D selector;
        Texture2D arrow;
        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;

        int currentLengthSelection;
        int currentTrackSelection;
        int currentColumn;

        string[] raceTypes = { "Normal", "Relay", "Three-Legged", "Alternate", "Mixed" };
        int currentRaceType;
        public RaceSelectionScreen(Game game)
            : base(game)
        {
            // Must run before Unlockables.tracks is indexed a few lines below.
            Unlockables.LoadUnlockables();

            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;


            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\raceSelectionSelector");
            arrow = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\arrow");
            currentTrackSelection = 0;


            // The first track's picture is loaded here so Render has a texture before any track
            // change.
            RunnerGame.trackTexture = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\tracks\\" + Unlockables.tracks[currentTrackSelection]);

            // Shared length and random-button flag are reset with the private indices, because as
            // static fields they would otherwise keep an earlier screen's values.
            RunnerGame.raceLength = RunnerGame.raceLengths[0];
            currentLengthSelection = 0;
            currentColumn = 0;
            currentRaceType = 0;
            RunnerGame.randomButtons = false;

            // If in trial mode, start on the race type column
            if (Guide.IsTrialMode)
            {
                // Focus starts on race type in trial mode, since the length column cannot be
                // changed there.
                currentColumn = 1;
            }
        }

        public override void Render()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, new Vector2(0, 0), null, Color.White);

            string drawText = "Regular ";
            if (RunnerGame.randomButtons)
                drawText = "Random ";
            // The header joins button mode, race type name and length; with randomButtons off,
            // Normal chosen and a length of 5 it reads "Regular Normal 5".
            SpriteBatch.DrawString(RunnerGame.mainFont, drawText + raceTypes[currentRaceType] + " " + RunnerGame.raceLength.ToString(), new Vector2(450, 75), Color.White);

            // Track selection word and selector
            SpriteBatch.Draw(arrow, new Vector2(730, 115), Color.White);
            SpriteBatch.DrawString(RunnerGame.mainFont, Unlockables.tracks[currentTrackSelection] + " track", new Vector2(800, 115), Color.Red);

            // Draw track image
            SpriteBatch.Draw(RunnerGame.trackTexture, new Rectangle(580, 190, 640, 360), Color.White);

            Vector2 pos = new Vector2(100, 75);
            foreach (int length in RunnerGame.raceLengths)
            {
                // Highlighting compares values, not indices, so every entry equal to raceLength is
                // drawn red.
                if (length == RunnerGame.raceLength)
                {
                    SpriteBatch.DrawString(RunnerGame.mainFont, length.ToString(), pos, Color.Red);
                }
                else
                {
                    SpriteBatch.DrawString(RunnerGame.mainFont, length.ToString(), pos, Color.White);
                }
                pos.Y += 50;
            }

            pos.X = 250;
            pos.Y = 350;
            SpriteBatch.Draw(RunnerGame.rightButtonTexture, new Rectangle((int)pos.X, (int)pos.Y, 109, 46), Color.White);
            pos.X += 120;

            if (RunnerGame.randomButtons)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Random buttons", pos, Color.Red);
            }
            else
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Regular buttons", pos, Color.Red);
            }

            pos.X = 250;
            pos.Y = 75;
            // counter tracks the foreach position, so only the entry at currentRaceType is drawn
            // red.
            int counter = 0;
            foreach (string raceType in raceTypes)
            {
                if (counter == currentRaceType)
                {
                    SpriteBatch.DrawString(RunnerGame.mainFont, raceType, pos, Color.Red);
                }
                else
                {
                    SpriteBatch.DrawString(RunnerGame.mainFont, raceType, pos, Color.White);
                }
                pos.Y += 50;
                counter++;
            }

            // For lengths the selector is drawn at half its texture size at (90, index*50+78):
            // index 1 gives y 128 for the entry at 125. For race types it is scaled by 1/1.5,
            // widened by 50 pixels and placed at x 200+42 = 242. The track column draws it at full
            // size at (775, 100).
            if (currentColumn == 0)
            {
                SpriteBatch.Draw(selector, new Rectangle(90, currentLengthSelection * 50 + 78, selector.Width / 2, selector.Height / 2), Color.White);
            }
            else if (currentColumn == 1)
            {
                SpriteBatch.Draw(selector, new Rectangle(selectionColumnPositions[currentColumn] + 42, currentRaceType * 50 + 70, (int)(selector.Width / 1.5) + 50, (int)(selector.Height / 1.5)), Color.White);
            }
            else
            {
                SpriteBatch.Draw(selector, new Vector2(selectionColumnPositions[currentColumn], 100), Color.White);
            }

            // After the five race types pos.Y is 75 + 5*50 = 325, so the status line lands at y
            // 575 and the instruction line at 625. Changing the number of race types moves both
            // lines.
            pos.Y += 250;
            pos.X = 250;

            if (Guide.IsTrialMode)
            {
                // Trial mode replaces the title with a prompt for the X button, which Update
                // routes to BuyGame.
                SpriteBatch.DrawString(RunnerGame.mainFont, "Press X to buy the full game and unlock all of the race options.", pos, Color.White);
            }
            else
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Select Race Options", pos, Color.White);
            }

            pos.Y += 50;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Change options with the left joystick then press A to continue.", pos, Color.White);

            SpriteBatch.End();

            device.DepthStencilState = DepthStencilState.None;
            base.Render();
        }


        int[] selectionPositions = { 50, 110, 170, 230, 290, 350, 410, 470, 530, 590, 650 };
        int[] selectionColumnPositions = { 40, 200, 775 };
        /// <summary>
        /// buttonPressed is the direction code from Update: 0 down, 1 up, 2 left, 3 right. Down and
        /// up step the focused column's index with wrap-around. Left and right move focus to the
        /// neighbouring column.
        /// </summary>
        private void updateSelection(int buttonPressed)
        {
            if (currentColumn == 0)
            {
                if (buttonPressed == 0)
                {
                    // The index wraps at both ends. With three lengths, index 2 plus one gives 3,
                    // which resets to 0; index 0 minus one becomes 2.
                    currentLengthSelection++;
                    if (currentLengthSelection >= RunnerGame.raceLengths.Length)
                    {
                        currentLengthSelection = 0;
                    }
                }
                else if (buttonPressed == 1)
                {
                    currentLengthSelection--;
                    if (currentLengthSelection < 0)
                    {
                        currentLengthSelection = RunnerGame.raceLengths.Length - 1;
                    }
                }
                else if (buttonPressed == 2)
                {
                }
                else if (buttonPressed == 3)
                {
                    currentColumn = 1;
                }

                // If in trial mode, player can only use the first race length until they buy the game
                if (Guide.IsTrialMode)
                {
                    // The clamp runs after the step, so in trial mode up or down still change the
                    // index, but the stored length is always the first entry.
                    currentLengthSelection = 0;
                }

                // raceLength is stored on every call in this column, column moves included, so the
                // shared value follows the index.
                RunnerGame.raceLength = RunnerGame.raceLengths[currentLengthSelection];

            }
            else if (currentColumn == 1)
            {
                if (buttonPressed == 0)
                {
                    currentRaceType++;
                    if (currentRaceType >= raceTypes.Length)
                    {
                        currentRaceType = 0;
                    }
                }
                else if (buttonPressed == 1)
                {
                    currentRaceType--;
                    if (currentRaceType < 0)
                    {
                        currentRaceType = raceTypes.Length - 1;
                    }
                }
                else if (buttonPressed == 2)
                {
                    currentColumn = 0;
                }
                else if (buttonPressed == 3)
                {
                    currentColumn = 2;
                }

                // If in trial mode, player can only race normal or relay until they buy the game
                if (Guide.IsTrialMode && currentRaceType > 1)
                {
                    // In trial mode, Up from Normal wraps to 4 (Mixed) and is then reset to 0, and
                    // Down from Relay gives 2, also reset to 0. Only indices 0 and 1 survive.
                    currentRaceType = 0;
                }

                // Only the length is written back here, and it is unchanged by this column. The
                // race type stays private until Start is pressed.
                RunnerGame.raceLength = RunnerGame.raceLengths[currentLengthSelection];
            }
            else
            {
                if (buttonPressed == 0)
                {
                    currentTrackSelection++;
                    // The track index wraps over Unlockables.tracks the same way lengths do. No
                    // trial limit applies to tracks.
                    if (currentTrackSelection >= Unlockables.tracks.Count)
                    {
                        currentTrackSelection = 0;
                    }
                }
                else if (buttonPressed == 1)
                {
                    currentTrackSelection--;
                    if (currentTrackSelection < 0)
                    {
                        currentTrackSelection = Unlockables.tracks.Count - 1;
                    }
                }
                else if (buttonPressed == 2)
                {
                    // Right on the track column has no branch of its own, since this is the last
                    // column.
                    currentColumn = 1;
                }
                else
                {
                }

                // The track picture is reloaded after every input in this column, including a left
                // move that leaves the track unchanged.
                RunnerGame.trackTexture = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\tracks\\" + Unlockables.tracks[currentTrackSelection]);
            }
        }

        /// <summary>
        /// Receives the index of the pad that pressed X. If a signed-in gamer at that pad is on
        /// Live, the marketplace opens for that pad and the method returns at once. If no such
        /// gamer is found, or the gamer is not on Live, sign-in opens with one pane for online
        /// profiles only. Nothing is opened while the guide is already visible.
        /// </summary>
        public void BuyGame(int PlayerIndexPressedStart)
        {
            // make sure the guide is not already showing
            if (!Guide.IsVisible)
            {
                // list signed in gamers
                foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
                {
                    // if the gamer is at the controller that pressed start
                    if ((int)signedInGamer.PlayerIndex == PlayerIndexPressedStart)
                    {
                        // if the gamer is signed in to Live
                        if (signedInGamer.IsSignedInToLive)
                        {
                            // show the marketplace
                            Guide.ShowMarketplace((PlayerIndex)PlayerIndexPressedStart);
                            return;
                        }
                    }
                }
                // Reached when no gamer at the pressing pad is signed in to Live.
                Guide.ShowSignIn(1, true);
            }
        }
        // Are we waiting for a left thumbstick to be released before registering another position
        bool[] thumbstickXPressed = new bool[4];
        bool[] thumbstickYPressed = new bool[4];
        /// <summary>
        /// All four pads are handled in one frame, and each can drive the same shared selection.
        /// </summary>
        public override GameState Update(System.TimeSpan time, System.TimeSpan elapsedTime)
        {
            for (int i = 0; i < 4; i++)
            {
                bool rightThumbstickPressed = false;
                bool leftThumbstickPressed = false;
                // The left stick acts as a one-shot press. A deflection past 0.1 fires once and
                // latches the flag for that pad, and nothing more is taken until the stick returns
                // to within 0.1 of center. Holding the stick at 0.8 for many frames therefore
                // moves one step.
                if (!thumbstickXPressed[i])
                {
                    if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX < -.1)
                    {
                        // Register the thumbstick update and wait until
                        // it is released before acknowledging another thumbstick press
                        leftThumbstickPressed = true;
                        thumbstickXPressed[i] = true;
                    }
                    else if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX > .1)
                    {
                        // Register the thumbstick update and wait until
                        // it is released before acknowledging another thumbstick press
                        rightThumbstickPressed = true;
                        thumbstickXPressed[i] = true;
                    }
                }
                else if (Math.Abs(XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftX) <= .1)
                {
                    // wait until the thumbstick is released
                    // before registering another thumbstick press
                    thumbstickXPressed[i] = false;
                }

                bool upThumbstickPressed = false;
                bool downThumbstickPressed = false;
                // The Y axis has its own latch, so a diagonal push can fire a vertical and a
                // horizontal move in the same frame.
                if (!thumbstickYPressed[i])
                {
                    if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY < -.1)
                    {
                        // Register the thumbstick update and wait until
                        // it is released before acknowledging another thumbstick press
                        downThumbstickPressed = true;
                        thumbstickYPressed[i] = true;
                    }
                    else if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY > .1)
                    {
                        // Register the thumbstick update and wait until
                        // it is released before acknowledging another thumbstick press
                        upThumbstickPressed = true;
                        thumbstickYPressed[i] = true;
                    }
                }
                else if (Math.Abs(XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY) <= .1)
                {
                    // wait until the thumbstick is released
                    // before registering another thumbstick press
                    thumbstickYPressed[i] = false;
                }
                // Stick-down maps to code 0, which raises the index, matching the top-to-bottom
                // drawing order. The four checks are independent, so a d-pad press and a stick
                // move in one frame each apply.
                if (XInputHelper.GamePads[(PlayerIndex)i].DownPressed || downThumbstickPressed)
                {
                    updateSelection(0);
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].UpPressed || upThumbstickPressed)
                {
                    updateSelection(1);
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].LeftPressed || leftThumbstickPressed)
                {
                    updateSelection(2);
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].RightPressed || rightThumbstickPressed)
                {
                    updateSelection(3);
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed || XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    // Each race type calls RunnerGame.ClearRunnerInfo first, then fills only its
                    // own list before returning the matching state. The return ends the loop, so
                    // later pads are not read this frame.
                    if (currentRaceType == 0)
                    {

                        RunnerGame.ClearRunnerInfo();
                        // Adds four HumanRunnerInfo entries, one per PlayerIndex, with isPlayer
                        // true only for j equal to i, the pad that pressed Start.
                        for (int j = 0; j < 4; j++)
                        {
                            bool isPlayer = false;
                            if (i == j)
                                isPlayer = true;
                            RunnerGame.humanRunners.Add(new HumanRunnerInfo(0, 0, (PlayerIndex)j, isPlayer));
                        }
                        return GameState.RunnerSelection;
                    }
                    else if (currentRaceType == 1)
                    {
                        RunnerGame.ClearRunnerInfo();

                        // Relay, three-legged and alternate races each seed four entries, every
                        // one holding its own empty PlayerIndex list.
                        for (int j = 0; j < 4; j++)
                        {
                            RunnerGame.relayRunners.Add(new RelayRunnerInfo(0, 0, new List<PlayerIndex>()));
                        }

                        return GameState.RelayRunnerSelection;
                    }
                    else if (currentRaceType == 2)
                    {
                        RunnerGame.ClearRunnerInfo();

                        for (int j = 0; j < 4; j++)
                        {
                            RunnerGame.multiRunners.Add(new MultiRunnerInfo(0, 0, new List<PlayerIndex>()));
                        }

                        return GameState.MultiRunnerSelection;
                    }
                    else if (currentRaceType == 3)
                    {
                        RunnerGame.ClearRunnerInfo();

                        for (int j = 0; j < 4; j++)
                        {
                            RunnerGame.alternateRunners.Add(new AlternateRunnerInfo(0, 0, new List<PlayerIndex>()));
                        }

                        return GameState.AlternateRunnerSelection;

                    }
                    else if (currentRaceType == 4)
                    {
                        // Mixed races add no entries at this point.
                        RunnerGame.ClearRunnerInfo();

                        return GameState.MixedRunnerSelection;

                    }
                }

                if (XInputHelper.GamePads[(PlayerIndex)i].RightShoulderPressed)
                {
                    // Each pad toggles the flag on its own, so two pads pressing in the same frame
                    // cancel out.
                    RunnerGame.randomButtons = !RunnerGame.randomButtons;
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed || XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    return GameState.MainMenu;
                }

                // If in trial mode, X offers to buy the full game
                if (Guide.IsTrialMode)
                {
                    // X is read only in trial mode, and it is passed the index of the pad that
                    // pressed it.
                    if (XInputHelper.GamePads[(PlayerIndex)i].XPressed)
                    {
                        BuyGame(i);
                    }
                }
            }
            // Reached only when no pad caused a state change this frame.
            return base.Update(time, elapsedTime);
        }

    }
}
