/*
 * A pool of objects built in advance and used as a stack: Initialize creates the requested number,
 * Get takes the object added most recently, and Return puts one back. Initialize must run before
 * Get or Return, because the list is created there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Aether.GameEntities;
using Aether.Components;
using Aether.CmpMessages;

namespace Aether
{
    public class ObjectAllocator<T> where T : class, IRecycleable
    {
        private List<T> _objectList;

        public ObjectAllocator()
        {
        }

        private bool IsDuplicate(T obj)
        {
            foreach (T s in _objectList)
            {
                // Objects count as duplicates when their hash codes are equal, which includes
                // distinct objects that happen to share a hash code.
                if (s.GetHashCode() == obj.GetHashCode())
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsSameID(T inobj)
        {
            GameEntities.Action obj = inobj as GameEntities.Action;

            if (obj != null)
            {
                foreach (T child in _objectList)
                {
                    GameEntities.Action test = child as GameEntities.Action;
                    if (test._id == obj._id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #region Public Functions

        public void Initialize(int objectsToAllocate)
        {
            //Preallocate objects
            _objectList = new List<T>(objectsToAllocate);

            for (int i = 0; i < objectsToAllocate; i++)
            {
                // CreateInstance needs a public parameterless constructor on T and throws if there
                // is none.
                T newObj = System.Activator.CreateInstance(typeof(T)) as T;
                _objectList.Add(newObj);
            }
        }

        public T Get()
        {
            // Taking from the end makes removal constant time; on an empty pool the index is -1
            // and the list throws ArgumentOutOfRangeException.
            T data = _objectList[_objectList.Count - 1];
            _objectList.RemoveAt(_objectList.Count - 1);
            return data;
        }

        /// <summary>
        /// Add object back into free list
        /// </summary>
        public void Return(T obj)
        {
            // Appending lets the pool grow past its initial size if more objects are returned than
            // were taken.
            _objectList.Add(obj);
        }

        #endregion
    }
}
