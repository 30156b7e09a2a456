/*
 * Runs the real game for the tests on one thread of its own (SDL and OpenGL stay on the thread that
 * made the window) and runs the tests' work on that thread between frames.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using PoniesVsDragons.GameStateManagement;
using Xunit;

namespace PoniesVsDragons.Tests
{
    public sealed class GameHost : IDisposable
    {
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;

        internal Game1 Game { get; private set; }

        public GameHost()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.Start();
            Run(() => { Game = new Game1(); });
            // The logo screen loads every asset, then hands over to the main menu.
            FramesUntil(() => TopScreen() is MainMenuScreen, 3000);
        }

        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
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

        public void Frames(int count)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    Game.RunOneFrame();
                }
            });
        }

        /// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
        public void FramesUntil(Func<bool> condition, int maxFrames)
        {
            bool met = Run(() =>
            {
                for (int i = 0; i < maxFrames; i++)
                {
                    if (condition())
                    {
                        return true;
                    }
                    Game.RunOneFrame();
                }
                return condition();
            });
            Assert.True(met, "condition not met within " + maxFrames + " frames");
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
            work.CompleteAdding();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHost>
    {
    }
}
