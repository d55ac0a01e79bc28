/*
 * On DIE, clears the player bullets, sets the background timer and blur mode on the current state,
 * and then replaces that state with a result screen.
 */
using Aether.CmpMessages;
using Aether.Components;
using Aether.Renderables;
using Aether.GameEntities;
using Microsoft.Xna.Framework;
using Aether.GameStates;
using System;

namespace Aether.Components
{
    public class BossDie : Component
    {
        private int _dieCount = 0;
        public BossDie() : base(CmpType.BOSS_DIE)
        {
        }

        public override bool ProcessMessage(CmpMessage msg)
        {
            bool handled = base.ProcessMessage(msg);
            switch (msg.Type)
            {
                case MsgType.DIE:
                    //Clear the bullets! and reset blur
                    Game.GameState.PlayerBullets.RecycleAll();
                    // These writes must come before the state change, because after it
                    // Game.GameState refers to the new ResultScreen and not to the gameplay state
                    // it wraps.
                    Game.GameState._bgTimer = .6f;
                    Game.GameState.BGPP = BackgroundPostProcess.RADIAL_BLUR_TO_NONE;
                    Game.GameState = new ResultScreen(Game, Game.GameState, true);
                    _dieCount++;
                    return true;
            }
            return handled;
        }
    }
}
