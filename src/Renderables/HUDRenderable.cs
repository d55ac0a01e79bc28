using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aether.GameEntities;
using Aether.Components;

namespace Aether.Renderables
{
	/// <summary>
	/// A renderable without a model, often used for sprites.
	/// </summary>
	public class HUDRenderable : Component
	{
		// the sprite batch
		static SpriteBatch s_spriteBatch;
		
		// the bucket this renders in
		RenderBucket _bucket;
		
		// the texture
		Texture2D _texture;
		
		// the position of the texture
		Vector2 _position = Vector2.Zero;
		
		// the color of the texture
		Color _color = Color.White;
		
		// the angle of the texture
		float _angle;
		
		// the origin of the texture
		Vector2 _origin = Vector2.Zero;
		
		// how to flip the texture
		SpriteEffects _flip;
		
		// the scaling of the texture
		Vector2 _scale = new Vector2(1, 1);
		
		// the rectangle of the texture
		Rectangle _rect;
		
		// the depth of the texture
		float _depth = 1;
		
		// the animations associated with the texture
		public Dictionary<string, SpriteAnimation> _animations = new Dictionary<string, SpriteAnimation>();

		// the name of the current animation
		private string _currentAnimation;
		
		// whether or not to update the animation
		private bool _updateAnimation = true;
		
		/// <summary>
		/// Gets or sets the RenderBucket this should render in.
		/// </summary>
		public RenderBucket Bucket
		{
			get { return _bucket; }
			set
			{
				// An active renderable moves its registration to the new bucket.
				if (_isActive)
					_bucket.RemoveHUDRenderable(this);
				_bucket = value;
				if (_isActive)
					_bucket.AddHUDRenderable(this);
			}
		}
		
		/// <summary>
		/// Gets the dictionary of animtions related to this texture.
		/// </summary>
		public Dictionary<string, SpriteAnimation> Animations
		{
			get { return _animations; }
		}
		
