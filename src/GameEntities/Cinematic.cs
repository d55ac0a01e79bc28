using System;
using Aether.GameStates;
namespace Aether.GameEntities
{
	/// <summary>
	/// Represents an ActionComponent that moves the GameState into Cinematic mode while moving the camera to look at
	/// a target entity.
	/// </summary>
	public class Cinematic : IActionComponent, ICloneable, IRecycleable
	{
		Entity _target;

		/// <summary>
		/// Creates a new Cinematic object.
		/// </summary>
		public Cinematic()
		{
		}
		
		/// <summary>
		/// Initializes the Cinematic object.
		/// </summary>
		/// <param name="target">The target for the camera to look at.</param>
		public void Init(Entity target)
		{
			_target = target;
		}
		
		/// <summary>
		/// Runs the Cinematic object.
		/// </summary>
		/// <param name="owner">The owner of the Cinematic.</param>
		/// <param name="stackIndex">The position in the ActionComponent stack.</param>
		public void Run(Entity owner, int stackIndex)
		{
			// The new state is given the current one so it can hand control back when the
			// cinematic ends.
			GameHandle.Game.GameState = new CinematicCameraState(GameHandle.Game, GameHandle.Game.GameState, _target);
			
			// Recycle goes through GameState, which by now is the new cinematic state, so this
			// instance is returned to that state's pool.
			Recycle();
		}
		
		/// <summary>
		/// Recycles this object.
		/// </summary>
		public void Recycle()
		{
			GameHandle.Game.GameState.Cinematic.Return(this);
		}
		
		/// <summary>
		/// Clones this item.
		/// </summary>
		public object Clone()
		{
			Cinematic cs = GameHandle.Game.GameState.Cinematic.Get();
			// The clone shares the same target entity rather than a copy.
			cs.Init(_target);
			
			return cs;
		}
	}
}
