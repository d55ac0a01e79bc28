/*
 * Drives scripted behaviour for its owner from numbered stacks of IActionComponent, each paired by
 * index with a wait counter. Each Update walks the stacks in order. It pops and runs actions from
 * the top while that stack's wait is zero or less, passing the owner and the stack index, then
 * lowers the wait by one. GetWait and SetWait use the same index. Clear, and Recycle through it,
 * recycles and drops every queued action and zeroes the counters and bullet values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aether;
using Aether.GameEntities;
namespace Aether.Components
{
	public class Scripter : Component
	{
		/// <summary>
		/// Kept the same length as _waitList; the constructor and AddIActionComponent always add
		/// one entry to each together.
		/// </summary>
		private List<Stack<IActionComponent>> _actionStackList =
			new List<Stack<IActionComponent>>(3) /* 3 is arbitrary, we should talk about max */;
		private List<int> _waitList = 
			new List<int>(3);

		private int _frameCounter;

		private float _prevBulletAngle;

		public Random Rand { get { return Owner.Game.Random; } }
		public float PrevBulletAngle
		{
			get { return _prevBulletAngle; }
			set { _prevBulletAngle = value; }
		}

		private float _prevBulletSpeed;
		public float PrevBulletSpeed
		{
			get { return _prevBulletSpeed; }
			set { _prevBulletSpeed = value; }
		}

		public int GetWait(int stackIndex) { return _waitList[stackIndex]; }

		public void SetWait(int waitTime, int stackIndex) { _waitList[stackIndex] = waitTime; }

		public Scripter() : base(CmpType.SCRIPTER)
		{
			_frameCounter = 0;
			_actionStackList.Add(new Stack<IActionComponent>(100)); // 100 is arbitrary
			_waitList.Add(0);

		}

		public override void Recycle()
		{
			Clear();

			base.Recycle();
		}

		public override void Dispose()
		{
 			 base.Dispose();
		}

		public void Clear()
		{
			_prevBulletAngle = 0;
			_prevBulletSpeed = 0;
			_frameCounter = 0;

			for (int i = 0; i < _actionStackList.Count; ++i)
			{
				_waitList[i] = 0;
				Stack<IActionComponent> st = _actionStackList[i];
				foreach (IActionComponent acmp in st)
				{
					acmp.Recycle();
				}
				st.Clear();
			}

		}

		public void AddIActionComponent(IActionComponent actionComp, int stackIndex)
		{
			// Missing stacks are created up to the index, so index 2 on a new Scripter adds stacks
			// 1 and 2, each with wait 0. The pushed action runs before those pushed earlier.
			while (_actionStackList.Count <= stackIndex)
			{
				_actionStackList.Add(new Stack<IActionComponent>());
				_waitList.Add(0);
			}

			_actionStackList[stackIndex].Push(actionComp);
		}

		public override void Update()
		{
			base.Update();

			if (Owner == null)
				return; //no owner, no action

			for (int i = 0; i < _actionStackList.Count; ++i)
			{
				Stack<IActionComponent> st = _actionStackList[i];

				while (st.Count > 0 && _waitList[i] <= 0)
				{
					prev = st.Peek();
					st.Pop().Run(Owner, i);
				}

				// The wait is lowered after the pops, so SetWait(3, i) called by a running action
				// skips the next two Updates and runs stack i again on the third.
				_waitList[i]--;
			}
			_frameCounter++;
		}
		IActionComponent prev;

		public override void Clone(Component comp)
		{
			Scripter c = comp as Scripter;

			for (int i = 0; i < c._actionStackList.Count; ++i)
			{
				// A stack enumerates from the top, so it is walked bottom up to push the copies in
				// the same order.
				foreach (IActionComponent cmp in c._actionStackList[i].Reverse())
				{
					AddIActionComponent(cmp.Clone() as IActionComponent, i);
				}
			}
		}
	}
}