		/// <summary>
		/// Gets or sets the current animation.
		/// </summary>
		public string CurrentAnimation
		{
			get { return _currentAnimation; }
			set
			{
				// Throws on an unknown name; setting the current name again does not restart the
				// animation.
				if (!_animations.ContainsKey(value))
					throw new Exception("Invalid animation specified.");

				if (_currentAnimation == null || !_currentAnimation.Equals(value))
				{
					_currentAnimation = value;
					_animations[_currentAnimation].Reset();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether or not the Renderable is active.
		/// </summary>
		public override bool IsActive
		{
			get { return base.IsActive; }
			set
			{
				// Skips redundant toggles so the bucket never gets a duplicate entry or a removal
				// of one it lacks.
				if (_isActive == value)
					return;

				base.IsActive = value;

				if (_isActive)
					_bucket.AddHUDRenderable(this);
				else
					_bucket.RemoveHUDRenderable(this);
			}
		}
		
		/// <summary>
		/// The SpriteBatch associated with all HUDRenderables.
		/// </summary>
		public static SpriteBatch SpriteBatch
		{
			get
			{
				// Created on first use and shared by every HUDRenderable, so the graphics device
				// must exist by then.
				if (s_spriteBatch == null)
					s_spriteBatch = new SpriteBatch(GameHandle.Game.Graphics.GraphicsDevice);
				
				return s_spriteBatch;
			}
		}

		/// <summary>
		/// Gets or sets the texture.
		/// </summary>
		public Texture2D Texture
		{
			get { return _texture; }
			set { _texture = value; }
		}

		/// <summary>
		/// Gets or sets the position of the texture.
		/// </summary>
		public Vector2 Position
		{
			get { return _position; }
			set { _position = value; }
		}

		/// <summary>
		/// Gets or sets the color tint of the texture.
		/// </summary>
		public Color Color
		{
			get { return _color; }
			set { _color = value; }
		}
		
		/// <summary>
		/// Gets or sets the angle of the texture.
		/// </summary>
		public float Angle
		{
			get { return _angle; }
			set { _angle = value; }
		}

		/// <summary>
		/// Gets or sets the origin of the texture.
		/// </summary>
		public Vector2 Origin
		{
			get { return _origin; }
			set { _origin = value; }
		}

		/// <summary>
		/// Gets or sets how to flip the texture.
		/// </summary>
		public SpriteEffects Flip
		{
			get { return _flip; }
			set { _flip = value; }
		}

		/// <summary>
		/// Gets or sets the scale of the texture.
		/// </summary>
		public Vector2 Scale
		{
			get { return _scale; }
			set { _scale = value; }
		}
		
		/// <summary>
		/// Gets or sets the rectangle around the texture.
		/// </summary>
		public Rectangle Rectangle
		{
			get { return _rect; }
			set { _rect = value; }
		}
				
		/// <summary>
		/// Gets or sets the depth of the texture.
		/// </summary>
		public float Depth
		{
			get { return _depth; }
			set { _depth = value; }
		}
		
		/// <summary>
		/// Creates a HUDRenderable object.
		/// </summary>
		public HUDRenderable()
			: base(CmpType.HUD_RENDERABLE)
		{
			// set the texture name
			SetTexture("debug");
			
			// With no texture size known yet, the source rectangle is made as large as possible.
			_rect.Width = int.MaxValue;
			_rect.Height = int.MaxValue;
			_bucket = Game.GameState.DefaultBucket;
			// Registers itself with the current state's default bucket at construction, even
			// before InitHUDRenderable runs.
			_bucket.AddHUDRenderable(this);
		}
		
		/// <summary>
		/// Initializes the HUDRenderable.
		/// </summary>
		/// <param name="texName">The name of the texture.</param>
		public void InitHUDRenderable(string texName)
		{
			IsActive = Owner.IsActive;
			_texture = AetherGame.GetTexture(texName);
			// The source rectangle is reset to the whole texture, replacing the oversized default.
			_rect.Width = _texture.Width;
			_rect.Height = _texture.Height;
			_depth = 0.5f;
		}
		
		/// <summary>
		/// Start animating the texture.
		/// </summary>
		public void StartAnimation()
		{
			_updateAnimation = true;
		}
		
		/// <summary>
		/// Stop animatiing the texture.
		/// </summary>
		public void StopAnimation()
		{
			_updateAnimation = false;
		}

		/// <summary>
		/// Updates the HUDRenderable.
		/// </summary>
		public override void Update()
		{
			base.Update();

			if (_currentAnimation == null)
			{
				if (_animations.Keys.Count == 0)
				{
					return;
				}

				// With no animation chosen, the first key in enumeration order is used, and its
				// timer is not reset.
				string[] keys = new string[_animations.Keys.Count];
				_animations.Keys.CopyTo(keys, 0);
				_currentAnimation = keys[0];
			}
			
			if (_updateAnimation)
				_animations[_currentAnimation].Update();
		}
		
		/// <summary>
		/// Sets the texture name.
		/// </summary>
		/// <param name="texName">The name of the texture.</param>
		public void SetTexture(string texName)
		{
			_texture = AetherGame.GetTexture(texName);
		}
		
		/// <summary>
		/// Draws the HUDRenderable.
		/// </summary>
		public void Draw()
		{
			// When animations exist but Update has not yet chosen one, there is no frame to draw.
			if (_animations.Count > 0)
			{
				if (_currentAnimation != null)
					SpriteBatch.Draw(_texture, _position, _animations[_currentAnimation].CurrentFrame, _color, _angle, _origin, _scale, _flip, _depth);
			}
			else
				SpriteBatch.Draw(_texture, _position, _rect, _color, _angle, _origin, _scale, _flip, _depth);
			
			// HACK: Fixes certain issues with alpha blending when drawing a texture then a model
			Game.Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
			Game.Graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
		}
		
		public override void Recycle()
		{
			base.Recycle();
			
			// Pooled objects lose their animations, so each reuse must add them again.
			Animations.Clear();
			_currentAnimation = null;
		}
		
		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
