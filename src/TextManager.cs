/*
 * Keeps on-screen text messages with a remaining display time, counting them down once per Update
 * and drawing all that remain in one SpriteBatch pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Aether.Renderables;

namespace Aether
{
	public struct TextString
	{
		public Vector2 Position;
		public Color Color;
		public string Text;
		public float DisplayTime;
		public float Size;

		public TextString( string text, Vector2 pos, Color color, float size, float displayTime )
		{
			Position = pos;
			Color = color;
			Text = text;
			DisplayTime = displayTime;
			Size = size;
		}
	}

	public class TextManager
	{
		AetherGame _game;
		SpriteFont _font;
		Queue<TextString> _stringList = new Queue<TextString>( 10 );

		public TextManager( AetherGame game )
		{
			_game = game;
			_font = _game.Content.Load<SpriteFont>( @"Content\SpriteFont1" );
		}

		public void AddText( TextString text )
		{
			_stringList.Enqueue( text );
		}

		public void Update()
		{
			// Count is captured first so each message is rotated exactly once; re-enqueued items
			// are not visited again in this call.
			for( int i = _stringList.Count, j = 0; j < i; j++ )
			{
				// TextString is a struct, so the dequeued copy is changed and enqueued again.
				// Example: DisplayTime 100 survives 99 updates and is dropped on the 100th.
				TextString text = _stringList.Dequeue();
				text.DisplayTime -= 1.0f;
				if( text.DisplayTime > 0.0f )
				{
					_stringList.Enqueue( text );
				}
			}
		}

		public void Draw()
		{
			HUDRenderable.SpriteBatch.Begin();

			foreach( TextString textStr in _stringList )
			{
				HUDRenderable.SpriteBatch.DrawString( _font, textStr.Text, textStr.Position, textStr.Color, 0.0f, Vector2.Zero, textStr.Size, SpriteEffects.None, 0.0f );
			}

			HUDRenderable.SpriteBatch.End();
		}
	}
}
