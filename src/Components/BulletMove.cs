using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aether;
using Aether.GameEntities;
namespace Aether.Components
{
	/// <summary>
	/// Drives a bullet each frame by adding a force of direction vector times speed, with optional
	/// gradual changes of direction, speed and acceleration.
	/// </summary>
	public class BulletMove : Component
	{
		// represents the direction of movement.
		DirType _dirType = DirType.AIM;
		
		// represents the exteral direction in which we want the bullet to face
		Vector3 _directionVec;
		
		// the following are used in transitioning from 1 direction to another
		float _oldDirection;
		float _curDirection;
		float _newDirection;
		float _dirTotalFrames;
		float _dirCurFrames;
		bool _changeDirection;
		float _sequenceIncrement;
		
		// represents the type of speed that is being used.
		SpeedType _speedType = SpeedType.ABSOLUTE;
		
		// represents the desired speed of the bullet
		float _oldSpeed;
		float _curSpeed;
		float _newSpeed;
		float _speedTotalFrames;
		float _speedCurFrames;
		bool _changeSpeed;
		
		// hortizontal accel (frame by frame)
		float _curHAccel;
		
		// hortizontal accel (Start value)
		float _hStartAccel;
		
		// final value of hAccel
		float _hFinalAccel;
			
		// current frame of hAccel
		float _hAccelCurFrames;
		
		// how many frams it takes to get to the final value of hAccelCurFrames
		float _hAccelTotalFrames;
		
		// accumulated hor accel
		float _hTotalAccel;
		
		// whether or not we care about hAccel
		bool _changeHAccel;
		
		// whether or not we care about vAccel
		bool _changeVAccel;
		
		// vertical accel (frame by frame)
		float _curVAccel;
		
		// vertical accel (Start value)
		float _vStartAccel;
		
		// final value of vAccel
		float _vFinalAccel;
			
		// current frame of vAccel
		float _vAccelCurFrames = 1;
		
		// how many frames it takes to get to the final value of vAccelCurFrames
		float _vAccelTotalFrames = 1;
		
		// accumulated vert accel
		float _vTotalAccel;
		
		public DirType DirType
		{
			get { return _dirType; }
			set { _dirType = value; }
		}
		
		public float Direction
		{
			get { return _curDirection; }
			set { _curDirection = value; }
		}

		public Vector3 DirectionVec
		{
			get { return _directionVec; }
		}
		
		public SpeedType SpeedType
		{
			get { return _speedType; }
			set { _speedType = value; }
		}
		
		public float Speed
		{
			get { return _curSpeed; }
		}
		
		public BulletMove()
			: base(CmpType.BULLET_MOVE)
		{
			_curDirection = 0;
			_directionVec = Vector3.UnitX;
			_curSpeed = 1;
		}

		public void InitBulletMove(DirType dirType, float dir, SpeedType speedType, float speed)
		{
			_dirType = dirType;
			_speedType = speedType;
			
			// set the direction type, values, and vectors
			_curDirection = dir;
			// Degrees are turned into a unit vector in the XY plane; for example 90 gives (0, 1,
			// 0).
			_directionVec = Vector3.Transform(Vector3.UnitX, Matrix.CreateRotationZ(MathHelper.ToRadians(_curDirection)));
			
			// set the speed type and value, and vectors
			_curSpeed = speed;
			
			// calculate the correct orientation
			SetOrientation();
		}

