/*
 * Checks the game's rules by running Level1 through the shared GameDriver one frame at a time,
 * then reading components, entity pools and the static Stats. Most tests begin with QuietLevel,
 * spawn bullets through Util, call _driver.Frames and assert on what changed. Body builds bare
 * physics entities whose Recorder keeps every message the physics engine sends them, and Hits
 * reduces those messages to collision partners. Private fields and queues are read through
 * GameDriver.Field. Because the game and Stats outlive each test, counters are read as
 * before-values rather than assumed to start at zero.
 */
using System.Collections.Generic;
using System.Linq;
using Aether.CmpMessages;
using Aether.Components;
using Aether.GameEntities;
using Aether.GameStates;
using Microsoft.Xna.Framework;
using Xunit;

namespace Aether.Tests
{
    /// <summary>
    /// Tests in the "game" collection never run in parallel with one another, which these tests
    /// depend on because they share one game and the static Stats.
    /// </summary>
    [Collection("game")]
    public class RulesTests
    {
        /// <summary>
        /// One driver serves the whole collection, so a level or state left by one test is still
        /// current when the next test starts.
        /// </summary>
        private readonly GameDriver _driver;

        public RulesTests(GameDriver driver)
        {
            _driver = driver;
        }

        /// <summary>A level whose boss fires nothing, so the tests' own bullets are the only ones.</summary>
        private Level1 QuietLevel()
        {
            // The difficulty is set before Start builds the level. Clearing SetsInfoList makes
            // index 0 the first set of this run, which the boss test relies on.
            _driver.Game._gameDifficulty = 1;
            Stats.SetsInfoList.Clear();
            Level1 level = _driver.Start(new Level1(_driver.Game));
            // Clearing the scripter stops the boss's attack scripts, and RecycleAll removes any
            // bullets it has already fired.
            level.Boss.Scripter.Clear();
            level.EnemyBullets.RecycleAll();
            _driver.Frames(1);
            return level;
        }

        /// <summary>Keeps the messages its owner receives.</summary>
        private class Recorder : Component
        {
            /// <summary>
            /// Messages are kept in arrival order, so tests can compare exact sequences of hits and
            /// grazes.
            /// </summary>
            public readonly List<CmpMessage> Messages = new List<CmpMessage>();

            /// <summary>
            /// The base type matches the AURA_VISIBLE slot that Body adds the recorder under.
            /// </summary>
            public Recorder()
                : base(CmpType.AURA_VISIBLE)
            {
            }

            public override bool ProcessMessage(CmpMessage msg)
            {
                Messages.Add(msg);
                return true;
            }
        }

        /// <summary>
        /// The entity gets only a scene object, a recorder and physics, with no health or bullet
        /// logic, so the engine's messages have no effect beyond being recorded.
        /// </summary>
        private static (Entity entity, Recorder recorder) Body(GameState state, CollideType type, EntityType entityType, Vector3 position)
        {
            Entity entity = state.EntityManager.New();
            entity.Type = entityType;
            Util.InitSceneObjectComponent(entity, position);
            // Update turns the local position just set into the world transform, so the body is at
            // that spot before the first physics step.
            entity.SceneObject.Update();
            Recorder recorder = entity.AddComponent<Recorder>(CmpType.AURA_VISIBLE);
            // The collide type alone decides which of the bodies below touch, graze or ignore one
            // another.
            entity.AddComponent<Physics>(CmpType.PHYSICS).InitPhysics(type);
            return (entity, recorder);
        }

        /// <summary>
        /// Only MsgCollision messages count, so graze messages to the same recorder are left out.
        /// </summary>
        private static IEnumerable<Entity> Hits(Recorder recorder) => recorder.Messages.OfType<MsgCollision>().Select(m => m.CollidedWith);

