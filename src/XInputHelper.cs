using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Spacewar
{
    /// <summary>
    /// Reads the four pads once a frame. A ...Pressed flag is true only on the frame its button
    /// goes down, so one press is one race step however long it is held. Pads One and Two also
    /// read the keyboard state the game passes in, so two people can play without controllers
    /// (the key table is in the README).
    /// </summary>
    public static class XInputHelper
    {
        public static readonly Dictionary<PlayerIndex, XInputPad> GamePads = new Dictionary<PlayerIndex, XInputPad>
        {
            { PlayerIndex.One, new XInputPad(PlayerIndex.One, new Keys[] { Keys.J, Keys.K, Keys.U, Keys.I, Keys.Enter, Keys.Escape, Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.O, Keys.P }) },
            { PlayerIndex.Two, new XInputPad(PlayerIndex.Two, new Keys[] { Keys.F, Keys.G, Keys.R, Keys.T, Keys.Space, Keys.Tab, Keys.W, Keys.S, Keys.A, Keys.D, Keys.Q, Keys.E }) },
            { PlayerIndex.Three, new XInputPad(PlayerIndex.Three, null) },
            { PlayerIndex.Four, new XInputPad(PlayerIndex.Four, null) },
        };

        public static void Update(Game game, KeyboardState keyState)
        {
            foreach (XInputPad pad in GamePads.Values)
            {
                pad.Update(keyState);
            }
        }
    }

    /// <summary>
    /// One pad's buttons as press edges, and its left thumbstick.
    /// </summary>
    public class XInputPad
    {
        /// <summary>
        /// The buttons read, in the order of each pad's key list.
        /// </summary>
        static readonly Buttons[] buttons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.LeftShoulder, Buttons.RightShoulder };

        PlayerIndex playerIndex;
        Keys[] keys;
        Buttons down;
        Buttons pressed;

        public float ThumbStickLeftX;
        public float ThumbStickLeftY;

        public XInputPad(PlayerIndex playerIndex, Keys[] keys)
        {
            this.playerIndex = playerIndex;
            this.keys = keys;
        }

        public void Update(KeyboardState keyState)
        {
            GamePadState padState = GamePad.GetState(playerIndex);
            Buttons now = 0;
            for (int i = 0; i < buttons.Length; i++)
            {
                if (padState.IsButtonDown(buttons[i]) || (keys != null && keyState.IsKeyDown(keys[i])))
                {
                    now |= buttons[i];
                }
            }
            pressed = now & ~down;
            down = now;
            ThumbStickLeftX = padState.ThumbSticks.Left.X;
            ThumbStickLeftY = padState.ThumbSticks.Left.Y;
        }

        public bool APressed { get { return (pressed & Buttons.A) != 0; } }
        public bool BPressed { get { return (pressed & Buttons.B) != 0; } }
        public bool XPressed { get { return (pressed & Buttons.X) != 0; } }
        public bool YPressed { get { return (pressed & Buttons.Y) != 0; } }
        public bool StartPressed { get { return (pressed & Buttons.Start) != 0; } }
        public bool BackPressed { get { return (pressed & Buttons.Back) != 0; } }
        public bool UpPressed { get { return (pressed & Buttons.DPadUp) != 0; } }
        public bool DownPressed { get { return (pressed & Buttons.DPadDown) != 0; } }
        public bool LeftPressed { get { return (pressed & Buttons.DPadLeft) != 0; } }
        public bool RightPressed { get { return (pressed & Buttons.DPadRight) != 0; } }
        public bool LeftShoulderPressed { get { return (pressed & Buttons.LeftShoulder) != 0; } }
        public bool RightShoulderPressed { get { return (pressed & Buttons.RightShoulder) != 0; } }
    }
}
