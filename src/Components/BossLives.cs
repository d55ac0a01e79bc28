/*
 * Runs a boss fight as an ordered queue of attack Actions grouped into sets. StartSet and
 * AddAttack fill the two queues, Begin starts the first attack, and each LOSE_LIFE message
 * recycles enemy bullets and swaps in the next attack, or sends DIE to the owner when none remain.
 * Set progress is mirrored into Stats.SetsInfoList and shown as an "n / total" label through the
 * owner's Scripter.
 */
using System.Collections.Generic;

using Aether.GameEntities;
using Aether.Components;
using Aether.CmpMessages;
using Aether.GameStates;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Aether.Components
{
	/// <summary>
	/// Per-set bookkeeping shared with Stats.SetsInfoList; this component writes only CurAttack,
	/// NumAttacks, SetID and the two bonuses.
	/// </summary>
	public class SetInfo
	{
		public int CurAttack;
		public int NumAttacks;
		public int SetID;

		public long ClearBonus;
		public long Score;
		public int HitCount;
		public long GrazeCount;
		public long NoDamageBonus;
	}

	public class BossLives : Component
	{
		private Queue<Action> _actionList = new Queue<Action>();
		private Queue<SetInfo> _setList = new Queue<SetInfo>();

		public BossLives()
			: base( CmpType.BOSS_LIVES )
		{
		}

		/// <summary>
		/// One DIE message instance, reused each time the last attack is lost.
		/// </summary>
		CmpMessage _msgDie = new CmpMessage( MsgType.DIE );

		public override void Update()
		{
			base.Update();
		}

		public void AddAttack( Action action )
		{
			_actionList.Enqueue( action );
		}

		public void StartSet( int numAttacksInSet, long clearBonus, long noDamageBonus )
		{
			SetInfo info = new SetInfo();
			info.NumAttacks = numAttacksInSet;
			// SetID is the number of sets queued at this moment, so ids run 0, 1, 2 only while no
			// set has been dequeued yet.
			info.SetID = _setList.Count;
			info.ClearBonus = clearBonus;
			info.NoDamageBonus = noDamageBonus;
			_setList.Enqueue( info );
		}

		/// <summary>
		/// StartSet and AddAttack must have been called first, because Peek and Dequeue on an empty
		/// Queue throw InvalidOperationException.
		/// </summary>
		public void Begin()
		{
			Scripter scripter = (Scripter) Owner.GetComponent( CmpType.SCRIPTER );
			_setList.Peek().CurAttack++;
			IActionComponent action = _actionList.Dequeue();

			scripter.AddIActionComponent( action, 0 );
			Stats.SetsInfoList.Add( _setList.Peek() );

			Action attackAction = Action.Default();
			attackAction.Text( string.Format( "{0} / {1}", _setList.Peek().CurAttack, _setList.Peek().NumAttacks ), new Vector2( 400.0f, 50.0f ), Color.White, 1.2f, 100 );

			scripter.AddIActionComponent( attackAction, 0 );
		}

		// **FLOW**: Attack 1 -> Player Dies (change to attack 2) -> Attack 2 -> Player Wins Attack 2
		public override bool ProcessMessage( CmpMessage msg )
		{
			bool handled = base.ProcessMessage( msg );
			switch( msg.Type )
			{
				case MsgType.LOSE_LIFE:
					{
						Game.GameState.EnemyBullets.RecycleAll();

						// If there are more evils to throw at player...
						if( _actionList.Count > 0 )
						{
							Scripter scripter = (Scripter) Owner.GetComponent( CmpType.SCRIPTER );
							scripter.Clear();
							Game.GameState.RecycleClonedEntities();

							// Example: with NumAttacks 2, Begin makes CurAttack 1; the first
							// LOSE_LIFE makes it 2; the second finds 2 >= 2, drops the set and
							// records the next one, whose CurAttack becomes 1.
							if( _setList.Peek().CurAttack >= _setList.Peek().NumAttacks )
							{
								_setList.Dequeue();
								Stats.SetsInfoList.Add( _setList.Peek() );
							}
							_setList.Peek().CurAttack++;

							IActionComponent action1 = _actionList.Dequeue();
							scripter.AddIActionComponent( action1, 0 );

							Action attackAction = Action.Default();

							// Bring boss back and gain especial attacks...
							if( _setList.Peek().CurAttack == 1 )
							{
								// Reset the backgrounds post process timer
								Game.GameState._bgTimer = 0.6f;
								Game.GameState.BGPP = BackgroundPostProcess.RADIAL_BLUR_TO_NONE;
								attackAction.BossInvul( 140 );
								attackAction.MoveTo( 0.5, 0.5, 0, 0 );
								// The new set was just added to SetsInfoList, so Count - 2 is the
								// set that has just been finished.
								Util.CreateResultScreen( Stats.SetsInfoList[ Stats.SetsInfoList.Count - 2 ], 120 );
								attackAction.Wait( 140 );
							}
			
							attackAction.Text( string.Format( "{0} / {1}", _setList.Peek().CurAttack, _setList.Peek().NumAttacks ), new Vector2( 400.0f, 50.0f ), Color.White, 1.2f, 100 );

							scripter.AddIActionComponent( attackAction, 0 );
						}
						else
						{
							Owner.ProcessMessage( _msgDie );
						}
						// LOSE_LIFE is reported as handled whatever the base class returned.
						return true;
					}
			}
			return handled;
		}

		public override void Recycle()
		{
			base.Recycle();
			_actionList.Clear();
			_setList.Clear();
		}
	}
}
