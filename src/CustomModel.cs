using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace Aether
{
    /// <summary>
    /// Runtime form of a model built by the content pipeline; the constructor reads fields in
    /// exactly the order the writer emitted them.
    /// </summary>
    public class CustomModel
    {
        public class ModelPart
        {
            public int TriangleCount;
            public int VertexCount;
            public int VertexStride;

            public VertexDeclaration VertexDeclaration;
            public VertexBuffer VertexBuffer;
            public IndexBuffer IndexBuffer;

            public Effect Effect;
            public Dictionary<string, Texture2D> Textures;

            public String DefaultTechName;
            public String CurrentTechnique;
        }

        private List<ModelPart> modelParts = new List<ModelPart>();
        public List<ModelPart> ModelParts
        {
            get { return modelParts; }
        }

        /// <summary>
        /// Defaults to a unit box from (0,0,0) to (1,1,1) so a model with zero parts still has
        /// bounds.
        /// </summary>
        private BoundingBox _boundingBox = new BoundingBox(new Vector3(0,0,0), new Vector3(1,1,1));

        public BoundingBox BoundingBox
        {
            get { return _boundingBox; }
        }
        private bool _isInstanced;
        private bool _isGlowMapped;

        public bool IsGlowMapped
        {
            get { return _isGlowMapped; }
        }

        public bool IsInstanced
        {
            get { return _isInstanced; }
        }

        /// <summary>
        /// Any change to the order or the types read here must match the pipeline writer, or every
        /// later field is read from the wrong offset.
        /// </summary>
        internal CustomModel(ContentReader input)
        {
            // Read the number of parts in this model, and loop over them
            int partCount = input.ReadInt32();

            for (int part = 0; part < partCount; part++)
            {
                // Create a new ModelPart object and store it in our list

                ModelPart modelPart = new ModelPart();

                modelPart.TriangleCount = input.ReadInt32();
                modelPart.VertexCount = input.ReadInt32();
                modelPart.VertexStride = input.ReadInt32();

                // Reads a vertex declaration
                modelPart.VertexDeclaration = input.ReadObject<VertexDeclaration>();

                // Read vertex and index buffer
                modelPart.VertexBuffer = input.ReadObject<VertexBuffer>();
                modelPart.IndexBuffer = input.ReadObject<IndexBuffer>();

                // Read effect technique name and data from pipeline.
                modelPart.DefaultTechName = modelPart.CurrentTechnique = input.ReadString();
                // These flags and the bounding box are per model but are read per part, so the
                // last part read sets their final values.
                _isInstanced = input.ReadBoolean();
                _isGlowMapped = input.ReadBoolean();

                // Read bounding box from the pipeline
                _boundingBox.Min = input.ReadVector3();
                _boundingBox.Max = input.ReadVector3();

                // Read the number of textures on this part, and loop over them
                int textureCount = input.ReadInt32();

                // Using the indexer means a repeated texture name keeps the later texture and does
                // not throw.
                modelPart.Textures = new Dictionary<string, Texture2D>(textureCount);
                for (int i = 0; i < textureCount; i++)
                {
                    // Read the name of this texture, and the texture itself
                    string textureName = input.ReadString();
                    Texture2D texture = input.ReadObject<Texture2D>();

                    // Store it away for later use
                    modelPart.Textures[textureName] = texture;
                }
                
                // Read the shared effect wrapper.
                input.ReadSharedResource<Effect>(delegate(Effect value)
                {
                    modelPart.Effect = value;
                });

                // All done, store the instance of this ModelPart
                modelParts.Add(modelPart);
            }
        }
    }
}