        [Fact]
        public void PhysicsEngineMovesByForceAndCollidesAndGrazesByCollideType()
        {
            Level1 level = QuietLevel();
            // The engine is installed before the bodies are made, and the exact hit lists below
            // rely on it holding only those bodies.
            var engine = new PhysicsEngine(_driver.Game);
            level.PhysicsEngine = engine;
            // The bodies are spaced to separate the cases: the enemy bullet at 150 touches the
            // player; the grazer at 1000 is in graze range only; the player bullet at 100 has a
            // type that ignores the player; the NONE body shares the player's spot.
            var player = Body(level, CollideType.PLAYER, EntityType.PLAYER, new Vector3(0, 0, 0));
            var enemyBullet = Body(level, CollideType.ENEMY_BULLET, EntityType.ENEMY_BULLET, new Vector3(150, 0, 0));
            var grazer = Body(level, CollideType.ENEMY_BULLET, EntityType.ENEMY_BULLET, new Vector3(1000, 0, 0));
            var playerBullet = Body(level, CollideType.PLAYER_BULLET, EntityType.PLAYER_BULLET, new Vector3(0, 100, 0));
            var enemy = Body(level, CollideType.ENEMY, EntityType.BOSS1, new Vector3(0, 5000, 0));
            var farBullet = Body(level, CollideType.PLAYER_BULLET, EntityType.PLAYER_BULLET, new Vector3(0, 7000, 0));
            var nothing = Body(level, CollideType.NONE, EntityType.NONE, new Vector3(0, 0, 0));

            // A single update turns this force into a 1500-unit move, 7000 − 1500 = 5500, which
            // puts the bullet 500 from the enemy at 5000 instead of 2000.
            farBullet.entity.Physics.AddForce(new Vector3(0, -1500, 0));
            engine.Update();

            Assert.Equal(new Vector3(0, 5500, 0), farBullet.entity.Position);
            Assert.Equal(new[] { enemyBullet.entity }, Hits(player.recorder));
            Assert.Equal(new[] { player.entity }, Hits(enemyBullet.recorder));
            // Every grazeable enemy bullet inside the graze sphere counts; in play, a bullet that hits
            // is recycled by then.
            Assert.Equal(new[] { enemyBullet.entity, grazer.entity }, player.recorder.Messages.OfType<MsgGraze>().Select(m => m.GrazedWith));
            // The grazer is graze-only: it never receives a collision.
            Assert.Empty(Hits(grazer.recorder));
            Assert.Empty(Hits(playerBullet.recorder));
            // A NONE body gets no messages at all, even at the same position as the player.
            Assert.Empty(nothing.recorder.Messages);
            // The move comes before the test, so the moved bullet reaches the enemy.
            Assert.Equal(new[] { farBullet.entity }, Hits(enemy.recorder));
            Assert.Equal(new[] { enemy.entity }, Hits(farBullet.recorder));

            // A bullet is grazed once; the touching one keeps colliding unless it stops being collideable.
            player.recorder.Messages.Clear();
            // The second update repeats the touching collision but adds no new graze.
            engine.Update();
            Assert.Equal(new[] { enemyBullet.entity }, Hits(player.recorder));
            Assert.Empty(player.recorder.Messages.OfType<MsgGraze>());
            // Turning IsCollideable off is enough to stop the repeated collision on the next
            // update.
            player.entity.Physics.IsCollideable = false;
            player.recorder.Messages.Clear();
            engine.Update();
            Assert.Empty(Hits(player.recorder));
        }

        [Fact]
        public void PlayerBulletsHurtTheBossAndEnemyBulletsHitThePlayerAndAreRecycled()
        {
            Level1 level = QuietLevel();
            HealthComponent health = (HealthComponent)level.Boss.GetComponent(CmpType.HEALTH_COMPONENT);
            // With no invulnerability and a known health of 100, a single red bullet hit is
            // measurable: 100 falls to 98.5, so the damage is 1.5.
            health.InvulTime = 0;
            health.Health = 100;
            float before = health.Health;
            // The shot is spawned at the boss's own position, so it hits during the next frames.
            Entity shot = Util.CreatePlayerBullet(level.Boss.Position.X, level.Boss.Position.Y, 0, "redBullet");
            _driver.Frames(2);
            Assert.Equal(before - 1.5f, health.Health, 3);
            // The shot is recycled by its impact.
            Assert.True(shot.IsRecycled);

            int hits = Stats.HitCount;
            // An enemy bullet spawned on the player hits at once. The player stops being
            // collideable right away, while HitCount only rises once the 60 frames below have
            // passed.
            Entity bullet = Util.CreateBullet(level.Player.Position, "greenBullet");
            _driver.Frames(2);
            Assert.True(bullet.IsRecycled);
            Assert.False(level.Player.Physics.IsCollideable);
            // The parry window passes without a parry, so the hit lands.
            _driver.Frames(60);
            Assert.Equal(hits + 1, Stats.HitCount);

            // In this game's angles, 90 degrees points along +y, so at 1000 per frame this bullet,
            // already at y 14000, leaves the play area and is recycled within three frames.
            Entity leaving = Util.CreateBullet(new Vector3(0, 14000, 0), "greenBullet");
            ((BulletMove)leaving.GetComponent(CmpType.BULLET_MOVE)).InitBulletMove(DirType.ABSOLUTE, 90, SpeedType.ABSOLUTE, 1000);
            _driver.Frames(3);
            Assert.True(leaving.IsRecycled);
        }

