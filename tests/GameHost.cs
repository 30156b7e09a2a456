/*
 * Runs the real game for the tests on one thread of its own (SDL and OpenGL stay on the thread that
 * made the window) and runs the tests' work inside its frames.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PoniesVsDragons.GameStateManagement;
using Xunit;

namespace PoniesVsDragons.Tests
{
    public sealed class GameHost : IDisposable
    {
        /// <summary>
        /// Runs the tests' jobs inside the game's own Update, one job at a time: each job is called
        /// once a frame until it reports that it is done.
        /// </summary>
        private sealed class Driver : GameComponent
        {
            public readonly ConcurrentQueue<Func<bool>> Jobs = new ConcurrentQueue<Func<bool>>();
            private Func<bool> current;

            public Driver(Game game) : base(game) { }

            public override void Update(GameTime gameTime)
            {
                if (current == null)
                {
                    Jobs.TryDequeue(out current);
                }
                if (current != null && current())
                {
                    current = null;
                }
            }
        }

        private Driver driver;

        internal Game1 Game { get; private set; }

        public GameHost()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (ManualResetEventSlim started = new ManualResetEventSlim())
            {
                Thread thread = new Thread(() =>
                {
                    Game = new Game1();
                    driver = new Driver(Game);
                    Game.Components.Add(driver);
                    started.Set();
                    Game.Run();
                });
                thread.IsBackground = true;
                thread.Start();
                started.Wait();
            }
            // The logo screen loads every asset, then hands over to the main menu.
            FramesUntil(() => TopScreen() is MainMenuScreen, 3000);
        }

        /// <summary>Runs the function on the game thread inside one frame's Update.</summary>
        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                driver.Jobs.Enqueue(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                    return true;
                });
                Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "the game stopped running frames");
            }
            if (error != null)
            {
                error.Throw();
            }
            return result;
        }

        public void Run(Action action)
        {
            Run(() => { action(); return true; });
        }

        /// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
        public void FramesUntil(Func<bool> condition, int maxFrames)
        {
            int frames = 0;
            bool met = false;
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                driver.Jobs.Enqueue(() =>
                {
                    try { met = condition(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    if (met || error != null || ++frames > maxFrames)
                    {
                        done.Set();
                        return true;
                    }
                    return false;
                });
                Assert.True(done.Wait(TimeSpan.FromMinutes(5)), "the game stopped running frames");
            }
            if (error != null)
            {
                error.Throw();
            }
            Assert.True(met, "condition not met within " + maxFrames + " frames; top screen " + Run(() => TopScreen()));
        }

        public void Frames(int count)
        {
            int frames = 0;
            FramesUntil(() => frames++ >= count, count + 1);
        }

        /// <summary>
        /// Hands the top screen one frame of input in which the given keys are newly pressed, the
        /// way the ScreenManager hands it the InputState it reads each frame, then runs a frame.
        /// </summary>
        public void Press(params Keys[] keys)
        {
            Run(() =>
            {
                InputState input = new InputState();
                input.CurrentKeyboardStates[0] = new KeyboardState(keys);
                TopScreen().HandleInput(input);
            });
            Frames(1);
        }

        /// <summary>
        /// Holds a key down on the X display for a few frames, as a player does, for the parts of
        /// the game that read the keyboard themselves (the controllers, the console).
        /// </summary>
        public void HoldKey(string key, int frames = 3)
        {
            Xdo("keydown " + key);
            Frames(frames);
            Xdo("keyup " + key);
            Frames(2);
        }

        /// <summary>Moves the mouse pointer on the X display.</summary>
        public void MoveMouse(int x, int y)
        {
            Xdo("mousemove " + x + " " + y);
        }

        /// <summary>Presses a mouse button at a point of the screen for a few frames.</summary>
        public void Click(int x, int y, int button = 1, int frames = 3)
        {
            MoveMouse(x, y);
            Frames(2);
            Xdo("mousedown " + button);
            Frames(frames);
            Xdo("mouseup " + button);
            Frames(2);
        }

        internal static void Xdo(string arguments)
        {
            using (Process xdotool = Process.Start("xdotool", arguments))
            {
                xdotool.WaitForExit();
            }
        }

        /// <summary>Goes back to the main menu the way the pause menu's Quit does.</summary>
        public void ToMainMenu()
        {
            Run(() => LoadingScreen.Load(Screens, false, null, new BackgroundScreen(Screens), new MainMenuScreen(Screens)));
            FramesUntil(() => TopScreen() is MainMenuScreen && TopScreen().ScreenState == ScreenState.Active, 600);
        }

        /// <summary>Starts a match from the main menu as the player would: Play Game, pick, Enter.</summary>
        internal GameplayScreen StartMatch(Faction faction)
        {
            ToMainMenu();
            Press(Keys.Enter);
            Assert.IsType<CharacterPickScreen>(TopScreen());
            Press(faction == Faction.DRAGON ? Keys.Right : Keys.Left);
            Press(Keys.Enter);
            FramesUntil(() => TopScreen() is GameplayScreen && TopScreen().ScreenState == ScreenState.Active, 600);
            return (GameplayScreen)TopScreen();
        }

        /// <summary>The match's ModelManager, which GameplayScreen keeps to itself.</summary>
        internal static ModelManager Models(GameplayScreen match)
        {
            return (ModelManager)typeof(GameplayScreen)
                .GetField("modelManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(match);
        }

        internal ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().First(); }
        }

        internal GameScreen TopScreen()
        {
            return Screens.GetScreens().LastOrDefault();
        }

        public void Dispose()
        {
            Run(() => Game.Exit());
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHost>
    {
    }
}
