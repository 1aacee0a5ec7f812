/*
 * Shows the campaign's unlocked levels as a selectable list and turns input from four controllers
 * into a level choice or a return to the main menu. The number of levels listed is the saved
 * unlocked count plus one, capped by Campaign.levelUnlocked, so Campaign.LoadCampaign must have
 * run before this screen is built. Update recomputes that number each frame, moves the selection
 * with the D-pad or left stick, and on confirm stores the chosen 1-based level in
 * RunnerGame.currentLevel. Render draws the list in two columns with a selector over the current
 * entry. In trial mode the selection is held to the first five levels, and X opens the purchase
 * flow.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Spacewar
{
    public class CampaignSelectionScreen : Screen
    {
        #region Fields
        Texture2D background;

        Texture2D selector;

        IGraphicsDeviceService graphicsService;

        GraphicsDevice device;

        int currentSelectionIndex;

        /// <summary>
        /// Count of levels listed: the saved count plus one, so the next unbeaten level appears. It
        /// is capped both in the constructor and in Update.
        /// </summary>
        int totalLevels = RunnerGame.levelsUnlockedData.LevelsUnlocked + 1;

        /// <summary>
        /// One latch per controller, so a held stick moves the selection once per push rather than
        /// every frame.
        /// </summary>
        bool[] thumbstickYPressed = new bool[4];
        #endregion

        public CampaignSelectionScreen(Game game)
            : base(game)
        {
            Unlockables.LoadUnlockables();

            graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));

            device = graphicsService.GraphicsDevice;

            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");

            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\raceSelectionSelector");

            // Caps the list at levelUnlocked.Count - 1, which with 18 opponents is 18 levels.
            if (totalLevels >= Campaign.levelUnlocked.Count)
            {
                totalLevels = Campaign.levelUnlocked.Count - 1;
            }

            // Starts on the last listed level. A saved count of 3 gives totalLevels 4 and index 3,
            // shown as Level 4.
            currentSelectionIndex = totalLevels - 1;

            // Trial mode keeps the starting index at 4 (Level 5) or below.
            if (Guide.IsTrialMode)
            {
                if (currentSelectionIndex >= 5)
                {
                    currentSelectionIndex = 4;
                }
            }
        }

        public override void Render()
        {
            SpriteBatch.Begin();

            SpriteBatch.Draw(background, new Vector2(0, 0), Color.White);

            SpriteBatch.DrawString(RunnerGame.mainFont, "LOL RUNNER Campaign", new Vector2(500, 100), Color.White);

            Vector2 position = new Vector2(250, 150);

            //draw each level on screen in a list
            for (int i = 1; i < totalLevels + 1; i++)
            {
                // Levels 10 and up go in a second column that starts back at the top row.
                if (i == 10)
                {
                    position.X = 360;
                    position.Y = 150;
                }
                //highlight the selected item
                if (currentSelectionIndex == i - 1)
                {
                    SpriteBatch.DrawString(RunnerGame.mainFont, "Level " + i, position, Color.Red);
                }
                else
                {
                    SpriteBatch.DrawString(RunnerGame.mainFont, "Level " + i, position, Color.White);
                }

                //increment the vertical position for the next level
                position.Y += 30;
            }

            position.X = 250;

            //increment to make room for message
            position.Y += 30;

            if (Guide.IsTrialMode)
            {
                SpriteBatch.DrawString(RunnerGame.mainFont, "Only the first 5 levels available in the trial.\nPress X to buy the full game and play all 18 levels.", position, Color.White);
            }
            else
            {
                // Same test as the cap on totalLevels, so this is true once every level is listed.
                if (RunnerGame.levelsUnlockedData.LevelsUnlocked + 1 >= Campaign.levelUnlocked.Count)
                {
                    SpriteBatch.DrawString(RunnerGame.mainFont, "You finished the game!", position, Color.White);
                }
            }

            position.X = 500;
            position.Y = 250;

            SpriteBatch.DrawString(RunnerGame.mainFont, "Unlock new runners and tracks by defeating\ncomputer opponents in campaign races!", position, Color.White);

            // Indexes 0 to 8 sit in the first column, and index 9 (Level 10) maps to row 0 of the
            // second, matching the text layout above. Each row is 30 pixels, and the box sits a
            // few pixels up and left of the text.
            if (currentSelectionIndex < 9)
            {
                SpriteBatch.Draw(selector, new Rectangle(242, currentSelectionIndex * 30 + 148, selector.Width / 2 + 8, selector.Height / 2 + 8), Color.White);
            }
            else
            {
                SpriteBatch.Draw(selector, new Rectangle(355, (currentSelectionIndex - 9) * 30 + 148, selector.Width / 2 + 8, selector.Height / 2 + 8), Color.White);
            }

            SpriteBatch.End();


            // Leaves depth testing off for whatever base.Render draws after the sprite batch.
            device.DepthStencilState = DepthStencilState.None;

            base.Render();
        }

        /// <summary>
        /// 
        ///  0-down
        ///  1-up
        /// </summary>
        /// <param name="buttonPressed"></param>
        private void updateSelection(int buttonPressed)
        {
            //if key down
            if (buttonPressed == 0)
            {
                // Moving down past the last listed level wraps to the first.
                currentSelectionIndex++;

                if (currentSelectionIndex >= totalLevels)
                {
                    currentSelectionIndex = 0;
                }
            }
            //if key up
            else if (buttonPressed == 1)
            {
                // Moving up past the first level wraps to the last listed one.
                currentSelectionIndex--;

                if (currentSelectionIndex < 0)
                {
                    currentSelectionIndex = totalLevels - 1;
                }
            }

            // Applied after wrapping. In trial mode with more than five levels listed, moving down
            // from index 4 stays on 4 instead of wrapping. Moving up from 0 lands on totalLevels -
            // 1 and is then pulled back to 4.
            if (Guide.IsTrialMode)
            {
                if (currentSelectionIndex >= 5)
                {
                    currentSelectionIndex = 4;
                }
            }
        }

        /// <summary>
        /// Shows the Guide popup to buy the full game.
        /// </summary>
        public void BuyGame(int PlayerIndexPressedStart)
        {
            //if the Guide popup is already visible, do nothing
            if (Guide.IsVisible)
            {
                // Does nothing while the Guide is already on screen.
                return;
            }

            // first, find the signed in player
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                //check that this is the player who pressed the button
                if ((int)gamer.PlayerIndex == PlayerIndexPressedStart)
                {
                    // Only a gamer on the pad that pressed X who is signed in to Live gets the
                    // marketplace; every other case falls through to the sign-in prompt.
                    if (gamer.IsSignedInToLive)
                    {
                        Guide.ShowMarketplace((PlayerIndex)PlayerIndexPressedStart);

                        return;
                    }
                }
            }

            //if the player isn't signed in, ask him to sign in.          
            Guide.ShowSignIn(1, true);

        }


        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            //update the levels unlocked for the currently logged in player
            totalLevels = RunnerGame.levelsUnlockedData.LevelsUnlocked + 1;

            // Reapplied every frame because the saved count can change while this screen is open.
            if (totalLevels >= Campaign.levelUnlocked.Count)
            {
                totalLevels = Campaign.levelUnlocked.Count - 1;
            }

            // Checks pads 0 to 3 in order. A confirm or back on a lower pad returns before later
            // pads are read that frame. More than one pad can move the selection in the same
            // frame.
            for (int i = 0; i < 4; i++)
            {
                bool thumbstickUp = false;
                bool thumbstickDown = false;

                // Fires only on the frame the stick leaves the 0.1 dead zone. The latch clears
                // once the stick returns to within 0.1 either side, so holding it gives a single
                // step.
                if (thumbstickYPressed[i] == false)
                {
                    if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY < -0.1)
                    {
                        thumbstickDown = true;

                        thumbstickYPressed[i] = true;
                    }
                    else if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY > 0.1)
                    {
                        thumbstickUp = true;

                        thumbstickYPressed[i] = true;
                    }
                }
                else
                {
                    if (Math.Abs(XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY) <= 0.1)
                    {
                        thumbstickYPressed[i] = false;
                    }
                }

                // The stick's negative Y acts like D-pad down.
                if (XInputHelper.GamePads[(PlayerIndex)i].DownPressed || thumbstickDown == true)
                {
                    updateSelection(0);
                }
                if (XInputHelper.GamePads[(PlayerIndex)i].UpPressed || thumbstickUp == true)
                {
                    updateSelection(1);
                }

                //if select then go to runner selection menu
                if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed || XInputHelper.GamePads[(PlayerIndex)i].APressed)
                {
                    // Records which pad confirmed the choice.
                    RunnerGame.lastPressed = (PlayerIndex)i;

                    // The selection index is 0-based and levels are 1-based, so index 3 stores
                    // level 4.
                    RunnerGame.currentLevel = currentSelectionIndex + 1;

                    return GameState.CampaignRunnerSelection;
                }
                //if back then go back to the main menu
                if (XInputHelper.GamePads[(PlayerIndex)i].BackPressed || XInputHelper.GamePads[(PlayerIndex)i].BPressed)
                {
                    return GameState.MainMenu;
                }

                if (Guide.IsTrialMode)
                {
                    // X starts a purchase only in trial mode, for the pad that pressed it.
                    if (XInputHelper.GamePads[(PlayerIndex)i].XPressed)
                    {
                        BuyGame(i);
                    }
                }
            }

            return base.Update(time, elapsedTime);
        }
    }
}
