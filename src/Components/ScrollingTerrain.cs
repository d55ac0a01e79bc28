/*
 * Lays out a grid of model tiles under the owner's scene node and scrolls it endlessly.
 * InitTerrain must run first: it takes one pooled entity per tile and queues the rows front to
 * back. Each Update shifts every tile by ScrollSpeed. Once the front row passes the camera
 * frustum's bottom plane, Update moves that row behind the last one, so the same entities are
 * reused.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Aether.GameEntities;
using Aether.Renderables;

namespace Aether.Components
{
    public class ScrollingTerrain : Component
    {
        /// <summary>
        /// Rows of tile entities in scroll order; the head row is the one tested against the
        /// frustum and the next to wrap around.
        /// </summary>
        private Queue<List<Entity>> _tileQueue;
       
        public float TileScale;
        public float TileLength;
        public Vector3 ScrollSpeed;

        public Camera _camera;

        public ScrollingTerrain()
            : base(CmpType.SCROLLING_TERRAIN)
        {
        }

        public void InitTerrain(Camera cam, string modelName, int numTileRows, int numTileCols, 
            float terrainScale, float terrainLength, Vector3 scrollSpeed, float angle)
        {
            _camera = cam;

            _tileQueue = new Queue<List<Entity>>(numTileRows);
            
            TileScale = terrainScale;
            TileLength = terrainLength;
            
            ScrollSpeed = scrollSpeed;

            Owner.SceneObject.Local.SetAsIdentity();
            Owner.SceneObject.World.SetAsIdentity();

           
            float z = 0;
            // Rows are spaced one scaled tile length apart, starting half the grid height below
            // the origin: with 3 rows, length 10 and scale 2, rows sit at Y = -30, -10 and 10.
            float y = -numTileRows * TileLength * TileScale * 0.5f;
            float xStart = TileLength * TileScale * 0.5f; // start

            
            for (int i = 0; i < numTileRows; i++)
            {
                // Columns are centred on X = 0: with 4 columns of width 20, xStart is 10 and the
                // tiles land at -30, -10, 10 and 30.
                float x = xStart - numTileCols * TileLength * TileScale * 0.5f;

                List<Entity> tileRow = new List<Entity>(numTileCols);

                for (int j = 0; j < numTileCols; j++)
                {
                    Entity tile = Owner.Game.GameState.EntityManager.New();
                    StaticModel renderable = tile.AddComponent<StaticModel>(CmpType.RENDERABLE);
                    
                    renderable.SetModel(modelName, Game.GameState.BackgroundBucket);             
                   
                    Vector3 translationVec = new Vector3(x, y, z);

                    tile.SceneObject.Local.SetAsDefaultLocalToWorld();
                    
                    tile.Position = translationVec;
                    tile.Scale *= TileScale;

                    this.Owner.SceneObject.AttachChild(tile.SceneObject);
                    tileRow.Add(tile);

                    x += TileScale * TileLength;
                }

                // after creating row update y to move to next row
                y += TileScale * TileLength;

                _tileQueue.Enqueue(tileRow);
            }

            this.Owner.SceneObject.Update();
        }

        public override void Update()
        {
            base.Update();
            bool needsToRecompute = false;

            Plane p = _camera.Frustum.Bottom;
            
            // Half a scaled tile length is the margin by which the front row's first tile must
            // pass the bottom plane before its row wraps.
            float dist = (TileLength * 0.5f) * TileScale;

            //only need to calculate this once, the rest are just a translation away
            Vector3 translate = _tileQueue.Peek()[0].SceneObject.World.Translation;
            // The distance is taken from the World transform rather than Position, so it reflects
            // the tile as of the last scene graph update. Update needs at least one row with at
            // least one tile for Peek()[0].
            float dotPlaneNormal = p.DotNormal(translate) + p.D;
            if ( dotPlaneNormal > dist)
            {
                needsToRecompute = true;
            }


            // first translate all elements;
            foreach (List<Entity> tileRow in _tileQueue)
            {
                foreach (Entity tile in tileRow)
                {
                    tile.Position += ScrollSpeed;
                }
            }

            if (needsToRecompute)
            {
                // move tiles from first to last row
                List<Entity> frontRow = _tileQueue.Dequeue();

                foreach (Entity tile in frontRow)
                {
                    // After Dequeue the queue holds one row fewer, so Count + 1 equals the row
                    // count. With 3 rows spaced 20 apart, the front row jumps 60 units and lands
                    // one spacing past the former last row.
                    tile.Position = new Vector3(tile.Position.X, 
                        tile.Position.Y + (_tileQueue.Count + 1f ) * TileLength * TileScale,
                        tile.Position.Z);
                }

                _tileQueue.Enqueue(frontRow);
            }

        }

        public override void Recycle()
        {
            base.Recycle();

            // Only the tile entities are recycled; the queue itself is left as is.
            foreach (List<Entity> tileRow in _tileQueue)
            {
                foreach (Entity tile in tileRow)
                {
                    tile.Recycle();
                }
            }
        }
    }
}
