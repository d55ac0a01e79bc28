using System;
using System.Collections.Generic;

using Aether.CmpMessages;
using Aether.GameEntities;
using Aether.Renderables;

namespace Aether.SceneGraph
{
	/// <summary>
	/// A node in the transform hierarchy. Its world transform is the product of the parent's world
	/// and its own local transform. Children are keyed by ID.
	/// </summary>
	public class SceneObject
		// we will not derive this from ICmpMessageReceptive because we dont explicitly operate on it.
		// if we choose in the future to do this, NOTIFY US!
	{
		private Transformation _world;
		private Transformation _local;

		private bool _worldIsCurrent;

		protected SceneObject _parent;
		private Dictionary<uint, SceneObject> _childList = new Dictionary<uint, SceneObject>();

		// bounding volume-based fields
		public bool _worldBVIsCurrent;

		protected Renderable _renderable;
		public Renderable Renderable
		{
			get{ return _renderable; }
			set{ _renderable = value; }
		}

		// intransparness so that we don't have to ask for them all the time
		public bool _initiator; // true if this node in hierarchy is the beginning of a chain of SceneObjects with same owner

		public Transformation Local
		{
			get{ return _local; }
			set{ _local = value; }
		}

		public Transformation World
		{
			get{ return _world; }
			set{ _world = value; }
		}

		private static uint _nextID;
		private uint _id;
		public uint ID
		{
			get { return _id; }
		}

		public SceneObject()
		{
			_worldIsCurrent = false;
			_worldBVIsCurrent = false;
			
			_world = new Transformation();
			_local = new Transformation();

			// id
			_nextID++;
			// The static counter starts at 0 and is incremented first, so IDs start at 1.
			_id = _nextID;  // automatic =0 initialization
		}

		public int GetNumberOfChildren()
		{
			return _childList.Count;
		}

		public void Update()
		{
			UpdateWorldData();
			UpdateChildrenGS();
		}

		public void AttachChild(SceneObject child)
		{
			child._parent = this;
			// Dictionary.Add throws if a child with this ID is already attached.
			_childList.Add(child.ID, child);
		}

		public void AttachChild(Entity child)
		{
			AttachChild(child.SceneObject);
		}

		public void DetachChild(SceneObject child)
		{
			child._parent = null;
			_childList.Remove(child.ID);
		}

		// helper functions for update hierarchy

		public void UpdateGS(bool initiator)
		{
		}

		public void UpdateWorldData()
		{
			// A set _worldIsCurrent skips one recomputation and is then cleared, so it takes
			// effect for one Update only.
			if (!_worldIsCurrent)
			{
				if (_parent != null)
				{
					_world.SetAsProduct(_parent._world, _local);
				}
				else
				{
					// A root has no parent transform, so its local transform is used as its world
					// transform.
					_world = _local;
				}
			}
			else
				_worldIsCurrent = false;
		}
		
		private void UpdateChildrenGS()
		{
			foreach (SceneObject child in _childList.Values)
			{
					child.UpdateGS(false);
			}
		}

		// Model Bound related inlines
		
		public void UpdateMS()
		{
			throw new Exception("The method or operation is not implemented.");
		}
		
		//
		// Bounding Volume movement-deformation & collisions
		//


		public void UpdateBVS()
		{
			UpdateWorldBV();
			PropigateBVToRoot();
		}

		/// <summary>
		/// Walks parent links up to the root, refreshing each ancestor's bound.
		/// </summary>
		public void PropigateBVToRoot()
		{
			if (_parent != null)
			{
				_parent.UpdateWorldBV();
				_parent.PropigateBVToRoot();
			}
		}

		public void UpdateWorldBV()
		{
			if (!_worldBVIsCurrent)
			{
				foreach (SceneObject child in _childList.Values)
				{
				}
			}
		}

		public void Recycle()
		{
			RemoveFromSceneGraph();
		}

		public void Dispose()
		{
			RemoveFromSceneGraph();
		}

		/// <summary>
		/// Children are moved to the grandparent before this node leaves. A node without a parent
		/// stays where it is, along with its children.
		/// </summary>
		private void RemoveFromSceneGraph()
		{
			if (_parent != null)
			{
				foreach (SceneObject child in _childList.Values)
				{
					_parent.AttachChild(child);
				}

				_parent.DetachChild(this);
			}
		}
	}
}
