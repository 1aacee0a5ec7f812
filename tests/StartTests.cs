/*
 * Checks start-up and input through the shared fixture: the first frames, window, audio and menu
 * drawing, menu navigation, and how XInputHelper turns key states into per-pad presses. Count and
 * the two colour tests look at rendered frames, which are 1280-pixel-wide Color arrays, and
 * RulesTests also uses them. The start test ends by clearing the exit flags the Quit entry sets
 * and returning to the main menu, so the shared game keeps running for the tests after it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Spacewar.Tests
{
    [Collection("game")]
    public class StartTests
    {
        readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Counts the matching pixels in a rectangle of a row-major frame: y * 1280 + x is the
        /// pixel's index, so the rectangle must fit inside the 1280 x 720 back buffer.
        /// </summary>
        internal static int Count(Color[] pixels, Rectangle area, Func<Color, bool> match)
        {
            int count = 0;
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (match(pixels[y * 1280 + x]))
                        count++;
            return count;
        }

        /// <summary>
        /// The thresholds accept anti-aliased edges that stay strongly red or white and reject dark
        /// or mixed pixels.
        /// </summary>
        internal static bool Red(Color c) { return c.R > 200 && c.G < 80 && c.B < 80; }

        internal static bool White(Color c) { return c.R > 200 && c.G > 200 && c.B > 200; }

        [Fact]
        public void GameStartsOnTheMainMenuAndItsKeysWork()
        {
            fixture.Run(() =>
            {
                RunnerGame game = fixture.Game;
                fixture.Reset(trial: true);
                // Several ticks let start-up finish loading and reach the main menu before
                // anything is checked.
                for (int i = 0; i < 5; i++)
                    game.Tick();

                Assert.Equal(GameState.MainMenu, RunnerGame.GameState);
                Assert.IsType<MainmenuScreen>(GameFixture.Screen);
                // The window is titled from settings.xml, and the content loaded from its MediaPath.
                string title = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "settings.xml")).Root.Element("WindowTitle").Value;
                Assert.Equal(title, game.Window.Title);
                Assert.Equal(1280, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(720, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                // The storage stand-in hands over a device at once, so saved times load on the
                // first frame; the placeholder banks opened and the menu song plays.
                Assert.True(RunnerGame.fastestTimesLoaded);
                Assert.True(GameFixture.Field<Cue>(typeof(Sound), "song").IsPlaying);

                Color[] frame = fixture.Render();
                Assert.True(Count(frame, new Rectangle(250, 150, 200, 40), Red) > 50, "Campaign, selected, is red");
                Assert.True(Count(frame, new Rectangle(250, 195, 200, 200), White) > 200, "the other entries are white");
                Assert.True(Count(frame, new Rectangle(750, 150, 500, 60), White) > 50, "the trial line is shown");
                // With nothing left to report, the bottom band, where the storage notice appears,
                // is completely free of white.
                Assert.Equal(0, Count(frame, new Rectangle(250, 560, 1000, 100), White));

                // Arrows move the selection; Credits opens and A, B, Start or Back returns.
                foreach (Keys back in new[] { Keys.J, Keys.K, Keys.Enter, Keys.Escape })
                {
                    // Down returns None because moving the selection does not change the game
                    // state.
                    Assert.Equal(GameState.None, fixture.Press(Keys.Down));
                    fixture.Press(Keys.Down);
                    fixture.Press(Keys.Down);
                    // Credits is three entries below Campaign; each pass repeats three Downs, so
                    // leaving Credits must put the selection back on the first entry.
                    Assert.Equal(GameState.Credits, fixture.Press(Keys.Enter));
                    Assert.IsType<CreditsScreen>(GameFixture.Screen);
                    Assert.Equal(GameState.MainMenu, fixture.Press(back));
                }

                // X offers the full game, but no purchase happens through the store stand-in.
                fixture.Press(Keys.U);
                Assert.True(Guide.IsTrialMode);

                // Up from the first entry wraps to Quit, which ends the program.
                fixture.Press(Keys.Up);
                fixture.Press(Keys.Enter);
                // Quit calls Exit, which on this version of the framework only sets the private
                // _shouldExit flag; the test reads it by reflection.
                FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True((bool)shouldExit.GetValue(game));
                // Clearing the exit flag and _suppressDraw keeps the shared game ticking and
                // drawing for the tests after this one.
                shouldExit.SetValue(game, false);
                typeof(Game).GetField("_suppressDraw", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, false);
                game.ChangeState(GameState.MainMenu);
            });
        }

        [Fact]
        public void PadsSeeAPressOnlyOnTheFrameItGoesDown()
        {
            fixture.Run(() =>
            {
                XInputPad one = XInputHelper.GamePads[PlayerIndex.One];
                XInputPad two = XInputHelper.GamePads[PlayerIndex.Two];
                // J and Down map to pad one's A and D-pad Down, and K to pad one's B; F is pad
                // two's A.
                XInputHelper.Update(fixture.Game, new KeyboardState(Keys.J, Keys.Down));
                Assert.True(one.APressed && one.DownPressed);
                Assert.False(one.BPressed || two.APressed);
                XInputHelper.Update(fixture.Game, new KeyboardState(Keys.J, Keys.Down));
                // A key still held on the next update is not a new press, so A and Down read
                // false.
                Assert.False(one.APressed || one.DownPressed, "held is not pressed again");
                XInputHelper.Update(fixture.Game, new KeyboardState(Keys.K, Keys.F));
                Assert.True(one.BPressed && two.APressed);
                Assert.False(one.APressed);
                // J came back after an update without it, so it counts as a fresh press, while F,
                // held since the last update, does not.
                XInputHelper.Update(fixture.Game, new KeyboardState(Keys.J, Keys.F));
                Assert.True(one.APressed, "released and pressed again");
                Assert.False(two.APressed);
                // Pads Three and Four read only their gamepads, none of which is plugged in here.
                XInputHelper.Update(fixture.Game, new KeyboardState(Keys.J, Keys.F, Keys.Enter, Keys.Space));
                // The empty update releases every key, so the next update reports Enter and Space
                // as fresh presses, giving Start on pads one and two.
                XInputHelper.Update(fixture.Game, new KeyboardState());
                XInputHelper.Update(fixture.Game, new KeyboardState(Keys.J, Keys.F, Keys.Enter, Keys.Space));
                Assert.True(one.StartPressed && two.StartPressed);
                Assert.False(XInputHelper.GamePads[PlayerIndex.Three].APressed || XInputHelper.GamePads[PlayerIndex.Four].StartPressed);
                // Releasing every key leaves no held keys for the next test sharing these pads.
                XInputHelper.Update(fixture.Game, new KeyboardState());
            });
        }
    }
}
