/*
 * Drives the splash screen, main menu, music mute and the game-state stack through GameDriver key
 * presses and frame counts. Assertions read fade alpha, sprites by texture name and private menu
 * fields. RecordingState logs its lifecycle calls so the order of pushes, pops and updates can be
 * compared as one list.
 */
using System.Collections.Generic;
using System.Linq;
using Aether.GameStates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Aether.Tests
{
    [Collection("game")]
    public class StartAndMenuTests
    {
        private readonly GameDriver _driver;

        public StartAndMenuTests(GameDriver driver)
        {
            _driver = driver;
        }

        [Fact]
        public void StartShowsTheLogoFadingInFromBlackOver30Frames()
        {
            // The fade begins opaque black at alpha 255, reaches 127 halfway through 15 frames,
            // and reaches 0 after 30.
            GameState splash = _driver.Start(new SplashScreenState(_driver.Game));
            Assert.Single(GameDriver.Sprites(splash, "dpLogo"));
            Assert.Equal(Color.Black.R, ((Renderables.HUDRenderable)splash._fade.Owner.GetComponent(Components.CmpType.HUD_RENDERABLE)).Color.R);
            Assert.Equal(255, GameDriver.FadeAlpha(splash));
            _driver.Frames(15);
            Assert.Equal(127, GameDriver.FadeAlpha(splash));
            _driver.Frames(15);
            Assert.Equal(0, GameDriver.FadeAlpha(splash));
        }

        [Fact]
        public void SplashShowsLogoThenCreditsThenOpensTheMenu()
        {
            // Timeline: 180 frames with the logo fully shown, 30 frames fading to black, credits 2
            // frames later, 210 frames on credits, then one more frame to reach the menu, 423
            // frames in all.
            GameState splash = _driver.Start(new SplashScreenState(_driver.Game));
            _driver.Frames(180);
            Assert.Equal(0, GameDriver.FadeAlpha(splash));
            _driver.Frames(30);
            Assert.Equal(255, GameDriver.FadeAlpha(splash));
            Assert.Empty(GameDriver.Sprites(splash, "credits"));
            _driver.Frames(2);
            Assert.Single(GameDriver.Sprites(splash, "credits"));
            _driver.Frames(210);
            Assert.Same(splash, _driver.State);
            Assert.Equal(255, GameDriver.FadeAlpha(splash));
            _driver.Frames(1);
            Assert.IsType<MainMenu>(_driver.State);
            // The menu replaces the splash rather than stacking above it.
            Assert.Single(_driver.Stack);
        }

        [Fact]
        public void EnterZAndXSkipTheSplashToTheMenu()
        {
            foreach (Keys key in new[] { Keys.Enter, Keys.Z, Keys.X })
            {
                // Each key skips straight to the menu even 5 frames into the splash.
                _driver.Start(new SplashScreenState(_driver.Game));
                _driver.Frames(5);
                _driver.Press(key);
                Assert.IsType<MainMenu>(_driver.State);
                Assert.Single(_driver.Stack);
            }
        }

        private static List<MenuItem> Items(MainMenu menu) => GameDriver.Field<List<MenuItem>>(menu, "_menuItems");

        private static int Selected(MainMenu menu) => GameDriver.Field<int>(menu, "_menuItemSelected");

        [Fact]
        public void MenuShowsTitleAndFourItemsAndSelectionWrapsBothWays()
        {
            MainMenu menu = _driver.Start(new MainMenu(_driver.Game));
            Assert.Single(GameDriver.Sprites(menu, "anwnn"));
            string[] textures = { "menuQuick", "menuNormal", "menuMarathon", "menuExit" };
            Assert.Equal(textures.Select(AetherGame.GetTexture), Items(menu).Select(i => i.HUDRenderable.Texture));

            // The selected item is drawn black and every other item white.
            void AssertSelected(int index)
            {
                Assert.Equal(index, Selected(menu));
                for (int i = 0; i < 4; i++)
                    Assert.Equal(i == index ? Color.Black : Color.White, Items(menu)[i].HUDRenderable.Color);
            }

            AssertSelected(0);
            // Up from the first item wraps to the last, and Down from the last wraps to the first.
            _driver.Press(Keys.Up);
            AssertSelected(3);
            _driver.Press(Keys.Down);
            AssertSelected(0);
            _driver.Press(Keys.Down);
            _driver.Press(Keys.Down);
            AssertSelected(2);
            // Holding Down for 5 frames moves the selection once, 2 to 3, not once per frame.
            _driver.Hold(Keys.Down);
            _driver.Frames(5);
            _driver.Release(Keys.Down);
            AssertSelected(3);
        }

        [Fact]
        public void ChoosingAModeFadesOutThenStartsLevel1WithItsDifficulty()
        {
            // Each difficulty uses a different confirm key, so all three keys are shown to work.
            // With d−1 Down presses, item d−1 is selected and sets difficulty d.
            Keys[] confirmKeys = { Keys.Z, Keys.OemSemicolon, Keys.Enter };
            for (int difficulty = 1; difficulty <= 3; difficulty++)
            {
                MainMenu menu = _driver.Start(new MainMenu(_driver.Game));
                for (int i = 1; i < difficulty; i++)
                    _driver.Press(Keys.Down);
                _driver.Press(confirmKeys[difficulty - 1]);
                Assert.Equal(difficulty, _driver.Game._gameDifficulty);
                // Input is ignored while the screen fades to black.
                _driver.Press(Keys.Down);
                Assert.Equal(difficulty - 1, Selected(menu));
                // At frame 26 the menu is still current at full black; by frame 28 Level1 has
                // replaced it.
                _driver.Frames(26);
                Assert.Same(menu, _driver.State);
                Assert.Equal(255, GameDriver.FadeAlpha(menu));
                _driver.Frames(2);
                Assert.IsType<Level1>(_driver.State);
                Assert.Single(_driver.Stack);
            }
        }

        [Fact]
        public void F3TogglesMuteOncePerPressAndUnmutingRestartsStoppedMusic()
        {
            // The level's music is stopped when the menu replaces it.
            _driver.Game.Music.Mute = false;
            _driver.Start(new Level1(_driver.Game));
            _driver.Start(new MainMenu(_driver.Game));
            Assert.True(_driver.Game.Music.Cue.IsStopped);
            // A key held across several frames toggles mute only once.
            _driver.Hold(Keys.F3);
            _driver.Frames(4);
            _driver.Release(Keys.F3);
            _driver.Frames(1);
            Assert.True(_driver.Game.Music.Mute);
            // A fresh press unmutes the game and starts the "musicloop" cue again.
            _driver.Press(Keys.F3);
            Assert.False(_driver.Game.Music.Mute);
            Assert.Equal("musicloop", _driver.Game.Music.Cue.Name);
            Assert.True(_driver.Game.Music.Cue.IsPlaying);
        }

        private class RecordingState : GameState
        {
            private readonly List<string> _log;
            private readonly string _name;

            public RecordingState(AetherGame game, List<string> log, string name)
                : base(game)
            {
                _log = log;
                _name = name;
            }

            public override void OnStart()
            {
                LazyInit();
                _log.Add("start " + _name);
            }

            public override void OnEnd()
            {
                _log.Add("end " + _name);
            }

            public override void Update()
            {
                _log.Add("update " + _name);
            }
        }

        [Fact]
        public void StatesArePushedAfterTheFramesPopsAndPoppedInOrder()
        {
            var log = new List<string>();
            GameState a = _driver.Start(new RecordingState(_driver.Game, log, "a"));
            // A state assigned mid-run is not current until the next frame is processed.
            _driver.Game.GameState = new RecordingState(_driver.Game, log, "b");
            Assert.Same(a, _driver.State);
            _driver.Frames(1);
            _driver.Game.GameState = new RecordingState(_driver.Game, log, "c");
            // In one frame, the pop of b runs before c is pushed, and a is not updated while
            // another state is on top.
            _driver.Game.EndCurrentGameState();
            _driver.Frames(1);
            Assert.Equal(new[] { "start a", "update a", "update a", "start b", "update b", "end b", "start c" }, log);
            Assert.Equal(2, _driver.Stack.Count);
            log.Clear();
            _driver.Game.EndCurrentGameState();
            _driver.Game.EndCurrentGameState();
            _driver.Game.GameState = new MainMenu(_driver.Game);
            _driver.Frames(1);
            // Two pops and a push in the same frame end c, then a, and leave the menu alone on the
            // stack.
            Assert.Equal(new[] { "update c", "end c", "end a" }, log);
            Assert.IsType<MainMenu>(_driver.State);
            Assert.Single(_driver.Stack);
        }
    }
}
