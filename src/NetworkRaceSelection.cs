/*
 * Lets players pick a race length, a race type (Normal or Relay) and a track before a networked
 * race, writing length, track picture and button mode into RunnerGame's shared static fields as
 * they change. Update turns each pad's d-pad and left-stick input into one of four direction
 * codes. updateSelection applies that code to whichever of three columns has focus: lengths, race
 * types or tracks. Render reads the same fields to draw the lists, the track picture and a
 * selector over the focused column. Start or A moves on to runner selection, and Back or B returns
 * to multiplayer selection.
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
#endregion

namespace Spacewar
{
    public class NetworkRaceSelection : Screen
    {
        Texture2D background;
        Texture2D selector;
        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;

        /// <summary>
        /// Indices into RunnerGame.raceLengths and Unlockables.tracks. currentColumn is the focused
        /// column: 0 for lengths, 1 for race type, 2 for track.
        /// </summary>
        int currentLengthSelection;
        int currentTrackSelection;
        int currentColumn;

        /// <summary>
        /// currentRaceType indexes this two-entry array and wraps within it.
        /// </summary>
        string[] raceTypes = { "Normal", "Relay" };
        int currentRaceType;
        public NetworkRaceSelection(Game game)
            : base(game)
        {
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;


            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\raceSelectionSelector");
            currentTrackSelection = 0;


            // Track pictures are loaded by track name from textures\tracks. The first track's
            // picture is loaded here so Render has a texture before any track change.
            RunnerGame.trackTexture = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\tracks\\" + Unlockables.tracks[currentTrackSelection]);

            // The shared length and random-button flag are reset along with the private indices,
            // because as static fields they would otherwise keep whatever an earlier screen left
            // in them.
            RunnerGame.raceLength = RunnerGame.raceLengths[0];
            currentLengthSelection = 0;
            currentColumn = 0;
            currentRaceType = 0;
            RunnerGame.randomButtons = false;
        }

        public override void Render()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, new Vector2(0, 0), null, Color.White);

            // The header joins button mode, race type name and length; with randomButtons set,
            // Relay chosen and a length of 5 it reads "Random Relay 5".
            string drawText = "Regular ";
            if (RunnerGame.randomButtons)
                drawText = "Random ";
            SpriteBatch.DrawString(RunnerGame.mainFont, drawText + raceTypes[currentRaceType] + " " + RunnerGame.raceLength.ToString(), new Vector2(450, 75), Color.White);

            // Track selection word
            SpriteBatch.DrawString(RunnerGame.mainFont, Unlockables.tracks[currentTrackSelection] + " track", new Vector2(800, 125), Color.White);

            // Draw track image
            SpriteBatch.Draw(RunnerGame.trackTexture, new Rectangle(580, 190, 640, 360), Color.White);

            // Race lengths are listed from (100, 75) downward in 50-pixel steps, and the selector
            // offsets below rely on this spacing.
            Vector2 pos = new Vector2(100, 75);
            foreach (int length in RunnerGame.raceLengths)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, length.ToString(), pos, Color.White);
                pos.Y += 50;
            }

            pos.X = 250;
            pos.Y = 350;
            // The button picture is drawn at a fixed 109 by 46 size, with the button-mode label
            // 120 pixels to its right.
            SpriteBatch.Draw(RunnerGame.rightButtonTexture, new Rectangle((int)pos.X, (int)pos.Y, 109, 46), Color.White);
            pos.X += 120;

            if (RunnerGame.randomButtons)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Random buttons", pos, Color.White);
            }
            else
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Regular buttons", pos, Color.White);
            }

            pos.X = 250;
            pos.Y = 75;
            // Race type names use the same 75 start and 50-pixel step as the length list, in a
            // second column at x 250.
            foreach (string raceType in raceTypes)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, raceType, pos, Color.White);
                pos.Y += 50;
            }

            // For lengths the selector sits at x 10, 10 pixels above its entry: index 2 gives y
            // 165 for the entry drawn at 175. Race types use the same y rule at x 200. The track
            // column uses a fixed spot at (775, 100).
            if (currentColumn == 0)
            {
                SpriteBatch.Draw(selector, new Vector2(10, currentLengthSelection * 50 + 65), Color.White);
            }
            else if (currentColumn == 1)
            {
                SpriteBatch.Draw(selector, new Vector2(selectionColumnPositions[currentColumn], currentRaceType * 50 + 65), Color.White);
            }
            else
            {
                SpriteBatch.Draw(selector, new Vector2(selectionColumnPositions[currentColumn], 100), Color.White);
            }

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
                    // which is not below the count, so it resets to 0; index 0 minus one becomes
                    // 2.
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

                // The race type stays private to this screen. Only the length is written back
                // here, and it is unchanged by this column.
                RunnerGame.raceLength = RunnerGame.raceLengths[currentLengthSelection];
            }
            else
            {
                if (buttonPressed == 0)
                {
                    currentTrackSelection++;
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
                // latches thumbstickXPressed for that pad, and no further move is taken until the
                // stick returns to within 0.1 of center. Holding the stick at 0.8 for many frames
                // therefore moves the selection one step.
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

                // The Y axis has its own latch, so a diagonal push can fire a vertical and a
                // horizontal move in the same frame.
                bool upThumbstickPressed = false;
                bool downThumbstickPressed = false;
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
                // move in the same frame each apply.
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

                // Either race type leads to NetworkRunnerSelection. The return ends the loop, so
                // pads later in the order are not read this frame.
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed || XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    if (currentRaceType == 0)
                    {
                        return GameState.NetworkRunnerSelection;
                    }
                    else if (currentRaceType == 1)
                    {

                        return GameState.NetworkRunnerSelection;
                    }
                }

                // Each pad toggles the flag on its own, so two pads pressing in the same frame
                // cancel out.
                if (XInputHelper.GamePads[(PlayerIndex)i].RightShoulderPressed)
                {
                    RunnerGame.randomButtons = !RunnerGame.randomButtons;
                }
                // Back or B returns to multiplayer selection rather than the main menu.
                if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed || XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    return GameState.MultiplayerSelection;
                }

            }
            return base.Update(time, elapsedTime);
        }

    }
}
