/*
 * A menu entry backed by a pooled entity whose HUDRenderable shows a texture at a screen position.
 * The On methods raise the matching events. When no handler is attached to Selected or DeSelected,
 * the item tints itself black or white instead.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Aether.GameEntities;
using Aether.Components;
using Aether.Renderables;

namespace Aether.GameStates
{
    public class MenuItem
    {
        protected Entity _entity;
        protected string _textureName;

        protected HUDRenderable _hudRenderable;
        public HUDRenderable HUDRenderable { get { return _hudRenderable; } set { _hudRenderable = value; } }

        private AetherGame _game;
       

        /// <summary>
        /// This constructor stores nothing; _game, _entity and _hudRenderable stay null.
        /// </summary>
        public MenuItem(AetherGame game)
        { 
        }
        public MenuItem(AetherGame game, string textureName, Vector2 position) 
        {
            _game = game;
            _textureName = textureName;

            // The entity comes from the game state's pool and joins the active list at the
            // manager's next HandleQueuedEntities call.
            _entity = _game.GameState.EntityManager.New();
            Util.InitSceneObjectComponent(_entity, new Vector3());

            _hudRenderable = _entity.AddComponent<HUDRenderable>(CmpType.HUD_RENDERABLE);
            _hudRenderable.InitHUDRenderable(textureName);
            _hudRenderable.Position = position;
        }

        public void Recycle()
        {
            _entity.Recycle();
        }

        public EventHandler<EventArgs> Selected;
        
        public EventHandler<EventArgs> DeSelected;

        public EventHandler<EventArgs> Activated;

        protected internal virtual void OnActivated()
        {
            if (Activated != null)
                Activated(this, EventArgs.Empty);
        }

        protected internal virtual void OnSelected()
        {
            // An attached handler replaces the default black tint rather than adding to it.
            if (Selected != null)
                Selected(this, EventArgs.Empty);
            else
                _hudRenderable.Color = Color.Black;
        }


        protected internal virtual void OnDeSelected()
        {
            if (DeSelected != null)
                DeSelected(this, EventArgs.Empty);
            else
                _hudRenderable.Color = Color.White;
        }
    }
}
