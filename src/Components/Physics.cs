/*
 * Holds an entity's collision and graze spheres, its collide category and the force gathered
 * during the current frame. It keeps the component's registration with the current game state's
 * PhysicsEngine in step with its active flag. InitPhysics and Clone both deactivate first, so the
 * engine unregisters the component under its old collide type, then change the type and radii,
 * then reactivate to register it under the new type. Other components add forces during a frame,
 * and ClearForceList saves the total and sets it to zero.
 */
using Aether.CmpMessages;
using Aether.Renderables;
using Aether.GameEntities;

using Microsoft.Xna.Framework;

namespace Aether.Components
{
    public class Physics : Component
    {
        /// <summary>
        /// BoundingSphere is a struct, so the code below changes the radius on these fields in
        /// place, while callers outside this class must assign a whole sphere through the property.
        /// </summary>
        private BoundingSphere _collisionSphere;
        public BoundingSphere CollisionSphere
        {
            get { return _collisionSphere; }
            set { _collisionSphere = value; }
        }

        private BoundingSphere _grazeSphere;
        public BoundingSphere GrazeSphere
        {
            get { return _grazeSphere; }
            set { _grazeSphere = value; }
        }

        private bool _collidable = true;
        public bool IsCollideable
        {
            get { return _collidable; }
            set { _collidable = value; }
        }

        private bool _grazeable = true;
        public bool IsGrazeable
        {
            get { return _grazeable; }
            set { _grazeable = value; }
        }

        public PhysicsEngine PhysicsEngine
        {
            get { return Game.GameState.PhysicsEngine; }
        }

        private Vector3 _totalForce = Vector3.Zero;
        private Vector3 _prevForce = Vector3.Zero; //for now need this (think about optimizing by using dirty flags and base positions...)
       
        private CollideType _collideType;
        public CollideType CollideType
        {
            get { return _collideType; }
        }

        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            set
            {
                // The early return stops the engine from receiving a second register or unregister
                // when the state has not changed.
                if (_isActive == value)
                {
                    return; //nothing to change
                }
                base.IsActive = value;
                if (_isActive)
                {
                    // Registration uses the current _collideType, so the type may only change
                    // while the component is inactive.
                    Game.GameState.PhysicsEngine.RegisterEntity(this, _collideType);
                }
                else
                {
                    Game.GameState.PhysicsEngine.UnregisterEntity(this, _collideType);
                }
            }
        }

        public Physics()
            : base(CmpType.PHYSICS)
        {
        }
        
        public void InitPhysics(CollideType type)
        {
            // Deactivating before _collideType changes makes the unregister use the type the
            // component was registered under.
            IsActive = false;

            _grazeable = true;
            _collideType = type;

            //Set physics
            StaticModel sm = Owner.GetComponent(CmpType.RENDERABLE) as StaticModel;
            switch (_collideType)
            {
                case CollideType.PLAYER:
                    _collisionSphere.Radius = 100f;
                    _grazeSphere.Radius = 1200f;
                    break;
                case CollideType.ENEMY:
                    _collisionSphere.Radius = _grazeSphere.Radius = 1000f;
                    break;
                case CollideType.ENEMY_BULLET:
                case CollideType.PLAYER_BULLET:
                    // Bullets use three quarters of the radius that
                    // Util.GetSmallestBoundingSphereRadius returns for both spheres; if there is
                    // no StaticModel renderable they use 100 and 150.
                    if (sm != null)
                    {
                        _collisionSphere.Radius = _grazeSphere.Radius = 0.75f * Util.GetSmallestBoundingSphereRadius(sm);
                    }
                    else
                    {
                        _collisionSphere.Radius = 100f;
                        _grazeSphere.Radius = 150f;
                    }
                    break;
                default:
                    //Unknown - just set it to something
                    _grazeSphere.Radius = _collisionSphere.Radius = 200;
                    break;
            }

            //ACtivate this component (will register it now)
            IsActive = Owner.IsActive;
		}
        public Vector3 TotalForce
        {
            get { return _totalForce; }
        }

        #region Public Functions

        public void AddForce(Vector3 force)
        {
            _totalForce += force;
        }

        public void ClearForceList()
        {
            // The total is kept as the previous frame's force before it is set to zero for the
            // next frame.
            _prevForce = _totalForce;
            _totalForce = Vector3.Zero;
        }

        #endregion

        #region Overridden Virtual Functions

        public override bool ProcessMessage(CmpMessage msg)
        {
            // Physics handles no messages and does not pass them to the base class either.
            return false;
        }

        public override void Recycle()
        {
            base.Recycle();
            _totalForce = Vector3.Zero;
            _prevForce = Vector3.Zero;
            // Collision is switched back on so that a reused object starts out collideable, even
            // if it was disabled when the object was recycled.
            _collidable = true;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Clone(Component comp)
        {
            Physics obj = comp as Physics;

            //True means this is registered with physics engine
            IsActive = false;

            _collisionSphere = obj._collisionSphere;
            _grazeSphere = obj._grazeSphere;
            // Forces are not copied, so the clone starts with none.
            _totalForce = Vector3.Zero;
            _prevForce = Vector3.Zero;
            _collideType = obj._collideType;
            _collidable = obj._collidable;
            _grazeable = obj._grazeable;

            // The clone registers with the engine only if its owner is active.
            IsActive = Owner.IsActive;
        }

        #endregion
    }
}
