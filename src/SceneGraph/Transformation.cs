using Microsoft.Xna.Framework;
using SysVec3 = Microsoft.Xna.Framework.Vector3;
using SysMat = Microsoft.Xna.Framework.Matrix;
using SysQuat = Microsoft.Xna.Framework.Quaternion;

namespace Aether.SceneGraph
{
    /// <summary>
    /// Scale, rotation and translation kept as separate parts. _isIdentity lets SetAsProduct skip
    /// work when one side changes nothing.
    /// </summary>
    public class Transformation
    {
        public SysVec3 Translation
        {
            get { return _translation; }
            set
            {
                //if any member is a certain value (identity value), then the respective property
                //is not identity equiv.
                if (value != SysVec3.Zero)
                    _isIdentity = false;
                _translation = value;
            }
        }

        public SysVec3 Scale
        {
            get { return _scale; }
            set
            {
                //if any member is a certain value (identity value), then the respective property
                //is not identity equiv.
                if (value != new SysVec3(1, 1, 1))
                    _isIdentity = false;
                _scale = value;
            }
        }

        public SysQuat Rotation
        {
            get { return _rotation; }
            set
            {
                //if any member is a certain value (identity value), then the respective property
                //is not identity equiv.
                if (value != SysQuat.Identity)
                    _isIdentity = false;
                _rotation = value;
            }
        }

        public static SysQuat RotationWorld
        {
            get
            {
                // 0.707 is an approximation of sqrt(0.5), so this quaternion is only nearly unit
                // length.
                return new SysQuat(0.707f, 0, 0, 0.707f); //Counterclockwise 90 about the X
            }
        }

        /// <summary>
        /// Gets the affine matrix representation of this transformation where the order of
        /// matrix multiplication is S*R*T. The convention of pre-multiplying column vectors
        /// is assumed (such as in HLSL). 
        /// </summary>
        public SysMat Matrix
        {
            get { return SysMat.CreateScale(_scale) * SysMat.CreateFromQuaternion(_rotation) * SysMat.CreateTranslation(_translation); }
        }

        public Transformation SetAsDefaultLocalToWorld()
        {
            _translation = SysVec3.Zero;
            _scale = new SysVec3(1, 1, 1);
            _rotation.X = _rotation.W = 0.707f; //Counterclockwise 90 about the X
            _rotation.Y = _rotation.Z = 0;
            // The rotation is not the identity, so the flag must be false.
            _isIdentity = false;

            return this;
        }

        /// <summary>
        /// Sets this instance to the identity matrix.
        /// </summary>
        /// <returns>Returns itself allow for method chaining.</returns>
        public Transformation SetAsIdentity()
        {
            _translation = SysVec3.Zero;
            _scale = new SysVec3(1, 1, 1);
            _rotation = SysQuat.Identity;
            _isIdentity = true;

            return this;
        }

        public void SetUniformScale(float scale)
        {
            if (scale != 1)
                _isIdentity = false;

            _scale.X = _scale.Y = _scale.Z = scale;
        }

        public Transformation SetAsProduct(Transformation lhs, Transformation rhs)
        {
            // Shortcuts: the identity on one side means the result is a copy of the other side.
            if (lhs._isIdentity && rhs._isIdentity)
            {
                if (_isIdentity)
                    return this; //if our current instance is already the identity, just return it

                return SetAsIdentity();
            }
            else if (lhs._isIdentity)
            {
                if(this != rhs)
                    this.AssignmentOp(rhs);
                return this;
            }
            else if (rhs._isIdentity)
            {
                if (this != lhs)
                    this.AssignmentOp(lhs);
                return this;
            }

            // Scale is combined per component and rotations are multiplied, which only matches the
            // matrix product when scales are uniform. The rhs translation is scaled by lhs scale,
            // then rotated by lhs rotation.
            SysMat mat = SysMat.CreateFromQuaternion(lhs.Rotation);
            _isIdentity = false;
            _scale = lhs._scale * rhs._scale;
            _rotation = SysQuat.Multiply(lhs._rotation, rhs._rotation);
            _translation.X = lhs._scale.X * mat.M11 * rhs._translation.X + lhs._scale.Y * mat.M21 * rhs._translation.Y + lhs._scale.Z * mat.M31 * rhs._translation.Z + lhs._translation.X;
            _translation.Y = lhs._scale.X * mat.M12 * rhs._translation.X + lhs._scale.Y * mat.M22 * rhs._translation.Y + lhs._scale.Z * mat.M32 * rhs._translation.Z + lhs._translation.Y;
            _translation.Z = lhs._scale.X * mat.M13 * rhs._translation.X + lhs._scale.Y * mat.M23 * rhs._translation.Y + lhs._scale.Z * mat.M33 * rhs._translation.Z + lhs._translation.Z;

            return this;
        }

        public void AssignmentOp(Transformation rhs)
        {
            _isIdentity = rhs._isIdentity;
            this._rotation = rhs._rotation;
            this._scale = rhs._scale;
            this._translation = rhs._translation;
        }

        private SysVec3 _translation = SysVec3.Zero;
        private SysVec3 _scale = new SysVec3(1.0f, 1.0f, 1.0f);
        private SysQuat _rotation = SysQuat.Identity;
        //we'll check for a couple of known transformations that are just consequences
        //of the scene graph's hierarchy. This will save us many unnecessary calculations
        private bool _isIdentity = true;
    }
}
