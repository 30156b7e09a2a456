/*
 * Drives the real menus, the pause flow, the cursor wheel and the menu sounds through the one
 * shared game. Because the game state carries over between tests, each test first returns to the
 * main menu or starts a fresh match. Press hands input straight to the top screen for menu
 * choices. HoldKey and Xdo go through the X display for code that reads the keyboard or mouse
 * itself. Screen states are polled with FramesUntil, because transitions take several frames.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using PoniesVsDragons.GameStateManagement;
using Xunit;

namespace PoniesVsDragons.Tests
{
    [Collection("Game")]
    public class ScreenFlowTests
    {
        private readonly GameHost host;

        public ScreenFlowTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void LoadingReplacesEveryScreenWithTheTargets()
        {
            // Opening the pick screen and then loading the main menu again checks that the loading
            // screen clears the whole stack. Only the background and the menu may remain, in that
            // order.
            host.ToMainMenu();
            host.Press(Keys.Enter);
            Assert.IsType<CharacterPickScreen>(host.TopScreen());
            host.ToMainMenu();
            GameScreen[] screens = host.Run(() => host.Screens.GetScreens());
            Assert.Collection(screens,
                s => Assert.IsType<BackgroundScreen>(s),
                s => Assert.IsType<MainMenuScreen>(s));
        }

        [Fact]
        public void EntriesOpenAboveTheMenuAndCancelReturnsToIt()
        {
            host.ToMainMenu();
            // Three Downs move the selection from Play Game to the fourth menu entry, the one that
            // opens the credits.
            host.Press(Keys.Down);
            host.Press(Keys.Down);
            host.Press(Keys.Down);
            host.Press(Keys.Enter);
            Assert.IsType<CreditScreen>(host.TopScreen());
            // Index 1 is the main menu, which sits just above the background screen.
            GameScreen menu = host.Run(() => host.Screens.GetScreens()[1]);
            // Forty frames give the credits time to finish their transition; a full screen on top
            // leaves the menu Hidden.
            host.Frames(40);
            Assert.Equal(ScreenState.Hidden, menu.ScreenState);

            // Escape removes the credits, so the very same menu object is on top again and it
            // transitions back to Active.
            host.Press(Keys.Escape);
            Assert.Same(menu, host.TopScreen());
            host.FramesUntil(() => menu.ScreenState == ScreenState.Active, 120);
        }

        [Fact]
        public void MenuSelectionWrapsBothWays()
        {
            host.ToMainMenu();
            host.Press(Keys.Up);
            host.Press(Keys.Enter);
            // Up from the first entry wraps to Exit, which asks first.
            MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(host.TopScreen());
            // A popup does not hide what lies beneath it, so the menu must not be Hidden even
            // after the transition frames.
            Assert.True(box.IsPopup);
            host.Frames(40);
            GameScreen menu = host.Run(() => host.Screens.GetScreens()[1]);
            Assert.NotEqual(ScreenState.Hidden, menu.ScreenState);
            host.Press(Keys.Escape);
            // Escape dismisses the box without exiting, and the wait lasts until the box has left
            // the stack.
            host.FramesUntil(() => host.TopScreen() == menu, 120);

            host.Press(Keys.Down);
            host.Press(Keys.Enter);
            // Down from Exit wraps back to Play Game.
            Assert.IsType<CharacterPickScreen>(host.TopScreen());
        }

        [Fact]
        public void CursorReportsTheWheelTurnedSinceTheLastFrame()
        {
            host.ToMainMenu();
            host.MoveMouse(640, 360);
            host.Frames(2);
            bool turned = false;
            // The wheel turns inside a frame, and the next frame's cursor update reads it.
            host.FramesUntil(() =>
            {
                // The first call turns the wheel and returns false, which forces at least one more
                // frame before the cursor's wheel value is read.
                if (!turned)
                {
                    turned = true;
                    // X mouse button 4 is the wheel turned up, so the wheel value is expected to
                    // rise above zero.
                    GameHost.Xdo("click 4");
                    return false;
                }
                return host.Game.Cursor.WheelValue > 0;
            }, 30);
        }

        [Fact]
        public void MenuSoundsAreReleasedOnceTheyHavePlayed()
        {
            host.ToMainMenu();
            AudioManager audio = AudioManager.GetInstance();
            FieldInfo cues = typeof(AudioManager).GetField("cues", BindingFlags.NonPublic | BindingFlags.Instance);
            Cue sound = host.Run(() =>
            {
                // This runs inside one frame's Update, so the cue just queued by this call is the
                // last one in the private queue.
                audio.PlaySoundControlled("menu_select");
                return ((Queue<Cue>)cues.GetValue(audio)).Last();
            });
            // AudioManager removes the cue from its queue once the cue has played; up to 300
            // frames are allowed for that.
            host.FramesUntil(() => !((Queue<Cue>)cues.GetValue(audio)).Contains(sound), 300);
            host.Run(() =>
            {
                AudioEngine engine = (AudioEngine)typeof(AudioManager)
                    .GetField("audioEngine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(audio);
                // The engine's private list of active cues must no longer hold the finished cue,
                // and the cue itself must be disposed.
                IList playing = (IList)typeof(AudioEngine)
                    .GetField("ActiveCues", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
                Assert.True(sound.IsDisposed, "a finished sound was not disposed");
                Assert.DoesNotContain(sound, playing.Cast<Cue>());
            });
        }

        [Fact]
        public void HowToPlayPagesForwardAndBack()
        {
            host.ToMainMenu();
            host.Press(Keys.Down);
            host.Press(Keys.Enter);
            HowToPlayScreen howTo = Assert.IsType<HowToPlayScreen>(host.TopScreen());
            host.Frames(5);
            // Next is the first entry; Back leaves from the first page.
            host.Press(Keys.Enter);
            host.Frames(5);
            host.Press(Keys.Down);
            host.Press(Keys.Enter);
            host.Frames(5);
            Assert.Same(howTo, host.TopScreen());
            host.Press(Keys.Enter);
            host.FramesUntil(() => host.TopScreen() is MainMenuScreen, 120);
        }

        [Fact]
        public void MatchPausesAndQuitsBackToTheMenu()
        {
            GameplayScreen match = host.StartMatch(Faction.PONY);
            // The pause key is read from the keyboard by the gameplay code itself, so it has to be
            // held on the X display, not passed in through Press.
            host.HoldKey("p");
            Assert.IsType<PauseMenuScreen>(host.TopScreen());
            host.Frames(5);
            // While the pause menu is on top, the match beneath it is not active.
            Assert.False(match.IsActive);
            // Enter on the pause menu's selected entry brings the match back to the top and active
            // again.
            host.Press(Keys.Enter);
            host.FramesUntil(() => host.TopScreen() == match && match.IsActive, 120);

            // Escape in a match asks for confirmation first; Enter confirms, and up to 600 frames
            // are allowed for the loading back to the main menu.
            host.Press(Keys.Escape);
            Assert.IsType<MessageBoxScreen>(host.TopScreen());
            host.Press(Keys.Enter);
            host.FramesUntil(() => host.TopScreen() is MainMenuScreen, 600);
        }
    }
}
