/*
 * Renders a skinned model that is looked up by name in a static registry, which AddModel fills.
 * SetModel and ChangeModel resolve the name, build an animation player from the model's
 * SkinningData tag and start a clip. SetModel also joins a render bucket and copies the owner's
 * active flag, so the owner must be set first. Update advances the animation with the world
 * matrix, and Draw feeds bone, view and projection matrices to every mesh effect.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Aether.Renderables;
using SkinnedModel;

namespace Aether.Components.Renderables
{
    public class AnimatedModel : Renderable
    {
        private static Dictionary<string, Model> s_modelList = new Dictionary<string, Model>();
        private Model _model;
        private string _modelName;
        private AnimationPlayer _animationPlayer;

        public Model Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public string ModelName
        {
            get { return _modelName; }
        }

        public AnimatedModel() { }

        public void SetModel(string modelName, RenderBucket bucket)
        {
            _modelName = modelName;
            Create();

            // The bucket goes straight into the list with a null technique, and the IsActive
            // assignment below is what registers it, since the Renderable setter adds to every
            // listed bucket when it turns true. Dictionary.Add throws if the same bucket is added
            // twice.
            _bucketList.Add(bucket, null);
            IsActive = Owner.IsActive;
        }

        public static void AddModel(string modelName, Model model)
        {
            // Dictionary.Add throws on a duplicate model name.
            s_modelList.Add(modelName, model);
        }

        public static Model GetModel(string modelName)
        {
            Model model;
            s_modelList.TryGetValue(modelName, out model);
            return model;
        }

        public override void Create()
        {
            // The indexer throws if the name was never registered, unlike GetModel, which returns
            // null.
            _model = s_modelList[_modelName];
            SkinningData skin = _model.Tag as SkinningData;

            _animationPlayer = new AnimationPlayer(skin);
            AnimationClip clip = null;

            // The loop keeps only the last clip enumerated, so the starting clip is whichever one
            // the dictionary yields last.
            foreach (KeyValuePair<string, AnimationClip> pair in skin.AnimationClips)
            {
                clip = pair.Value;
            }

            _animationPlayer.StartClip(clip);
        }

        public void ChangeModel(string modelName)
        {
            _modelName = modelName;
            Create();
        }

        public void SetAnimation(string animationName, int loopCount)
        {
            AnimationClip anim = _animationPlayer.SkinningData.AnimationClips[animationName];
            _animationPlayer.StartClip(anim);
            _animationPlayer.LoopCount = loopCount;
        }

        public override void Update()
        {
            base.Update();

            _animationPlayer.Update(Owner.Game.GameTime.ElapsedGameTime, true, World);
        }

        public override void Draw()
        {
            base.Draw();

            Matrix[] bones = _animationPlayer.GetSkinTransforms();

            Game.GraphicsDevice.RenderState.DepthBufferEnable = true;
            Game.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            // Culling is turned off while the meshes draw and set back to counter-clockwise
            // afterwards.
            Game.GraphicsDevice.RenderState.CullMode = CullMode.None;

            foreach (ModelMesh mesh in _model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["Bones"].SetValue(bones);
                    effect.Parameters["View"].SetValue(Owner.Game.GameState.Camera.View);
                    effect.Parameters["Projection"].SetValue(Owner.Game.GameState.Camera.Projection);
                }

                mesh.Draw();
            }

            Game.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
        }
    }
}
