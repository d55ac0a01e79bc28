/*
 * Each test restarts Level1 on the one game shared by the "game" collection, then steps it frame
 * by frame with keys held or pressed through GameDriver and checks the result, often by reading
 * private fields through GameDriver.Field. Because the game, its state stack and the static Stats
 * outlive each test, every test begins with StartLevel, which resets what the level's start would
 * otherwise inherit. Hold and Release change the keyboard only for the frames run afterwards,
 * while Press spends two frames, one down and one up. A test that leaves another state on top is
 * undone by the next Start, which pops the whole stack.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Aether.Components;
using Aether.GameEntities;
using Aether.GameStates;
using Aether.Renderables;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Aether.Tests
{
    /// <summary>
    /// Joining the "game" collection gives every test here the same GameDriver fixture, and xUnit
    /// runs tests of one collection one after another, never in parallel.
    /// </summary>
    [Collection("game")]
    public class LevelTests
    {
        private readonly GameDriver _driver;

        public LevelTests(GameDriver driver)
        {
            _driver = driver;
        }

        /// <summary>
        /// The difficulty is set before Start runs the level's first frames, so the sets and
        /// attacks built at start follow it. SetsInfoList is static and keeps entries from earlier
        /// tests, so it is emptied here for counts such as the one checked after the first set
        /// ends.
        /// </summary>
        private Level1 StartLevel(int difficulty)
        {
            _driver.Game._gameDifficulty = difficulty;
            Stats.SetsInfoList.Clear();
            return _driver.Start(new Level1(_driver.Game));
        }

        /// <summary>
        /// A component of another type throws InvalidCastException here, while a missing component
        /// stays null.
        /// </summary>
        private static T Cmp<T>(Entity entity, CmpType type) where T : Component => (T)entity.GetComponent(type);

        [Fact]
        public void LevelStartBuildsPlayerBossCamerasBackgroundHudAndMusicForEachDifficulty()
        {
            // Both arrays are indexed by difficulty minus one, so difficulty 2 expects 3 sets and
            // 12 attacks.
            int[] setsPerDifficulty = { 2, 3, 5 };
            int[] attacksPerDifficulty = { 8, 12, 18 };
            for (int difficulty = 1; difficulty <= 3; difficulty++)
            {
                Level1 level = StartLevel(difficulty);
                Assert.Equal(EntityType.PLAYER, level.Player.Type);
                Assert.Equal("boss1", Cmp<StaticModel>(level.Boss, CmpType.RENDERABLE).ModelName);
                BossLives lives = Cmp<BossLives>(level.Boss, CmpType.BOSS_LIVES);
                Assert.Equal(setsPerDifficulty[difficulty - 1], GameDriver.Field<Queue<SetInfo>>(lives, "_setList").Count);
                // The queue is expected to hold one attack fewer than the total, so by the time
                // the level has started one attack has already been taken from it; at difficulty 1
                // that is 8 - 1 = 7.
                Assert.Equal(attacksPerDifficulty[difficulty - 1] - 1, GameDriver.Field<Queue<Action>>(lives, "_actionList").Count);
                Assert.NotNull(level._normalCamera.GetComponent(CmpType.CAMERA));
                Assert.NotNull(level._backgroundCamera.GetComponent(CmpType.CAMERA));
                // Assert.Equal compares the sequences in order, so the sky box must come before
                // both terrain cylinders among the active entities in the background bucket.
                Assert.Equal(new[] { "skyBox", "terrainCyl", "terrainCyl" },
                    level.EntityManager.ActiveEntityList.Select(e => e.GetComponent(CmpType.RENDERABLE) as StaticModel)
                        .Where(m => m != null && GameDriver.Field<Dictionary<RenderBucket, string>>(m, "_bucketList").ContainsKey(level.BackgroundBucket))
                        .Select(m => m.ModelName));
                Assert.Equal(2, level.EntityManager.ActiveEntityList.Count(e => e.GetComponent(CmpType.ROTATOR) != null));
                Assert.Contains(level.EntityManager.ActiveEntityList, e => e.GetComponent(CmpType.RENDERABLE) is BillboardSprite b && b.CurrentAnimation == "sky_animation");
                Assert.Single(GameDriver.Sprites(level, "backHUD"));
                Assert.Single(GameDriver.Sprites(level, "witchportraitsheet"));
                Assert.Equal(3, GameDriver.Sprites(level, "lifebar_animation").Count());
                Assert.Equal("musicloop", _driver.Game.Music.Cue.Name);
                Assert.True(_driver.Game.Music.Cue.IsPlaying);
                // The fade sprite starts fully opaque and must be fully transparent within fifteen
                // frames.
                Assert.Equal(255, GameDriver.FadeAlpha(level));
                _driver.Frames(15);
                Assert.Equal(0, GameDriver.FadeAlpha(level));
            }
        }

        [Fact]
        public void ScoreRisesByOnePerFrameAndIsDrawnWithEightDigits()
        {
            StartLevel(1);
            long score = Stats.Score;
            _driver.Frames(10);
            // The score gains exactly one per frame, so ten frames add ten.
            Assert.Equal(score + 10, Stats.Score);
            var texts = GameDriver.Field<Queue<TextString>>(_driver.Game.TextManager, "_stringList");
            // D8 pads with zeros to eight digits, so a score of 42 must be drawn as "SCORE:
            // 00000042".
            Assert.Contains(texts, t => t.Text == "SCORE: " + Stats.Score.ToString("D8"));
        }

        [Fact]
        public void KeyboardMovesTheFocusedMoveIsSlowerAndThePlayerStaysInBounds()
        {
            Level1 level = StartLevel(1);
            Entity player = level.Player;
            _driver.Hold(Keys.Right);
            // Three frames with Right held come before the measured frame, so the step is taken
            // from steady movement.
            _driver.Frames(3);
            float x = player.Position.X;
            _driver.Frames(1);
            float step = player.Position.X - x;
            // Single throws unless exactly one child entity carries MAKE_VISIBLE_ON_FOCUS.
            Component indicator = player._childEntityList.Values.Single(c => c.GetComponent(CmpType.MAKE_VISIBLE_ON_FOCUS) != null).GetComponent(CmpType.RENDERABLE);
            Assert.False(indicator.IsActive);
            _driver.Hold(Keys.LeftShift);
            // Two frames with LeftShift held come before the next measured frame, so the focused
            // speed is in effect.
            _driver.Frames(2);
            x = player.Position.X;
            _driver.Frames(1);
            float focusedStep = player.Position.X - x;
            // The bullet indicator shows only while focusing.
            Assert.True(indicator.IsActive);
            _driver.Release(Keys.Right, Keys.LeftShift);
            _driver.Frames(2);
            Assert.False(indicator.IsActive);
            // One frame moves the player about 200 units, and 100 while focusing; precision 1
            // rounds both to one decimal place.
            Assert.Equal(200, step, 1);
            Assert.Equal(100, focusedStep, 1);

            _driver.Hold(Keys.Up);
            _driver.Frames(2);
            Assert.True(player.Position.Y > -5000);
            _driver.Release(Keys.Up);
            _driver.Hold(Keys.Left, Keys.Down);
            // Three hundred frames of Left and Down drive the player into the corner of its
            // bounds, where the frustum must still contain it.
            _driver.Frames(300);
            _driver.Release(Keys.Left, Keys.Down);
            Assert.Equal(ContainmentType.Contains, level.Camera.Frustum.Contains(player.PositionWorld));
            Vector3 corner = player.Position;
            _driver.Frames(1);
            // With no keys held, one more frame must leave the player where it stopped, so no
            // movement carries over after release.
            Assert.Equal(corner, player.Position);
        }

        [Fact]
        public void ShootingFiresMoreBulletsAtEachPowerLevel()
        {
            Level1 level = StartLevel(1);
            PowerBar power = level.Player._childEntityList.Values.Select(c => c.GetComponent(CmpType.POWER_BAR_BE_GREAT) as PowerBar).Single(p => p != null);
            // The player starts below the window, where its bullets would leave it at once.
            _driver.Hold(Keys.Up);
            // Up is held for at most 100 frames while the player is outside BulletBoundry, then
            // for three more frames so it is well inside.
            for (int i = 0; i < 100 && level.Camera.BulletBoundry.Contains(level.Player.Position) != ContainmentType.Contains; i++)
                _driver.Frames(1);
            _driver.Frames(3);
            _driver.Release(Keys.Up);
            // Shots empties the player bullets, sets the power, lets two frames pass, then counts
            // the bullets added by four frames of Z and one frame after release.
            int Shots(float powerValue)
            {
                level.PlayerBullets.RecycleAll();
                power.Power = powerValue;
                _driver.Frames(2);
                int before = level.PlayerBullets.ActiveEntityList.Count;
                // The fire rate allows a shot every second frame, and every second shot adds the
                // homing volley.
                _driver.Hold(Keys.Z);
                _driver.Frames(4);
                _driver.Release(Keys.Z);
                _driver.Frames(1);
                return level.PlayerBullets.ActiveEntityList.Count - before;
            }
            // At power 10 the four frames give two single shots and one homing volley of two, 1 +
            // 1 + 2 = 4; power 60 doubles the normal shot, and power 100 also doubles the volley.
            Assert.Equal(1 + 1 + 2, Shots(10));
            Assert.Equal(2 + 2 + 2, Shots(60));
            Assert.Equal(2 + 2 + 4, Shots(100));
            Assert.All(level.PlayerBullets.ActiveEntityList, b => Assert.Equal(EntityType.PLAYER_BULLET, b.Type));
        }

        [Fact]
        public void BombClearsBulletsCostsThirtyAndHurtsTheBoss()
        {
            Level1 level = StartLevel(1);
            // A hundred and twenty frames give the boss time to fill the enemy bullet list before
            // the bomb.
            _driver.Frames(120);
            Assert.NotEmpty(level.EnemyBullets.ActiveEntityList);
            BombBar bomb = level.Player._childEntityList.Values.Select(c => c.GetComponent(CmpType.BOMB_BAR_BE_GOOD) as BombBar).Single(b => b != null);
            HealthComponent health = Cmp<HealthComponent>(level.Boss, CmpType.HEALTH_COMPONENT);
            float before = health.Health;
            float bombPower = bomb.Power;
            _driver.Press(Keys.X);
            // The bomb takes a quarter of the boss's maximum health, so with a maximum of 1000 the
            // health falls by 250.
            Assert.Equal(before - health.MaxHealth * 0.25f, health.Health, 1);
            // The range lets the bar fall by 30 and regain at most 0.1 during the frames of the
            // press.
            Assert.InRange(bomb.Power, bombPower - 30, bombPower - 29.9f);
            // Bullets marked DoNotRecycle and bullets with an age of 2 or less may remain, since
            // the boss can fire again after the bomb.
            Assert.DoesNotContain(level.EnemyBullets.ActiveEntityList, b => !b.DoNotRecycle && b.Age > 2);
        }

        [Fact]
        public void BossAttacksFireScriptedBulletsAndSetsAdvanceAsLivesAreLost()
        {
            Level1 level = StartLevel(1);
            _driver.Frames(120);
            List<Entity> bullets = level.EnemyBullets.ActiveEntityList.ToList();
            Assert.NotEmpty(bullets);
            var positions = bullets.Select(b => b.Position).ToList();
            _driver.Frames(1);
            // IndexOf finds each bullet's place in the snapshot, so the test holds when at least
            // one bullet that is still active has moved in one frame.
            Assert.Contains(bullets, b => b.IsActive && b.Position != positions[bullets.IndexOf(b)]);

            BossLives lives = Cmp<BossLives>(level.Boss, CmpType.BOSS_LIVES);
            var sets = GameDriver.Field<Queue<SetInfo>>(lives, "_setList");
            Assert.Equal(1, sets.Peek().CurAttack);
            for (int attack = 2; attack <= 4; attack++)
            {
                // Each F1 press ends the current attack, taking the first set from attack 1 to
                // attack 4.
                _driver.Press(Keys.F1);
                Assert.Equal(attack, sets.Peek().CurAttack);
            }
            // A fifth press ends the first set at difficulty 1: the next set starts at attack 1,
            // and SetsInfoList then holds two entries.
            _driver.Press(Keys.F1);
            Assert.Equal(2, Stats.SetsInfoList.Count);
            Assert.Equal(1, sets.Peek().CurAttack);
        }

        [Fact]
        public void BossDefeatedShowsResultsAndEnterReturnsToTheMenu()
        {
            Level1 level = StartLevel(3);
            // Difficulty 3 has 18 attacks, so at most 18 presses end the fight; the loop stops as
            // soon as the state is no longer the level.
            for (int life = 0; life < 18 && _driver.State == level; life++)
                _driver.Press(Keys.F1);
            var results = Assert.IsType<ResultScreen>(_driver.State);
            var texts = GameDriver.Field<Queue<TextString>>(_driver.Game.TextManager, "_stringList");
            // The results text must run from set 1 to set 5, one line per set at difficulty 3.
            Assert.Contains(texts, t => t.Text.StartsWith("Final Results: \n Set 1 Clear Score: ") && t.Text.Contains("Set 5 Clear Score: "));
            _driver.Press(Keys.Enter);
            Assert.IsType<MainMenu>(_driver.State);
            // Enter on the results leaves the main menu as the only state on the stack.
            Assert.Single(_driver.Stack);
        }

        [Fact]
        public void EnterPausesAfterTwentyFramesAndResumesWithTheMusic()
        {
            Level1 level = StartLevel(1);
            // An Enter pressed in the first frames after start does not pause the level; one
            // pressed after twenty more frames does.
            _driver.Press(Keys.Enter);
            Assert.Same(level, _driver.State);
            _driver.Frames(20);
            _driver.Press(Keys.Enter);
            PausedState paused = Assert.IsType<PausedState>(_driver.State);
            Assert.Single(GameDriver.Sprites(paused, "pause"));
            Assert.True(_driver.Game.Music.Cue.IsPaused);
            long score = Stats.Score;
            _driver.Frames(20);
            // While paused the level does not update, so twenty frames leave the score unchanged.
            Assert.Equal(score, Stats.Score);
            _driver.Press(Keys.Enter);
            Assert.Same(level, _driver.State);
            Assert.True(_driver.Game.Music.Cue.IsPlaying && !_driver.Game.Music.Cue.IsPaused);
            Assert.True(Stats.Score > score);
        }

        [Fact]
        public void F11SwitchesToTheFreeCameraAndBack()
        {
            Level1 level = StartLevel(1);
            _driver.Frames(20);
            // The free camera turns motion blur off and pauses the music, and F11 again restores
            // both.
            _driver.Press(Keys.F11);
            Assert.IsType<FreeCameraState>(_driver.State);
            Assert.False(_driver.Game.MotionBlurEnabled);
            Assert.True(_driver.Game.Music.Cue.IsPaused);
            _driver.Frames(20);
            _driver.Press(Keys.F11);
            Assert.Same(level, _driver.State);
            Assert.True(_driver.Game.MotionBlurEnabled);
            Assert.False(_driver.Game.Music.Cue.IsPaused);
        }

        [Fact]
        public void F8RunsTheCinematicCameraAndReturnsToPlay()
        {
            Level1 level = StartLevel(1);
            _driver.Frames(20);
            _driver.Press(Keys.F8);
            Assert.IsType<CinematicCameraState>(_driver.State);
            int frames = 0;
            // The loop is capped at 1000 frames, and the cinematic must hand back to the level
            // after 400 to 600 of them.
            while (_driver.State != level && frames++ < 1000)
                _driver.Frames(1);
            Assert.Same(level, _driver.State);
            Assert.InRange(frames, 400, 600);
            // The level fades back in over its enemy bullet bucket, and only there.
            var fade = (HUDRenderable)level._fade.Owner.GetComponent(CmpType.HUD_RENDERABLE);
            Assert.Contains(fade, GameDriver.Field<List<HUDRenderable>>(level.EnemyBulletBucket, "_hudRenderableList"));
            Assert.DoesNotContain(fade, GameDriver.Field<List<HUDRenderable>>(level.DefaultBucket, "_hudRenderableList"));
        }

        [Fact]
        public void TheMouseWheelMovesATurnedCameraAlongZAndKeepsItsDirection()
        {
            Level1 level = StartLevel(1);
            Camera camera = level.Camera;
            // The camera is turned first, so the check below shows the wheel moves it along world
            // Z, not along its own view direction.
            camera.RotateYawPitch(60, 30);
            Vector3 position = camera.Position;
            Vector3 forward = Matrix.Invert(camera.View).Forward;
            FieldInfo scroll = typeof(Mouse).GetField("ScrollY", BindingFlags.Static | BindingFlags.NonPublic);
            // Adding 120 to the private ScrollY moves the wheel one notch, which must move the
            // camera 1500 units towards negative Z.
            scroll.SetValue(null, (int)scroll.GetValue(null) + 120);
            _driver.Frames(1);
            Matrix eye = Matrix.Invert(camera.View);
            Assert.Equal(position.Z - 1500, camera.Position.Z, 1);
            // The position and the view must still agree: the inverted view's translation stays
            // within one unit of Position, and its forward vector is unchanged.
            Assert.True(Vector3.Distance(camera.Position, eye.Translation) < 1);
            Assert.True(Vector3.Distance(forward, eye.Forward) < 0.001f);
        }

        [Fact]
        public void DebugKeysEmptyBossHealthToggleInvulnerabilityFillBarsAndMoveTheLight()
        {
            Level1 level = StartLevel(1);
            HealthComponent health = Cmp<HealthComponent>(level.Boss, CmpType.HEALTH_COMPONENT);
            var sets = GameDriver.Field<Queue<SetInfo>>(Cmp<BossLives>(level.Boss, CmpType.BOSS_LIVES), "_setList");
            _driver.Press(Keys.F1);
            // F1 moves the boss on to attack 2, and the new attack starts with full health.
            Assert.Equal(2, sets.Peek().CurAttack);
            Assert.Equal(health.MaxHealth, health.Health);

            Flash flash = Cmp<Flash>(level.Player, CmpType.FLASH);
            bool active = flash.IsActive;
            _driver.Press(Keys.F2);
            // F2 turns the player's Flash component on or off, so two presses bring it back to
            // where it started.
            Assert.Equal(!active, flash.IsActive);
            _driver.Press(Keys.F2);
            Assert.Equal(active, flash.IsActive);

            PowerBar power = level.Player._childEntityList.Values.Select(c => c.GetComponent(CmpType.POWER_BAR_BE_GREAT) as PowerBar).Single(p => p != null);
            BombBar bomb = level.Player._childEntityList.Values.Select(c => c.GetComponent(CmpType.BOMB_BAR_BE_GOOD) as BombBar).Single(b => b != null);
            power.Power = 5;
            bomb.Power = 5;
            // Both bars start at 5, so F4 is seen to fill them to their maxima rather than leave
            // them where they were.
            _driver.Press(Keys.F4);
            Assert.Equal(power.MaxPower, power.Power);
            Assert.Equal(bomb._maxPower, bomb.Power);

            _driver.Press(Keys.P);
            // P puts the light at the camera's position.
            Assert.Equal(level.Camera.Position, _driver.Game.LightPos);
        }
    }
}
