/*
 * An action that sets the current game state's background post-process to a stored effect, seeds
 * that state's background timer for the chosen effect, then returns itself to the state's pool;
 * Clone takes a pooled instance and copies the effect into it.
 */
using System;
using Aether.GameStates;
namespace Aether.GameEntities
{
	public class BackgroundEffect : IActionComponent, ICloneable, IRecycleable
	{
		BackgroundPostProcess _bgpp;
		
		public void Init(BackgroundPostProcess bgpp)
		{
			_bgpp = bgpp;
		}
		
		public void Run(Entity owner, int stackIndex)
		{
			GameHandle.Game.GameState.BGPP = _bgpp;
			switch (_bgpp)
			{
				case BackgroundPostProcess.RADIAL_BLUR:
					GameHandle.Game.GameState._bgTimer = 0f;
					break;
				case BackgroundPostProcess.RADIAL_BLUR_TO_NONE:
					GameHandle.Game.GameState._bgTimer = 0.6f;
					break;
				case BackgroundPostProcess.SIN:
					GameHandle.Game.GameState._bgTimer = 0;
					break;
				case BackgroundPostProcess.BLOCKY:
					GameHandle.Game.GameState._bgTimer = 3;
					break;
				case BackgroundPostProcess.NONE:
					break;
			}
			// Run recycles the instance at once, so each cloned instance runs only one time.
			Recycle();
		}
		
		public void Recycle()
		{
			GameHandle.Game.GameState.BackgroundEffect.Return(this);
		}
		
		public object Clone()
		{
			BackgroundEffect be = GameHandle.Game.GameState.BackgroundEffect.Get() as BackgroundEffect;
			be.Init(_bgpp);
			return be;
		}
	}
}
