/*
 * Builds the game's entities and provides shared helpers for scripts and components. Each factory
 * takes a fresh Entity from one of the game state's managers (EntityManager, PlayerBullets or
 * EnemyBullets), places its scene object with InitSceneObjectComponent, and then attaches
 * components in a fixed order. The larger factories also create child entities, such as HUD bars,
 * a portrait or a life bar, and link them back to the parent. Most helpers reach the running game
 * through the static Game property, which must be assigned before they run; a few use
 * GameHandle.Game instead. The rest compute aim angles, bounding spheres and random values, move
 * the camera, and detect input presses by comparing current input with the previous frame's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Aether.GameEntities;
using Aether.GameStates;
using Aether.Renderables;
using Aether.Components;

namespace Aether
{
    public static class Util
    {
        #region Util related to Game class
        /// <summary>
        /// Backing field for Game. Most factories and helpers here dereference it through
        /// Game.GameState, so calling them before it is assigned throws a NullReferenceException.
        /// </summary>
        private static AetherGame _game;
        public static AetherGame Game { get { return _game; } set { _game = value; } }

        /// <summary>
        /// Builds a bare entity holding a HUDRenderable and a Fade, adding the renderable first. It
        /// returns the Fade component rather than the entity.
        /// </summary>
        public static Fade CreateFadeComponent()
        {
            Entity entity = Game.GameState.EntityManager.New();
            entity.AddComponent<HUDRenderable>(CmpType.HUD_RENDERABLE);
            return entity.AddComponent<Fade>(CmpType.FADE);
        }

        #endregion

        #region Utils for Entities

        // Create player
        public static Entity CreatePlayer()
        {
            Entity entity = Game.GameState.EntityManager.New();    //Easier to manage. New() fetches the entity from entity manager
            entity.Type = EntityType.PLAYER;
            // Places the player's scene object at (0, -5000, 0) before any component is added.
            InitSceneObjectComponent(entity, new Vector3(0.0f, -5000.0f, 0.0f));

            // Add scripter (otherwise some components will not be initialized)
            entity.AddComponent(CmpType.SCRIPTER, typeof(Scripter));

            // Add rendering component
            StaticModel staticModel = (StaticModel)(entity.AddComponent(CmpType.RENDERABLE, typeof(StaticModel)));
            staticModel.SetModel("player", Game.GameState.DefaultBucket);

            // Add other components
            PlayerMovement playerMovement = (PlayerMovement)(entity.AddComponent(CmpType.PLAYER_MOVEMENT, typeof(PlayerMovement)));
            playerMovement.SetMoveSpeed(200.0f, 100.0f);    // Default state (not focused)

            entity.AddComponent(CmpType.STAY_IN_BOUNDS, typeof(StayInBounds));

            entity.AddComponent(CmpType.PLAYER_KEYBOARD_CONTROLLER, typeof(PlayerKeyboardController));
            entity.AddComponent<PlayerXboxController>(CmpType.PLAYER_XBOX_CONTROLLER);
            PlayerShooting playerShooting = ((PlayerShooting)(entity.AddComponent(CmpType.PLAYER_SHOOTING, typeof(PlayerShooting))));
            playerShooting.SetShooting(1);
            entity.AddComponent(CmpType.FLASH, typeof(Flash));

            // Add physics and collision detection
            Physics playerPhysics = (Physics)(entity.AddComponent(CmpType.PHYSICS, typeof(Physics)));
            // Physics must be initialized here, because the bullet indicator further down reads
            // entity.Physics.CollisionSphere to size itself.
            playerPhysics.InitPhysics(CollideType.PLAYER);

            // Added now, but it is only handed its BombBar near the end, once the blue bar exists.
            ParryReaction playerParryReaction = entity.AddComponent<ParryReaction>(CmpType.PARRY_REACTION);

            entity.AddComponent<SplineComponent>(CmpType.SPLINE);
            // Init player rotation
            entity.Rotation *= Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.Pi);


            // Add bullet indicator
            Entity bulletIndicator = Game.GameState.EntityManager.New();
            bulletIndicator.Type = EntityType.BOUNDS_VISIBLE;
            
            // Puts the indicator into the player's scene-object hierarchy. AttachChildEntity below
            // also links the two entities, so both links are made.
            entity.SceneObject.AttachChild(bulletIndicator);

            BillboardSprite bulletIndicator_sprite = bulletIndicator.AddComponent<BillboardSprite>(CmpType.RENDERABLE);
            bulletIndicator_sprite.Create("dot", new Vector2(0, 0), new Vector2(32.0f, 32.0f), Game.GameState.DefaultBucket);
            // With depth testing off, the dot is drawn even where other geometry would hide it.
            bulletIndicator_sprite.DepthTestEnable = false;

            bulletIndicator.AddComponent(CmpType.MAKE_VISIBLE_ON_FOCUS, typeof(MakeVisibleOnFocus));
            // The indicator is scaled uniformly to the collision radius divided by this value; for
            // example, a radius of 12 gives a scale of 2 on every axis.
            float scalingDownValue = 6.0f;
            bulletIndicator.Scale = new Vector3(entity.Physics.CollisionSphere.Radius / scalingDownValue,
                                                entity.Physics.CollisionSphere.Radius / scalingDownValue,
                                                entity.Physics.CollisionSphere.Radius / scalingDownValue);

            
            entity.AttachChildEntity(bulletIndicator);


            // Power bar - Red (fluctuating depending on the power)
            Entity powerBar = Game.GameState.EntityManager.New();
            InitSceneObjectComponent(powerBar, new Vector3(0.0f, 0.0f, 0.0f));

            powerBar.Type = EntityType.POWER_BAR_BE_GREAT;
            PowerBar playerPowerBar = (PowerBar)(powerBar.AddComponent(CmpType.POWER_BAR_BE_GREAT, typeof(PowerBar)));

            HUDRenderable powerBarRenderable = powerBar.AddComponent<HUDRenderable>(CmpType.HUD_RENDERABLE);
            powerBarRenderable.InitHUDRenderable("lifebar_animation");
            // The screen position is fixed at x 600 and sits 55 pixels above the viewport's bottom
            // edge, e.g. y 665 for a 720-pixel-high viewport.
            powerBarRenderable.Position = new Vector2(600.0f, Game.Graphics.GraphicsDevice.Viewport.Height - 55);
            powerBarRenderable.Angle = MathHelper.ToRadians(-90.0f);
            // The rectangle's width follows the viewport width, and its height is 10.
            powerBarRenderable.Rectangle = new Rectangle(10, 10,
                                                         Game.Graphics.GraphicsDevice.Viewport.Width, 10);
            powerBarRenderable.Scale = new Vector2(10f, 2.5f);
            powerBarRenderable.Color = Color.Red;
            // The lines below select this animation and set its frame rate through the "fluctuate"
            // key, so it has to be added first.
            powerBarRenderable.Animations.Add("fluctuate", new SpriteAnimation(32, 4, AnimationDirection.ANIMATE_TOP_TO_BOTTOM, 8, 0, 0));
            powerBarRenderable.SetTexture("lifebar_animation");
            powerBarRenderable.CurrentAnimation = "fluctuate";
            powerBarRenderable.Animations["fluctuate"].FramesPerSecond = 15;
            powerBarRenderable.StartAnimation();
            // Unlike the bullet indicator, the bar is linked only through AttachChildEntity and is
            // not placed in the player's scene-object hierarchy.
            entity.AttachChildEntity(powerBar);

            // Bomb bar - Blue
            Entity powerBar2 = Game.GameState.EntityManager.New();
            InitSceneObjectComponent(powerBar2, new Vector3(0.0f, 0.0f, 0.0f));
            powerBar2.Type = EntityType.POWER_BAR_BE_GREAT;
            BombBar playerBombBar = ((BombBar)(powerBar2.AddComponent(CmpType.BOMB_BAR_BE_GOOD, typeof(BombBar))));
            playerBombBar.PowerBar = playerPowerBar;       // Assign red bar to the blue bar

            // The same variable is reused for the blue bar's own HUDRenderable. Its settings
            // mirror the red bar's, except for x 576 instead of 600 and blue instead of red.
            powerBarRenderable = powerBar2.AddComponent<HUDRenderable>(CmpType.HUD_RENDERABLE);
            powerBarRenderable.InitHUDRenderable("lifebar_animation");
            powerBarRenderable.Position = new Vector2(576.0f, Game.Graphics.GraphicsDevice.Viewport.Height - 55);
            powerBarRenderable.Angle = MathHelper.ToRadians(-90.0f);
            powerBarRenderable.Rectangle = new Rectangle(10, 10,
                                                         Game.Graphics.GraphicsDevice.Viewport.Width, 10);
            powerBarRenderable.Scale = new Vector2(10f, 2.5f);
            powerBarRenderable.Color = Color.Blue;
            powerBarRenderable.Animations.Add("fluctuate", new SpriteAnimation(32, 4, AnimationDirection.ANIMATE_TOP_TO_BOTTOM, 8, 0, 0));
            powerBarRenderable.SetTexture("lifebar_animation");
            powerBarRenderable.CurrentAnimation = "fluctuate";
            powerBarRenderable.Animations["fluctuate"].FramesPerSecond = 15;
            powerBarRenderable.StartAnimation();
            entity.AttachChildEntity(powerBar2);

            // Wired last because the BombBar is created only after the ParryReaction was added.
            playerParryReaction.BombBar = playerBombBar;


            // Add player's portrait
            Entity playerPortrait = Game.GameState.EntityManager.New();
            InitSceneObjectComponent(playerPortrait, new Vector3(0.0f, 0.0f, 0.0f));
            playerPortrait.Type = EntityType.CHARACTER_PORTRAIT;
            CharacterPortrait playerPortraitComponent = playerPortrait.AddComponent<CharacterPortrait>(CmpType.CHARACTER_PORTRAIT);
            // This name must match the key under which the animation is registered on the
            // portrait's HUDRenderable below.
            playerPortraitComponent.Initialize("witch_portrait_animation");

            HUDRenderable portrait = playerPortrait.AddComponent<HUDRenderable>(CmpType.HUD_RENDERABLE);
            portrait.InitHUDRenderable("witchportraitsheet");
            portrait.Position = new Vector2(615.0f, Game.Graphics.GraphicsDevice.Viewport.Height - 385);
            portrait.Scale = new Vector2(0.15f, 0.15f);
            portrait.Animations.Add("witch_portrait_animation", new SpriteAnimation(1024, 768, AnimationDirection.ANIMATE_LEFT_TO_RIGHT, 2, 0, 0));
            portrait.Animations["witch_portrait_animation"].FramesPerSecond = 60;
            portrait.CurrentAnimation = "witch_portrait_animation";
            // The portrait starts stopped, unlike the bars, which call StartAnimation.
            portrait.StopAnimation();
            entity.AttachChildEntity(playerPortrait);

            return entity;
        }

        // Create boss
        public static Entity CreateBoss(float health, string modelName)
        {
            // Follows the same sequence as CreatePlayer: scripter, model renderable, behaviours,
            // physics, then a child HUD entity. modelName chooses the model, and health seeds the
            // HealthComponent.
            Entity entity = Game.GameState.EntityManager.New();
            entity.Type = EntityType.BOSS1;

            InitSceneObjectComponent(entity, Vector3.Zero);

            // Add scripter (otherwise some components will not be initialized)
            entity.AddComponent(CmpType.SCRIPTER, typeof(Scripter));

            // Add rendering component
            StaticModel staticModel = entity.AddComponent<StaticModel>(CmpType.RENDERABLE);
            staticModel.SetModel(modelName, Game.GameState.DefaultBucket);

            // Add target component (for player's homing shots)
            IsTarget isTargetCmp = entity.AddComponent<IsTarget>(CmpType.IS_TARGET);
            // The boss takes target number 0 and is also registered on the game state through
            // AddEntityTarget.
            isTargetCmp.SetTargetNumber(0);

            Game.GameState.AddEntityTarget(entity);

            // Add other behaviors
            TiltOnMove tiltOMove = (TiltOnMove)(entity.AddComponent(CmpType.TILT_ON_MOVE, typeof(TiltOnMove)));
            // Uses the same 0.5235988f value that the tilt rotation below applies about the X
            // axis.
            tiltOMove.InitTiltOnMove(0.5235988f, 0.1f);

            entity.AddComponent(CmpType.BOSS_MOVEMENT, typeof(BossMovement));
            
            // Add health component
            HealthComponent healthComponent = (HealthComponent)(entity.AddComponent(CmpType.HEALTH_COMPONENT, typeof(HealthComponent)));
            healthComponent.ResetHealth(health);

            entity.AddComponent(CmpType.BOSS_DIE, typeof(BossDie));
            entity.AddComponent(CmpType.BOSS_LIVES, typeof(BossLives));
            // Init its rotation(face screen)
            entity.Rotation *= Quaternion.CreateFromAxisAngle(new Vector3(0.0f, 1.0f, 0.0f), MathHelper.Pi);

            // Composed after the half turn about Y. Quaternion products don't commute, so swapping
            // these two lines changes the boss's final orientation.
            entity.Rotation *= Quaternion.CreateFromAxisAngle(new Vector3(1.0f, 0.0f, 0.0f), 0.5235988f);       // Tilting

            // Add physics and collision detection
            Physics manPhysics = (Physics)(entity.AddComponent(CmpType.PHYSICS, typeof(Physics)));
            manPhysics.InitPhysics(CollideType.ENEMY);


            // Overwrites Ambient and Diffuse on every material in the model's list with a dark
            // grey of 25 out of 255 per channel.
            foreach(KeyValuePair<CustomModel.ModelPart, Material> material in staticModel._materialList)
            {
                material.Value.Ambient = new Color(25, 25, 25);
                material.Value.Diffuse = new Color(25, 25, 25);
            }



            // Add life bar
            Entity lifeBar = Game.GameState.EntityManager.New();
            lifeBar.Type = EntityType.LIFE_BAR;
            // The life bar is linked as a child entity before its scene object is initialized, the
            // reverse of the order used for the player's bars.
            entity.AttachChildEntity(lifeBar);


            InitSceneObjectComponent(lifeBar, Vector3.Zero);
            LifeBar lifeBarComponent = (LifeBar)(lifeBar.AddComponent(CmpType.LIFE_BAR, typeof(LifeBar)));
            lifeBarComponent.InitLifeBar();
            HUDRenderable hud = (HUDRenderable)(lifeBar.AddComponent(CmpType.HUD_RENDERABLE, typeof(HUDRenderable)));
            hud.InitHUDRenderable("lifebar_animation");
            hud.Position = new Vector2(2, 2);
            // As with the player's bars, the width follows the viewport and the height is 10.
            hud.Rectangle = new Rectangle(10, 10,
                                          Game.Graphics.GraphicsDevice.Viewport.Width, 10);
            hud.Scale = new Vector2(1f, 1f);
            hud.Color = Color.Yellow;       // Or you can use this function Color.FromNonPremultiplied(new Vector4(1, 1, 1, 0.5f));  
            hud.Depth = 0.1f;  // Draw over everything
            // The same 32 and 4 appear as the first two SpriteAnimation arguments below.
            lifeBarComponent.SetFrameDimensions(32.0f, 4.0f);
            hud.Animations.Add("fluctuate", new SpriteAnimation(32, 4, AnimationDirection.ANIMATE_TOP_TO_BOTTOM, 8, 0, 0));
            hud.SetTexture("lifebar_animation");
            hud.CurrentAnimation = "fluctuate";
            hud.Animations["fluctuate"].FramesPerSecond = 15;
            hud.StartAnimation();

            // Each call overwrites BossLifeBar, so the game state refers only to the life bar of
            // the most recently created boss.
            Game.GameState.BossLifeBar = lifeBar;
            return entity;
        }

        /// <summary>
        /// Passes the entity to its own Recycle method and does nothing else.
        /// </summary>
        public static void RecycleEntity(Entity entity)
        {
            entity.Recycle();
        }

        // Create a projectile entity
        public static Entity CreateBullet(float x, float y, float z, string modelName)
        {
            // Packs the coordinates into a Vector3 and delegates to the Vector3 overload, so the
            // bullet comes from EnemyBullets as an enemy bullet.
            return CreateBullet(new Vector3(x, y, z), modelName);
        }

        // Util for setting scene object component 
        public static void InitSceneObjectComponent(Entity entity, Vector3 position)
        {
            // Resets the local transform first so no earlier transform survives, then sets the
            // translation and updates the scene object so it reflects the new position.
            entity.SceneObject.Local.SetAsDefaultLocalToWorld();
            entity.SceneObject.Local.Translation = position;
            entity.SceneObject.Update();
        }

        // Get Direction for entity to fire towards target entity (in degrees)
        // -- The direction here are the same as the one in Entity's direction (not this one MathHelper.Pi - (float)Math.Acos(Vector3.Dot(Vector3.Up, Vector))
        public static float GetDirectionToEntity(Entity target, Vector3 myPos)
        {
            // Measures the angle in degrees from +X. The acos of the dot with UnitX gives 0 to
            // 180, and a non-positive Y component maps it to 360 minus that. For example, (0,1,0)
            // gives 90 and (0,-1,0) gives 270, while exactly +X gives 360 rather than 0 because Y
            // = 0 takes the else branch. If both positions coincide, normalizing the zero vector
            // yields NaN, and so does the result.
            Vector3 Vector = target.Position - myPos;
            Vector.Normalize();

            float yDirectionDot = Vector3.Dot(Vector3.UnitY, Vector);
            float xDirection = MathHelper.ToDegrees((float)Math.Acos(Vector3.Dot(Vector3.UnitX, Vector)));

            if (yDirectionDot > 0)
            {
                return xDirection;
            }
            else
            {
                return 360 - xDirection;
            }
        }

        public static float GetDirectionToPlayer(Vector3 myPos)
        {
            // Same computation as GetDirectionToEntity, with the player's position as target, so
            // any change to the angle convention must be made in both.
            Vector3 Vector = Game.GameState.Player.Position - myPos;
            Vector.Normalize();

            float yDirectionDot = Vector3.Dot(Vector3.UnitY, Vector);
            float xDirection = MathHelper.ToDegrees((float)Math.Acos(Vector3.Dot(Vector3.UnitX, Vector)));

            if (yDirectionDot > 0)
            {
                return xDirection;
            }
            else
            {
                return 360 - xDirection;
            }
        }

        public static Vector3 GetPlayerPos()
        {
            return Game.GameState.Player.Position;
        }

        public static Vector3 GetBossPos()
        {
            return Game.GameState.Boss.Position;
        }

        public static Vector3 GetPosition(Entity entity)
        {
            return entity.Position;
        }

        // Fire a linear bullet
        public static void FireLinearBullet(Entity bullet, float dir, float speed)
        {            
            // If the bullet has no BULLET_MOVE component, the call does nothing; otherwise both
            // direction and speed are set as absolute values.
            BulletMove bulletMove = (BulletMove)(bullet.GetComponent(CmpType.BULLET_MOVE));

            if(bulletMove != null)
             bulletMove.InitBulletMove(DirType.ABSOLUTE, dir, SpeedType.ABSOLUTE, speed);
        }

        // Sound functions
        public static void PlaySound(string soundName)
        {
            // Plays a cue by name from the game's SoundBank.
            Game.SoundBank.PlayCue(soundName);
        }

        public static Entity CreatePlayerBullet(float x, float y, float z, string modelName)
        {
            // Player bullets come from the PlayerBullets manager. BulletMove is added here without
            // being initialized, and FireLinearBullet is the helper in this class that gives it a
            // direction and speed.
            Entity entity = Game.GameState.PlayerBullets.New();
            entity.Type = EntityType.PLAYER_BULLET;
            InitSceneObjectComponent(entity, new Vector3(x, y, z));

            // Add scripter
            entity.AddComponent(CmpType.SCRIPTER, typeof(Scripter));

            // Add renderable component
            StaticModel staticModel = (StaticModel)(entity.AddComponent(CmpType.RENDERABLE, typeof(StaticModel)));
            staticModel.SetModel(modelName, Game.GameState.DefaultBucket);

            // Add bullet computer
            entity.AddComponent(CmpType.COLLIDE_DEACTIVATOR, typeof(CollideDeactivator));
            entity.AddComponent(CmpType.OUTSIDE_WINDOW_DEACTIVATOR, typeof(OutsideWindowDeactivator));
            entity.AddComponent(CmpType.BULLET_MOVE, typeof(BulletMove));

            // Add physics and collision detection
            Physics bulletPhysics = (Physics)(entity.AddComponent(CmpType.PHYSICS, typeof(Physics)));
            bulletPhysics.InitPhysics(CollideType.PLAYER_BULLET);

            return entity;
        }

        public static Entity CreateCamera(Vector3 pos)
        {
            Entity entity = Game.GameState.EntityManager.New();
            entity.Type = EntityType.CAMERA;
            InitSceneObjectComponent(entity, pos);

            Camera camera = (Camera)(entity.AddComponent(CmpType.CAMERA, typeof(Camera)));
            // The Camera component is initialized with the same position the scene object was
            // placed at.
            camera.InitCamera(pos);
            entity.AddComponent<SplineComponent>(CmpType.SPLINE);

            return entity;
        }

        public static BoundingSphere CreateBoundingSphere(Vector3[] points)
        {
            // The center is the mean of the points, and the radius is the length of the vector of
            // largest per-axis distances from that mean. This encloses every point, though not
            // always tightly. For example, (0,0,0) and (2,0,0) give center (1,0,0), offsets
            // (1,0,0) and radius 1. An empty array divides zero by zero, so the center comes out
            // NaN.
            Vector3 acc = Vector3.Zero;

            foreach (Vector3 p in points)
            {
                acc = acc + p;
            }

            acc /= points.Length;

            Vector3 linearOffset =  Vector3.Zero;
            foreach (Vector3 p in points)
            {
                linearOffset.X = Math.Max(linearOffset.X, Math.Abs(acc.X - p.X));
                linearOffset.Y = Math.Max(linearOffset.Y, Math.Abs(acc.Y - p.Y));
                linearOffset.Z = Math.Max(linearOffset.Z, Math.Abs(acc.Z - p.Z));
            }

            return new BoundingSphere(acc, linearOffset.Length());
        }


        public static void MoveCamera(Vector3 pos, Vector3 lookAt, float frames)
        {
            Game.GameState.Camera.MoveCamera(pos, lookAt, frames);
        }

        public static void MoveCameraBS(BoundingSphere bs, float frames)
        {
            // The camera moves to P1, and its look-at point is shifted by the same offset P1 - C,
            // so the view direction is kept. For example, a camera at (0,0,100) looking at the
            // origin, with P1 at (10,0,150), gets a new look-at of (10,0,50).
            Vector3 C = Game.GameState.Camera.Position;

            Vector3 P1 = Game.GameState.Camera.FitScreenToSphere(ref bs);

            Vector3 newAt = Game.GameState.Camera.At +  (P1 - C);

            MoveCamera(P1, newAt, frames);
        }


        // Create Enemy particles (bomb explosions)
        public static Entity CreateParticle(string modelName)
        {
            // Add bullets to player's bullet bucket for collision detection
            Entity entity = Game.GameState.PlayerBullets.New();
            // Built on the PlayerBullets manager, but with CollideType.NONE and, unlike the bullet
            // factories, no CollideDeactivator.
            entity.Type = EntityType.PARTICLE;
            InitSceneObjectComponent(entity, Vector3.Zero);

            // Add scripter
            entity.AddComponent<Scripter>(CmpType.SCRIPTER);

            // Add renderable component
            StaticModel staticModel = entity.AddComponent<StaticModel>(CmpType.RENDERABLE);
            staticModel.SetModel(modelName, Game.GameState.DefaultBucket);

            // Add bullet computer
            entity.AddComponent<OutsideWindowDeactivator>(CmpType.OUTSIDE_WINDOW_DEACTIVATOR);
            entity.AddComponent<BulletMove>(CmpType.BULLET_MOVEMENT);

            entity.AddComponent<BossMovement>(CmpType.BOSS_MOVEMENT);
            // Add physics and collision detection
            Physics bulletPhysics = entity.AddComponent<Physics>(CmpType.PHYSICS);
            bulletPhysics.InitPhysics(CollideType.NONE);
            return entity;
        }

        

          public static Entity CreateBullet(Vector3 position, string modelName)
        {
            // Add bullets to enemy bullet bucket
            Entity entity = Game.GameState.EnemyBullets.New();
            entity.Type = EntityType.ENEMY_BULLET;
            InitSceneObjectComponent(entity, position);

            // Add scripter
            entity.AddComponent(CmpType.SCRIPTER, typeof(Scripter));

            // Add renderable component
            StaticModel staticModel = entity.AddComponent<StaticModel>(CmpType.RENDERABLE);

            // Enemy bullets render in EnemyBulletBucket rather than DefaultBucket and are marked
            // active on creation.
            staticModel.SetModel(modelName, Game.GameState.EnemyBulletBucket);
            staticModel.IsActive = true;

            // Add bullet computer
            entity.AddComponent(CmpType.COLLIDE_DEACTIVATOR, typeof(CollideDeactivator));
            entity.AddComponent(CmpType.OUTSIDE_WINDOW_DEACTIVATOR, typeof(OutsideWindowDeactivator));
            BulletMove bullet = entity.AddComponent<BulletMove>(CmpType.BULLET_MOVE);
            // Starts in AIM mode with 0 and speed 100. FireLinearBullet can later re-initialize it
            // with an absolute direction and speed.
            bullet.InitBulletMove(DirType.AIM, 0, SpeedType.ABSOLUTE, 100);

            entity.AddComponent(CmpType.BOSS_MOVEMENT, typeof(BossMovement));
            // Init bullet position
            entity.Position = position;

            // Set bullet scale
            entity.Scale = new Vector3(1.5f, 1.5f, 1.5f);

            // Add physics and collision detection
            Physics bulletPhysics = (Physics)(entity.AddComponent(CmpType.PHYSICS, typeof(Physics)));
            bulletPhysics.InitPhysics(CollideType.ENEMY_BULLET);            

            return entity;
        }

        public static void TogglePlayerVulnerability()
        {
            // Each call inverts Flash.IsActive, so calls must come in pairs to restore the
            // original state. Without a Flash component, nothing happens.
            Flash flash = (Flash)(Game.GameState.Player.GetComponent(CmpType.FLASH));
            if(flash != null)
            {
                flash.IsActive = !flash.IsActive;
            }
        }

        public static Entity CreateCloud(Vector3 startPos, Vector3 dir, float speed, float scale, Vector2 texOffset)
        {
            // The current game state must be a Level1; otherwise the as-cast yields null and the
            // next line throws a NullReferenceException.
            Level1 levelGameState = GameHandle.Game.GameState as Level1;
            Camera cameraComponent = levelGameState._backgroundCamera.GetComponent(CmpType.CAMERA) as Camera;

            Entity cloud = GameHandle.Game.GameState.EntityManager.New();

            InitSceneObjectComponent(cloud, Vector3.Zero);

            cloud.Position = startPos;
            cloud.Scale = new Vector3(scale, scale, scale);

            BillboardSprite billboard = cloud.AddComponent<BillboardSprite>(CmpType.RENDERABLE);
            billboard.Create("cloud_sheet", new Vector2(texOffset.X, texOffset.Y), new Vector2(256, 256), Game.GameState.BackgroundBucket);

            Scroll scroll = (Scroll)(cloud.AddComponent(CmpType.SCROLL, typeof(Scroll)));

            // The direction is normalized and then scaled, so only its orientation matters and
            // speed sets its length; for example, (3,4,0) with speed 2 becomes (1.2,1.6,0).
            dir.Normalize();
            dir *= speed;

            // The last argument uses the same 256 as the sprite size above, multiplied by scale,
            // e.g. 512 at scale 2.
            scroll.InitScroll(cameraComponent, dir, 256.0f * scale);

            return cloud;
        }

        // Utility functions
        public static int Rand(int min, int max)
        {
            // Random.Next excludes max: Rand(1, 4) yields 1, 2 or 3, min == max returns min, and
            // min > max throws ArgumentOutOfRangeException.
            return GameHandle.Game.Random.Next(min, max);
        }

        public static float Rand(float min, float max)
        {
            // NextDouble lies in [0, 1), so the result lies in [min, max); for example, min 2, max
            // 6 and a draw of 0.25 give 3.
            return (min + (float)GameHandle.Game.Random.NextDouble() * (max - min));
        }

        public static void Swap<T>(ref T a, ref T b)
            where T : class
        {
            // Swaps the references held by the caller's two variables and leaves the objects
            // themselves untouched.
            T temp = a;
            a = b;
            b = temp;
        }

        public static float GetSmallestBoundingSphereRadius(StaticModel model)
        {
            // Takes the eight corners of the model's bounding box and returns the distance from
            // (0,0,0) to the nearest one, not the distance from the box centre. For example, a box
            // from (-1,-2,-3) to (1,2,3) gives sqrt(14) for every corner, while a box from (0,0,0)
            // to (2,2,2) returns 0.
            BoundingBox model_volume = model.Model.BoundingBox;
            Vector3 center = Vector3.Zero;
            float smallestScalingRadius = float.MaxValue;

            Vector3[] points = new Vector3[8];
            points[0] = new Vector3(model_volume.Max.X, model_volume.Max.Y, model_volume.Max.Z);
            points[1] = new Vector3(model_volume.Min.X, model_volume.Max.Y, model_volume.Max.Z);
            points[2] = new Vector3(model_volume.Max.X, model_volume.Min.Y, model_volume.Max.Z);
            points[3] = new Vector3(model_volume.Max.X, model_volume.Max.Y, model_volume.Min.Z);

            points[4] = new Vector3(model_volume.Min.X, model_volume.Min.Y, model_volume.Max.Z);
            points[5] = new Vector3(model_volume.Min.X, model_volume.Max.Y, model_volume.Min.Z);
            points[6] = new Vector3(model_volume.Max.X, model_volume.Min.Y, model_volume.Min.Z);
            points[7] = new Vector3(model_volume.Min.X, model_volume.Min.Y, model_volume.Min.Z);


            for (int i = 0; i < 8; ++i)
            {
                Vector3 temp = points[i];
                if (temp.Length() < smallestScalingRadius)
                    smallestScalingRadius = temp.Length();
            }

            return smallestScalingRadius;
        }

        public static Entity CreateResultScreen(SetInfo setInfo, int drawTime)
        {
            // Builds an entity with a rectangle drawn from the blackPixel texture, plus a
            // StatsComponent fed with setInfo and drawTime.
            Entity entity = GameHandle.Game.GameState.EntityManager.New();

            HUDRenderable bar = (HUDRenderable)(entity.AddComponent(CmpType.HUD_RENDERABLE, typeof(HUDRenderable)));
            bar.InitHUDRenderable("blackPixel");

            bar.Rectangle = new Rectangle(0, 0, 420, 500);
            bar.Origin = Vector2.Zero;
            // Alpha 127 of 255 makes the rectangle about half transparent.
            bar.Color = new Color(255, 255, 255, 127);
            bar.Position = new Vector2(70, 50);


            StatsComponent stats = entity.AddComponent<StatsComponent>(CmpType.STATS);
            stats.SetStats(setInfo, drawTime);

            return entity;
        }


        public static bool IsTriggered(Keys key)
        {
            // True only on the frame the key changes from up in _prevKeyboardState to down now, so
            // a held key reads false after that first frame. It relies on the game refreshing
            // _prevKeyboardState once per frame.
            return ( (Keyboard.GetState().IsKeyDown(key) && GameHandle.Game._prevKeyboardState.IsKeyUp(key)) );
        }

        public static bool IsTriggered(Buttons button)
        {
            // Same edge test for controller one only, checked against _prevControllerState.
            return ( (GamePad.GetState(PlayerIndex.One).IsButtonDown(button)) && GameHandle.Game._prevControllerState.IsButtonUp(button) );
        }

        #endregion
    }
}