		/// <summary>
		/// Starts a blend toward a new direction over the given number of frames; frames must be
		/// nonzero or the per-frame step becomes infinite.
		/// </summary>
		public void ChangeDirection(DirType dirType, float inDir, float frames)
		{
			_changeDirection = true;
			_dirType = dirType;

			// Wraps the current angle into 0..360 so the shortest-turn test below compares like
			// ranges.
			while (_curDirection > 360)
				_curDirection -= 360;

			while (_curDirection < 0)
				_curDirection += 360;

			float dir = inDir;
			if (inDir >= 0)
			{
				float tmp = (float)Math.Floor(inDir / 360.0f);
				// Picks the shorter way round; for example, from 10 toward 350 the gap is 340,
				// above 180, so the target becomes -10 and the bullet turns 20 degrees.
				if (Math.Abs(_curDirection - inDir) > 180 + 180 * tmp)
					dir = inDir - (360 + 360 * tmp);
			}
			else
			{
				float tmp = -(float)System.Math.Ceiling(inDir / 360.0f);
				if (Math.Abs(_curDirection - inDir) > 180 + 180 * tmp)
					dir = inDir + 360 + 360 * tmp;
			}

			if (_dirType == DirType.SEQUENCE)
			{
				// For SEQUENCE the value is a per-frame increment added every frame of the
				// change, not a target angle.
				_sequenceIncrement = dir;
				_newDirection = _curDirection + dir;
			}
			else
				_newDirection = dir;

			_oldDirection = _curDirection;

			_dirTotalFrames = frames;
			_dirCurFrames = 0;
		}
		
		public void ChangeSpeed(SpeedType speedType, float speed, float frames)
		{
			_speedType = speedType;
			_changeSpeed = true;
			_newSpeed = speed;
			_oldSpeed = _curSpeed;
			_speedTotalFrames = frames;
			_speedCurFrames = 0;
		}
		
		/// <summary>
		/// A frame count of zero or less applies the acceleration at once; a positive count lerps
		/// toward it while the step value stays below 1.
		/// </summary>
		public void Accel(float hAccel, float hAccelFrames, float vAccel, float vAccelFrames)
		{
			_hFinalAccel = hAccel;
			_hAccelTotalFrames = hAccelFrames;
			if (_hAccelTotalFrames > 0)
			{
				_changeHAccel = true;
				_hStartAccel = _curHAccel;
				_hAccelCurFrames = 0;
			}
			else
				_curHAccel = _hFinalAccel;
			
			_vFinalAccel = vAccel;
			_vAccelTotalFrames = vAccelFrames;
			if (_vAccelTotalFrames > 0)
			{
				_changeVAccel = true;
				_vStartAccel = _curVAccel;
				_vAccelCurFrames = 0;
			}
			else
				_curVAccel = _vFinalAccel;
		}
		
		
		public override void Update()
		{
			_hTotalAccel += _curHAccel;
			_vTotalAccel += _curVAccel;
			
			// Acceleration is added straight into the direction vector each frame, so it also
			// bends the heading, not only the force.
			_directionVec.X += _curHAccel;
			_directionVec.Y += _curVAccel;
			
			if (_changeHAccel)
			{
				if (_hAccelCurFrames > 1)
				{
					_changeHAccel = false;
				}
				else
				{
					_curHAccel = MathHelper.Lerp(_hStartAccel, _hFinalAccel, _hAccelCurFrames);
					// The step moves from 0 to 1 in increments of 1/frames; for example, 4 frames
					// gives 0, 0.25, 0.5, 0.75, 1, then the next frame clears the flag.
					_hAccelCurFrames += 1/_hAccelTotalFrames;
				}
			}
			
			if (_changeVAccel)
			{
				if (_vAccelCurFrames > 1)
				{
					_changeVAccel = false;
				}
				else
				{
					_curVAccel = MathHelper.Lerp(_vStartAccel, _vFinalAccel, _vAccelCurFrames);
					_vAccelCurFrames += 1/_vAccelTotalFrames;
				}
			}
			
			if (_changeSpeed)
				UpdateChangeSpeed();
			
			if (_changeDirection)
				UpdateChangeDirection();
			
			// update physics component's total force, adding the directional and acceration vectors
			// as well as the speed
			Owner.Physics.AddForce(_directionVec * _curSpeed);
		}
		
		void UpdateChangeSpeed()
		{
			// Clamps after one step past 1 so the final lerp lands exactly on the target speed.
			if (_speedCurFrames > 1)
			{
				_changeSpeed = false;
				_speedCurFrames = 1;
			}
			_curSpeed = MathHelper.Lerp(_oldSpeed, _newSpeed, _speedCurFrames);
			_speedCurFrames += (1 / _speedTotalFrames);
		}
		