        [Fact]
        public void GrazingFillsPowerAndCountsGrazes()
        {
            Level1 level = QuietLevel();
            PowerBar power = level.Player._childEntityList.Values.Select(c => c.GetComponent(CmpType.POWER_BAR_BE_GREAT) as PowerBar).Single(p => p != null);
            // A known starting power makes the gain from a single graze visible.
            power.Power = 10;
            long grazes = Stats.GrazeCount;
            // The 1000-unit offset matches the grazer in the physics test: close enough to graze,
            // too far to hit.
            Util.CreateBullet(level.Player.Position + new Vector3(1000, 0, 0), "greenBullet");
            _driver.Frames(2);
            Assert.Equal(grazes + 1, Stats.GrazeCount);
            // One graze lifts power from 10 to about 12.
            Assert.InRange(power.Power, 12, 12.1f);
        }

        [Fact]
        public void HealthLosesALifeAtZeroAndBossLivesMoveThroughSetsToDeath()
        {
            Level1 level = QuietLevel();
            HealthComponent health = (HealthComponent)level.Boss.GetComponent(CmpType.HEALTH_COMPONENT);
            // Peek on this private queue gives the boss's current set, and its CurAttack gives the
            // attack within that set.
            var sets = GameDriver.Field<Queue<SetInfo>>(level.Boss.GetComponent(CmpType.BOSS_LIVES), "_setList");
            // While invulnerable, a player bullet does no damage.
            health.InvulTime = 5;
            health.ProcessMessage(new MsgCollision(Util.CreatePlayerBullet(0, 0, 0, "redBullet")));
            Assert.Equal(health.MaxHealth, health.Health);
            health.InvulTime = 0;
            // With invulnerability off, a collision with the player ship still leaves the boss's
            // health full.
            health.ProcessMessage(new MsgCollision(level.Player));
            Assert.Equal(health.MaxHealth, health.Health);

            // Each time health is set to zero, the next frame moves on to the next attack and
            // refills health, taking attacks 1→2→3→4.
            for (int attack = 2; attack <= 4; attack++)
            {
                health.Health = 0;
                _driver.Frames(1);
                Assert.Equal(attack, sets.Peek().CurAttack);
                Assert.Equal(health.MaxHealth, health.Health);
            }
            // Setting Score to 0 first means the value checked below comes only from finishing
            // this set.
            SetInfo first = Stats.SetsInfoList[0];
            first.Score = 0;
            health.Health = 0;
            _driver.Frames(1);
            // Killing attack 4 opens the second set at attack 1 and adds its SetInfo, so the list
            // grows to 2.
            Assert.Equal(1, sets.Peek().CurAttack);
            Assert.Equal(2, Stats.SetsInfoList.Count);
            // The set's final score holds both the no-damage and the clear bonus it shows.
            Assert.Equal(first.NoDamageBonus + first.ClearBonus, first.Score);
            // These three kills take the second set from attack 1 to attack 4, and the level stays
            // current. The kill at 181 ends attack 4, so this boss runs two sets of four attacks
            // before the result screen.
            for (int attack = 2; attack <= 4; attack++)
            {
                health.Health = 0;
                _driver.Frames(1);
            }
            Assert.Same(level, _driver.State);
            health.Health = 0;
            _driver.Frames(1);
            Assert.IsType<ResultScreen>(_driver.State);
        }

