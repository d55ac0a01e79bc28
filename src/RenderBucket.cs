/*
 * Collects what one pass draws. Plain renderables go in a list, instanced StaticModels are grouped
 * by model name and then keyed by ID, and HUD renderables go in a second list. DrawModels draws
 * the active plain renderables one at a time. For each model name it then packs world matrices,
 * with a colour in the fourth column, into a shared 60-entry array, and calls DrawInstancedModels
 * each time the array fills and once more for the remainder. DrawHUD draws every active HUD
 * renderable inside one SpriteBatch Begin/End pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Aether.Renderables;

namespace Aether
{
    public class RenderBucket
    {
        protected List<Renderable> _renderableList;
        /// <summary>
        /// The outer key is the model name and the inner key is the instance ID. Each ID holds at
        /// most one instance per model name.
        /// </summary>
        protected Dictionary<string, Dictionary<uint, StaticModel>> _instancedModelList;
        protected List<HUDRenderable> _hudRenderableList;
        private AetherGame Game;
        /// <summary>
        /// Maximum instances per instanced draw call. The whole array is uploaded each call, and
        /// the draw counts are scaled by how many entries were filled.
        /// </summary>
        private Matrix[] _worldTransforms = new Matrix[60];

        /// <summary>
        /// The three sizes are only initial capacities, and the collections grow past them.
        /// </summary>
        public RenderBucket(AetherGame game, int renderStartSize, int instancedStartSize, int hudStartSize)
        {
            Game = game;
            _renderableList = new List<Renderable>(renderStartSize);
            _instancedModelList = new Dictionary<string, Dictionary<uint, StaticModel>>(instancedStartSize);
            _hudRenderableList = new List<HUDRenderable>(hudStartSize);
        }

        public bool HasRenderable(Renderable ren)
        {
            // A linear search by equality, so the cost grows with the number of plain renderables.
            if (_renderableList.Contains(ren))
                return true;
            return false;
        }

        private bool IsDuplicated(string modelName, StaticModel ren)
        {
            Dictionary<uint, StaticModel> idDict;
            // TryGetValue leaves idDict null when the name is absent, so an unknown model name
            // yields false.
            _instancedModelList.TryGetValue(modelName, out idDict);
            if (idDict == null)
                return false;
            return idDict.ContainsKey(ren.ID);
        }

        public void AddRenderable(Renderable renderable)
        {
            _renderableList.Add(renderable);
        }

        /// <summary>
        /// The inner dictionary is created the first time a model name is seen. Adding an ID that
        /// already exists replaces the earlier instance instead of drawing both.
        /// </summary>
        public void AddInstancedRenderable(StaticModel mr)
        {
            //  Renderables WITHOUT a skinned model should not be added to the instanced list.
            //  Renderables that do not have an ID are non persistent and should not be added to the instanced list.
            Dictionary<uint, StaticModel> idDict;
            _instancedModelList.TryGetValue(mr.ModelName, out idDict);
            if (idDict == null)
            {
                idDict = new Dictionary<uint, StaticModel>();
                _instancedModelList[mr.ModelName] = idDict;
                idDict[mr.ID] = mr;
            }
            else
            {
                idDict[mr.ID] = mr;
            }
        }

        public void AddHUDRenderable(HUDRenderable renderable)
        {
            _hudRenderableList.Add(renderable);
        }

        public bool RemoveRenderable(Renderable renderable)
        {
            // Returns false when the renderable was not in the list.
            return _renderableList.Remove(renderable);
        }

        public bool RemoveInstancedModel(StaticModel mr)
        {
            // The indexer throws KeyNotFoundException for a model name that was never added. Inner
            // dictionaries that become empty stay in the outer one, and DrawModels skips them
            // because their count stays 0.
            Dictionary<uint, StaticModel> idDict = _instancedModelList[mr.ModelName];

            return idDict.Remove(mr.ID);
        }

        public bool RemoveHUDRenderable(HUDRenderable renderable)
        {
            return _hudRenderableList.Remove(renderable);
        }

        public void DrawModels()
        {
            foreach (Renderable r in _renderableList)
            {
                // Inactive plain renderables are kept in the list but skipped.
                if (r.IsActive)
                {
                    r.Draw();
                }
            }
            foreach (KeyValuePair<string, Dictionary<uint, StaticModel>> modelAndDict in _instancedModelList)  //  For each model (Dict)
            {
                // Draw staticModel instances.
                uint numInstances = 0;
                StaticModel curRenderable = null;

                //  Draw instanced models.
                foreach (KeyValuePair<uint, StaticModel> idRenderable in modelAndDict.Value)
                {
                    curRenderable = idRenderable.Value;

                    // A full batch is flushed before the next matrix is written. With 130
                    // instances, batches of 60 are drawn at the 61st and 121st instances, and the
                    // last 10 are drawn after the loop. Each batch is drawn with the model and
                    // materials of the instance about to be added; every entry under one key
                    // shares a model name.
                    if (numInstances > 0 && numInstances >= _worldTransforms.Length)
                    {
                        DrawInstancedModels(_worldTransforms, numInstances, curRenderable);
                        numInstances = 0;
                    }

                    // The tint comes from the instance's first material.
                    Vector4 color = GetColorFromModel(curRenderable);



                    // World is refreshed before it is read, so the batch uses this frame's
                    // transform.
                    curRenderable.UpdateWorld();

                    Matrix world = curRenderable.World;
                    // XNA stores translation in M41–M43, so an affine world matrix has (0, 0, 0,
                    // 1) in its fourth column. That column is used here to carry the RGBA tint to
                    // the instancing shader.
                    world.M14 = color.X;
                    world.M24 = color.Y;
                    world.M34 = color.Z;
                    world.M44 = color.W;

                    _worldTransforms[numInstances] = world;
                    numInstances++;
                }
                if (numInstances > 0)
                {
                    DrawInstancedModels(_worldTransforms, numInstances, curRenderable);
                }
            }
        }

        private Vector4 GetColorFromModel(StaticModel curMR)
        {
            // Returns the colour of the first material in the dictionary's enumeration order, or
            // Vector4.One (opaque white) when the model has no materials.
            foreach (KeyValuePair<CustomModel.ModelPart, Material> mpMatPair in curMR._materialList)
            {
                return mpMatPair.Value.Color.ToVector4();
            }
            return Vector4.One;
        }

        /// <summary>
        /// For each model part, Prepare sets the technique, parameters and buffers, then the
        /// batch's transforms are set on the effect Prepare recorded. The indexed draw counts are
        /// scaled by the instance count: a part with 24 vertices and 12 triangles drawn as 10
        /// instances uses 240 vertices and 120 primitives.
        /// </summary>
        private void DrawInstancedModels(Matrix[] worldTransforms, uint curNumInstances, StaticModel curRenderable)
        {
            for (int i = 0; i < curRenderable.Model.ModelParts.Count; i++)
            {
                CustomModel.ModelPart curModelPart = curRenderable.Model.ModelParts[i];
                // Every model part needs an entry in _materialList; otherwise the indexer throws.
                Material curMaterial = curRenderable._materialList[curModelPart];

                curMaterial.Prepare();

                //  INSTANCING
                Material.CurSetEffect.Parameters["InstanceTransforms"].SetValue(worldTransforms);

                Effect curMPEffect = Material.CurSetEffect;
                GraphicsDevice device = curMPEffect.GraphicsDevice;
                device.VertexDeclaration = curModelPart.VertexDeclaration;
                device.Vertices[0].SetSource(curModelPart.VertexBuffer, 0, curModelPart.VertexStride);
                device.Indices = curModelPart.IndexBuffer;
                
                curMPEffect.Begin();
                int index = 0;
                for (; index < curMPEffect.CurrentTechnique.Passes.Count; index++)
                {
                    EffectPass pass = curMPEffect.CurrentTechnique.Passes[index];
                    pass.Begin();
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0,
                        (int)(curModelPart.VertexCount * curNumInstances), 0,
                        (int)(curModelPart.TriangleCount * curNumInstances));
                    pass.End();
                }
                curMPEffect.End();
            }
        }

        public void DrawHUD()
        {
            // BackToFront sorts by layer depth, so the list order does not decide which HUD
            // element overlaps which. SaveStateMode.None leaves the SpriteBatch's device states
            // set after End.
            HUDRenderable.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None);

            foreach (HUDRenderable hudRen in _hudRenderableList)
            {
                if (hudRen.IsActive)
                {
                    hudRen.Draw();
                }
            }

            HUDRenderable.SpriteBatch.End();
        }

        //  For sorting
        private static Comparison<StaticModel> ModelCompare = delegate(StaticModel lhs, StaticModel rhs)
        {
            // Orders by the model's hash code, so instances of the same model compare as 0 and
            // sort next to each other.
            return (lhs.Model.GetHashCode() - rhs.Model.GetHashCode());
        };
    }

}
