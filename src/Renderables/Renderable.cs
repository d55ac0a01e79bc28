/*
 * Base for drawable components. It tracks the render buckets it belongs to, each with a technique
 * name, and a material for each model part. Bucket membership follows IsActive: while active the
 * component is registered with every listed bucket, and turning it off removes it from all of
 * them, so AddToRenderBucket and RemoveFromRenderBucket only touch the bucket while active. Draw
 * and UpdateWorld copy the owner's scene-graph world matrix, and subclasses implement Create to
 * build their resources.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SysVec3 = Microsoft.Xna.Framework.Vector3;
using SysMat = Microsoft.Xna.Framework.Matrix;
using Aether.Components;
using Aether.GameEntities;
using System.Collections.Generic;

namespace Aether.Renderables
{
    public abstract class Renderable : Component, IDisposable
    {
        public Dictionary<CustomModel.ModelPart, Material> _materialList = new Dictionary<CustomModel.ModelPart, Material>(1);
        protected Dictionary<RenderBucket, string> _bucketList = new Dictionary<RenderBucket, string>(1);
        protected SysMat _world;

        protected string _techniqueName;

        public Renderable()
            : base(CmpType.RENDERABLE)
        {
            // Starts inactive with no buckets, so nothing is drawn until the component joins a
            // bucket and is activated.
            IsActive = false;
        }

        public abstract void Create();

        public string TechniqueName
        {
            get { return _techniqueName; }
            set { _techniqueName = value; }
        }

        public string GetTechnique(RenderBucket bucket)
        {
            return _bucketList[bucket];
        }

        public virtual void RemoveFromRenderBucket(RenderBucket bucket)
        {
            _bucketList.Remove(bucket);

            if (IsActive)
                bucket.RemoveRenderable(this);
        }

        public virtual void AddToRenderBucket(RenderBucket bucket, string techniqueName)
        {
            // Assigning through the indexer means that a repeat call only replaces the technique
            // name stored in this dictionary.
            _bucketList[bucket] = techniqueName;

            if (IsActive)
                bucket.AddRenderable(this);
        }

        public SysMat World
        {
            get { return _world; }
            set { _world = value; }
        }

        public override bool IsActive
        {
            get { return base.IsActive; } //the activity is changed here instead of in Component
            //due the additional needed handling to add and remove entities from render buckets
            set
            {
                // Returning early when nothing changes keeps a bucket from receiving a second add
                // or remove for the same state.
                if (_isActive == value)
                    return;

                base.IsActive = value;

                if (_bucketList.Count == 0)
                    return;

                if (_isActive)
                {
                    foreach (KeyValuePair<RenderBucket, string> pair in _bucketList)
                        pair.Key.AddRenderable(this);
                }
                else
                {
                    foreach (KeyValuePair<RenderBucket, string> pair in _bucketList)
                        pair.Key.RemoveRenderable(this);
                }
            }
        }

        public virtual void Draw()
        {
            _world = _owner.SceneObject.World.Matrix;
        }

        public void UpdateWorld()
        {
            _world = _owner.SceneObject.World.Matrix;
        }

        public virtual void OnCreateDevice() { Create(); }

        #region IDisposable Members

        protected virtual void Dispose(bool all) { }

        #endregion

        public override void SetOwner(Entity entity)
        {
            // Unlike the base, this leaves IsActive unchanged, so attaching an owner does not
            // register the renderable with its buckets.
            _owner = entity;
            _isAddedToEntity = true;
        }

        public override void Recycle()
        {
            // Base Recycle sets IsActive to false through the overridden setter, which removes
            // this renderable from every bucket before the list is cleared below.
            base.Recycle();
            _bucketList.Clear();
            _techniqueName = null;

            // Each material is recycled before the map is emptied.
            foreach (KeyValuePair<CustomModel.ModelPart, Material> pair in _materialList)
                pair.Value.Recycle();

            _materialList.Clear();
        }

        public override void Dispose()
        {
            // Leaves its buckets while it still knows them.
            IsActive = false;
            _bucketList.Clear();
            _materialList.Clear();
            Dispose(true);
            base.Dispose();
        }

        /// <summary>
        /// comp must be a Renderable. The technique name and bucket memberships are copied from it,
        /// and each model part gets its own material clone that points back at this renderable.
        /// Registration with the buckets waits until this renderable is activated.
        /// </summary>
        public override void Clone(Component comp)
        {
            Renderable newRend = comp as Renderable;
            _techniqueName = newRend._techniqueName;
            foreach (KeyValuePair<RenderBucket, string> pair in newRend._bucketList)
            {
                _bucketList[pair.Key] = pair.Value;
            }

            Material newMaterial;
            foreach (KeyValuePair<CustomModel.ModelPart, Material> pair in newRend._materialList)
            {
                newMaterial = pair.Value.Clone() as Material;
                newMaterial.Renderable = this;
                _materialList[pair.Key] = newMaterial;
            }
        }
    }
}
