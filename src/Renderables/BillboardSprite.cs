/*
 * Draws one textured quad at the owner's world position through the game's billboard effect, with
 * optional sprite-sheet animation. Create loads the texture, sets the source rectangle (an offset
 * and a size within the texture, where a 0 size component means the full texture) and picks the
 * effect. Update advances the current animation and copies its frame rectangle into that offset
 * and size. Draw refreshes the vertex positions, sets the effect's camera, rectangle, size and
 * tint parameters, draws, and then resets render states. When the billboard effect is a
 * BasicEffect, only lighting, world, view and projection are set, so the rectangle, tint and size
 * are not sent.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Aether.Renderables
{
    public class BillboardSprite : Renderable
    {
        /// <summary>
        /// All four corners share one position and differ only in texture coordinates, so the
        /// quad's visible extent comes from the effect's BillboardWidth and BillboardHeight
        /// parameters.
        /// </summary>
        private VertexPositionNormalTexture[] _geometry = new VertexPositionNormalTexture[4];
        /// <summary>
        /// Opaque white, which leaves the texture's colours unchanged.
        /// </summary>
        private Vector4 _tintColor = new Vector4(1f, 1f, 1f, 1f);
        private bool _depthTestEnable = true;

        private string _textureName;
        private Texture2D _texture;
        /// <summary>
        /// Top-left of the source rectangle. Create sets it, and Update replaces it with the
        /// current frame's position.
        /// </summary>
        private Vector2 _texOffset;
        private Vector2 _texDims;
        /// <summary>
        /// Size of the source rectangle. Create sets it to the texture's pixel size in any
        /// component passed as 0, and Update replaces it with the frame size.
        /// </summary>
        private Vector2 _recDims;

        private Effect _effect;
        /// <summary>
        /// Non-null only when the game's billboard effect is a BasicEffect. Draw uses this to
        /// choose its parameter path.
        /// </summary>
        private BasicEffect _basicEffect;

        /// <summary>
        /// Stays null until it is set through CurrentAnimation or until Update picks the first key.
        /// </summary>
        private string _currentAnimation;
        private bool _updateAnimation = true;
        /// <summary>
        /// The public field and the Animations property expose the same dictionary.
        /// </summary>
        public Dictionary<string, SpriteAnimation> _animations = new Dictionary<string, SpriteAnimation>();

        private VertexDeclaration _vd;

        public Vector4 Tint
        {
            get { return _tintColor; }
            set { _tintColor = value; }
        }

        public Dictionary<string, SpriteAnimation> Animations
        {
            get { return _animations; }
        }
        /// <summary>
        /// Throws for a name not in the dictionary. Setting the name that is already current does
        /// nothing, so that animation continues; switching to another name resets the new animation
        /// to its start.
        /// </summary>
        public string CurrentAnimation
        {
            get
            {
                return _currentAnimation;
            }
            set
            {
                if (!_animations.ContainsKey(value))
                    throw new Exception("Invalid animation specified.");

                if (_currentAnimation == null || !_currentAnimation.Equals(value))
                {
                    _currentAnimation = value;
                    _animations[_currentAnimation].Reset();
                }
            }
        }
        public bool DepthTestEnable
        {
            get { return _depthTestEnable; }
            set { _depthTestEnable = value; }
        }

        public BillboardSprite() { }

        /// <summary>
        /// Defaults to the "debug" texture, a 100×100 rectangle at offset (0, 0), and the game
        /// state's default bucket.
        /// </summary>
        public override void Create()
        {
            Create(
                "debug",
                new Vector2(0, 0),
                new Vector2(100, 100),
                Game.GameState.DefaultBucket);
        }

        /// <summary>
        /// Owner must be set before this runs, because the vertex positions are read from
        /// Owner.PositionWorld. Example: recDims (0, 32) on a 256×128 texture becomes (256, 32).
        /// </summary>
        public void Create(string texture, Vector2 texOffset, Vector2 recDims, RenderBucket bucket)
        {
            _bucketList.Add(bucket, null);
            IsActive = true;
            _textureName = texture;
            _texture = AetherGame.GetTexture(_textureName);
            _vd = new VertexDeclaration(Game.GraphicsDevice, VertexPositionNormalTexture.VertexElements);
            _texOffset = texOffset;
            _texDims = new Vector2(_texture.Width, _texture.Height);
            _recDims = recDims;
            if (_recDims.X == 0)
                _recDims.X = _texDims.X;
            if (_recDims.Y == 0)
                _recDims.Y = _texDims.Y;

            for (int i = 0; i < 4; ++i)
            {
                _geometry[i].Position = Owner.PositionWorld;
                _geometry[i].Normal = -Vector3.UnitZ;
            }

            //	Fill in texture coordinates to display full texture
            //	on quad
            _geometry[0].TextureCoordinate.X = 0;
            _geometry[0].TextureCoordinate.Y = 0;

            // With corner 0 at (0,0), the corners run (0,0), (1,0), (1,1), (0,1) around the quad.
            // Drawn as a triangle fan, that order gives triangles 0-1-2 and 0-2-3.
            _geometry[1].TextureCoordinate.X = 1;
            _geometry[1].TextureCoordinate.Y = 0;

            _geometry[2].TextureCoordinate.X = 1;
            _geometry[2].TextureCoordinate.Y = 1;

            _geometry[3].TextureCoordinate.X = 0;
            _geometry[3].TextureCoordinate.Y = 1;

            // The effect is shared game-wide, so Draw sets its technique and parameters again for
            // every sprite.
            _effect = Game._billboardEffect;
            if (_effect is BasicEffect)
                _basicEffect = (BasicEffect)_effect;
        }

        public override void Update()
        {
            base.Update();

            //  Animations
            if (_currentAnimation == null)
            {
                // With no animations, Update returns here and the offset and size set in Create
                // stay in place.
                if (_animations.Keys.Count == 0)
                    return;
                string[] keys = new string[_animations.Keys.Count];
                _animations.Keys.CopyTo(keys, 0);
                // Takes the first key in the dictionary's enumeration order and assigns the field
                // directly, bypassing the setter, so Reset is not called on that animation.
                _currentAnimation = keys[0];
            }
            // While stopped, the offset and size keep the last frame's values, so the sprite shows
            // a frozen frame.
            if (_updateAnimation)
            {
                _animations[_currentAnimation].Update();
                _texOffset.X = _animations[_currentAnimation].CurrentFrame.X;
                _texOffset.Y = _animations[_currentAnimation].CurrentFrame.Y;
                _recDims.X = _animations[_currentAnimation].FrameWidth;
                _recDims.Y = _animations[_currentAnimation].FrameHeight;
            }
        }

        public void StartAnimation()
        {
            _updateAnimation = true;
        }
        public void StopAnimation()
        {
            _updateAnimation = false;
        }

        public override void Draw()
        {
            // The device is taken from the effect, so it is the same device the effect draws on.
            GraphicsDevice device = _effect.GraphicsDevice;

            //-----------------------------------------------------
            //--------------------- RENDER STATE ------------------
            // Save previous render states
            CompareFunction oldAlphaFunc = device.RenderState.AlphaFunction;
            // These four values are restored at the end of Draw; the other states touched there
            // are set to fixed values instead.
            int referenceAlpha = device.RenderState.ReferenceAlpha;
            Blend src = device.RenderState.SourceBlend;
            Blend dest = device.RenderState.DestinationBlend;

            //  Hack disabling depth test for the Road markings so that the glow can bleed through.
            if (!_depthTestEnable)
                device.RenderState.DepthBufferEnable = false;

            // Positions are refreshed on every draw so the quad follows the owner's movement after
            // Create.
            for (int i = 0; i < 4; ++i)
            {
                _geometry[i].Position = Owner.PositionWorld;
            }

            //----------------------------------------------------
            //----------------- SET PARAMS -------------------------
            if (_basicEffect != null)
            {
                // This path uses _world from the Renderable base instead of the per-vertex
                // positions, and it sends no texture, rectangle or tint.
                _basicEffect.EnableDefaultLighting();
                _basicEffect.World = _world;
                _basicEffect.View = Game.GameState.Camera.View;
                _basicEffect.Projection = Game.GameState.Camera.Projection;
            }
            else
            {
                _effect.CurrentTechnique = _effect.Techniques["Billboards"];
                _effect.Parameters["View"].SetValue(Game.GameState.Camera.View);
                _effect.Parameters["Projection"].SetValue(Game.GameState.Camera.Projection);
                _effect.Parameters["CameraPos"].SetValue(Game.GameState.Camera.Position);
                _effect.Parameters["texDims"].SetValue(_texDims);
                _effect.Parameters["recDims"].SetValue(_recDims);
                _effect.Parameters["texOffset"].SetValue(_texOffset);
                // The on-screen size is the rectangle size times the owner's scale. For example, a
                // 64-pixel frame at scale 0.5 gives a width of 32.
                _effect.Parameters["BillboardWidth"].SetValue(_recDims.X * Owner.Scale.X);
                _effect.Parameters["BillboardHeight"].SetValue(_recDims.Y * Owner.Scale.Y);
                _effect.Parameters["Texture"].SetValue(_texture);
                _effect.Parameters["Tint"].SetValue(_tintColor);
            }
            _effect.Begin();
            
            for (int i = 0; i < _effect.CurrentTechnique.Passes.Count; ++i)
            {
                EffectPass pass = _effect.CurrentTechnique.Passes[i];

                pass.Begin();
                device.VertexDeclaration = _vd;
                // A fan of 4 vertices makes 2 triangles, which is the primitive count passed here.
                device.DrawUserPrimitives(PrimitiveType.TriangleFan, _geometry, 0, 2);
                pass.End();
            }

            _effect.End();

            //-----------------------------------------------------
            //-------------------- RESTORE RENDER STATES -------
            //  Restore the disabled depth test for the Road markings.
            if (!_depthTestEnable)
                device.RenderState.DepthBufferEnable = true;

            // Cull mode, depth write, alpha test, alpha blend and depth test are set to fixed
            // values rather than to what they were before Draw. Alpha function, reference alpha
            // and the blend factors get their saved values back.
            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.AlphaFunction = oldAlphaFunc;
            device.RenderState.DestinationBlend = dest;
            device.RenderState.SourceBlend = src;
            device.RenderState.AlphaTestEnable = false;
            device.RenderState.ReferenceAlpha = referenceAlpha;
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.DepthBufferEnable = true;
        }
    }
}
