/*
 * Game state that keeps the player entity handed over by the previous state; its start, end and
 * update add nothing to the base state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aether.GameEntities;
using Aether.Renderables;
using Aether.Components;

namespace Aether.GameStates
{
	class Level2 : GameState
	{
		public Level2(AetherGame game, GameState prevState, Entity player)
			: base(game)
		{
			_player = player;
		}

		public override void OnStart()
		{
		}

		public override void OnEnd()
		{
		}
				
		public override void Update()
		{
			base.Update();
			
		}
		
	}
}
