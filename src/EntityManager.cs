/*
 * Pools Entity objects so they are reused rather than reallocated. ManageEntity registers each
 * entity once into the inactive pool. New takes an entity out and places it in a pending queue.
 * HandleQueuedEntities later moves pending entities into the active list and returns recycled ones
 * to the pool. Because new entities wait in the queue, entities created during UpdateEntities do
 * not change the list being enumerated.
 */
using System;
using System.Collections.Generic;
using Aether.GameEntities;
using Microsoft.Xna.Framework;

namespace Aether
{
    public class EntityManager : IDisposable
    {
        protected List<Entity> _activeEntityList;
        protected List<Entity> _inactiveEntityList;
        /// <summary>
        /// Entities handed out by New but not yet in the active list; they are not updated until
        /// HandleQueuedEntities runs.
        /// </summary>
        protected List<Entity> _activeQueue;

        public List<Entity> ActiveEntityList { get { return _activeEntityList; } }

        public EntityManager(int approxEntityCount)
        {
            _activeEntityList = new List<Entity>(approxEntityCount);
            _inactiveEntityList = new List<Entity>(approxEntityCount);
            _activeQueue = new List<Entity>(10);
        }

        public void UpdateEntities()
        {
            foreach (Entity entity in this._activeEntityList)
            {
                if (entity.IsActive)
                {
                    entity.Update();
                }
            }
        }

        public void HandleQueuedEntities()
        {
            this.HandleActiveQueue();
            this.RemoveRecycledEntities();
        }

        /// <summary>
        /// The entity starts inactive in the pool; besides recycling, this is the only path into
        /// the inactive list.
        /// </summary>
        public void ManageEntity(Entity entity)
        {
            entity.IsActive = false;
            entity.OnAddedToManager(this);
            this._inactiveEntityList.Add(entity);
        }

        public Entity New()
        {
            Entity nextEntity;
            GetNextEntity(out nextEntity);
            AddToActiveQueue(nextEntity);
            nextEntity.IsActive = true;
            nextEntity.IsRecycled = false;
            return nextEntity;
        }

        /// <summary>
        /// Taking from the end of the inactive list means removal shifts nothing. An empty pool
        /// makes the index -1 and throws, so enough entities must be registered beforehand.
        /// </summary>
        private void GetNextEntity(out Entity nextEntity)
        {
            // returns last element to make sure we don't lose memory
            nextEntity = _inactiveEntityList[_inactiveEntityList.Count - 1];
            _inactiveEntityList.RemoveAt(_inactiveEntityList.Count - 1);
        }


        private void AddToActiveQueue(Entity entity)
        {
            this._activeQueue.Add(entity);
        }

        private void HandleActiveQueue()
        {
            foreach (Entity entity in this._activeQueue)
            {
                this._activeEntityList.Add(entity);
            }
            this._activeQueue.Clear();
        }

        public void RecycleAll()
        {
            //recycle queue; HandleQueuedEntities still moves them in and then back to the pool
            foreach (Entity entity in this._activeQueue)
            {
                if (entity.IsActive)
                {
                    entity.Recycle();
                }
            }
            foreach (Entity entity in this._activeEntityList)
            {
                if (entity.IsActive)
                {
                    entity.Recycle();
                }
            }
        }

        public void RecycleAllRecycleable()
        {
            foreach (Entity entity in this._activeQueue)
            {
                if (entity.IsActive)
                {
                    entity.Recycle();
                }
            } 
            foreach (Entity entity in this._activeEntityList)
            {
                // Entities flagged DoNotRecycle survive this pass only when they are already in
                // the active list; pending entities are recycled regardless.
                if (entity.IsActive && !entity.DoNotRecycle)
                {
                    entity.Recycle();
                }
            }
        }

        private void RemoveRecycledEntities()
        {
            //remove recycled entities from the list of active entities
            for (int index = _activeEntityList.Count - 1; index >= 0; index--)
            {
                if (_activeEntityList[index].IsRecycled == true)
                {
                    Entity entity = _activeEntityList[index];
                    int lastEntityIndex = _activeEntityList.Count - 1;
                    // Components and child links are cleared before the entity can be handed out
                    // again.
                    entity.RecycleAllComponents();
                    entity.RemoveChildren();
                    //swap recycled entity with an entity from the end of the active entities list
                    //then remove (avoids removing elements from the middle of the list, which is more expensive)
                    Entity lastEntity = _activeEntityList[lastEntityIndex];
                    _activeEntityList[lastEntityIndex] = entity;
                    _activeEntityList[index] = lastEntity;
                    _activeEntityList.RemoveAt(lastEntityIndex);
                    // Entities marked for deletion leave the active list but are not returned to
                    // the pool, so they drop out of the manager entirely.
                    if (entity.IsMarkedForDeletion == false)
                    {
                        this._inactiveEntityList.Add(entity);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the entities in all three lists: pooled, active and pending.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (Entity entity in _inactiveEntityList)
            {
                entity.Dispose();
            }
            foreach (Entity entity in _activeEntityList)
            {
                entity.Dispose();
            }
            foreach (Entity entity in _activeQueue)
            {
                entity.Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }
}
