/*
 * Holds the shader state for drawing one model part of a renderable: the shared effect, a
 * technique chosen by the part's default technique name, and colour and lighting values. Prepare
 * pushes this state to the device in a fixed order. First it switches technique and sets camera
 * and light parameters when the technique differs from the static CurSetTechnique. It then sets
 * per-draw parameters, binds the vertex and index buffers, and records the effect in CurSetEffect.
 * Which parameters get set is decided by a ParameterUsages bit mask that Game.ParamUsages holds
 * for each technique. Instances come from, and go back to, a pool on the game state through Clone
 * and Recycle.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Aether.Renderables;

namespace Aether
{
    public class Material : IRecycleable, ICloneable
    {
        /// <summary>
        /// Supplies the technique name, the textures and the vertex and index buffers for this
        /// material.
        /// </summary>
        private CustomModel.ModelPart _modelPart;
        private AetherGame _game;
        private Renderable _renderable;

        /// <summary>
        /// Shared by every material. Prepare compares it with its own technique to decide whether
        /// the per-frame parameters need setting.
        /// </summary>
        public static EffectTechnique CurSetTechnique;
        /// <summary>
        /// Prepare sets this to the effect it just prepared. RenderBucket.DrawInstancedModels reads
        /// it right after Prepare to set InstanceTransforms.
        /// </summary>
        public static Effect CurSetEffect;

        private Effect _effect;
        public Effect Effect
        {
            get { return _effect; }
            set { _effect = value; }
        }

        private EffectTechnique _technique;
        public EffectTechnique Technique
        {
            get { return _technique; }
            set { _technique = value; }
        }

        public Renderable Renderable
        {
            get { return _renderable; }
            set { _renderable = value; }
        }
        public AetherGame Game
        {
            get { return _game; }
        }

        public Color Color = Color.White;
        /// <summary>
        /// The cast truncates: 0.3f*255 = 76.5 becomes 76, and 0.1f*255 = 25.5 becomes 25, so
        /// Ambient is (76, 76, 25, 76).
        /// </summary>
        public Color Ambient = new Color((byte)(0.3f * 255), (byte)(0.3f * 255), (byte)(0.1f * 255), (byte)(0.3f * 255));
        /// <summary>
        /// 0.7f*255 = 178.5 truncates to 178 in each channel.
        /// </summary>
        public Color Diffuse = new Color((byte)(0.7f * 255), (byte)(0.7f * 255), (byte)(0.7f * 255), (byte)(0.7f * 255));
        public Color Specular = Color.White;
        public float SpecularPower = 5f;

        public Material()
        {
            // GameHandle.Game must be set before any Material is constructed, because Game is read
            // on every later call.
            _game = GameHandle.Game;
        }


        /// <summary>
        /// Must run before Prepare, since Prepare uses _modelPart, _effect and _technique. Every
        /// material shares the game's one CustomEffect and differs only by technique and parameter
        /// values.
        /// </summary>
        public void InitMaterial(Renderable renderable, CustomModel.ModelPart modelPart)
        {
            _modelPart = modelPart;
            _renderable = renderable;
            _effect = Game.CustomEffect;
            _technique = _effect.Techniques[_modelPart.DefaultTechName];
        }

        public void Prepare()
        {
            // Only set technique if last drawn object did not use it.
            if (CurSetTechnique != _technique)
            {
                // The technique must be current before parameters are set, because which
                // parameters are set depends on this technique's usage mask.
                _effect.CurrentTechnique = _technique;
                SetPerFrameParams();
            }
            // Runs on every Prepare because each draw has its own world matrix, colours and
            // textures.
            SetPerDrawParams();
            SetVertexInfo();

            // Recorded after the parameters and buffers are set, so a caller reading CurSetEffect
            // gets a fully prepared effect.
            CurSetEffect = _effect;
        }

        private void SetVertexInfo()
        {
            GraphicsDevice device = _effect.GraphicsDevice;
            device.VertexDeclaration = _modelPart.VertexDeclaration;
            device.Vertices[0].SetSource(_modelPart.VertexBuffer, 0, _modelPart.VertexStride);
            device.Indices = _modelPart.IndexBuffer;
        }

        // Only sets parameters that are expected to be set on a per/draw basis.
        private void SetPerDrawParams()
        {
            // Ambient, Diffuse and Specular go to the shader as Vector3, so their alpha channel is
            // dropped.
            if (IsParamUsed(ParameterUsages.Ambient))
                _effect.Parameters["Ambient"].SetValue(Ambient.ToVector3());
            if (IsParamUsed(ParameterUsages.Color))
                _effect.Parameters["Color"].SetValue(Color.ToVector4());
            if (IsParamUsed(ParameterUsages.Diffuse))
                _effect.Parameters["Diffuse"].SetValue(Diffuse.ToVector3());
            if (IsParamUsed(ParameterUsages.GlowMap))
                _effect.Parameters["GlowMap"].SetValue(_modelPart.Textures["GlowMap"]);
            if (IsParamUsed(ParameterUsages.NormalMap))
                _effect.Parameters["NormalMap"].SetValue(_modelPart.Textures["NormalMap"]);
            if (IsParamUsed(ParameterUsages.Specular))
                _effect.Parameters["Specular"].SetValue(Specular.ToVector3());
            if (IsParamUsed(ParameterUsages.SpecularMap))
                _effect.Parameters["SpecularMap"].SetValue(_modelPart.Textures["SpecularMap"]);
            if (IsParamUsed(ParameterUsages.SpecularPow))
                _effect.Parameters["SpecularPow"].SetValue(SpecularPower);
            // Texture is set only when the part has a "Texture" entry; otherwise the effect
            // parameter keeps the value it had from earlier.
            if (IsParamUsed(ParameterUsages.Texture))
                if (_modelPart.Textures.ContainsKey("Texture"))
                    _effect.Parameters["Texture"].SetValue(_modelPart.Textures["Texture"]);
            // World comes from the renderable, so Renderable must be assigned before Prepare.
            if (IsParamUsed(ParameterUsages.World))
                _effect.Parameters["World"].SetValue(_renderable.World);
        }

        // Only sets parameters that are expected to be set on a per/frame basis.
        private void SetPerFrameParams()
        {
            // Camera and light values are the same for every object in a frame, so Prepare sets
            // them only on a technique switch.
            if (IsParamUsed(ParameterUsages.CameraPos))
                _effect.Parameters["CameraPos"].SetValue(Game.GameState.Camera.Position);
            if (IsParamUsed(ParameterUsages.Proj))
                _effect.Parameters["Proj"].SetValue(Game.GameState.Camera.Projection);
            if (IsParamUsed(ParameterUsages.View))
                _effect.Parameters["View"].SetValue(Game.GameState.Camera.View);

            if (IsParamUsed(ParameterUsages.LightPos))
                _effect.Parameters["LightPos"].SetValue(Game.LightPos);
        }

        /// <summary>
        /// ANDs the technique's mask with one flag. For example, a mask of World|View (2|4 = 6)
        /// tested for Texture (16) gives 6 &amp; 16 = 0, so the result is false. Game.ParamUsages
        /// must contain an entry for _technique.
        /// </summary>
        private bool IsParamUsed(ParameterUsages param)
        {
            if ((Game.ParamUsages[_technique] & param) != 0)
                return true;
            return false;
        }

        #region IRecycleable Members
        /// <summary>
        /// Restores the same defaults as the field initializers and drops every reference except
        /// _game. _game is kept because the Game property is needed to reach the pool in the last
        /// step.
        /// </summary>
        public void Recycle()
        {
            Color = Color.White;
            Ambient = new Color((byte)(0.3f * 255), (byte)(0.3f * 255), (byte)(0.1f * 255), (byte)(0.3f * 255));
            Diffuse = new Color((byte)(0.7f * 255), (byte)(0.7f * 255), (byte)(0.7f * 255), (byte)(0.7f * 255));
            Specular = Color.White;
            SpecularPower = 5f;
            _modelPart = null;
            _renderable = null;
            _effect = null;
            _technique = null;

            Game.GameState.Material.Return(this);
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Takes a pooled instance and shares the model part, effect and technique rather than
        /// duplicating them. Renderable is not copied, so it must be assigned before the copy is
        /// prepared. Ambient, Diffuse, Specular and SpecularPower are copied only when the
        /// technique uses them; otherwise the copy keeps whatever values the pooled instance holds.
        /// </summary>
        public object Clone()
        {
            Material copy = Game.GameState.Material.Get();
            copy._game = _game;
            copy._modelPart = _modelPart;
            copy._effect = _effect;
            copy._technique = _technique;
            copy.Color = Color;

            if (IsParamUsed(ParameterUsages.Ambient))
                copy.Ambient = Ambient;
            if (IsParamUsed(ParameterUsages.Diffuse))
                copy.Diffuse = Diffuse;
            if (IsParamUsed(ParameterUsages.Specular))
                copy.Specular = Specular;
            if (IsParamUsed(ParameterUsages.SpecularPow))
                copy.SpecularPower = SpecularPower;

            return copy;
        }

        #endregion
    }


    #region ModelPipeline

    /// <summary>
    /// Each flag is its own bit, so one technique mask can combine several. For example,
    /// World|View|Proj = 2 + 4 + 8 = 14.
    /// </summary>
    [Flags]
    public enum ParameterUsages
    {
        World = 1 << 1,
        View = 1 << 2,
        Proj = 1 << 3,
        Texture = 1 << 4,
        LightPos = 1 << 5,
        CameraPos = 1 << 6,
        Diffuse = 1 << 7,
        Specular = 1 << 8,
        Ambient = 1 << 9,
        SpecularPow = 1 << 10,
        SpecularMap = 1 << 11,
        GlowMap = 1 << 12,
        NormalMap = 1 << 13,
        Color = 1 << 14,
    }
    #endregion
}
