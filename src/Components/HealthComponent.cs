/*
 * Keeps a float health pool for its owner entity: a collision with a player bullet takes 1.5 off
 * while InvulTime is not positive, and an Update that finds health at or below zero sends the
 * owner a LOSE_LIFE message and refills health to MaxHealth.
 */
using System;
using Aether.CmpMessages;
using Aether.GameEntities;
namespace Aether.Components
{
	public class HealthComponent : Component
	{
		/// <summary>
		/// One message object is built once and sent for every lost life.
		/// </summary>
		private CmpMessage _msgLoseLife = new CmpMessage(MsgType.LOSE_LIFE); 

		private float _health;
		public float Health
		{
			get{ return _health; }
			set{ _health = value; }
		}

		private float _maxHealth;
		public float MaxHealth
		{
			get{ return _maxHealth; }
			set{ _maxHealth = value; }
		}

		private float _invulTime;
		public float InvulTime
		{
			get{ return _invulTime; }
			set{ _invulTime = value; }
		}

		public HealthComponent() : base(CmpType.HEALTH_COMPONENT)
		{
		}

		public void ResetHealth(float health)
		{
			_health = _maxHealth = health;
		}

		public override void Update()
		{
			base.Update();

			// InvulTime drops by one per Update, so a value of 30 blocks damage for the next 30
			// Updates.
			if (_invulTime > 0)
				_invulTime--;

			if (_health <= 0)
			{
				Owner.ProcessMessage(_msgLoseLife);

				_health = _maxHealth;

			}
		}

		public override bool ProcessMessage(CmpMessage msg)
		{
			base.ProcessMessage(msg);
			
			switch(msg.Type)
			{
			case MsgType.COLLISION:
			{
				MsgCollision collision = msg as MsgCollision;

				if (collision.CollidedWith.Type
					== EntityType.PLAYER_BULLET && _invulTime <= 0)
				{
					_health -= 1.5f;
				}
					
				return true;
			} // end case MsgType.COLLISION
			
			default:
				return false;
			}
		}
	}
}
