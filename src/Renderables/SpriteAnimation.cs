using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aether.GameEntities;

namespace Aether.Renderables
{
	/// <summary>
	/// An animation for a sprite.
	/// </summary>
	public class SpriteAnimation
	{
		// the frames for the animation
		private Rectangle[] _frames;
		
		// the length of a frame
		private float _frameLength;
		
		// a timer to move to the next frame
		private float _timer;
		
		// the current frame
		private int _currentFrame;
		
		// the width of a single frame
		private int _frameWidth;
		
		// the height of a single frame
		private int _frameHeight;

		/// <summary>
		/// Creates a SpriteAnimation that will be laid out from left to right
		/// in a texture.
		/// </summary>
		/// <param name="frameWidth">The width of a frame in a sprite sheet.</param>
		/// <param name="frameHeight">The height of a frame in a sprite sheet.</param>
		/// <param name="numFrames">The number of frames in the animation.</param>
		/// <param name="xOffset">The x offset of the first frame.</param>
		/// <param name="yOffset">The y offset of the first frame.</param>
		public SpriteAnimation(int frameWidth, int frameHeight, AnimationDirection animationDirection, int numFrames, int xOffset, int yOffset)
		{
			_frameWidth = frameWidth;
			_frameHeight = frameHeight;
			
			// Defaults to 5 frames per second.
			_frameLength = 1.0f / 5.0f;
			_timer = 0;
			
			_currentFrame = 0;
			
			_frames = new Rectangle[numFrames];
			if (animationDirection == AnimationDirection.ANIMATE_LEFT_TO_RIGHT)
			{
				// Frames lie side by side in a single row starting at the offset; for example, a
				// width of 32 puts frame 2 at x = xOffset + 64.
				for (int i = 0; i < numFrames; i++)
				{
					_frames[i] = new Rectangle(xOffset + (frameWidth * i), yOffset, frameWidth, frameHeight);
				}
			}
			else
			{
				for (int i = 0; i < numFrames; i++)
				{
					_frames[i] = new Rectangle(xOffset, yOffset + (frameHeight * i), frameWidth, frameHeight);
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of a single frame within a sprite sheet.
		/// </summary>
		public int FrameWidth
		{
			get { return _frameWidth; }
			set { _frameWidth = value; }
		}
		
		/// <summary>
		/// Gets or sets the height of a single frame within a sprite sheet.
		/// </summary>
		public int FrameHeight
		{
			get { return _frameHeight; }
			set { _frameHeight = value; }
		}
		
		/// <summary>
		/// Gets or sets the frames per second rate of the animation.
		/// </summary>
		public int FramesPerSecond
		{
			// Integer conversion truncates, so a rate set through the setter may read back
			// slightly lower.
			get { return (int)(1.0f / _frameLength); }
			// Setting zero makes the frame length infinite, so the animation never advances.
			set { _frameLength = 1.0f / value; }
		}
		
		/// <summary>
		/// The current frame of the animation.
		/// </summary>
		public Rectangle CurrentFrame
		{
			get { return _frames[_currentFrame]; }
		}
		
		/// <summary>
		/// Updates the animation by going to the next frame depending on timing and frames per second.
		/// </summary>
		public void Update()
		{
			// Assumes a fixed 60 updates per second rather than measured elapsed time.
			_timer += 1.0f / 60.0f;
			if (_timer >= _frameLength)
			{
				// Leftover time is dropped instead of carried over, so a frame can last slightly
				// longer than its length.
				_timer = 0;
				_currentFrame = (_currentFrame + 1) % _frames.Length;
			}
		}
		
		/// <summary>
		/// Reset the animation back to the first frame.
		/// </summary>
		public void Reset()
		{
			_currentFrame = 0;
			_timer = 0;
		}
	}
}
