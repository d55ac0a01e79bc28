/*
 * Runs one boss level as a game state: OnStart fills the entity, bullet, material and component
 * pools, then builds the player, the boss and its difficulty-based attack sets, two cameras, the
 * music, a fade-in, a HUD backdrop and a rotating background. Update advances the level only once
 * _transitionTimer has run out; until then it just counts the timer down. After that it adds one
 * point of score each frame, redraws the score text and restarts the music loop when it stops.
 * Draw renders enemy bullets, glow and background into offscreen targets and composites them into
 * the minimap viewport. It then draws the HUD in the normal viewport. HandleInput swaps to pause,
 * free-camera or cinematic states only after _pauseDelay, which Update counts up, reaches
 * _timeBeforePauseable.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aether.Renderables;
using Aether.GameEntities;
using Aether.Scripts;
using Aether.Components;

namespace Aether.GameStates
{
    public class Level1 : GameState
    {
        /// <summary>
        /// Number of counted Update frames that must pass before Enter, F11 or F8 can switch state.
        /// Each switch resets _pauseDelay to 0, so at least 20 post-transition updates separate two
        /// switches.
        /// </summary>
        private const Int32 _timeBeforePauseable = 20;

        private Vector3       _defaultDirection = new Vector3(1, 0, 0);
        private Vector3       _axisOfRotation   = new Vector3(0, 0, 1);
        /// <summary>
        /// _miniProj is built from the minimap viewport's aspect ratio and _normProj from the
        /// normal viewport's. Draw switches to _miniProj for the offscreen and minimap passes and
        /// to _normProj just before the HUD and text.
        /// </summary>
        public Matrix _miniProj;
        public Matrix _normProj;
        /// <summary>
        /// Edge flag for Enter: it starts false and is cleared when a pause is opened. It is set
        /// again only when HandleInput sees Enter up, so holding Enter cannot pause twice.
        /// </summary>
        private bool _enterReleased;
        private int _pauseDelay;
        /// <summary>
        /// _normalCamera views the play field and _backgroundCamera views the background models.
        /// Draw sets each in turn as EntityCamera for its own pass.
        /// </summary>
        public Entity _normalCamera, _backgroundCamera;
        /// <summary>
        /// Cleared when F11 or F8 switches state, and set again only once F11 is seen released.
        /// </summary>
        private bool _freeCamButtonReleased;

        public Level1(AetherGame game)
            : base(game)
        {
        }

        public override void OnStart()
        {
            // The buckets keep the draw passes apart: enemy bullets and glow go to offscreen
            // targets, background models to the background target, and the default bucket to the
            // minimap viewport.
            _defaultBucket = new RenderBucket(Game, 100, 100, 10);
            _backgroundBucket = new RenderBucket(Game, 50, 50, 10);
            _enemyBulletBucket = new RenderBucket(Game, 10, 400, 10);
            _playerBulletBucket = new RenderBucket(Game, 10, 100, 10);
            _glowBucket = new RenderBucket(Game, 10, 100, 10);
            _materialList = new ObjectAllocator<Material>();
            // A pool of 3000 materials is prepared up front alongside the component pools.
            this._materialList.Initialize(3000);

            // The entity and component pools are set up before anything below creates entities or
            // components. Here that means 600 general entities, 600 player-bullet entities and
            // 1500 enemy-bullet entities.
            EntityInit(600, 1500);
            // Every one of the 18 component allocators gets the same capacity of 2250.
            ActionCompInit(2250);

            _clonedEntities = new List<Entity>(10);
            _scripter = new Scripter();
            _entityTargetList = new Dictionary<int, Entity>(10);

            _player = Util.CreatePlayer();

            // The boss is placed 5000 units up the Y axis, and its default scale is multiplied by
            // 50.1.
            _boss = Util.CreateBoss(1.0f, "boss1");
            _boss.Position = new Vector3(0, 5000, 0);
            _boss.Scale *= 50.1f;

            // Initialize Cameras.
            _normalCamera = Util.CreateCamera(new Vector3(0f, 0.0f, 27000f)); 
            // Only the eye position is passed for the normal camera; the background camera is
            // aimed explicitly below.
            _backgroundCamera = Util.CreateCamera(Vector3.Zero);
            Camera camComp = (Camera)_backgroundCamera.GetComponent(CmpType.CAMERA);
            // The eye and target differ by (0.008, 1, 0), so the background camera looks almost
            // straight along +Y from that point. RotateYawPitch then tilts it by a small pitch of
            // 0.01.
            camComp.SetView(new Vector3(-3775, -14600, 14039), new Vector3(-3774.992f, -14599f , 14039), Vector3.Up);
            camComp.RotateYawPitch(0f, 0.01f);

            // Set Projections.
            _miniProj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), Game._miniViewport.AspectRatio, 1000, 1000000);
            _normProj = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), Game._normViewport.AspectRatio, 1000, 1000000);
            // EntityCamera chooses which camera the Camera property refers to, so each
            // SetProjection below applies to the camera assigned just before it. Both cameras
            // receive _miniProj. The normal camera is left as the current one.
            this.EntityCamera = _backgroundCamera;
            Camera.SetProjection(_miniProj, false);
            this.EntityCamera = _normalCamera;
            Camera.SetProjection(_miniProj, true);

            // Must run after _boss is created, because it reads the boss's BossLives component.
            AddBossLives();

            // The same "musicloop" cue name is used again by Update to restart the music.
            Game.Music.Cue = Game.SoundBank.GetCue("musicloop");
            Game.Music.Play();

            // The fade component is only created when none exists yet. An existing one is reused.
            if (_fade == null)
                _fade = Util.CreateFadeComponent();

            // The fade from black runs with a length of 15 and is drawn through the default
            // bucket.
            _fade.FadeIn(15, Color.Black, DefaultBucket);

            // A bare entity carries the HUD backdrop texture at depth 0.2.
            Entity hud = EntityManager.New();
            HUDRenderable box = hud.AddComponent<HUDRenderable>(CmpType.HUD_RENDERABLE);
            box.SetTexture("backHUD");
            box.Depth = 0.2f;

            // Runs last in OnStart, so the background is built after the cameras and the boss.
            CreateBackground();
        }

        /// <summary>
        /// Builds the skybox, an animated sky billboard and two terrain cylinders. All of them
        /// render through the background bucket.
        /// </summary>
        private void CreateBackground()
        {
            Entity skybox = EntityManager.New();
            Util.InitSceneObjectComponent(skybox, Vector3.Zero);
            // The skybox follows _camera, so it stays centred on the view. Together with the
            // ×10000 scale, this keeps the view inside the box.
            Follow follow = (Follow)skybox.AddComponent(CmpType.FOLLOW, typeof(Follow));
            follow.SetFollow(_camera);
            StaticModel SkyModel = (StaticModel)skybox.AddComponent(CmpType.RENDERABLE, typeof(StaticModel));
            SkyModel.SetModel("skyBox", Game.GameState.BackgroundBucket);
            skybox.Scale *= 10000;
            // Setting every skybox material's ambient colour to black means the sky model gets no
            // ambient light.
            foreach (KeyValuePair<CustomModel.ModelPart, Material> pair in SkyModel._materialList)
                pair.Value.Ambient = Color.Black;

            // Must be created before the CreateTerrain calls below, because each call appends its
            // terrain to this list.
            _specialEntities = new List<Entity>(13);
            
            Entity billboard = EntityManager.New();
            billboard.Position = new Vector3(-4000, 48000, 22000);
            billboard.Scale *= new Vector3(330, 500, 500);

            BillboardSprite bs = billboard.AddComponent<BillboardSprite>(CmpType.RENDERABLE);

            // The sprite starts with the 256×113 region at the top-left of the "sky_animated"
            // texture.
            bs.Create("sky_animated", new Vector2(0, 0), new Vector2(256, 113), _backgroundBucket);
            
            // The animation steps through 16 frames of 256×128 from top to bottom. At 18 frames
            // per second, one pass takes just under a second.
            bs.Animations.Add("sky_animation", new SpriteAnimation(256,128,AnimationDirection.ANIMATE_TOP_TO_BOTTOM,16,0,0));
            bs.Animations["sky_animation"].FramesPerSecond = 18;
            bs.CurrentAnimation = "sky_animation";
            bs.StartAnimation();

            // A 90 degree turn about Z, shared by both terrain cylinders.
            Quaternion rot = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.ToRadians(90));
            
            // The far cylinder is offset and scaled by 1.6 and turns at -0.003. The near one sits
            // at the origin at unit scale and turns slightly faster, at -0.005. This gives the two
            // layers different speeds.
            this.CreateTerrain(new Vector3(1000, 30000, -6500), new Vector3(1.6f, 1.6f, 1.6f), rot, -0.003f);
            this.CreateTerrain(Vector3.Zero, Vector3.One, rot, -0.005f);
        }

        /// <summary>
        /// Builds one spinning terrain cylinder and adds it to _specialEntities. That list must
        /// already exist, so this method only works after CreateBackground has created it. The
        /// entity's rotation is multiplied by the given orientation, then the model's local
        /// rotation is turned by 1.57 radians (about 90 degrees) about Y. A Rotator then spins it
        /// about Y at rotSpeed. Every material gets a mid-grey ambient of 127.
        /// </summary>
        public void CreateTerrain(Vector3 pos, Vector3 scale, Quaternion orientation, float rotSpeed)
        {
            Entity terrain = EntityManager.New();
            terrain.Position = pos;
            terrain.Scale = scale;
            terrain.Rotation *= orientation;

            StaticModel m = terrain.AddComponent<StaticModel>(CmpType.RENDERABLE);
            m.SetModel("terrainCyl", this.BackgroundBucket);

            Quaternion quat = Quaternion.CreateFromAxisAngle(Vector3.UnitY, 1.57f);
            terrain.SceneObject.Local.Rotation *= quat;

            Rotator rot = terrain.AddComponent<Rotator>(CmpType.ROTATOR);
            rot.SetRotation(Vector3.UnitY, rotSpeed);

            foreach (KeyValuePair<CustomModel.ModelPart, Material> pair in m._materialList)
            {
                pair.Value.Ambient = new Color(127, 127, 127);
            }

            _specialEntities.Add(terrain);
        }
        
        /// <summary>
        /// Fills the general pool with start_entities blank entities, creates the physics engine
        /// and builds the two bullet pools.
        /// </summary>
        private void EntityInit(Int32 start_entities, Int32 enemy_bullets_count)
        {
            _entityManager = new EntityManager(start_entities);
            for (Int32 i = 0; i < start_entities; ++i)
                _entityManager.ManageEntity(new Entity(_game, EntityType.NONE));

            this.PhysicsEngine = new PhysicsEngine(_game);

            // Enemy Bullets
            _enemyBullets = new EntityManager(enemy_bullets_count);
            // Once the enemy-bullet pool is filled, half its size is created as green bullets
            // through Util.CreateBullet (750 for a pool of 1500). RecycleAll then returns them
            // all. This means the pool starts the level with every bullet back in it, but each has
            // already gone through creation once. The HandleQueuedEntities calls sit between these
            // steps.
            for (Int32 i = 0; i < enemy_bullets_count; ++i)
                _enemyBullets.ManageEntity(new Entity(_game, EntityType.ENEMY_BULLET));
            _enemyBullets.HandleQueuedEntities();
            for (Int32 i = 0; i < enemy_bullets_count / 2; ++i)
                Util.CreateBullet(0,0,0,"greenBullet");
            _enemyBullets.HandleQueuedEntities();
            _enemyBullets.RecycleAll();
            _enemyBullets.HandleQueuedEntities();

            // Player Bullets
            _playerBullets = new EntityManager(start_entities);
            // The player-bullet pool is sized by start_entities too, so it matches the general
            // pool at 600.
            for (Int32 i = 0; i < start_entities; ++i)
                _playerBullets.ManageEntity(new Entity(_game, EntityType.PLAYER_BULLET));
        }

        /// <summary>
        /// Fills the boss's attack schedule for the current difficulty. Each StartSet opens a new
        /// set, and each AddAttack after it appends to that set. The first StartSet argument equals
        /// the number of attacks that follow it: 2 or 4 here. Difficulty 1 builds two sets of four,
        /// difficulty 2 builds three, and difficulty 3 builds five. The first of those five has two
        /// attacks, and the second passes 314 where the others pass 10000 or 100000.
        /// </summary>
        private void AddBossLives()
        {
            BossLives bossLives = (BossLives)_boss.GetComponent(CmpType.BOSS_LIVES);

            // The three difficulty checks are separate ifs. Any other value adds no sets, but
            // Begin is still called.
            if (Game._gameDifficulty == 1)
            {

                bossLives.StartSet(4, 10000, 100000);
                bossLives.AddAttack(BulletPatterns.AwesomeTime(Color.OrangeRed));
                bossLives.AddAttack(BulletPatterns.BillsBulletPatternNo1(Color.Red, Color.Orange));
                bossLives.AddAttack(BulletPatterns.Round_2_Boss_Struggling(Color.Cyan));
                bossLives.AddAttack(BulletPatterns.WindingRoadWithPotholes(Color.Purple, Color.Green, Color.Green));

                bossLives.StartSet(4, 10000, 100000);
                bossLives.AddAttack(BulletPatterns.Round_4_Boss_Eye_Ball(Color.Orange, Color.Red));
                bossLives.AddAttack(BulletPatterns.TouhouClone1(Color.Cyan, Color.Purple));
                bossLives.AddAttack(BulletPatterns.BillsBulletPatternNo2(Color.Cyan, Color.Purple));
                bossLives.AddAttack(BulletPatterns.GlassCase(4, Color.Green, Color.Yellow));

            }
            if (Game._gameDifficulty == 2)
            {
                bossLives.StartSet(4, 10000, 100000);
                bossLives.AddAttack(BulletPatterns.Round_1_Boss_Grow_Bullets(Color.Red));
                bossLives.AddAttack(BulletPatterns.BillsBulletPatternNo1(Color.Red, Color.Orange));
                bossLives.AddAttack(BulletPatterns.AwesomeTime(Color.OrangeRed));
                bossLives.AddAttack(BulletPatterns.WindingRoadWithPotholes(Color.Red, Color.Orange, Color.Orange));

                bossLives.StartSet(4, 10000, 100000);
                bossLives.AddAttack(BulletPatterns.Round_2_Boss_Struggling(Color.Cyan));
                bossLives.AddAttack(BulletPatterns.TouhouClone1(Color.Cyan, Color.Purple));
                bossLives.AddAttack(BulletPatterns.BillsBulletPatternNo2(Color.Cyan, Color.Purple));
                bossLives.AddAttack(BulletPatterns.Pigeon(Color.Cyan, Color.Purple));

                bossLives.StartSet(4, 10000, 100000);
                bossLives.AddAttack(BulletPatterns.GlassCase(1, Color.Green, Color.Yellow));
                bossLives.AddAttack(BulletPatterns.GlassCase(2, Color.Green, Color.Yellow));
                bossLives.AddAttack(BulletPatterns.GlassCase(3, Color.Green, Color.Yellow));
                bossLives.AddAttack(BulletPatterns.GlassCase(4, Color.Green, Color.Yellow));
                
            }
            if (Game._gameDifficulty == 3)
            {
                bossLives.StartSet(2, 10000, 10000);
                bossLives.AddAttack(BulletPatterns.StupidEasy1(Color.Purple));
                bossLives.AddAttack(BulletPatterns.StupidEasy2(Color.Purple));

                bossLives.StartSet(4, 10000, 314);
                bossLives.AddAttack(BulletPatterns.Round_1_Boss_Grow_Bullets(Color.Purple));
                bossLives.AddAttack(BulletPatterns.EasyTouhou1(Color.Purple, Color.Green));
                bossLives.AddAttack(BulletPatterns.Boss_Last_Roud_Wave(Color.Green, Color.Purple));
                bossLives.AddAttack(BulletPatterns.WindingRoadWithPotholes(Color.Purple, Color.Green, Color.Green));

                
                bossLives.StartSet(4, 10000, 100000);
                bossLives.AddAttack(BulletPatterns.Round_4_Boss_Eye_Ball(Color.Orange, Color.Red));
                bossLives.AddAttack(BulletPatterns.Round_2_boss_circle_fire(Color.Red, Color.Orange));
                bossLives.AddAttack(BulletPatterns.BillsBulletPatternNo1(Color.Red, Color.Orange));
                bossLives.AddAttack(BulletPatterns.AwesomeTime(Color.OrangeRed));
                
                bossLives.StartSet(4, 10000, 100000);
                bossLives.AddAttack(BulletPatterns.Round_2_Boss_Struggling(Color.Cyan));
                bossLives.AddAttack(BulletPatterns.TouhouClone1(Color.Cyan, Color.Purple));
                bossLives.AddAttack(BulletPatterns.BillsBulletPatternNo2(Color.Cyan, Color.Purple));
                bossLives.AddAttack(BulletPatterns.Pigeon(Color.Cyan, Color.Purple));

                bossLives.StartSet(4, 10000, 100000);
                bossLives.AddAttack(BulletPatterns.GlassCase(1, Color.Green, Color.Yellow));
                bossLives.AddAttack(BulletPatterns.GlassCase(2, Color.Green, Color.Yellow));
                bossLives.AddAttack(BulletPatterns.GlassCase(3, Color.Green, Color.Yellow));
                bossLives.AddAttack(BulletPatterns.GlassCase(4, Color.Green, Color.Yellow));
            }

            // Starts the schedule only after every set for the difficulty has been added.
            bossLives.Begin();
        }

        /// <summary>
        /// Creates the allocator for each action-component type and then initializes each one. An
        /// allocator is initialized only after all of them exist, and all share default_init_size.
        /// </summary>
        private void ActionCompInit(Int32 default_init_size)
        {
            _accelCompList = new ObjectAllocator<Accel>();
            _actionCompList = new ObjectAllocator<Aether.GameEntities.Action>();
            _animationCompList = new ObjectAllocator<Animation>();
            _bossHealthCompList = new ObjectAllocator<BossHealth>();
            _moveToCompList = new ObjectAllocator<MoveTo>();
            _bulletList = new ObjectAllocator<Bullet>();
            _changeDirCompList = new ObjectAllocator<ChangeDirection>();
            _changeSpeedCompList = new ObjectAllocator<ChangeSpeed>();
            _cinematicCompList = new ObjectAllocator<Cinematic>();
            _fireCompList = new ObjectAllocator<Fire>();
            _bossInvulCompList = new ObjectAllocator<BossInvul>();
            _repeatCompList = new ObjectAllocator<Repeat>();
            _soundComplist = new ObjectAllocator<Sound>();
            _textComplist = new ObjectAllocator<Text>();
            _vanishCompList = new ObjectAllocator<Vanish>();
            _visibleCompList = new ObjectAllocator<Visible>();
            _waitComplist = new ObjectAllocator<Wait>();
            _bgEffectCompList = new ObjectAllocator<BackgroundEffect>();

            _accelCompList.Initialize(default_init_size);
            _actionCompList.Initialize(default_init_size);
            _animationCompList.Initialize(default_init_size);
            _bossHealthCompList.Initialize(default_init_size);
            _moveToCompList.Initialize(default_init_size);
            _bulletList.Initialize(default_init_size);
            _changeDirCompList.Initialize(default_init_size);
            _changeSpeedCompList.Initialize(default_init_size);
            _cinematicCompList.Initialize(default_init_size);
            _fireCompList.Initialize(default_init_size);
            _bossInvulCompList.Initialize(default_init_size);
            _repeatCompList.Initialize(default_init_size);
            _soundComplist.Initialize(default_init_size);
            _textComplist.Initialize(default_init_size);
            _vanishCompList.Initialize(default_init_size);
            _visibleCompList.Initialize(default_init_size);
            _waitComplist.Initialize(default_init_size);
            _bgEffectCompList.Initialize(default_init_size);
        }

        /// <summary>
        /// Leaving the level only stops the music. Pools and entities are left as they are.
        /// </summary>
        public override void OnEnd()
        {
            Game.Music.Stop();
        }

        /// <summary>
        /// While _transitionTimer is above zero, the only work done is the countdown: no base
        /// update, score or pause counting happens.
        /// </summary>
        public override void Update()
        {
            if (_transitionTimer <= 0)
            {
                base.Update();
                // Score rises by one per counted update. "D8" zero-pads it to eight digits, so a
                // score of 1234 shows as "SCORE: 00001234".
                Stats.Score++;
                // The text is queued again every update at (580, 50), so the score stays on
                // screen.
                TextString text = new TextString("SCORE: " + (Stats.Score.ToString("D8")), new Vector2(580, 50), Color.White, 1.1f, 1f);
                Game.TextManager.AddText(text);

                // Counts the updates that HandleInput compares against _timeBeforePauseable.
                _pauseDelay++;
                // When there is no cue, a new one is fetched and played only if music is not
                // muted. The else branch replaces a cue that has been disposed or has stopped, so
                // the loop keeps going.
                if (Game.Music.Cue == null)
                {
                    Game.Music.Cue = Game.SoundBank.GetCue("musicloop");
                    if (!Game.Music.Mute)
                    {
                        Game.Music.Play();
                    }
                }
                else if (Game.Music.Cue.IsDisposed || !Game.Music.Cue.IsPlaying)
                {
                    Game.Music.Cue = Game.SoundBank.GetCue("musicloop");
                    Game.Music.Play();
                }
            }
            else
                _transitionTimer--;
        }

        /// <summary>
        /// Draws the background target's texture to the current render target through the HDR
        /// effect. The technique comes from the state's BGPP setting. _bgTimer is stepped once per
        /// call and passed as g_bgTime, ramping the effect in or out over several frames.
        /// </summary>
        private void DrawBackground()
        {
            Viewport viewport = Game.GraphicsDevice.Viewport;
            float width = (float)viewport.Width;
            float height = (float)Game.GraphicsDevice.Viewport.Height;

            switch (Game.GameState.BGPP)
            {
                case BackgroundPostProcess.NONE:
                    Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["BackgroundFilter"];
                    Game._HDREffect.Parameters["g_texture"].SetValue((Texture2D)Game._backgroundTarget.GetTexture());
                    Game.RenderPPSpriteBatch(null, Game._backgroundTarget);
                    break;
                case BackgroundPostProcess.RADIAL_BLUR:
                    // With steps of 0.03 starting from 0, the blur reaches 0.6 after about 20
                    // frames. Float steps can leave it a little above the limit.
                    if (_bgTimer < 0.6f)
                        _bgTimer += 0.03f;
                    Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["RadialBlur"];
                    Game._HDREffect.Parameters["g_bgTime"].SetValue(_bgTimer);
                    Game._HDREffect.Parameters["g_bgWidth"].SetValue(width);
                    Game._HDREffect.Parameters["g_bgHeight"].SetValue(height);
                    Game._HDREffect.Parameters["g_texture"].SetValue((Texture2D)Game._backgroundTarget.GetTexture());
                    Game.RenderPPSpriteBatch(null, Game._backgroundTarget);
                    break;
                case BackgroundPostProcess.RADIAL_BLUR_TO_NONE:
                    // Once _bgTimer has fallen to 0 or below, the plain filter is used. g_bgTime
                    // is then no longer updated, so it keeps its last value.
                    if (_bgTimer <= 0)
                        Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["BackgroundFilter"];
                    else
                    {
                        if (_bgTimer > 0)
                            _bgTimer -= 0.03f;
                        Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["RadialBlur"];
                        Game._HDREffect.Parameters["g_bgTime"].SetValue(_bgTimer);
                        Game._HDREffect.Parameters["g_bgWidth"].SetValue(width);
                        Game._HDREffect.Parameters["g_bgHeight"].SetValue(height);
                    }
                    Game._HDREffect.Parameters["g_texture"].SetValue((Texture2D)Game._backgroundTarget.GetTexture());
                    Game.RenderPPSpriteBatch(null, Game._backgroundTarget);
                    break;
                case BackgroundPostProcess.BLOCKY:
                    // The blocky effect counts down by 0.1 per frame until _bgTimer is 1 or less.
                    if (_bgTimer > 1)
                        _bgTimer -= 0.1f;
                    Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["Blocky"];
                    Game._HDREffect.Parameters["g_bgTime"].SetValue(_bgTimer);
                    Game._HDREffect.Parameters["g_texture"].SetValue((Texture2D)Game._backgroundTarget.GetTexture());
                    Game.RenderPPSpriteBatch(null, Game._backgroundTarget);
                    break;
                case BackgroundPostProcess.INVERT_COLORS:
                    // Inversion ramps up by 0.03 per frame until _bgTimer reaches 1.
                    if (_bgTimer < 1)
                        _bgTimer += 0.03f;
                    Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["InvertColors"];
                    Game._HDREffect.Parameters["g_bgTime"].SetValue(_bgTimer);
                    Game._HDREffect.Parameters["g_texture"].SetValue((Texture2D)Game._backgroundTarget.GetTexture());
                    Game.RenderPPSpriteBatch(null, Game._backgroundTarget);
                    break;
                case BackgroundPostProcess.SIN:
                    // This effect ramps faster, by 0.2 per frame, so from 0 it reaches 1 in five
                    // frames.
                    if (_bgTimer < 1)
                        _bgTimer += 0.2f;
                    Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["Sin"];
                    Game._HDREffect.Parameters["g_texture"].SetValue((Texture2D)Game._backgroundTarget.GetTexture());
                    Game._HDREffect.Parameters["g_bgTime"].SetValue(_bgTimer);
                    Game.RenderPPSpriteBatch(null, Game._backgroundTarget);
                    break;
                // An unlisted BGPP value draws no background at all.
                default:
                    break;
            }
        }

        /// <summary>
        /// The order matters because _backgroundTarget is reused. The glow pass and its
        /// post-processing read it first, and only then is it cleared and refilled with the
        /// background models. The results are composited into the minimap viewport, and the normal
        /// viewport is restored for the HUD.
        /// </summary>
        public override void Draw()
        {
            GraphicsDevice device = Game.GraphicsDevice;

            // ####################################
            // ######### Draw Bullets Only ########
            // ####################################

            Game.GameState.Camera.SetProjection(_miniProj, false);

            // Cleared to fully transparent black, so only the bullets drawn next leave anything in
            // this target.
            device.SetRenderTarget(0, Game._bulletTarget);
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0, 0), 1.0f, 0);

            // The alpha blend factors are SourceAlpha and One while enemy bullets draw, and
            // blending is switched off again before the glow pass.
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
            device.RenderState.AlphaDestinationBlend = Blend.One;
            EnemyBulletBucket.DrawModels();
                      
            device.RenderState.AlphaBlendEnable = false;
            device.SetRenderTarget(0, Game._backgroundTarget);
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0, 0), 1.0f, 0);
            GlowBucket.DrawModels();

            // These steps work from the glow image now in _backgroundTarget. The background pass
            // below clears that target, so they must run first.
            Game.ScaleScenePP(Game._backgroundTarget);
            Game.BloomPP();
            Game.MotionBlurPP();

            // ####################################
            // ########## Draw Background #########
            // ####################################

            device.RenderState.AlphaBlendEnable = false;

            device.SetRenderTarget(0, Game._backgroundTarget);
            // Cleared to opaque black before the background models draw with the background camera
            // and the depth buffer on.
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0, 255), 1.0f, 0);
            Game.GameState.EntityCamera = _backgroundCamera;
            device.RenderState.DepthBufferEnable = true;
            device.RenderState.DepthBufferWriteEnable = true;
            BackgroundBucket.DrawModels();

            // ####################################
            // ######## Draw Minimap Stuff ########
            // ####################################
            device.Clear(ClearOptions.DepthBuffer, new Color(0, 0, 0, 255), 1.0f, 0);
            // Only depth is cleared before switching to the back buffer; the background image
            // stays in _backgroundTarget for DrawBackground.
            device.SetRenderTarget(0, null);
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0, 255), 1.0f, 0);
            // DrawBackground lays the processed background into the minimap viewport. The normal
            // camera then draws the default models on top.
            device.Viewport = Game._miniViewport;
            DrawBackground();
            Game.GameState.EntityCamera = _normalCamera;

            device.RenderState.DepthBufferEnable = true;
            device.RenderState.DepthBufferWriteEnable = true;

            DefaultBucket.DrawModels();
            // CopyOver lays the bullet image from the first pass over the models.
            Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["CopyOver"];
            Game._HDREffect.Parameters["g_texture"].SetValue((Texture2D)Game._bulletTarget.GetTexture());
            Game.RenderPPSpriteBatch(null, Game._bulletTarget);

            // The bloom and motion-blur results are added over the scene only when scene scaling
            // and the matching effect are both enabled.
            if (Game.ScaleSceneEnabled && Game.BloomEnabled)
            {
                Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["AddToDest"];
                Game._HDREffect.Parameters["g_texture"].SetValue((Texture2D)Game._scaledScene.GetTexture());
                Game.RenderPPSpriteBatch(null, Game._scaledScene);
            }

            if (Game.ScaleSceneEnabled && Game.MotionBlurEnabled)
            {
                Game._HDREffect.CurrentTechnique = Game._HDREffect.Techniques["AddToDest"];
                Game._HDREffect.Parameters["g_texture"].SetValue(Game._motionBlurDRT.Texture);
                Game.RenderPPSpriteBatch(null, Game._motionBlurDRT.RenderTarget);
            }

            
            // The normal projection and viewport are restored before the HUD buckets and text are
            // drawn.
            Game.GameState.Camera.SetProjection(_normProj, false);
            device.Viewport = Game._normViewport;

            EnemyBulletBucket.DrawHUD();
            DefaultBucket.DrawHUD();
            device.RenderState.DepthBufferEnable = true;

            Game.TextManager.Draw();
            base.Draw();
        }

        /// <summary>
        /// The state switches need three things: the key down, _pauseDelay at least
        /// _timeBeforePauseable, and the matching release flag set. The current state is passed
        /// into each new state. All checks below still run in the same call after a switch.
        /// </summary>
        public override void HandleInput()
        {
            KeyboardState state = Keyboard.GetState();

            if (state.IsKeyDown(Keys.Escape))
            {
                Game.Exit();
            }

            if (state.IsKeyDown(Keys.Enter) && _pauseDelay >= _timeBeforePauseable && _enterReleased)
            {
                _pauseDelay = 0;
                _enterReleased = false;

                Game.GameState = new PausedState(Game, Game.GameState);
            }

            if (state.IsKeyDown(Keys.F11) && _pauseDelay >= _timeBeforePauseable && _freeCamButtonReleased)
            {
                _pauseDelay = 0;
                _freeCamButtonReleased = false;

                Game.GameState = new FreeCameraState(Game, Game.GameState);
            }
            // Moves the light to the current camera position.
            if (Util.IsTriggered(Keys.P))
                Game.LightPos = Camera.Position;

            // F8 shares the pause delay and _freeCamButtonReleased with F11. It hands the player
            // to the cinematic state.
            if (state.IsKeyDown(Keys.F8) && _pauseDelay >= _timeBeforePauseable && _freeCamButtonReleased)
            {
                _pauseDelay = 0;
                _freeCamButtonReleased = false;
             
                Game.GameState = new CinematicCameraState(Game, Game.GameState, Player);
            }

            if (state.IsKeyUp(Keys.Enter))
            {
                _enterReleased = true;
            }

            // Only F11 being up sets the flag that both F11 and F8 require.
            if (state.IsKeyUp(Keys.F11))
            {
                _freeCamButtonReleased = true;
            }
            
            // F1 sets the boss's health to 0.
            if (Util.IsTriggered(Keys.F1))
            {
                HealthComponent target = (HealthComponent)_boss.GetComponent(CmpType.HEALTH_COMPONENT);
                target.Health = 0;
            }

            // F4 fills the power and bomb bars on every child entity of the player that has them.
            if (Util.IsTriggered(Keys.F4))
            {
                foreach (Entity child in Player._childEntityList.Values)
                {
                    PowerBar power = child.GetComponent(CmpType.POWER_BAR_BE_GREAT) as PowerBar;
                    if (power != null)
                    {
                        power.Power = power.MaxPower;
                    }

                    BombBar bomb = child.GetComponent(CmpType.BOMB_BAR_BE_GOOD) as BombBar;
                    if (bomb != null)
                    {
                        bomb.Power = bomb._maxPower;
                    }
                }
            }

            // Toggle invincibility/vulnerability with F2
            if (state.IsKeyDown(Keys.F2) && _prevKeyboardState.IsKeyDown(Keys.F2) == false)
            {
                Util.TogglePlayerVulnerability();
            }
            
            
            
            // Stored last so the next call's F2 check compares against this frame's keys.
            _prevKeyboardState = state;
        }
    }
}
