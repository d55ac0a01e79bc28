/*
 * Base for a game mode that owns the entity pools, render buckets, camera, physics and script
 * object allocators used by components, and exposes them through properties. A derived state must
 * call LazyInit before Update, because the managers, camera, physics engine and scripter are
 * created there rather than in the constructor. Update runs a fixed frame order: input, camera,
 * scripts, entity updates, physics, scene-graph refresh, and finally queued entity changes. It
 * also keeps a table of target entities keyed by their IsTarget number, and a list of cloned
 * entities that are recycled together.
 */
using SysVec3 = Microsoft.Xna.Framework.Vector3;
using SysMat = Microsoft.Xna.Framework.Matrix;
using SysQuat = Microsoft.Xna.Framework.Quaternion;
using Aether.Components;
using System.Collections.Generic;
using Aether.GameEntities;
using Aether.Renderables;
using Aether.SceneGraph;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Aether.GameStates
{
    public class GameState
    {
        /// <summary>
        /// This is the game handle passed to the constructor, and it is handed to every entity
        /// created in LazyInit.
        /// </summary>
        protected AetherGame _game;

        //polymorphic members
        protected PhysicsEngine _physicsManager;
        protected KeyboardState _prevKeyboardState = Keyboard.GetState();
        /// <summary>
        /// Splines are looked up by name. The dictionary starts empty and is exposed directly, so
        /// callers fill it.
        /// </summary>
        protected Dictionary<string, Spline> _splineDictionary = new Dictionary<string, Spline>();

        protected Entity _player;
        protected Entity _boss;
        protected Entity _bossLifeBar;
        /// <summary>
        /// Maps an IsTarget number to its entity. The capacity of 10 is only an initial size, and a
        /// later target with the same number replaces the earlier one.
        /// </summary>
        protected Dictionary<int, Entity> _entityTargetList = new Dictionary<int, Entity>(10);
        /// <summary>
        /// This is the camera entity; the Camera property casts its CAMERA component with as, so a
        /// component of another type yields null.
        /// </summary>
        protected Entity _camera;

        #region Managed Collections
        /// <summary>
        /// Three separate pools keep general entities, enemy bullets and player bullets apart. Each
        /// pool is updated, has its scene graph refreshed and has its queue flushed in every frame.
        /// </summary>
        protected EntityManager _entityManager;
        protected EntityManager _enemyBullets;
        protected EntityManager _playerBullets;

        protected Scripter _scripter;

        protected RenderBucket _defaultBucket;
        protected RenderBucket _backgroundBucket;
        protected RenderBucket _enemyBulletBucket;
        protected RenderBucket _playerBulletBucket;
        protected RenderBucket _glowBucket;

        protected ObjectAllocator<Material> _materialList;
        protected BackgroundPostProcess _bgPostProcess;

        /// <summary>
        /// _clonedEntities is never created in this class, so it must be assigned before
        /// AddClonedEntity or RecycleClonedEntities is called.
        /// </summary>
        protected List<Entity> _clonedEntities;
        public List<Entity> _specialEntities;
        #endregion

        public int _transitionTimer;
        public bool _inTransition;
        public float _bgTimer;

        public Fade _fade;

        #region Script Object Pools
        /// <summary>
        /// One allocator per script command component type. This class only declares and exposes
        /// them and never assigns them.
        /// </summary>
        protected ObjectAllocator<Accel> _accelCompList;
        protected ObjectAllocator<Action> _actionCompList;
        protected ObjectAllocator<Animation> _animationCompList;
        protected ObjectAllocator<BossHealth> _bossHealthCompList;
        protected ObjectAllocator<Cinematic> _cinematicCompList;
        protected ObjectAllocator<MoveTo> _moveToCompList;
        protected ObjectAllocator<Bullet> _bulletList;
        protected ObjectAllocator<ChangeDirection> _changeDirCompList;
        protected ObjectAllocator<ChangeSpeed> _changeSpeedCompList;
        protected ObjectAllocator<Fire> _fireCompList;
        protected ObjectAllocator<BossInvul> _bossInvulCompList;
        protected ObjectAllocator<Repeat> _repeatCompList;
        protected ObjectAllocator<Sound> _soundComplist;
        protected ObjectAllocator<Text> _textComplist;
        protected ObjectAllocator<Vanish> _vanishCompList;
        protected ObjectAllocator<Visible> _visibleCompList;
        protected ObjectAllocator<Wait> _waitComplist;
        protected ObjectAllocator<BackgroundEffect> _bgEffectCompList;
        #endregion

        public Entity Boss
        {
            get { return _boss; }
        }
        public Entity Player
        {
            get { return _player; }
        }
        public Entity BossLifeBar
        {
            get { return _bossLifeBar; }
            set { _bossLifeBar = value; }
        }

        public AetherGame Game
        {
            get { return _game; }
        }

        public Camera Camera
        {
            get { return _camera.GetComponent(CmpType.CAMERA) as Camera; }
        }
        public Entity EntityCamera
        {
            get { return _camera; }
            set { _camera = value; }
        }

        public BackgroundPostProcess BGPP
        {
            get { return _bgPostProcess; }
            set { _bgPostProcess = value; }
        }

        public PhysicsEngine PhysicsEngine
        {
            get { return _physicsManager; }
            set { _physicsManager = value; }
        }

        public RenderBucket DefaultBucket
        {
            get { return _defaultBucket; }
        }
        public RenderBucket BackgroundBucket
        {
            get { return _backgroundBucket; }
        }
        public RenderBucket EnemyBulletBucket
        {
            get { return _enemyBulletBucket; }
        }
        public RenderBucket PlayerBulletBucket
        {
            get { return _playerBulletBucket; }
        }
        public RenderBucket GlowBucket
        {
            get { return _glowBucket; }
        }

        public EntityManager EntityManager
        {
            get { return _entityManager; }
        }
        public EntityManager EnemyBullets
        {
            get { return _enemyBullets; }
        }
        public EntityManager PlayerBullets
        {
            get { return _playerBullets; }
        }

        public Dictionary<string, Spline> SplineDictionary
        {
            get { return _splineDictionary; }
        }

        public Scripter Scripter
        {
            get { return _scripter; }
        }

        public ObjectAllocator<Material> Material
        {
            get { return _materialList; }
            set { _materialList = value; }
        }
        public ObjectAllocator<Accel> Accel
        {
            get { return _accelCompList; }
        }
        public ObjectAllocator<Action> Action
        {
            get { return _actionCompList; }
        }
        public ObjectAllocator<Animation> Animation
        {
            get { return _animationCompList; }
        }
        public ObjectAllocator<BossHealth> BossHealth
        {
            get { return _bossHealthCompList; }
        }
        public ObjectAllocator<BossInvul> BossInvul
        {
            get { return _bossInvulCompList; }
        }
        public ObjectAllocator<MoveTo> MoveTo
        {
            get { return _moveToCompList; }
        }
        public ObjectAllocator<Bullet> Bullet
        {
            get { return _bulletList; }
        }
        public ObjectAllocator<ChangeDirection> ChangeDir
        {
            get { return _changeDirCompList; }
        }
        public ObjectAllocator<ChangeSpeed> ChangeSpeed
        {
            get { return _changeSpeedCompList; }
        }
        public ObjectAllocator<Cinematic> Cinematic
        {
            get { return _cinematicCompList; }
        }
        public ObjectAllocator<Fire> Fire
        {
            get { return _fireCompList; }
        }
        public ObjectAllocator<Repeat> Repeat
        {
            get { return _repeatCompList; }
        }
        public ObjectAllocator<Sound> Sound
        {
            get { return _soundComplist; }
        }
        public ObjectAllocator<Text> Text
        {
            get { return _textComplist; }
        }
        public ObjectAllocator<Vanish> Vanish
        {
            get { return _vanishCompList; }
        }
        public ObjectAllocator<Visible> Visible
        {
            get { return _visibleCompList; }
        }
        public ObjectAllocator<Wait> Wait
        {
            get { return _waitComplist; }
        }
        public ObjectAllocator<BackgroundEffect> BackgroundEffect
        {
            get { return _bgEffectCompList; }
        }

        /// <summary>
        /// The constructor only stores the game; everything else waits for LazyInit.
        /// </summary>
        public GameState(AetherGame game)
        {
            _game = game;
        }

        //WARNING: must be called manually
        protected void LazyInit()
        {
            // Each pool is created with capacity 10 and pre-filled through ManageEntity with ten
            // entities of its EntityType. Until this runs, Camera, Update and OnEnd reach null
            // fields.
            _entityManager = new EntityManager(10);
            for (int i = 0; i < 10; ++i)
            {
                _entityManager.ManageEntity(new Entity(_game, EntityType.NONE));
            }

            _enemyBullets = new EntityManager(10);
            for (int i = 0; i < 10; ++i)
            {
                _enemyBullets.ManageEntity(new Entity(_game, EntityType.ENEMY_BULLET));
            }


            _playerBullets = new EntityManager(10);
            for (int i = 0; i < 10; ++i)
            {
                _playerBullets.ManageEntity(new Entity(_game, EntityType.PLAYER_BULLET));
            }

            _camera = Util.CreateCamera(new SysVec3(0, 0, 6000));
            _physicsManager = new PhysicsEngine(Game);
            _scripter = new Scripter();
        }

        public virtual void OnStart() { }
        public virtual void OnEnd() 
        {
            // Disposes only the three entity pools; the camera, physics engine and scripter are
            // left as they are.
            _entityManager.Dispose();
            _playerBullets.Dispose();
            _enemyBullets.Dispose();
        }
        public virtual void Update()
        {
            // Physics runs after entity updates and before the scene-graph refresh, so world
            // transforms are rebuilt from post-physics positions. Queued entity changes are
            // applied last, after every pass over the active lists.
            HandleInput();
            _camera.Update();
            _scripter.Update();
            UpdateEntities();
            PhysicsEngine.Update();
            UpdateSceneGraph();
            HandleQueuedEntities();
        }

        public Entity GetEntityTarget(int targetNumber)
        {
            // The Dictionary indexer throws KeyNotFoundException if no entity is registered under
            // that number.
            return _entityTargetList[targetNumber];
        }
        public void AddEntityTarget(Entity target)
        {
            // The entity must carry an IS_TARGET component. Its number is the key, so registering
            // a second entity with the same number overwrites the first.
            IsTarget isTarget = target.GetComponent(CmpType.IS_TARGET) as IsTarget;
            _entityTargetList[isTarget.TargetNumber] = target;
        }
        public void RemoveEntityTarget(Entity target)
        {
            IsTarget isTarget = target.GetComponent(CmpType.IS_TARGET) as IsTarget;
            // Removal uses the entity's current target number, so if that number changes between
            // add and remove, the entry is missed. Removing an absent number does nothing.
            _entityTargetList.Remove(isTarget.TargetNumber);
        }

        public virtual void Draw() { }

        public void UpdateSceneGraph()
        {
            // Scene objects are refreshed pool by pool: general entities first, then player
            // bullets, then enemy bullets.
            foreach (Entity entity in _entityManager.ActiveEntityList)
            {
                entity.SceneObject.Update();
            }
            foreach (Entity entity in _playerBullets.ActiveEntityList)
            {
                entity.SceneObject.Update();
            }
            foreach (Entity entity in _enemyBullets.ActiveEntityList)
            {
                entity.SceneObject.Update();
            }
        }

        protected void UpdateEntities()
        {
            // Enemy bullets are updated before player bullets here, which is the reverse of the
            // order in the scene-graph pass.
            _entityManager.UpdateEntities();
            _enemyBullets.UpdateEntities();
            _playerBullets.UpdateEntities();
        }
        public void HandleQueuedEntities()
        {
            _entityManager.HandleQueuedEntities();
            _enemyBullets.HandleQueuedEntities();
            _playerBullets.HandleQueuedEntities();
        }

        /// <summary>
        /// Input handling is empty here for derived states to override, and Update calls it first
        /// each frame.
        /// </summary>
        public virtual void HandleInput() { }

        public void AddClonedEntity(Entity entity)
        {
            _clonedEntities.Add(entity);
        }
        public void RecycleClonedEntities()
        {
            // Every cloned entity is recycled and then the list is emptied, so each clone is
            // recycled once per call.
            foreach (Entity entity in _clonedEntities)
            {
                entity.Recycle();
            }
            _clonedEntities.Clear();
        }
    }
}
