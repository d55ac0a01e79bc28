/*
 * Drives a camera held as a component of an owning entity, keeping view and projection matrices, a
 * bounding frustum and an axis-aligned box built from screen extents. Each Update first reads
 * input. The scroll wheel moves eye and target together along Z. F9 enters free-roaming mode,
 * where keys move the camera and the mouse offset from the window center turns it. F10 restores
 * the pose saved by InitCamera. A frame-counted move from MoveCamera and, when SplineMode is set,
 * a spline component's target are then applied in that order. Position lives on the owner entity,
 * so the component must be attached before InitCamera runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Aether.Components.Renderables;
using Aether.GameEntities;

namespace Aether.Components
{
	public class Camera : Component
	{
		#region Protected Members

		protected Matrix _projection;
		protected Matrix _view;

		/// <summary>
		/// Last scroll-wheel value seen. Only the sign of the change matters, so each frame gives
		/// at most one zoom step of fixed size.
		/// </summary>
		protected int _mwheel;

		/// <summary>
		/// Look target in world space. Free-roaming moves and RotateYawPitch reset it to one unit
		/// ahead of the eye.
		/// </summary>
		protected Vector3 _at = Vector3.Zero;
		protected Vector3 _up = Vector3.Up;

		/// <summary>
		/// Starts from the identity matrix until UpdateFrustum or CreateVisibleFrustum sets it from
		/// View * Projection.
		/// </summary>
		private BoundingFrustum _frustum = new BoundingFrustum(Matrix.Identity);
		/// <summary>
		/// Rebuilt by UpdateFrustum. Its Z range is unbounded, so only X and Y limit it.
		/// </summary>
		private BoundingBox _bulletBoundry = new BoundingBox();

		#endregion

		#region Camera Controls Private Members

		/// <summary>
		/// Offset added to or subtracted from both eye and target per wheel step, so each step
		/// shifts the camera 1500 units along Z.
		/// </summary>
		Vector3 _zoom = new Vector3(0, 0, 1500.0f);

		private Entity _frustumEntity;
		/// <summary>
		/// Accumulated pitch in degrees, kept within ±89.99999 by RotateYawPitch.
		/// </summary>
		float _totalPitch = -90.0f;
		/// <summary>
		/// Window client center in pixels. In free-roaming mode the cursor is put back here every
		/// frame, so its offset from this point is the mouse motion since the last frame.
		/// </summary>
		Vector2 _screenCenter = Vector2.Zero;

		#endregion

		#region Private Interpolation Members

		/// <summary>
		/// Interpolation state from MoveCamera. _curTime and _endTime count frames, and the two Dir
		/// vectors are per-frame steps.
		/// </summary>
		bool _isInterpolating;
		Vector3 _startPos;
		Vector3 _startAt;
		Vector3 _interpolatePosDir;
		Vector3 _interpolateAtDir;
		float _curTime;
		float _endTime;

		#endregion

		#region Mouse & Keyboard Camera Controls

		MouseState _curMouseState;
		MouseState _prevMouseState;
		KeyboardState _curKeyboardState;
		KeyboardState _prevKeyboardState;

		#endregion

		#region Extra camera options

		bool _freeRoamingMode;

		/// <summary>
		/// Accumulated yaw, wrapped back by 360 once it passes ±360.
		/// </summary>
		float _totalYaw;
		/// <summary>
		/// Pose captured at the end of InitCamera and restored by ResetCamera.
		/// </summary>
		Vector3 _storedPos;
		Vector3 _storedAt;
		Vector3 _storedUp;

		bool _splineMode;
		#endregion

		#region Camera Properties

		public Matrix Projection
		{
			get
			{
				return _projection;
			}
		}

		public Matrix View
		{
			get
			{
				return _view;
			}
			// Setting the view also rebuilds the frustum and bullet box.
			set
			{
				_view = value;

				UpdateFrustum();
			}
		}

		public bool FreeRoamingMode
		{
			get
			{
				return _freeRoamingMode;
			}
			// Turning the mode on re-centers the cursor so the first mouse offset starts from
			// zero.
			set
			{
				_freeRoamingMode = value;

				if (_freeRoamingMode)
				{
					Rectangle rect = Game.Window.ClientBounds;

					_screenCenter.X = rect.Width / 2;
					_screenCenter.Y = rect.Height / 2;

					Mouse.SetPosition((int)_screenCenter.X, (int)_screenCenter.Y);

					_curMouseState = Mouse.GetState();
				}
			}
		}

		public Vector3 Position
		{
			get { return Owner.Position; }
			set { Owner.Position = value; }
		}

		public Vector3 At
		{
			get { return _at; }
			set { _at = value; }
		}

		public Vector3 Up
		{
			get { return _up; }
			set { _up = value; }
		}

		public BoundingFrustum Frustum
		{
			get { return _frustum; }
		}

		public BoundingBox BulletBoundry
		{
			get { return _bulletBoundry; }
		}

		public bool SplineMode
		{
			get { return _splineMode; }
			set { _splineMode = value; }
		}

		#endregion

		/// <summary>
		/// Captures the current wheel value so scrolling done before the camera existed is not read
		/// as a zoom step.
		/// </summary>
		public Camera() : base(CmpType.CAMERA)
		{
			MouseState curScrollState = Mouse.GetState();

			_mwheel = curScrollState.ScrollWheelValue;
		}

		/// <summary>
		/// Projection is set before the view is built, and UpdateFrustum runs again at the end so
		/// the frustum reflects the new view as well.
		/// </summary>
		public void InitCamera(Vector3 pos)
		{
			Owner.Position = pos;
			
            SetProjection();
			
            _view = Matrix.CreateLookAt(Owner.Position, _at, _up);

			Rectangle rect = Game.Window.ClientBounds;

			_screenCenter.X = rect.Width / 2;
			_screenCenter.Y = rect.Height / 2;

			_curMouseState = _prevMouseState = Mouse.GetState();
			_curKeyboardState = _prevKeyboardState = Keyboard.GetState();

            _storedPos = Position;
            _storedAt = _at;
            _storedUp = _up;
			UpdateFrustum();
		}

		public void SetProjection()
		{
			// 45° field of view, aspect 1280/960 ≈ 1.333 (float division), near plane 1000, far
			// plane 10,000,000.
			_projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), 1280f / 960, 1000.0f, 10000000.0f);

			UpdateFrustum();
		}

		public void SetProjection(float fov, float aspectRatio, float nearPlane, float farPlane)
		{
			_projection = Matrix.CreatePerspectiveFieldOfView(fov, aspectRatio, nearPlane, farPlane);

			UpdateFrustum();
		}

		public void SetProjection(Matrix proj, bool updateFrustum)
		{
			_projection = proj;

			if (updateFrustum)
			{
				UpdateFrustum();
			}
		}

		/// <summary>
		/// Also stores at and up, so later zoom and interpolation steps rebuild the view from them.
		/// </summary>
		public void SetView(Vector3 pos, Vector3 at, Vector3 up, bool updateFrustum)
		{
			Owner.Position = pos;

			_at = at;
			_up = up;

			_view = Matrix.CreateLookAt(Owner.Position, at, up);

			if (updateFrustum)
			{
				UpdateFrustum();
			}
		}

		public void SetView(Vector3 pos, Vector3 at, Vector3 up)
		{
			SetView(pos, at, up, true);
		}
	
		/// <summary>
		/// Spline handling runs last, so while a spline is active its target replaces the look
		/// target set by input or interpolation in the same frame.
		/// </summary>
		public override void Update()
		{
			base.Update();

			HandleInput();

			// Re-centering after input is read makes the next frame's offset measure only new
			// motion.
			if(_freeRoamingMode)
				Mouse.SetPosition((int)_screenCenter.X, (int)_screenCenter.Y);
			
			if (_isInterpolating)
			{
				InterpolateCamera();
			}

			SplineComponent sc = Owner.GetComponent(CmpType.SPLINE) as SplineComponent;

			if (sc != null && _splineMode)
			{
				if (sc.IsInterpolating)
				{
					// The view uses UnitZ as up and skips the frustum update.
					SetView(Position, sc.TargetPos, Vector3.UnitZ, false);
				}
				else
				{
					// Once the spline stops interpolating, spline mode switches itself off.
					_splineMode = false;
				}
			}
		}

		/// <summary>
		/// Advances one step per Update call, so durations are counted in frames. With integer
		/// frames = 60, step 60 gives start + 60 * (target − start) / 60 = target, and the next
		/// call sees 60 &gt;= 60 and stops.
		/// </summary>
		protected void InterpolateCamera()
		{
			//timer <= total move time

			if (_curTime >= _endTime)
			{
				_curTime = 0;
				_isInterpolating = false;
				return;
			}
			else
				_curTime++;

			_at = _startAt + _curTime * _interpolateAtDir;
			Position = _startPos + _curTime * _interpolatePosDir;
			_view = Matrix.CreateLookAt(Position, _at, _up);
			
			UpdateFrustum();
		}

		/// <summary>
		/// If frames is 0 (or negative), the first InterpolateCamera call sees _curTime &gt;=
		/// _endTime and stops before any step vector is applied.
		/// </summary>
		public void MoveCamera(Vector3 pos, Vector3 lookAt, float frames)
		{
			_isInterpolating = true;
			_curTime = 0;

			_startPos = Owner.Position;
			_interpolatePosDir = (pos - _startPos) / frames;

			_startAt = _at;
			_interpolateAtDir = (lookAt - _startAt) / frames;

			_endTime = frames;
		}

		/// <summary>
		/// Moves eye and target by the same amount along the normalized view direction, keeping
		/// their separation. The view target passed is just the new _at, and up becomes UnitZ.
		/// </summary>
		private void MoveForward(float value)
		{
			Vector3 dir = _at - Position;
			dir.Normalize();
			Position += dir * value;
			_at += dir * value;
			SetView(Position, Position + (_at - Position), Vector3.UnitZ, false);
		}

		/// <summary>
		/// The sideways axis is dir × _up. The unnormalized dir keeps the eye-to-target offset
		/// unchanged.
		/// </summary>
		private void MoveRight(float value)
		{
			Vector3 dir = _at - Position;
			Vector3 cross = Vector3.Cross(dir, _up);
			cross.Normalize();

			Position += cross * value;
			_at += cross * value;
			SetView(Position, Position + dir, Vector3.UnitZ, false);
		}

		/// <summary>
		/// (dir × up) × dir is perpendicular to dir and lies in the plane of dir and up, so this
		/// moves along the camera's own up axis. _at is updated through SetView.
		/// </summary>
		private void MoveUp(float value)
		{
			Vector3 dir = _at - Position;
			Vector3 cross = Vector3.Cross(dir, _up);
			Vector3 cross2 = Vector3.Cross(cross, dir);
			cross2.Normalize();
			cross2 *= value;

			SetView(Position + cross2, Position + dir + cross2, Vector3.UnitZ, false);
		}

		private void RotateRoll(float fValue)
		{
			Vector3 dir = _at - Position;
			dir.Normalize();

			Vector3 cross = Vector3.Cross(dir, Up);
			Vector3 up = Up;

			Matrix.CreateFromAxisAngle(dir, fValue);

			up = Vector3.Cross(cross, dir);
			up.Normalize();

			SetView(Position, Position + dir, up, false);
		}

		/// <summary>
		/// Inputs are pixel offsets. Dividing by −3 turns them into degrees, so 30 px to the right
		/// gives changeYaw = −10°.
		/// </summary>
		public void RotateYawPitch(float changeYaw, float changePitch)
		{
            changeYaw = -changeYaw / 3.0f;
            changePitch = -changePitch / 3.0f;
			//setup variables
			_totalPitch += changePitch;
			_totalYaw += changeYaw;

			if (_totalPitch > 89.99999f)
			{
				// Trims the step to what remains before the limit. With _totalPitch at 85 and a
				// change of +10, the total reaches 95 and the applied change becomes 89.99999 − 85
				// = 4.99999.
				changePitch = 89.99999f - (_totalPitch - changePitch);
				_totalPitch = 89.99999f;
			}

			if (_totalPitch < -89.99999f)
			{
				changePitch = -89.99999f - (_totalPitch - changePitch);
				_totalPitch = -89.99999f;
			}

			if (_totalYaw > 360f)
				_totalYaw -= 360f;

			if (_totalYaw < -360f)
				_totalYaw += 360f;

			// Builds a right axis and re-derives up perpendicular to the view direction before
			// rotating.
			Vector3 dir, cross, up;
			dir = _at - Position;
			up = Up;
			cross = Vector3.Cross(dir, up);
			up = Vector3.Cross(cross, dir);
			dir.Normalize();
			up.Normalize();
			cross.Normalize();

			if (changeYaw != 0.0f)
			{
				// Yaw turns the direction about the camera's up axis.
				Matrix yawRotation = Matrix.CreateFromAxisAngle(up, MathHelper.ToRadians(changeYaw));
				dir = Vector3.Transform(dir, yawRotation);
			}

			if (changePitch != 0.0f)
			{
				// The right axis is recomputed after yaw so pitch tilts about the turned
				// direction.
				cross = Vector3.Cross(dir, up);
				Matrix pitchRotation = Matrix.CreateFromAxisAngle(cross, MathHelper.ToRadians(changePitch));
				dir = Vector3.Transform(dir, pitchRotation);
			}

			up = Vector3.UnitZ;
			dir.Normalize();
			up.Normalize();
			cross.Normalize();

			// The new target is exactly one unit ahead of the eye, since dir is normalized. Up is
			// forced to world Z.
			SetView(Position, Position + dir, up, false);
		}

		/// <summary>
		/// Runs once per Update. Zoom, mode keys and movement are all checked in the same frame.
		/// </summary>
		private void HandleInput()
		{
			_curMouseState = Mouse.GetState();
			_curKeyboardState = Keyboard.GetState();

			//ZOOMING
			if (_curMouseState.ScrollWheelValue > _mwheel)
			{
				// Wheel moved up: eye and target move by −_zoom along Z. The frustum is rebuilt
				// only while LeftControl is held.
				_mwheel = _curMouseState.ScrollWheelValue;
				Position -= _zoom;
				// The target moves with the eye, so the view keeps its direction.
				_at -= _zoom;
				_view = Matrix.CreateLookAt(Position, _at, _up);

				if (_curKeyboardState.IsKeyDown(Keys.LeftControl))
				{
					UpdateFrustum();
				}
			}
			else if (_curMouseState.ScrollWheelValue < _mwheel)
			{
				_mwheel = _curMouseState.ScrollWheelValue;
				Position += _zoom;
				_at += _zoom;
				_view = Matrix.CreateLookAt(Position, _at, _up);

				if (_curKeyboardState.IsKeyDown(Keys.LeftControl))
				{
					UpdateFrustum();
				}
			}

			// The mode check stops a held F9 from restarting free-roaming every frame. F10 has no
			// such check and resets the view on every frame it is held.
			if(_curKeyboardState.IsKeyDown(Keys.F9) && !_freeRoamingMode)
			{
                StartFreeRoamingMode();
			}
            if(_curKeyboardState.IsKeyDown(Keys.F10))
            {
                _freeRoamingMode = false;
                ResetCamera();
            }
            if (_freeRoamingMode)
            {
                // Each held key moves 200 units per frame. Opposite keys cancel, since both use
                // the same direction.
                if (_curKeyboardState.IsKeyDown(Keys.I))
                {
                    MoveForward(200f);
                }
                if (_curKeyboardState.IsKeyDown(Keys.K))
                {
                    MoveForward(-200f);
                }
                if (_curKeyboardState.IsKeyDown(Keys.J))
                {
                    MoveRight(-200f);
                }
                if (_curKeyboardState.IsKeyDown(Keys.L))
                {
                    MoveRight(200f);
                }
                if (_curKeyboardState.IsKeyDown(Keys.U) || _curKeyboardState.IsKeyDown(Keys.PageUp))
                {
                    MoveUp(200f);
                }
                if (_curKeyboardState.IsKeyDown(Keys.O)
                    || _curKeyboardState.IsKeyDown(Keys.PageDown))
                {
                    MoveUp(-200f);
                }
                if (_curMouseState.X - _screenCenter.X != 0.0f || _curMouseState.Y - _screenCenter.Y != 0.0f)
                {
                    RotateYawPitch(_curMouseState.X - _screenCenter.X, _curMouseState.Y - _screenCenter.Y);
                }
            }

            _prevKeyboardState = _curKeyboardState;
            _prevMouseState = _curMouseState;
        }

		/// <summary>
		/// Returns a camera position without moving the camera. For each side plane (left, right,
		/// top, bottom), it takes the sphere point one radius along that plane's normal. It then
		/// slides a line through that point, along a swizzled copy of the normal, onto the plane
		/// through the running position that has the opposite plane's normal. Each of the four
		/// steps feeds its result into the next.
		/// </summary>
		public Vector3 FitScreenToSphere(ref BoundingSphere bs)
		{
			Vector3 camPos = Position;

			Vector3 pointOnPlane;

			#region LEFT/RIGHT
			//----------------------------------------------------------------
			#region Left
			//---------------------
	
			// get our pointOnPlane
			pointOnPlane = bs.Center + _frustum.Left.Normal * bs.Radius;

			// get our planeVector
			Vector3 planeVector = new Vector3(-_frustum.Left.Normal.Z, _frustum.Left.Normal.Y, _frustum.Left.Normal.X);
			
			// calculate our new camera position
			camPos = CalculateNewCameraPosition(ref camPos, ref pointOnPlane, ref planeVector, _frustum.Right.Normal);
			//---------------------
			#endregion PlAne 1

			#region Right
			//---------------------
			// get our pointOnPlane
			pointOnPlane = bs.Center + _frustum.Right.Normal * bs.Radius;

			// get our planeVector
			planeVector = new Vector3(-_frustum.Right.Normal.Z, _frustum.Right.Normal.Y, _frustum.Right.Normal.X);

			// calculate our new camera position
			camPos = CalculateNewCameraPosition(ref camPos, ref pointOnPlane, ref planeVector, _frustum.Left.Normal);
			//---------------------
			#endregion PlAne 2
			//----------------------------------------------------------------
			#endregion

			#region TOP/BOTTOM
			//----------------------------------------------------------------
			#region Plane 3

			// get our pointOnPlane
			pointOnPlane = bs.Center + _frustum.Top.Normal * bs.Radius;

			// get our planeVector
			planeVector = new Vector3(_frustum.Top.Normal.X, -_frustum.Top.Normal.Z, _frustum.Top.Normal.Y);

			// calculate our new camera position
			camPos = CalculateNewCameraPosition(ref camPos, ref pointOnPlane, ref planeVector, _frustum.Bottom.Normal);
			#endregion PlAne 3

			#region Plane 4

			// get our pointOnPlane
			pointOnPlane = bs.Center + _frustum.Bottom.Normal * bs.Radius;

			// get our planeVector
			planeVector = new Vector3(_frustum.Bottom.Normal.X, -_frustum.Bottom.Normal.Z, _frustum.Bottom.Normal.Y);

			// calculate our new camera position
			camPos = CalculateNewCameraPosition(ref camPos, ref pointOnPlane, ref planeVector, _frustum.Top.Normal);
			#endregion PlAne 4
			//----------------------------------------------------------------
			#endregion

			return camPos;
		}

		/// <summary>
		/// XNA multiplies row vectors, so View * Projection applies the view first.
		/// </summary>
		public void UpdateFrustum()
		{
			_frustum.Matrix = View * Projection;

			//Projection to world positions
			//--------------------------------
			Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), Game._miniViewport.AspectRatio, 1.0f, 100000.0f);

			// Viewport corner (Width, Height) at depth 0 is unprojected with its own 45°
			// projection, built from the mini viewport's aspect and a near plane of 1.
			Vector3 extents = new Vector3(Game.GraphicsDevice.Viewport.Width, Game.GraphicsDevice.Viewport.Height, 0.0f);
			extents = Game.GraphicsDevice.Viewport.Unproject(extents, projection, View, Matrix.Identity);

			// Scales all three components by the unprojected Z.
			extents *= extents.Z;
			//--------------------------------


			//Bullet boundries stuff
			//--------------------------
			float length = 1.3f;

			// Spans ±1.3 times the X and Y extents. Extents of (100, −80) give corners (−130,
			// −104) and (130, 104).
			_bulletBoundry = new BoundingBox(new Vector3(-extents.X * length, extents.Y * length, float.MinValue),
				new Vector3(extents.X * length, -extents.Y * length, float.MaxValue));
		}

		//2 planes will intercept, thus we cannot assume that the distance moved in one axis is the distance moved in the other.
		//So this function takes everything into consideration without making any assumptions.
		private Vector3 CalculateNewCameraPosition(ref Vector3 camPos, ref Vector3 pointOnPlane, ref Vector3 planeVector, Vector3 insideNormal)
		{
			// check for division by zero
			float dotProduct = Vector3.Dot(planeVector, insideNormal);
			float newCameraPosition;
			// A line parallel to the plane gives t = 0, so pointOnPlane is returned as is.
			if (dotProduct == 0.0f)
			{
				newCameraPosition = 0.0f;
			}
			else
			{
				// t = (n·camPos − n·p) / (n·v) puts p + t·v on the plane through camPos with
				// normal n. For n = (0,0,1), camPos.z = 10, p.z = 2 and v = (0,0,1), t = 8 and the
				// result's Z is 10.
				newCameraPosition = (Vector3.Dot(insideNormal, camPos)
					- Vector3.Dot(pointOnPlane, insideNormal)) / dotProduct;
			}

			// do everything but tell us what the projected distance would be
			return (pointOnPlane + (newCameraPosition * planeVector));
		}

		/// <summary>
		/// Builds a five-vertex pyramid mesh for the current frustum on a new entity at the origin.
		/// Vertices are already in world space. A MeshRenderable is also added to the camera's own
		/// owner.
		/// </summary>
		public void CreateVisibleFrustum()
		{
			// Create Frustum as a Model
			//--------------------------------------------------
			Owner.AddComponent(CmpType.RENDERABLE, typeof(MeshRenderable));

			//View &Projection is read only, so we have to create one for deebuging:
			_frustum = new BoundingFrustum(View * Projection);

			// Create Vertex Buffer
			VertexPositionColor[] verticies = new VertexPositionColor[5];
			SetFrustumVertexPositions(ref verticies);

			// Five vertices of VertexPositionColor size.
			VertexBuffer vb = new VertexBuffer(Game.Graphics.GraphicsDevice, VertexPositionColor.SizeInBytes * 5, BufferUsage.WriteOnly);
			vb.SetData<VertexPositionColor>(verticies);

			// Create Index Buffer
			short[] ind = new short[18];

			//Sides
			ind[0] = 0;
			// 18 indices make six triangles: four sides fanned from apex 0 and two covering the
			// far quad 1-2-3-4.
			ind[1] = 1;
			ind[2] = 2;

			//Sides
			ind[3] = 0;
			ind[4] = 2;
			ind[5] = 3;

			//Sides
			ind[6] = 0;
			ind[7] = 3;
			ind[8] = 4;

			//Sides
			ind[9] = 0;
			ind[10] = 1;
			ind[11] = 4;

			//Back
			ind[12] = 1;
			ind[13] = 2;
			ind[14] = 4;

			//Back
			ind[15] = 2;
			ind[16] = 3;
			ind[17] = 4;

			// 18 sixteen-bit indices take 36 bytes.
			IndexBuffer ib = new IndexBuffer(Game.Graphics.GraphicsDevice, sizeof(short) * ind.Length, BufferUsage.WriteOnly, IndexElementSize.SixteenBits);
			ib.SetData(ind);

			VertexDeclaration vd = new VertexDeclaration(Game.Graphics.GraphicsDevice, VertexPositionColor.VertexElements);
			//--------------------------------------------------

			// Create Entity
			//--------------------------------------------------
			_frustumEntity = Game.GameState.EntityManager.New();
		
			Util.InitSceneObjectComponent(_frustumEntity, new Vector3(0, 0, 0));

			// Create Renderable Component
			MeshRenderable comp = _frustumEntity.AddComponent(CmpType.RENDERABLE, typeof(MeshRenderable)) as MeshRenderable;

			// Create Render Effect
			Effect effect = Game.Content.Load<Effect>("Content\\Shaders\\SimpleShader");

			// The "Color" technique is selected and the texture is cleared, so the mesh is drawn
			// with vertex colors.
			effect.CurrentTechnique = effect.Techniques["Color"];

			comp.SetTexture(null);

			// Set Mesh (will create MeshRenderable)
			comp.SetData(false, vd, vb, ib, effect);
			//--------------------------------------------------
		}

		/// <summary>
		/// Vertex 0 sits at the camera. Vertices 1–4 form a rectangle offset by the far plane's D
		/// along Z. Their X and Y half-sizes come from the Right and Top normals, swizzled as in
		/// FitScreenToSphere and scaled to reach the far plane. Corners run (−,+), (+,+), (+,−),
		/// (−,−), matching the index order. Every vertex gets alpha 0.7.
		/// </summary>
		private void SetFrustumVertexPositions(ref VertexPositionColor[] verticies)
		{
			//Want to set the verticies to where our camera is and the four corners of the frustum

			//Set plane to be on bottom of pyramid
			float dist = _frustum.Far.D;
			float temp = dist - Vector3.Dot(_frustum.Far.Normal, Owner.Position);

			Vector3 vTemp = new Vector3(-_frustum.Right.Normal.Z, _frustum.Right.Normal.Y, _frustum.Right.Normal.X);
			float tempLengthSq = temp / Vector3.Dot(_frustum.Far.Normal, vTemp);

			Vector3 vTemp2 = new Vector3(_frustum.Top.Normal.X, -_frustum.Top.Normal.Z, _frustum.Top.Normal.Y);
			float tempLengthSq2 = temp / Vector3.Dot(_frustum.Far.Normal, vTemp2);

			float ex, ey;
			ex = Position.X + tempLengthSq * vTemp.X;
			ey = Position.Y + tempLengthSq2 * vTemp2.Y;

			float cx, cy, cz;
			cx = Position.X;
			cy = Position.Y;
			cz = Position.Z;

			//Bottom verticies
			verticies[0].Position = Position;
			verticies[1].Position = new Vector3(cx - ex, cy + ey, cz + dist);
			verticies[2].Position = new Vector3(cx + ex, cy + ey, cz + dist);
			verticies[3].Position = new Vector3(cx + ex, cy - ey, cz + dist);
			verticies[4].Position = new Vector3(cx - ex, cy - ey, cz + dist);

			float fAlpha = 0.7f;
			#region Color
			//Top vertex
			verticies[0].Color = new Color(new Vector4(1, 0, 0, fAlpha));

			//Bottom 4 verticies
			verticies[1].Color = new Color(new Vector4(0, 1, 0, fAlpha));
			verticies[2].Color = new Color(new Vector4(0, 0, 1, fAlpha));
			verticies[3].Color = new Color(new Vector4(1, 1, 0, fAlpha));
			verticies[4].Color = new Color(new Vector4(0, 1, 1, fAlpha));
			#endregion
		}
        /// <summary>
        /// Same setup as the FreeRoamingMode setter. The tiny pitch nudge then runs RotateYawPitch
        /// at once, switching the view to UnitZ up with a target one unit ahead.
        /// </summary>
        public void StartFreeRoamingMode()
        {
            _freeRoamingMode = true;
            Rectangle rect = Game.Window.ClientBounds;

            _screenCenter.X = rect.Width / 2;
            _screenCenter.Y = rect.Height / 2;

            Mouse.SetPosition((int)_screenCenter.X, (int)_screenCenter.Y);

            _curMouseState = Mouse.GetState();
            RotateYawPitch(0, .01f);
        }

        /// <summary>
        /// Restores the InitCamera pose through the overload that also rebuilds the frustum.
        /// </summary>
        public void ResetCamera()
        {
            SetView(_storedPos, _storedAt, _storedUp);
        }
	}
}
