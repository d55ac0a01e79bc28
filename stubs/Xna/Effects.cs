// Stand-in for the game's missing shaders (Billboard, HDRLighting, CustomEffect, SimpleShader),
// which cannot be compiled on these machines, and for XNA 3.1's Effect API around them
// (Begin/End of effects and passes, IsParameterUsed). The effect keeps every technique and
// parameter the code asks for by name; when a pass begins it draws through MonoGame's BasicEffect
// with the world, view, projection and texture set on it. Passes inside a SpriteBatch draw
// through SpriteBatch's own effect, so post-processing passes copy their source unchanged.
extern alias MonoGame;

using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MG = MonoGame::Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : IDisposable
    {
        private readonly MG.BasicEffect _basicEffect;

        public Effect(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            _basicEffect = new MG.BasicEffect(graphicsDevice);
            Techniques = new EffectTechniqueCollection(this);
            Parameters = new EffectParameterCollection();
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin()
        {
        }

        public void End()
        {
        }

        internal virtual void Apply(EffectTechnique technique)
        {
            _basicEffect.World = Parameters.MatrixOf("World", "g_matWorld");
            _basicEffect.View = Parameters.MatrixOf("View", "g_matView");
            _basicEffect.Projection = Parameters.MatrixOf("Projection", "Proj", "g_matProj");
            MG.Texture2D texture = (Parameters["Texture"].Value ?? Parameters["g_texture"].Value) as MG.Texture2D;
            _basicEffect.TextureEnabled = texture != null;
            _basicEffect.Texture = texture;
            _basicEffect.VertexColorEnabled = technique != null && technique.Name == "Color";
            _basicEffect.CurrentTechnique.Passes[0].Apply();
        }

        public void Dispose()
        {
            _basicEffect.Dispose();
        }

        /// <summary>
        /// A MonoGame model's mesh effect, seen through the stand-in on the same device.
        /// </summary>
        public static explicit operator Effect(MG.Effect effect)
        {
            return new Effect(effect.GraphicsDevice);
        }
    }

    /// <summary>
    /// XNA's BasicEffect over the stand-in: its matrices are the effect's parameters.
    /// </summary>
    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        public Matrix World { get { return Parameters.MatrixOf("World"); } set { Parameters["World"].SetValue(value); } }
        public Matrix View { get { return Parameters.MatrixOf("View"); } set { Parameters["View"].SetValue(value); } }
        public Matrix Projection { get { return Parameters.MatrixOf("Projection"); } set { Parameters["Projection"].SetValue(value); } }

        public void EnableDefaultLighting()
        {
        }
    }

    public class EffectParameter
    {
        internal EffectParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>The last value set, or null.</summary>
        public object Value { get; private set; }

        public void SetValue(object value)
        {
            Value = value;
        }
    }

    public class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> _parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                if (!_parameters.TryGetValue(name, out EffectParameter parameter))
                {
                    parameter = new EffectParameter(name);
                    _parameters[name] = parameter;
                }
                return parameter;
            }
        }

        internal Matrix MatrixOf(params string[] names)
        {
            foreach (string name in names)
            {
                if (this[name].Value is Matrix matrix)
                    return matrix;
            }
            return Matrix.Identity;
        }
    }

    public class EffectPass
    {
        private readonly EffectTechnique _technique;

        internal EffectPass(EffectTechnique technique)
        {
            _technique = technique;
        }

        public void Begin()
        {
            _technique.Effect.Apply(_technique);
        }

        public void End()
        {
        }
    }

    public class EffectPassCollection : IEnumerable<EffectPass>
    {
        private readonly List<EffectPass> _passes = new List<EffectPass>();

        internal EffectPassCollection(EffectTechnique technique)
        {
            _passes.Add(new EffectPass(technique));
        }

        public int Count => _passes.Count;

        public EffectPass this[int index] => _passes[index];

        public IEnumerator<EffectPass> GetEnumerator() => _passes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class EffectTechnique
    {
        internal EffectTechnique(Effect effect, string name)
        {
            Effect = effect;
            Name = name;
            Passes = new EffectPassCollection(this);
        }

        internal Effect Effect { get; private set; }
        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }

        /// <summary>
        /// With no shader to ask, every parameter counts as used.
        /// </summary>
        public bool IsParameterUsed(EffectParameter parameter)
        {
            return true;
        }
    }

    public class EffectTechniqueCollection : IEnumerable<EffectTechnique>
    {
        private readonly Effect _effect;
        private readonly Dictionary<string, EffectTechnique> _techniques = new Dictionary<string, EffectTechnique>();

        internal EffectTechniqueCollection(Effect effect)
        {
            _effect = effect;
        }

        public EffectTechnique this[string name]
        {
            get
            {
                if (!_techniques.TryGetValue(name, out EffectTechnique technique))
                {
                    technique = new EffectTechnique(_effect, name);
                    _techniques[name] = technique;
                }
                return technique;
            }
        }

        public IEnumerator<EffectTechnique> GetEnumerator() => _techniques.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Reads a shader's .xnb (which the build writes with no bytecode) as the stand-in effect.
    /// </summary>
    public class EffectStandInReader : ContentTypeReader<Effect>
    {
        protected override Effect Read(ContentReader input, Effect existingInstance)
        {
            var service = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new Effect(service.GraphicsDevice);
        }
    }
}