		void UpdateChangeDirection()
		{
			if (_dirCurFrames > 1)
			{
				_changeDirection = false;
				_dirCurFrames = 1;
			}
			if (_dirType == DirType.SEQUENCE)
			{
				_curDirection += _sequenceIncrement;
			}
			else
			{
				_curDirection = MathHelper.Lerp(_oldDirection, _newDirection, _dirCurFrames);
			}
			_dirCurFrames += (1 / _dirTotalFrames);
			
			_directionVec = Vector3.Transform(Vector3.UnitX,
				Matrix.CreateRotationZ(MathHelper.ToRadians(_curDirection)));
			
			// The rebuilt unit vector would discard any built-up acceleration, so the accumulated
			// totals are added back.
			_directionVec.X += _hTotalAccel;
			_directionVec.Y += _vTotalAccel;
			
			SetOrientation();
		}
		
		/// <summary>
		/// Builds a rotation from the heading and world Z; a heading parallel to Z would give a
		/// zero cross product.
		/// </summary>
		void SetOrientation()
		{
			// get the direction vector and normalize it
			Vector3 vecZ = _directionVec;
            vecZ.Normalize();
            
            // get an arbitrary up vector not parallel to the direction vector
            Vector3 vecTmp = new Vector3(0.0f, 0.0f, 1.0f);
            
            // get a perpendicular vector using a cross product
            Vector3 vecY = Vector3.Cross(vecZ,vecTmp);
            
        	// construct a rotation matix using the 3 vectors calcualted
            Matrix rotMat = new Matrix(vecY.X, vecY.Y, vecY.Z, 0,
                                        vecZ.X, vecZ.Y, vecZ.Z, 0,
                                        vecTmp.X, vecTmp.Y, vecTmp.Z, 0,
                                        0, 0, 0, 1);
			
            Owner.Rotation = Quaternion.CreateFromRotationMatrix(rotMat) * SceneGraph.Transformation.RotationWorld;
		}
		
		/// <summary>
		/// Resets pooled state; the direction vector and frame counters are left as they are, so
		/// InitBulletMove should run before reuse.
		/// </summary>
		public override void Recycle()
		{
			_hTotalAccel = 0;
			_vTotalAccel = 0;
			_curHAccel = 0;
			_curVAccel = 0;
			_curSpeed = 0;
			_changeHAccel = false;
			_changeVAccel = false;
			_changeDirection = false;
			_changeSpeed = false;
			_dirType = DirType.ABSOLUTE;
			
			base.Recycle();
		}
		
		/// <summary>
		/// Copies every field so a pooled clone continues any change already in progress.
		/// </summary>
		public override void Clone(Component comp)
		{
			BulletMove bm = comp as BulletMove;
			
			_directionVec = bm._directionVec;
			
			_oldDirection = bm._oldDirection;
			_curDirection = bm._curDirection;
			_newDirection = bm._newDirection;
			_dirTotalFrames = bm._dirTotalFrames;
			_dirCurFrames = bm._dirCurFrames;
			_changeDirection = bm._changeDirection;
			_dirType = bm._dirType;
			
			_sequenceIncrement = bm._sequenceIncrement;
			
			_oldSpeed = bm._oldSpeed;
			_curSpeed = bm._curSpeed;
			_newSpeed = bm._newSpeed;
			_speedTotalFrames = bm._speedTotalFrames;
			_speedCurFrames = bm._speedCurFrames;
			_changeSpeed = bm._changeSpeed;
			_speedType = bm._speedType;
			
			_curHAccel = bm._curHAccel;
			_hStartAccel = bm._hStartAccel;
			_hFinalAccel = bm._hFinalAccel;
			_hAccelCurFrames = bm._hAccelCurFrames;
			_hAccelTotalFrames = bm._hAccelTotalFrames;
			_hTotalAccel = bm._hTotalAccel;
			_changeHAccel = bm._changeHAccel;
			_changeVAccel = bm._changeVAccel;
			
			_curVAccel = bm._curVAccel;
			_vStartAccel = bm._vStartAccel;
			_vFinalAccel = bm._vFinalAccel;
			_vAccelCurFrames = bm._vAccelCurFrames;
			_vAccelTotalFrames = bm._vAccelTotalFrames;
			_vTotalAccel = bm._vTotalAccel;
		}
	}
}