        /// <summary>
        /// Tests treat the order of the active list as the order in which bullets were fired.
        /// </summary>
        private List<BulletMove> Fired(Level1 level) =>
            level.EnemyBullets.ActiveEntityList.Select(b => (BulletMove)b.GetComponent(CmpType.BULLET_MOVE)).ToList();

        [Fact]
        public void FireDirectionsFollowTheirTypes()
        {
            Level1 level = QuietLevel();
            // The shooter is itself a bullet at speed 0 heading 100 degrees. DoNotRecycle keeps it
            // alive while its script fires.
            Entity shooter = Util.CreateBullet(new Vector3(3000, 0, 0), "greenBullet");
            ((BulletMove)shooter.GetComponent(CmpType.BULLET_MOVE)).InitBulletMove(DirType.ABSOLUTE, 100, SpeedType.ABSOLUTE, 0);
            shooter.DoNotRecycle = true;
            Action script = Action.Default();
            script.Fire(DirType.ABSOLUTE, new Number(30), SpeedType.ABSOLUTE, new Number(50));
            // SEQUENCE adds to the previous shot, giving 30 + 15 = 45 degrees and 50 + 5 = 55
            // speed. RELATIVE adds to the shooter's own heading: 100 + 10 = 110.
            script.Fire(DirType.SEQUENCE, new Number(15), SpeedType.SEQUENCE, new Number(5));
            script.Fire(DirType.RELATIVE, new Number(10), SpeedType.ABSOLUTE, new Number(50));
            script.Fire(DirType.AIM, new Number(0), SpeedType.ABSOLUTE, new Number(50));
            shooter.AddAction(script);
            _driver.Frames(2);

            // The shooter's own BulletMove is in the same pool, so it is filtered out by owner.
            List<BulletMove> fired = Fired(level).Where(b => b.Owner != shooter).ToList();
            Assert.Equal(new float[] { 30, 45, 110 }, fired.Take(3).Select(b => b.Direction));
            Assert.Equal(55, fired[1].Speed);
            Vector3 toPlayer = Vector3.Normalize(level.Player.Position - shooter.Position);
            float aim = fired[3].Direction;
            // The aimed heading is in degrees, with cos giving x and sin giving y, so 0 degrees is
            // +x and the shot must point along the unit vector to the player.
            Assert.Equal(toPlayer.X, System.MathF.Cos(MathHelper.ToRadians(aim)), 3);
            Assert.Equal(toPlayer.Y, System.MathF.Sin(MathHelper.ToRadians(aim)), 3);
        }

        [Fact]
        public void SequenceTurnsByItsIncrementEveryFrameOfTheChange()
        {
            QuietLevel();
            Entity bullet = Util.CreateBullet(new Vector3(0, 0, 0), "greenBullet");
            BulletMove move = (BulletMove)bullet.GetComponent(CmpType.BULLET_MOVE);
            move.InitBulletMove(DirType.ABSOLUTE, 0, SpeedType.ABSOLUTE, 0);
            // Turning to 90 over 10 frames finishes within the 12 frames allowed.
            move.ChangeDirection(DirType.ABSOLUTE, 90, 10);
            _driver.Frames(12);
            Assert.Equal(90, move.Direction, 1);
            // A SEQUENCE change of 5 over 4 frames adds 5 degrees on each frame of the change.
            move.ChangeDirection(DirType.SEQUENCE, 5, 4);
            var turns = new List<float>();
            for (int i = 0; i < 10; i++)
            {
                float direction = move.Direction;
                _driver.Frames(1);
                turns.Add(move.Direction - direction);
            }
            // Each frame of the change adds the increment; then the heading holds.
            Assert.All(turns.TakeWhile(t => t != 0), t => Assert.Equal(5, t, 3));
            // The range allows one frame either side for when the change starts and stops.
            Assert.InRange(turns.Count(t => t != 0), 4, 6);
            Assert.All(turns.SkipWhile(t => t != 0), t => Assert.Equal(0, t));
        }

