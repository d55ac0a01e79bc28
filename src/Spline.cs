/*
 * Builds a Catmull-Rom curve through control points, draws it as a red line strip, and maps a time
 * value from 0 to 1 to a point moving along it at eased speed. Construction samples each segment
 * for drawing and subdivides it to record arc length against parameter. It then joins and
 * normalizes those tables so both run from 0 to 1. GetPosition turns time into a fraction of
 * length, brackets it by binary search, interpolates the parameter and evaluates that segment.
 * GenerateSpiralSpline pads the point list itself to give an open curve; Create alone gives a
 * closed loop.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aether
{
	public class Spline
	{
		public AetherGame _game;

		private List<Vector3> _controlPoints;
		/// <summary>
		/// Control points padded so that segment i, running from entry i to entry i + 1, has the
		/// four points Catmull-Rom needs. With N control points this list holds N + 3 entries and
		/// covers N segments.
		/// </summary>
		private List<Vector3> _expandedPoints = new List<Vector3>();
		/// <summary>
		/// Pairs of normalized parameter _u and normalized length _s, both ascending from 0 to 1.
		/// </summary>
		private List<ArcLengthEntry> _arcLengthTable = new List<ArcLengthEntry>();
		private VertexPositionColor[] _geometry;
		private int _vertexCount;
		private int _segments;

		private VertexDeclaration _vertexDeclaration;

		private Vector3 _targetPos;
		public Vector3 TargetPosition
		{
			get { return _targetPos; }
		}

		private Effect _effect;

		public Spline(AetherGame game)
		{
			_game = game;
		}

		/// <summary>
		/// Must run before Draw or GetPosition. It builds the geometry and tables, then loads the
		/// shader and vertex declaration that Draw uses.
		/// </summary>
		public void Create(List<Vector3> controlPoints)
		{
			_controlPoints = controlPoints;
			_segments = _controlPoints.Count - 1;

			BuildSpline();

			_effect =_game.Content.Load<Effect>("Content\\Shaders\\SimpleShader");
			_effect.CurrentTechnique = _effect.Techniques["Color"];

			_vertexDeclaration = new VertexDeclaration(_game.GraphicsDevice, VertexPositionColor.VertexElements);
		}

		public void GenerateSpiralSpline(Vector3 startPos, Vector3 targetPos,
										 float finalZ, float radius, int loops,
										 float changeInZPerLoop)
		{
			_targetPos = targetPos;

			List<Vector3> controlPoints = new List<Vector3>();

			// Points run from the highest Z downward, so the last spiral point lands at finalZ.
			float currentZ = finalZ + loops * changeInZPerLoop;

			// Added to the radius only for the four points lying on the target's X and Y axes.
			float extraValue = 700;

			for (int i = 0; i < loops; ++i) {

				// Each loop places 12 points and lowers Z by a twelfth of changeInZPerLoop per
				// point, so 5000 per loop gives steps of about 416.7.
				float fractionalChangeInZPerPoint = 1f/12;

				controlPoints.Add(new Vector3(
					targetPos.X,
					targetPos.Y - radius - extraValue, 
					currentZ));
				controlPoints.Add(new Vector3(
					targetPos.X - radius/2,
					targetPos.Y - radius,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint));
				controlPoints.Add(new Vector3(
					targetPos.X - radius, 
					targetPos.Y - radius/2,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 2));
				controlPoints.Add(new Vector3(
					targetPos.X - radius - extraValue, 
					targetPos.Y,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 3)); 
				controlPoints.Add(new Vector3(
					targetPos.X - radius, 
					targetPos.Y + radius/2,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 4)); 
				controlPoints.Add(new Vector3(
					targetPos.X - radius/2,
					targetPos.Y + radius,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 5)); 
				controlPoints.Add(new Vector3(
					targetPos.X, 
					targetPos.Y + radius + extraValue,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 6)); 
				controlPoints.Add(new Vector3(
					targetPos.X + radius/2,
					targetPos.Y + radius,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 7)); 
				controlPoints.Add(new Vector3(
					targetPos.X + radius, 
					targetPos.Y + radius/2,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 8)); 
				controlPoints.Add(new Vector3(
					targetPos.X + radius + extraValue, 
					targetPos.Y,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 9)); 
				controlPoints.Add(new Vector3(
					targetPos.X + radius, 
					targetPos.Y - radius/2,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 10)); 
				controlPoints.Add(new Vector3(
					targetPos.X + radius/2,
					targetPos.Y - radius,
					currentZ - changeInZPerLoop * fractionalChangeInZPerPoint * 11));

				currentZ -= changeInZPerLoop;
			}

			// A closing point below the target at finalZ ends the path; with two loops the list
			// holds 25 points.
			controlPoints.Add(new Vector3(
				targetPos.X - radius/6,
				targetPos.Y - radius,
				finalZ));

			//inserting global control points
			_expandedPoints.Add(controlPoints[0]);
			// The first point is repeated in front and the last twice behind. Because the list is
			// already filled when BuildSpline runs, it keeps the curve open instead of wrapping
			// it.
			for (int i = 0; i < controlPoints.Count; i++)
			{
				_expandedPoints.Add(controlPoints[i]);
			}
			_expandedPoints.Add(controlPoints[controlPoints.Count - 1]);
			_expandedPoints.Add(controlPoints[controlPoints.Count - 1]);

			Create(controlPoints);
		}

		public void Draw()
		{
			_effect.Parameters["g_matWorld"].SetValue(Matrix.Identity);
			_effect.Parameters["g_matView"].SetValue(_game.GameState.Camera.View);
			_effect.Parameters["g_matProj"].SetValue(_game.GameState.Camera.Projection);

			GraphicsDevice device = _effect.GraphicsDevice;
			device.VertexDeclaration = _vertexDeclaration;
			_effect.Begin();
			for (int i = 0; i < _effect.CurrentTechnique.Passes.Count; ++i) {
				EffectPass pass = _effect.CurrentTechnique.Passes[i];
				pass.Begin();
				device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineStrip, 
					_geometry, 0, _vertexCount - 1);
				pass.End();
			}
			_effect.End();
		}

		/// <summary>
		/// Eases t with constant acceleration over the first eighth and deceleration over the last
		/// eighth. The result, adjustedT, is the fraction of total arc length reached: t 0.125
		/// gives about 0.0714, t 0.5 gives 0.5 and t 1 gives 1.
		/// </summary>
		public Vector3 GetPosition(float t)
		{
			float curFactor;
			float speed = 500;

			if (t < 0) t = 0;
			if (t > 1) t = 1;

			float adjustedT, fCSquared;
			// With both ends at 0.125 the scaling factor is 2 / 1.75, about 1.143, which makes the
			// eased curve end at exactly 1.
			float acceleration = 0.125f;
			//get what interpolant to use
			float deceleration = 1.0f - 0.125f;
			//get the adjusted length to use
			float normStandardizingFactor = 2.0f/((1-acceleration)+deceleration);
			//now do the position curve model
			//first do for acceleration region
			if(t <= acceleration){
				adjustedT = (normStandardizingFactor/(2 * acceleration)) * t * t;
				if(acceleration>0)
					curFactor = (normStandardizingFactor * speed * t)/acceleration;
				else
					curFactor = 1;
			}
			//for the deceleration case.
			else if(t >= deceleration){
				// Mirrors the acceleration region and meets the constant-speed line at t 0.875,
				// where both give about 0.9286.
				fCSquared = normStandardizingFactor * (t - deceleration);
				float segmentSize = 2 * (1 - deceleration);
				float constant = 2 - t - deceleration;
				float firstLastInterpolantMid = normStandardizingFactor * (deceleration - acceleration/2);
				//store the result in the "standardized curve" (meaning the curve whose area is 1)
				adjustedT = (fCSquared/segmentSize) * constant + firstLastInterpolantMid;
				//set the normalized velocity
				curFactor = (normStandardizingFactor * speed * (1 - t))/(1 - deceleration);
			}
			else{
				adjustedT = normStandardizingFactor * (t - acceleration/2);
				curFactor = (normStandardizingFactor * speed);
			}

			// Clamp of speed
			if(curFactor > 1f) { curFactor = 1f; }
			else if(curFactor < 0f) { curFactor = 0f; }

			//BinarySearch
			int lastEntry = _arcLengthTable.Count - 1;
			// BinarySearch returns the last entry whose _s is at or below adjustedT. The next
			// entry, capped at the end of the table, closes the bracket.
			int iClosestPosition = BinarySearch(adjustedT, 0, lastEntry);
			int iNextClosestPosition = iClosestPosition + 1;

			// Capping
			if (iNextClosestPosition > lastEntry) { iNextClosestPosition = lastEntry; }

			//linearly interpolating to find some more accurate value for u
			float fLengthBetweenEntries = _arcLengthTable[iNextClosestPosition]._s -
				                          _arcLengthTable[iClosestPosition]._s;
			
			//Safely check for division by 0
			if (fLengthBetweenEntries == 0) { fLengthBetweenEntries = 1; }

			// Linear interpolation within the bracket: halfway between two entries in length gives
			// halfway between their _u values.
			float fSegmentLengthFraction = (adjustedT - _arcLengthTable[iClosestPosition]._s) / fLengthBetweenEntries;

			float u = _arcLengthTable[iNextClosestPosition]._u - _arcLengthTable[iClosestPosition]._u;
			u *= fSegmentLengthFraction;
			u += _arcLengthTable[iClosestPosition]._u;

			//once we have a u for our my given arc length traveled, then this is where we multiply by the number of segments
			//and we set our t accordingly, being careful to not get a segment out of bounds.

			int iSegment = (int)Math.Floor(u * _controlPoints.Count);
			int totalSegments = _controlPoints.Count;

			if(iSegment == totalSegments){    //very rightmost case, catmullrom doesn't take in the last point
				iSegment -= 1;						 //so we make it use the segment before it and set t = 1.
			}

			float t2 = (u * totalSegments) - iSegment;

			// Table segment iSegment was built from expanded points iSegment through iSegment + 3,
			// so the same four points are used here.
			int iCurrentPosition = iSegment + 1;
        
			//we now have our iCurrentPosition, and our t, we can now find our point on the curve.
			Vector3 position = Vector3.CatmullRom(_expandedPoints[iCurrentPosition - 1], _expandedPoints[iCurrentPosition],
				_expandedPoints[iCurrentPosition + 1], _expandedPoints[iCurrentPosition + 2], t2);

			return position;
		}

		/// <summary>
		/// A recursive search over the ascending _s values. It returns an exact match, or, once the
		/// range is empty, high, the index just below where the value would go.
		/// </summary>
		private int BinarySearch(float value, int low, int high)
		{
			if (high < low)
			{
				return high;
			}

			int mid = (high + low) / 2;
			if (_arcLengthTable[mid]._s > value)
			{
				return BinarySearch(value, low, mid - 1);
			}

			if (_arcLengthTable[mid]._s < value)
			{
				return BinarySearch(value, mid + 1, high);
			}

			return mid;
		}

		private void BuildSpline()
		{
			int controlPointCount = _controlPoints.Count;
			// Reached only through Create alone. Putting the last point in front and the first two
			// behind wraps the curve into a closed loop with a final segment back to the start.
			if (_expandedPoints.Count == 0)
			{
				_expandedPoints.Add(_controlPoints[controlPointCount - 1]);
				for (int i = 0; i < _controlPoints.Count; ++i)
					_expandedPoints.Add(_controlPoints[i]);
				_expandedPoints.Add(_controlPoints[0]);
				_expandedPoints.Add(_controlPoints[1]);
			}

			List<Vector3> geometry = new List<Vector3>();
			List<ArcLengthEntry> globalArcLengthTable = new List<ArcLengthEntry>();

			for (int i = 1; i < (_expandedPoints.Count - 2); ++i)
			{
				// The drawn geometry samples each segment in float steps of 0.01.
				for (float t = 0; t <= 1; t += 0.01f)
				{
					geometry.Add(Vector3.CatmullRom(_expandedPoints[i-1],
						_expandedPoints[i], _expandedPoints[i + 1], _expandedPoints[i + 2], t));
				}

				List<float> recursiveList = new List<float>();
				List<ArcLengthEntry> localArcLengthTable = new List<ArcLengthEntry>();

				const float squareLenTolerance = 0.02f;
				const float arcLenTolerance = 0.02f;

				// Each local table starts at parameter 0 and length 0; the third argument is i / 3
				// in integer division.
				localArcLengthTable.Add(new ArcLengthEntry(0.0f, 0.0f, i / 3));

				float localPrevValue = 0.0f;

				recursiveList.Add(0f);
				recursiveList.Add(1f);
				int recursions = 0;
				// recursiveList holds pending intervals as consecutive left, right pairs. A split
				// inserts the midpoint twice at index 1, so the leftmost interval is always
				// handled next and entries come out in ascending parameter.
				while (recursiveList.Count > 0)
				{
					float left = recursiveList[0];
					float right = recursiveList[1];
					float midPt = (left + right) / 2;

					Vector3 leftV, rightV, midV, lv, rv, lrv;
					leftV = Vector3.CatmullRom(_expandedPoints[i - 1], 
						_expandedPoints[i], _expandedPoints[i + 1],
						_expandedPoints[i + 2], left);
					rightV = Vector3.CatmullRom(_expandedPoints[i - 1], 
						_expandedPoints[i], _expandedPoints[i + 1],
						_expandedPoints[i + 2], right);
					midV = Vector3.CatmullRom(_expandedPoints[i - 1],
						_expandedPoints[i], _expandedPoints[i + 1],
						_expandedPoints[i + 2], midPt);

					lv = leftV - midV;
					rv = midV - rightV;
					lrv = leftV - rightV;

					float lvLen = Math.Abs(lv.Length());
					float rvLen = Math.Abs(rv.Length());
					float lrvLen = Math.Abs(lrv.Length());

					// How much the two half chords exceed the full chord; a value near zero means
					// the piece is close to straight.
					float squareLen = Math.Abs(lvLen + rvLen - lrvLen);

					// Because the counter test is ORed, the first 50 tests always split, halving
					// the leftmost interval each time. After that a piece is split only while both
					// its bend and its width exceed 0.02.
					if (squareLen > squareLenTolerance && Math.Abs(left - right) > arcLenTolerance
						|| recursions < 50) 
					{
						recursiveList.Insert(1, midPt);
						recursiveList.Insert(1, midPt);
						recursions++;
					}
					else
					{
						// An accepted piece adds two entries, at its midpoint and its right end,
						// each carrying the cumulative chord length within the segment.
						float newValue = lvLen + localPrevValue;
						localArcLengthTable.Add(new ArcLengthEntry(midPt, Math.Abs(newValue), i / 3));
						localPrevValue += lvLen;

						newValue = rvLen + localPrevValue;
						localArcLengthTable.Add(new ArcLengthEntry(right, Math.Abs(newValue), i / 3));
						localPrevValue += rvLen;
						recursiveList.Remove(recursiveList[0]);
						recursiveList.Remove(recursiveList[0]);
					}
				}
				recursiveList.Clear();

				// Later segments are offset by the last global _u and _s and skip their first
				// entry, which repeats the previous end. As a result, _u grows by 1 per segment.
				if (globalArcLengthTable.Count > 0)
				{
					int prevTableCount = globalArcLengthTable.Count;
					float prevU = globalArcLengthTable[prevTableCount - 1]._u;
					float prevS = globalArcLengthTable[prevTableCount - 1]._s;

					int localTableCount = localArcLengthTable.Count;
					for (int j = 1; j < localTableCount; ++j)
					{
						globalArcLengthTable.Add(new ArcLengthEntry(localArcLengthTable[j]._u + prevU,
							localArcLengthTable[j]._s + prevS, localArcLengthTable[j]._segment));
					}
				}
				else
				{
					int localTableCount = localArcLengthTable.Count;
					for (int j = 0; j < localTableCount; ++j)
						globalArcLengthTable.Add(localArcLengthTable[j]);
				}
			}

			// All expandedpoints computed, normalizing t-arclength tables
			int arcLenTable = globalArcLengthTable.Count;
			// Dividing by the last entry makes both _u and _s run from 0 to 1, the scale
			// GetPosition searches and multiplies in.
			float lastU = globalArcLengthTable[arcLenTable - 1]._u;
			float lastS = globalArcLengthTable[arcLenTable - 1]._s;

			for (int i = 0; i < arcLenTable; ++i)
			{
				_arcLengthTable.Add(new ArcLengthEntry(globalArcLengthTable[i]._u / lastU,
					globalArcLengthTable[i]._s / lastS, globalArcLengthTable[i]._segment));
			}

			_vertexCount = geometry.Count;
			_geometry = new VertexPositionColor[_vertexCount];
			for (int i = 0; i < geometry.Count; ++i)
			{
				_geometry[i].Position = geometry[i];
				_geometry[i].Color = Color.Red;
			}
		}
	}
}
