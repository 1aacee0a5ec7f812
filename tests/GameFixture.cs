using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Spacewar.Tests
{
    /// <summary>
    /// One RunnerGame for all tests, started as Program starts it (Initialize, LoadContent,
    /// BeginRun) and owned by one thread, because its graphics context belongs to the thread that
    /// made it. Saved games go to a fresh folder.
    /// </summary>
    public class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        internal RunnerGame Game;
        internal readonly string DataFolder = Path.Combine(Path.GetTempPath(), "runner-tests-" + Guid.NewGuid().ToString("N"));
        TimeSpan total = TimeSpan.Zero;

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            Run(() => { Game = new RunnerGame(); Game.RunOneFrame(); });
        }

        /// <summary>
        /// Runs a test body on the game's thread and rethrows what it throws.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        internal static Screen Screen
        {
            get { return (Screen)typeof(RunnerGame).GetField("currentScreen", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        internal static T Field<T>(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            FieldInfo field = null;
            for (; field == null; type = type.BaseType)
                field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            return (T)field.GetValue(owner is Type ? null : owner);
        }

        /// <summary>
        /// One frame as RunnerGame.Update runs it, with these keys held: the pads read the keys,
        /// the current screen updates and its next state is entered.
        /// </summary>
        internal GameState Frame(double seconds, params Keys[] keys)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            total += elapsed;
            XInputHelper.Update(Game, new KeyboardState(keys));
            GameState next = Screen.Update(total, elapsed);
            if (next != GameState.None)
                Game.ChangeState(next);
            return next;
        }

        /// <summary>
        /// Presses and releases the keys, one frame each; returns the state the press led to.
        /// </summary>
        internal GameState Press(params Keys[] keys)
        {
            GameState next = Frame(0.016, keys);
            Frame(0.016);
            return next;
        }

        /// <summary>
        /// Enters a state the way the game does, from a released keyboard.
        /// </summary>
        internal void Enter(GameState state)
        {
            Frame(0.016);
            Game.ChangeState(state);
        }

        /// <summary>
        /// The keys of pad One's and pad Two's A, B, X and Y, in Leg order.
        /// </summary>
        internal static readonly Keys[][] LegKeys = { new[] { Keys.J, Keys.K, Keys.U, Keys.I }, new[] { Keys.F, Keys.G, Keys.R, Keys.T } };

        /// <summary>
        /// Starts a test from the main menu, in the trial or the full game, with that many campaign
        /// levels unlocked and regular buttons.
        /// </summary>
        internal void Reset(bool trial, int levelsUnlocked = 0)
        {
            Guide.SimulateTrialMode = trial;
            RunnerGame.levelsUnlockedData = new Leaderboards.LevelsUnlockedData(levelsUnlocked);
            Unlockables.LoadUnlockables();
            Campaign.LoadCampaign();
            RunnerGame.randomButtons = false;
            Enter(GameState.MainMenu);
        }

        /// <summary>
        /// The runners of the race on screen.
        /// </summary>
        internal static List<Runner> Runners
        {
            get { return Field<List<Runner>>(Screen, "runners"); }
        }

        /// <summary>
        /// Presses, on pad One (0) or Two (1), the button the runner waits for.
        /// </summary>
        internal GameState Step(Runner runner, int pad)
        {
            return Press(LegKeys[pad][(int)runner.leg]);
        }

        /// <summary>
        /// Steps the runner with these pads in turn until it finishes, then lets one more frame
        /// pass, in which the race screen moves on once every runner has finished.
        /// </summary>
        internal void Finish(Runner runner, params int[] pads)
        {
            for (int turn = 0; !runner.finished; turn++)
                Step(runner, pads[turn % pads.Length]);
            Frame(0.016);
        }

        /// <summary>
        /// Runs the countdown down, so the race clock runs.
        /// </summary>
        internal void PassCountdown()
        {
            Frame(5.0);
            Frame(0.1);
        }

        /// <summary>
        /// Draws the current screen into a 1280x720 frame and returns its pixels.
        /// </summary>
        internal Color[] Render()
        {
            GraphicsDevice device = Game.GraphicsDevice;
            using (RenderTarget2D frame = new RenderTarget2D(device, 1280, 720))
            {
                device.SetRenderTarget(frame);
                Screen.Render();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[1280 * 720];
                frame.GetData(pixels);
                return pixels;
            }
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            work.CompleteAdding();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
