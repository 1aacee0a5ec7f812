/*
 * Draws the main menu and turns controller input into the next game state. Update polls all four
 * controllers: Down and Up, on the D-pad or the stick (latched until it recenters), move a
 * wrapping highlight through updateSelection, and Start or A returns the state paired with the
 * highlighted item. Y starts storage loading and X a purchase, each only when Render shows its
 * prompt. Render reads the same currentMenuSelection to color the chosen item red and place the
 * selector graphic.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Spacewar
{
	/// <summary>
	/// This is the screen for the main game menu; it has the options for racing, multiplayer, and credits.
	/// </summary>
	public class MainmenuScreen : Screen
	{
		private Texture2D background;

		private Texture2D selector;

		private IGraphicsDeviceService graphicsService;

		private GraphicsDevice device;

		private Texture2D logoTexture;

		/// <summary>
		/// The current spot the user is selecting on the menu
		/// </summary>
		private int currentMenuSelection;

		/// <summary>
		/// The spots in the y vector the menu items are drawn on
		/// </summary>
		private int[] selectionPositions = { 50, 110, 170, 230, 290, 350 };

		/// <summary>
		/// The spots in the y vector the menu items are drawn on
		/// </summary>
		private int[] selectionColumnPositions = { 50, 615 };

		private Boolean[] thumbstickYPressed = new Boolean[4];


		/// <summary>
		/// Parallel to menuSelectionValues: item i returns menuSelectionValues[i] when chosen.
		/// </summary>
		private String[] menuSelections = { "Campaign", "Multiplayer", "World Records", "Credits", "Quit" };

		/// <summary>
		/// The last entry belongs to Quit; Update exits the game for it before returning this
		/// value.
		/// </summary>
		private GameState[] menuSelectionValues = { GameState.CampaignSelection, GameState.MultiplayerSelection, GameState.FastestTimes, GameState.Credits, GameState.Credits };

		public MainmenuScreen(Game game)
			: base(game)
		{
			graphicsService = (IGraphicsDeviceService)GameInstance.Services.GetService(typeof(IGraphicsDeviceService));
			device = graphicsService.GraphicsDevice;
            background = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\background");
            selector = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\raceSelectionSelector");
            logoTexture = RunnerGame.ContentManager.Load<Texture2D>(RunnerGame.Settings.MediaPath + "textures\\menus\\lolrunner");
			currentMenuSelection = 0;
		}

		public override void Render()
		{
			SpriteBatch.Begin();
			SpriteBatch.Draw(background, new Vector2(0, 0), null, Color.White);
			SpriteBatch.Draw(logoTexture, new Vector2(390, 100), Color.White);
			Vector2 spot = new Vector2(250, 150);

			int i = 0;
				foreach (String item in menuSelections)
				{
					
					if (i == currentMenuSelection)
					{
						SpriteBatch.DrawString(RunnerGame.mainFont, item, spot, Color.Red);
					}
					else
					{
                        SpriteBatch.DrawString(RunnerGame.mainFont, item, spot, Color.White );
					}
					spot.Y += 50;
					i++;

				}

		

			// Items start at y 150 and are 50 apart, so the selector sits 16 pixels above the
			// highlighted text: item 2 is drawn at y 250 and its selector at 234.
			SpriteBatch.Draw(selector, new Vector2(230, currentMenuSelection * 50 + 134), Color.White);

			spot.Y = 560;
            // The storage prompt stays up until RunnerGame.fastestTimesLoaded turns true; pressing
            // Y in Update only raises RunnerGame.tryLoadFastestTimes.
            if (!RunnerGame.fastestTimesLoaded)
            {
                SpriteBatch.DrawString(RunnerGame.scoreFont, "You have not selected a storage device to save fastest times and campaign progress.\nPress Y to load previous campaign progress and fastest times.\nIf you do not and choose to save during the game any previous data will be overwritten.", spot, Color.White);
            }

			spot.Y = 150;
			spot.X = 750;
			if (Guide.IsTrialMode)
			{
				SpriteBatch.DrawString(RunnerGame.scoreFont, "Trial\nPress X to buy the full game.", spot, Color.White);
			}
			SpriteBatch.End();
			device.DepthStencilState = DepthStencilState.None;

			base.Render();
		}

		/// <summary>
		/// 0 moves down and 1 moves up, wrapping at both ends; with five items, down from Quit
		/// returns to Campaign. Other codes leave the selection as it is.
		/// </summary>
		private void updateSelection(int buttonPressed)
		{

			if (buttonPressed == 0)
			{
				currentMenuSelection++;
				if (currentMenuSelection >= menuSelections.Length)
				{
					currentMenuSelection = 0;
				}
			}
			else if (buttonPressed == 1)
			{
				currentMenuSelection--;
				if (currentMenuSelection < 0)
				{
					currentMenuSelection = menuSelections.Length - 1;
				}
			}
		}

		/// <summary>
		/// Does nothing while the Guide is already showing. Opens the marketplace for the
		/// controller that pressed, given a gamer on it signed in to Live; otherwise opens the
		/// sign-in screen with one pane, limited to online profiles.
		/// </summary>
		public void BuyGame(int PlayerIndexPressedStart)
		{
			if (!Guide.IsVisible)
			{
				foreach (SignedInGamer gamer in Gamer.SignedInGamers)
				{
					if ((int)gamer.PlayerIndex == PlayerIndexPressedStart && gamer.IsSignedInToLive)
					{
						Guide.ShowMarketplace((PlayerIndex)PlayerIndexPressedStart);
						return;
					}
				}
				Guide.ShowSignIn(1, true);
			}
		}

		public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
		{
			for (int i = 0; i < 4; i++)
			{

                // Y only counts while no storage data is loaded, matching the prompt Render shows.
                if (!RunnerGame.fastestTimesLoaded)
                {
                    if (XInputHelper.GamePads[(PlayerIndex)i].YPressed)
                    {
                        RunnerGame.tryLoadFastestTimes = true;
                    }
                }


				Boolean thumbstickUp = false;
				Boolean thumbstickDown = false;

				if (!thumbstickYPressed[i])
				{
					if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY < -.1)
					{
						thumbstickDown = true;
						thumbstickYPressed[i] = true;
					}
					if (XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY > .1)
					{
						thumbstickUp = true;
						thumbstickYPressed[i] = true;
					}
				}
				else
				{
					if (Math.Abs(XInputHelper.GamePads[(PlayerIndex)i].ThumbStickLeftY) <= .1)
					{
						thumbstickYPressed[i] = false;
					}
				}

				if (XInputHelper.GamePads[(PlayerIndex)i].DownPressed || thumbstickDown)
				{
					updateSelection(0);
				}
				if (XInputHelper.GamePads[(PlayerIndex)i].UpPressed || thumbstickUp)
				{
					updateSelection(1);
				}
				if (XInputHelper.GamePads[(PlayerIndex)i].LeftPressed)
				{
					updateSelection(2);
				}
				if (XInputHelper.GamePads[(PlayerIndex)i].RightPressed)
				{
					updateSelection(3);
				}
				// The first controller, in index order, pressing Start or A decides the result for
				// this frame.
				if (XInputHelper.GamePads[(PlayerIndex)i].StartPressed || XInputHelper.GamePads[(PlayerIndex)i].APressed)
				{
					if (currentMenuSelection == menuSelectionValues.Length - 1)
					{
						game.Exit();
					}
					return menuSelectionValues[currentMenuSelection];
				}
				// X for buying is read only in trial mode, when Render shows the offer.
				if (Guide.IsTrialMode && XInputHelper.GamePads[(PlayerIndex)i].XPressed)
				{
					BuyGame(i);
				}

			}
			return base.Update(time, elapsedTime);
		}

	}
}