        [Fact]
        public void RepeatWaitAndVanishRunTheirScripts()
        {
            Level1 level = QuietLevel();
            Entity shooter = Util.CreateBullet(new Vector3(3000, 0, 0), "greenBullet");
            ((BulletMove)shooter.GetComponent(CmpType.BULLET_MOVE)).InitBulletMove(DirType.ABSOLUTE, 0, SpeedType.ABSOLUTE, 0);
            // Each volley fires one still bullet and then waits 10 frames. The script repeats the
            // volley three times and then vanishes the shooter.
            Action volley = Action.Default();
            volley.Fire(DirType.ABSOLUTE, new Number(0), SpeedType.ABSOLUTE, new Number(0));
            volley.Wait(10);
            Action script = Action.Default();
            script.Repeat(volley, 3);
            script.Vanish();
            shooter.AddAction(script);

            // Only bullets whose owner is still active are counted, and the shooter itself is left
            // out.
            int Count() => Fired(level).Count(b => b.Owner != shooter && b.Owner.IsActive);
            _driver.Frames(2);
            Assert.Equal(1, Count());
            // One more bullet appears after each 10-frame wait: 1, then 2, then 3.
            _driver.Frames(10);
            Assert.Equal(2, Count());
            _driver.Frames(10);
            Assert.Equal(3, Count());
            // After the third shot, the last wait still runs, so the shooter is not yet recycled.
            Assert.False(shooter.IsRecycled);
            _driver.Frames(12);
            // Vanish recycles the shooter. Its speed-0 bullets stay active, so the count is still
            // 3.
            Assert.Equal(3, Count());
            Assert.True(shooter.IsRecycled);
        }

        [Fact]
        public void HomingShotsTurnTowardTheirTargetAndExpireAfterTheirLifeTime()
        {
            Level1 level = QuietLevel();
            PlayerShooting shooting = (PlayerShooting)level.Player.GetComponent(CmpType.PLAYER_SHOOTING);
            Entity Fire(Entity target)
            {
                shooting.FireHomingShot(target, 0, 0.1f, 600);
                _driver.Frames(1);
                // The shot just fired is taken as the last active player bullet that has an
                // ENEMY_HOMING component.
                return level.PlayerBullets.ActiveEntityList.Last(b => b.GetComponent(CmpType.ENEMY_HOMING) != null);
            }

            Entity shot = Fire(level.Boss);
            // The miss is the angle, in radians, between the shot's last one-frame move and the
            // direction from the shot to the boss.
            float Miss()
            {
                Vector3 start = shot.Position;
                _driver.Frames(1);
                Vector3 heading = Vector3.Normalize(shot.Position - start);
                return System.MathF.Acos(Vector3.Dot(heading, Vector3.Normalize(level.Boss.Position - shot.Position)));
            }
            // The angle between its heading and the boss shrinks with every update.
            float miss = Miss();
            for (int i = 0; i < 8; i++)
            {
                float next = Miss();
                Assert.True(next < miss);
                miss = next;
            }

            level.PlayerBullets.RecycleAll();
            // Circling a post beside the ship, a shot stays in the window until its 200 updates are over.
            Entity post = level.EntityManager.New();
            Util.InitSceneObjectComponent(post, level.Player.Position + new Vector3(3000, 0, 0));
            Entity circling = Fire(post);
            // Counting the frame inside Fire, this is 191 updates, still under the lifetime; 12
            // more bring it to 203 and past it.
            _driver.Frames(190);
            Assert.False(circling.IsRecycled);
            _driver.Frames(12);
            Assert.True(circling.IsRecycled);
        }

        [Fact]
        public void ARecycledBossStartsItsSetsAfresh()
        {
            Level1 level = QuietLevel();
            Entity boss = level.Boss;
            boss.Recycle();
            // Handling the queue now moves the recycled boss into the pool straight away, so the
            // next CreateBoss can reuse it.
            level.EntityManager.HandleQueuedEntities();
            Entity reused = Util.CreateBoss(1.0f, "boss1");
            Assert.Same(boss, reused);
            BossLives lives = (BossLives)reused.GetComponent(CmpType.BOSS_LIVES);
            lives.StartSet(1, 0, 0);
            lives.AddAttack(Action.Default());
            lives.Begin();
            // Single confirms that the reused boss starts with only the new set and carries no
            // sets from its earlier life.
            SetInfo set = GameDriver.Field<Queue<SetInfo>>(lives, "_setList").Single();
            Assert.Equal(1, set.NumAttacks);
            // The new set is also the last entry in Stats, so it is the same object in both
            // places.
            Assert.Same(set, Stats.SetsInfoList.Last());
        }

