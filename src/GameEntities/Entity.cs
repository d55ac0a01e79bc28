/*
 * A game object made of components held in fixed slots indexed by component type, plus a scene
 * object for its transform and a set of child entities. Update ages the entity, updates active
 * components, then flushes the recycle, remove and add queues in that order, so changes requested
 * during a frame land after all components have run. Messages fan out to every component and then
 * to each child. Pooling goes through Recycle, which deactivates the entity, broadcasts a RECYCLED
 * message and resets the scene object. Clone builds a copy through the managing EntityManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aether.SceneGraph;
using Aether.Components;
using Microsoft.Xna.Framework;
using Aether.CmpMessages;

namespace Aether.GameEntities
{
    public class Entity : IDisposable, ICloneable
    {
        //An entity has room for 60 components, one slot per component type
        protected const int _maxComponents = 60;
        /// <summary>
        /// Filled with nulls in the constructor so every CmpType value below 60 has a slot; an
        /// empty slot holds null.
        /// </summary>
        protected List<Component> _componentList = new List<Component>(_maxComponents);
        //This entity has a:
        //  RenderComponent
        //  InputComponent
        //  PhysicsComponent
        //  Etc...
        //These are the "parts" that make up an Entity

        protected AetherGame _game;

        /// <summary>
        /// Frames since creation or the last recycle; Update adds one and Recycle sets it back to
        /// 0.
        /// </summary>
        private int _age;

        /// <summary>
        /// Shared by all entities; each construction increments it before copying it, so the first
        /// entity gets ID 1.
        /// </summary>
        private static uint _nextID;
        private uint _id;

        public bool _doNotRecycle;

        protected EntityType _type;

        protected bool _isActive = true;
        public virtual bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // Setting the same value returns early, so components are touched only on a real
                // change, and only components already attached follow the new state.
                if (_isActive == value)
                {
                    return;
                }

                _isActive = value;
                foreach (Component comp in _componentList)
                {
                    if (comp != null && comp.IsAddedToEntity)
                    {
                        comp.IsActive = value;
                    }
                }

            }
        }

        public AetherGame Game
        {
            get
            {
                return _game;
            }
        }

        public uint ID
        {
            get
            {
                return _id;
            }
        }

        public int Age
        {
            get
            {
                return _age;
            }
        }

        protected Entity _parent;
        public Dictionary<uint, Entity> _childEntityList = new Dictionary<uint, Entity>();

        protected bool _isMarkedForDeletion;
        public bool IsMarkedForDeletion
        {
            get
            {
                return _isMarkedForDeletion;
            }
        }

        /// <summary>
        /// Scene Object
        /// </summary>
        protected SceneObject _sceneObject = new SceneObject();
        public SceneObject SceneObject
        {
            get { return _sceneObject; }
        }

        public Vector3 Position
        {
            get
            {
                return this.SceneObject.Local.Translation;
            }
            set
            {
                this.SceneObject.Local.Translation = value;
            }
        }

        public Vector3 PositionWorld
        {
            get
            {
                return this.SceneObject.World.Translation;
            }
            set
            {
                this.SceneObject.World.Translation = value;
            }
        }

        public Vector3 Scale
        {
            get
            {
                return this.SceneObject.Local.Scale;
            }
            set
            {
                this.SceneObject.Local.Scale = value;
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return this.SceneObject.Local.Rotation;
            }
            set
            {
                this.SceneObject.Local.Rotation = value;
            }
        }

        /// <summary>
        /// Components
        /// </summary>
        public Physics Physics
        {
            get
            {
                return (Physics)GetComponent(CmpType.PHYSICS);
            }
        }

        public EntityType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public Scripter Scripter
        {
            get
            {
                return (Scripter)this.GetComponent(CmpType.SCRIPTER);
            }
        }

        public Entity Parent
        {
            get
            {
                return _parent;
            }
        }

        /// <summary>
        /// Pooling Data Members
        /// </summary>
        private CmpMessages.MsgEntityActiveChange _activeMsg = new CmpMessages.MsgEntityActiveChange(true);
        public string Name;
        protected CmpMessages.CmpMessage _msgRecycle = new CmpMessages.CmpMessage(CmpMessages.MsgType.RECYCLED);
        protected bool _isRecycled;
        public bool IsRecycled
        {
            get { return _isRecycled; }
            set { _isRecycled = value; }
        }

        public bool DoNotRecycle
        {
            get { return _doNotRecycle; }
            set
            {
                if (_doNotRecycle == value)
                {
                    return;
                }

                _doNotRecycle = value;
                // Propagates down the whole child tree, since each child's setter recurses into
                // its own children; the equality check above stops repeated work.
                foreach (var child in _childEntityList)
                {
                    child.Value.DoNotRecycle = value;
                }
            }
        }
        protected EntityManager _managedBy;
        /// <summary>
        /// Pending component changes, applied at the end of Update.
        /// </summary>
        protected List<Component> _componentRecycleQueue = new List<Component>(_maxComponents);
        protected List<Component> _componentRemoveQueue = new List<Component>(_maxComponents);
        protected List<Component> _componentAddQueue = new List<Component>(_maxComponents);

        public Entity(AetherGame game, EntityType type)
        {
            _nextID++;
            _id = _nextID;
            _game = game;
            _type = type;

            // Capacity is 60 here, so the list gets exactly 60 null slots and can be indexed by
            // CmpType directly.
            for (int i = 0; i < _componentList.Capacity; ++i)
            {
                _componentList.Add(null);
            }
        }

        public virtual bool ProcessMessage(CmpMessage msg)
        {
            // Every non-null slot gets the message, whether or not the component is active or
            // attached; the return value is always false.
            foreach (Component comp in _componentList)
            {
                if (comp != null)
                {
                    comp.ProcessMessage(msg);
                }
            }

            foreach (var child in _childEntityList)
            {
                child.Value.ProcessMessage(msg);
            }

            return false;
        }

        public void AttachChildEntity(Entity child)
        {
            child._parent = this;
            // Children are keyed by ID, so attaching the same child twice throws from
            // Dictionary.Add.
            _childEntityList.Add(child._id, child);
        }

        public void DetachChildEntity(Entity child)
        {
            // Only the dictionary entry is dropped; the child's _parent still points here.
            _childEntityList.Remove(child._id);
        }

        public void AddAction(Action action)
        {
            Scripter scripter = GetComponent(Components.CmpType.SCRIPTER) as Scripter;
            // Requires a Scripter component; a clone of the action is scheduled, not the caller's
            // instance.
            scripter.AddIActionComponent(action.Clone() as IActionComponent, 0);
        }

        public Component AddComponent(CmpType typeOfComponent, Type objectType)
        {
            // An existing component in the slot is reused and only re-owned, even if objectType
            // names a different class.
            Component component = ComponentExists(typeOfComponent);

            if (component != null)
            {
                component.SetOwner(this);
            }
            else
            {
                component = Activator.CreateInstance(objectType) as Component;
                component.SetOwner(this);
                // The slot comes from the new component's own Type, not from typeOfComponent, so
                // the two must match for later lookups by typeOfComponent to find it.
                _componentList[(int)component.Type] = component;
            }

            return component;
        }

        public ObjectType AddComponent<ObjectType>(CmpType typeOfComponent) where ObjectType: class
        {
            Component component = ComponentExists(typeOfComponent);

            if (component != null)
            {
                component.SetOwner(this);
            }
            else
            {
                component = Activator.CreateInstance(typeof(ObjectType)) as Component;
                component.SetOwner(this);
                _componentList[(int)component.Type] = component;
            }

            return component as ObjectType;
        }

        /// <summary>
        /// check to see if components already exist
        /// </summary>
        private Component ComponentExists(CmpType typeOfComponent)
        {
            // Returns whatever sits in the slot, attached or not, unlike GetComponent.
            return _componentList[(int)typeOfComponent];
        }

        /// <summary>
        /// Add a component to the queue to be initialized next update
        /// </summary>
        public void QueueAddComponent(Component component)
        {
            // Queued components are placed in their slots at the end of the next Update, after
            // every component has updated.
            _componentAddQueue.Add(component);
        }

        /// <summary>
        /// Adds a recycle component to the RecycleQueue
        /// </summary>
        private void RecycleComponent(CmpType type)
        {
            Component comp = GetComponent(type);
            // Deactivating at once stops further updates; the component's Recycle runs when the
            // queue is flushed.
            comp.IsActive = false;
            _componentRecycleQueue.Add(comp);
        }

        public void RecycleAllComponents()
        {
            foreach (Component comp in _componentList)
            {
                if (comp != null && comp.IsAddedToEntity)
                {
                    RecycleComponent(comp.Type);
                }
            }

            // Flushes immediately instead of waiting for Update, and drops queued additions so
            // nothing reappears after the recycle.
            RecycleQueuedComponents();
            _componentAddQueue.Clear();
        }

        /// <summary>
        /// Deactivates now; the slot is only cleared when the remove queue is flushed. Throws if
        /// the component is missing; a recycled one, no longer attached, is removed too.
        /// </summary>
        public void RemoveComponent(CmpType type)
        {
            Component comp = _componentList[(int)type];
            comp.IsActive = false;
            _componentRemoveQueue.Add(comp);
        }

        public void RemoveAllComponents()
        {
            foreach (Component comp in _componentList)
            {
                if (comp != null)
                {
                    RemoveComponent(comp.Type);
                }
            }

            // Slots are cleared right away, so GetComponent returns null for every type as soon as
            // this returns.
            RemoveQueuedComponents();
            _componentAddQueue.Clear();
        }

        public Component GetComponent(CmpType type)
        {
            Component comp = _componentList[(int)type];
            // A component still in its slot but no longer attached is treated as absent.
            if (comp != null && comp.IsAddedToEntity)
            {
                return comp;
            }
            return null;
        }

        public virtual void Update()
        {
            // Components run first, then recycles, removals and additions, so no slot is written
            // while UpdateComponents enumerates the list, which a foreach over a List would
            // reject.
            _age++;
            UpdateComponents();
            RecycleQueuedComponents();
            RemoveQueuedComponents();
            AddQueuedComponents();
        }

        private void AddQueuedComponents()
        {
            foreach (var comp in _componentAddQueue)
            {
                comp.SetOwner(this);
                // A queued component replaces whatever was in its type's slot.
                _componentList[(int)comp.Type] = comp;
            }

            _componentAddQueue.Clear();
        }
        
        /// <summary>
        /// Loops through all Component's Update methods
        /// </summary>
        protected void UpdateComponents()
        {
            foreach (Component cmp in _componentList)
            {
                if (cmp != null && cmp.IsActive)
                {
                    cmp.Update();
                }
            }
        }

        /// <summary>
        /// Invokes the Component to recycle all data members that are not being used
        /// </summary>
        private void RecycleQueuedComponents()
        {
            foreach (Component comp in _componentRecycleQueue)
            {
                if (comp != null)
                {
                    comp.Recycle();
                }
            }
            _componentRecycleQueue.Clear();
        }

        /// <summary>
        /// Actually removes the component from the entity
        /// </summary>
        private void RemoveQueuedComponents()
        {
            foreach (Component comp in _componentRemoveQueue)
            {
                _componentList[(int)comp.Type] = null;
            }
            _componentRemoveQueue.Clear();
        }

        public void Recycle()
        {
            // Guarded by _isRecycled, so repeated calls do nothing until the flag is set back to
            // false.
            if (_isRecycled == false)
            {
                _isRecycled = true;
                IsActive = false;
                if (DoNotRecycle)
                {
                    // Clearing through the property clears the flag on every child too.
                    DoNotRecycle = false;
                }
                // The message reaches every component and, through ProcessMessage, every child.
                ProcessMessage(_msgRecycle);
                _age = 0;

                SceneObject.Recycle();
            }
        }

        public void MarkForDeletion()
        {
            // Recycling comes first so components still receive the RECYCLED message before their
            // slots are emptied.
            Recycle();
            _isMarkedForDeletion = true;
            RemoveAllComponents();
        }

        public void OnAddedToManager(EntityManager manager)
        {
            _managedBy = manager;
        }

        public virtual void Dispose()
        {
            // Children are only detached, not disposed.
            RemoveChildren();

            RemoveAllComponents();

            SceneObject.Dispose();
            GC.SuppressFinalize(this);
        }

        public void RemoveChildren()
        {
            _childEntityList.Clear();
        }
        
        public object Clone()
        {
            // Requires OnAddedToManager to have run; the copy comes from the same manager.
            Entity cloned = _managedBy.New();
            Type componentType;
            Component cmp;
            foreach (var comp in _componentList)
            {
                if (comp != null)
                {
                    componentType = comp.GetType();
                    // Each component is created as the same class and then copies its state
                    // through its own Clone override.
                    cmp = cloned.AddComponent(comp.Type, componentType);
                    cmp.Clone(comp);
                }
            }

            Entity child;
            foreach (var childEntity in _childEntityList)
            {
                child = childEntity.Value.Clone() as Entity;
                // AttachChildEntity also sets _parent, so this assignment has the same effect.
                child._parent = cloned;
                cloned.AttachChildEntity(child);
            }

            cloned.Name = Name;
            // Active state is set after the components are added, so when the value differs the
            // setter's propagation reaches the copied components.
            cloned.IsActive = this.IsActive;
            cloned._type = this._type;
            // The field is copied directly, without the property's propagation; each cloned child
            // already carries its own copied flag.
            cloned._doNotRecycle = this._doNotRecycle;
            return cloned;
        }
    }
}
