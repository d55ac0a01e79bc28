/*
 * Base for per-entity behaviours. Each instance takes a sequential ID from a static counter,
 * captures the game handle at construction, and exposes virtual Update, ProcessMessage, Clone,
 * Recycle and Dispose hooks for subclasses to override. SetOwner marks the component active and
 * attached, and Recycle and Dispose clear both flags, so a pooled component can be reused by
 * calling SetOwner again.
 */
using System;
using Aether.GameEntities;
using Aether.CmpMessages;
using Aether;

namespace Aether.Components
{
    public class Component : IDisposable
    {
        protected Entity _owner;
        protected CmpType _cmpType;
        protected bool _isActive = true;
        protected bool _isAddedToEntity = true;
        protected AetherGame _game;

        private static uint _nextID;
        private uint _id;

        public Entity Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public uint ID
        {
            get { return _id; }
        }

        public CmpType Type
        {
            get { return _cmpType; }
        }

        public AetherGame Game
        {
            get { return _game; }
        }

        public Component(CmpType cmpType)
        {
            _game = GameHandle.Game;
            // The counter is incremented before it is assigned, so the first component gets ID 1.
            // It is static, so every subclass draws from the same sequence.
            _nextID++;
            _id = _nextID;
            _cmpType = cmpType;
        }

        public virtual bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        public bool IsAddedToEntity
        {
            get { return _isAddedToEntity; }
        }

        public virtual void SetOwner(Entity entity)
        {
            IsActive = true;
            _owner = entity;
            _isAddedToEntity = true;
        }

        public virtual void Update() { }

        public virtual bool ProcessMessage(CmpMessage msg)
        {
             return false;
        }

        public virtual void Clone(Component comp)
        {
            // Subclasses that support cloning override this. The base always throws, and the
            // message names the type of the argument passed in.
            throw new Exception(string.Format("{0} does not implement clone function", comp.GetType()));
        }

        public virtual void Recycle()
        {
            IsActive = false;
            _isAddedToEntity = false;
        }

        public virtual void Dispose()
        {
            IsActive = false;
            _isAddedToEntity = false;
            GC.SuppressFinalize(this);
        }
    }
}