        [Fact]
        public void EntitiesRecycledStillQueuedReturnToThePoolAndRecycledOnesDispose()
        {
            Level1 level = QuietLevel();
            // This private list is the pool of recycled bullets.
            var pool = GameDriver.Field<List<Entity>>(level.EnemyBullets, "_inactiveEntityList");
            Entity bullet = Util.CreateBullet(new Vector3(0, 3000, 0), "greenBullet");
            level.EnemyBullets.RecycleAll();
            Entity bomb = Util.CreateBullet(new Vector3(0, 3000, 0), "greenBullet");
            // One bullet is recycled by RecycleAll and the other by RecycleAllRecycleable; after a
            // frame both are back in the pool.
            level.EnemyBullets.RecycleAllRecycleable();
            _driver.Frames(1);
            Assert.Contains(bullet, pool);
            Assert.Contains(bomb, pool);
            // A pooled entity no longer has its physics component.
            Assert.Null(bullet.Physics);
            Assert.DoesNotContain(bullet, level.EnemyBullets.ActiveEntityList);

            // A state's end disposes its managers, pooled entities and their recycled components
            // included.
            level.EnemyBullets.Dispose();
            // After Dispose, each pooled entity's component list holds only nulls.
            Assert.All(pool, e => Assert.Null(GameDriver.Field<List<Component>>(e, "_componentList").FirstOrDefault(c => c != null)));
        }

        [Fact]
        public void TheResultScreenRunsThePlayStatesPhysicsOncePerFrame()
        {
            Level1 level = QuietLevel();
            // QuietLevel leaves exactly two special entities in the level.
            Assert.Equal(2, level._specialEntities.Count);
            var player = Body(level, CollideType.PLAYER, EntityType.PLAYER, new Vector3(0, 0, 0));
            Body(level, CollideType.ENEMY_BULLET, EntityType.ENEMY_BULLET, new Vector3(150, 0, 0));
            // The result screen wraps the level. Two frames let it become current before the count
            // starts.
            _driver.Game.GameState = new ResultScreen(_driver.Game, level, true);
            _driver.Frames(2);
            player.recorder.Messages.Clear();
            _driver.Frames(1);
            // A single hit per frame shows the level's physics is stepped exactly once, not once
            // by each state.
            Assert.Single(Hits(player.recorder));
        }

        [Fact]
        public void WorldTransformsFollowTheParentsScaleRotationAndTranslation()
        {
            var root = new SceneGraph.SceneObject();
            root.Local.Scale = new Vector3(2, 2, 2);
            // Worked example: the child's (0,10,5) is scaled to (0,20,10), turned 90 degrees about
            // Z to (−20,0,10), and moved by 100 to give about (80,0,10).
            root.Local.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.PiOver2);
            root.Local.Translation = new Vector3(100, 0, 0);
            var child = new SceneGraph.SceneObject();
            child.Local.Translation = new Vector3(0, 10, 5);
            var grandchild = new SceneGraph.SceneObject();
            grandchild.Local.Translation = new Vector3(3, 0, 0);
            root.AttachChild(child);
            child.AttachChild(grandchild);
            // Nodes update from parent to child, so each parent's world matrix is current before
            // its child uses it.
            foreach (var node in new[] { root, child, grandchild })
                node.Update();

            // The local matrix comes first in the product because XNA multiplies row vectors, so
            // this expresses child-then-parent.
            Vector3 Expected(SceneGraph.SceneObject node, SceneGraph.SceneObject parent) => (node.Local.Matrix * parent.World.Matrix).Translation;
            Assert.True(Vector3.Distance(Expected(child, root), child.World.Translation) < 0.01f);
            Assert.True(Vector3.Distance(Expected(grandchild, child), grandchild.World.Translation) < 0.01f);
        }

