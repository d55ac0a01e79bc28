using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Aether.Components;
using Aether.GameEntities;
using Aether.GameStates;
using Aether.Renderables;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Aether.Tests
{
    /// <summary>
    /// One AetherGame for the whole run (the game keeps the first instance in GameHandle), stepped
    /// one update and draw at a time, with the keyboard fed by the tests.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        private readonly List<Keys> _keys = new List<Keys>();

        public AetherGame Game { get; }

        public GameDriver()
        {
            Game = new AetherGame();
            Game.IsFixedTimeStep = false;
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { _keys });
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }

        public GameState State => Game.GameState;

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>Holds the keys down for one frame, then lets them go for one frame.</summary>
        public void Press(params Keys[] keys)
        {
            Hold(keys);
            Frames(1);
            Release(keys);
            Frames(1);
        }

        public void Hold(params Keys[] keys) => _keys.AddRange(keys);

        public void Release(params Keys[] keys) => _keys.RemoveAll(keys.Contains);

        /// <summary>
        /// Replaces every state on the stack with the given one, started as the game starts
        /// states, and runs the state's first update, which brings in the entities its start made.
        /// </summary>
        public T Start<T>(T state) where T : GameState
        {
            while (Stack.Count > 1)
            {
                Game.EndCurrentGameState();
                Frames(1);
            }
            Game.EndCurrentGameState();
            Game.GameState = state;
            Frames(2);
            Assert.Same(state, State);
            return state;
        }

        public Stack<GameState> Stack => Field<Stack<GameState>>(Game, "_gameStateStack");

        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>The active HUD sprites of a state's entities that show the named texture.</summary>
        public static IEnumerable<HUDRenderable> Sprites(GameState state, string textureName) =>
            state.EntityManager.ActiveEntityList
                .Select(e => e.GetComponent(CmpType.HUD_RENDERABLE) as HUDRenderable)
                .Where(h => h != null && h.IsActive && h.Texture == AetherGame.GetTexture(textureName));

        public static byte FadeAlpha(GameState state) =>
            ((HUDRenderable)state._fade.Owner.GetComponent(CmpType.HUD_RENDERABLE)).Color.A;
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameDriver>
    {
    }
}
