/*
 * Shows a fixed credits page over the menu background and leaves for the main menu when any pad
 * presses Start, A, Back or B. Render draws the background and the text lines every frame. Update
 * polls the four pads and falls through to the base Screen update only when none of those buttons
 * was pressed.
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
    public class CreditsScreen : Screen
    {
        Texture2D background;
        IGraphicsDeviceService graphicsService;
        GraphicsDevice device;

        public CreditsScreen(Game game)
            : base(game)
        {
            // The graphics device is looked up once through the game's service container and kept,
            // because Render changes its depth-stencil state every frame.
            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
            device = graphicsService.GraphicsDevice;


            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
        }

        public override void Render()
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, new Vector2(0, 0), null, Color.White);

            SpriteBatch.DrawString(RunnerGame.mainFont, "LOL RUNNER Credits", new Vector2(500, 75), Color.White);

            // Credit lines start at (250, 250) and step down 50 pixels each, so the fourth line
            // lands at y 400.
            Vector2 pos = new Vector2(250, 250);
            SpriteBatch.DrawString(RunnerGame.mainFont, "Made by Alex Doe", pos, Color.White);
            pos.Y += 50;
            SpriteBatch.DrawString(RunnerGame.mainFont, "with music by Sam Roe.", pos, Color.White);
            pos.Y += 50;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Special thanks to Jordan Poe.", pos, Color.White);
            pos.Y += 50;
            SpriteBatch.DrawString(RunnerGame.mainFont, "Visit games.example for more games.", pos, Color.White);

            SpriteBatch.End();

            // Set after the batch has ended, so whatever base.Render draws next runs with depth
            // testing and depth writes turned off.
            device.DepthStencilState = DepthStencilState.None;
            base.Render();
        }

        public override GameState Update(System.TimeSpan time, System.TimeSpan elapsedTime)
        {
            // Pads are checked in index order, and the first matching press ends the scan. Start/A
            // and Back/B both lead to the same state.
            for (int i = 0; i < 4; i++)
            {
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed || XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    return GameState.MainMenu;
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed || XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    return GameState.MainMenu;
                }
            }
            return base.Update(time, elapsedTime);
        }

    }
}
