using Aether.Renderables;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aether.Components
{
	/// <summary>
	/// A full-screen sprite over a bucket's HUD that fades out of a colour (FadeIn) or into it
	/// (FadeOut), one step per update. Its owner must hold a HUDRenderable.
	/// </summary>
	public class Fade : Component
	{
		private int _frames;
		private int _framesLeft;
		private bool _fadingIn;
		private Color _color;

		public Fade()
			: base(CmpType.FADE)
		{ }

		/// <summary>
		/// The screen starts fully in the colour and is clear after the given number of updates.
		/// </summary>
		public void FadeIn(int frames, Color color, RenderBucket bucket)
		{
			Start(frames, color, bucket, true);
		}

		/// <summary>
		/// The screen starts clear and is fully in the colour after the given number of updates.
		/// </summary>
		public void FadeOut(int frames, Color color, RenderBucket bucket)
		{
			Start(frames, color, bucket, false);
		}

		private void Start(int frames, Color color, RenderBucket bucket, bool fadingIn)
		{
			_frames = _framesLeft = frames;
			_color = color;
			_fadingIn = fadingIn;

			HUDRenderable hud = (HUDRenderable)Owner.GetComponent(CmpType.HUD_RENDERABLE);
			hud.Bucket = bucket;
			// A white square tinted by the colour, stretched over the whole back buffer and drawn
			// in front of every other sprite of the bucket.
			hud.SetTexture("whitesquare");
			hud.Rectangle = new Rectangle(0, 0, hud.Texture.Width, hud.Texture.Height);
			hud.Position = Vector2.Zero;
			hud.Scale = new Vector2(Game._normViewport.Width / (float)hud.Texture.Width, Game._normViewport.Height / (float)hud.Texture.Height);
			hud.Depth = 0;
			ApplyAlpha(hud);
		}

		public override void Update()
		{
			base.Update();
			if (_framesLeft > 0)
			{
				_framesLeft--;
			}
			ApplyAlpha((HUDRenderable)Owner.GetComponent(CmpType.HUD_RENDERABLE));
		}

		private void ApplyAlpha(HUDRenderable hud)
		{
			float left = _frames > 0 ? _framesLeft / (float)_frames : 0;
			float alpha = _fadingIn ? left : 1 - left;
			hud.Color = new Color(_color.R, _color.G, _color.B, (byte)(255 * alpha));
		}

		public override void Clone(Component comp)
		{
			Fade fade = comp as Fade;
			_frames = fade._frames;
			_framesLeft = fade._framesLeft;
			_fadingIn = fade._fadingIn;
			_color = fade._color;
		}
	}
}