        [Fact]
        public void AHeldTiltRestsAtItsAngle()
        {
            Level1 level = QuietLevel();
            Component tilt = level.Boss.GetComponent(CmpType.TILT_ON_MOVE);
            Quaternion original = Quaternion.Normalize(GameDriver.Field<Quaternion>(tilt, "_originalRot"));
            level.Boss.ProcessMessage(new MsgMovement(MsgType.MOVE_LEFT));
            _driver.Frames(10);
            Quaternion held = Quaternion.Normalize(level.Boss.Rotation);
            // The angle between two rotations is 2·acos|dot|. Abs treats q and −q as the same
            // rotation, and Min keeps rounding from pushing acos out of its domain.
            float angle = 2 * System.MathF.Acos(System.Math.Min(1, System.Math.Abs(Quaternion.Dot(original, held))));
            // 0.5235988 radians is 30 degrees.
            Assert.Equal(0.5235988f, angle, 3);
        }

        [Fact]
        public void ResultTextListsEachSetAndTheNoDamageBonusOnlyWithoutHits()
        {
            foreach (int hits in new[] { 0, 2 })
            {
                Level1 level = QuietLevel();
                _driver.Game.GameState = new ResultScreen(_driver.Game, level, true);
                // The result screen becomes current after one frame. The sets are replaced next,
                // and the following frame builds the text from them.
                _driver.Frames(1);
                Stats.SetsInfoList.Clear();
                Stats.SetsInfoList.Add(new SetInfo { Score = 500 });
                Stats.SetsInfoList.Add(new SetInfo { Score = 700, HitCount = hits });
                _driver.Frames(1);
                var texts = GameDriver.Field<Queue<TextString>>(_driver.Game.TextManager, "_stringList");
                // Without hits, the total is 500 + 700 + 10000000 = 10001200. Hits in any set drop
                // the bonus line, leaving 1200.
                string expected = hits == 0
                    ? "Final Results: \n Set 1 Clear Score: 500\n Set 2 Clear Score: 700\n No Damage Bonus: 10000000\nFinal Score: 10001200"
                    : "Final Results: \n Set 1 Clear Score: 500\n Set 2 Clear Score: 700\n Final Score: 1200";
                Assert.Contains(texts, t => t.Text == expected);
            }
        }

        [Fact]
        public void PowerAndBombBarsStayWithinTheirLimits()
        {
            Level1 level = QuietLevel();
            PowerBar power = level.Player._childEntityList.Values.Select(c => c.GetComponent(CmpType.POWER_BAR_BE_GREAT) as PowerBar).Single(p => p != null);
            BombBar bomb = level.Player._childEntityList.Values.Select(c => c.GetComponent(CmpType.BOMB_BAR_BE_GOOD) as BombBar).Single(b => b != null);
            // Power set above its maximum is pulled back to the maximum after a frame, and a full
            // bar is power level 3.
            power.Power = power.MaxPower + 50;
            bomb.Power = bomb._maxPower + 50;
            _driver.Frames(1);
            Assert.Equal(power.MaxPower, power.Power);
            Assert.Equal(bomb._maxPower, bomb.Power);
            Assert.Equal(3, power.PowerLevel);

            power.ProcessMessage(new CmpMessage(MsgType.TAKE_DAMAGE));
            power.Power = 20;
            // From 20 power, a second TAKE_DAMAGE drops the bar to 0, which is power level 1 after
            // the next frame.
            power.ProcessMessage(new CmpMessage(MsgType.TAKE_DAMAGE));
            Assert.Equal(0, power.Power);
            _driver.Frames(1);
            Assert.Equal(1, power.PowerLevel);

            bomb.Power = 29;
            HealthComponent health = (HealthComponent)level.Boss.GetComponent(CmpType.HEALTH_COMPONENT);
            float bossHealth = health.Health;
            // At 29 power the bomb does not go off: neither the bar nor the boss's health changes.
            bomb.ProcessMessage(new MsgMovement(MsgType.BOMB));
            Assert.Equal(29, bomb.Power);
            Assert.Equal(bossHealth, health.Health);
        }
    }
}
