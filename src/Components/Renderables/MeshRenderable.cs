/*
 * Draws an indexed triangle-list mesh through an effect, either solid or wireframe and optionally
 * textured. SetData supplies the declaration, buffers and effect, works out the vertex and
 * triangle counts, and marks the mesh drawable; until then Draw returns at once. Draw turns on
 * alpha blending, sets the fill mode, fills the effect's world, view, projection and
 * camera-position parameters from the owner and camera, and draws once per technique pass. It then
 * restores solid fill and turns blending off.
 */
using Microsoft.Xna.Framework.Graphics;


namespace Aether.Components.Renderables
{
	public class MeshRenderable : Aether.Renderables.Renderable
	{

		protected bool _wireframe;
		protected VertexDeclaration _vertexDeclaration;
		protected VertexBuffer _vertexBuffer;
		protected int _stride;
		protected IndexBuffer _indexBuffer;
		protected Effect _effect;
		protected int _numVerticies;
		protected int _primitiveCount;
		protected bool _haveRequiredDataToDraw;
		protected Texture2D _texture;





		/// <summary>
		/// Sets the buffer and vertex count directly, without changing the stride or primitive
		/// count.
		/// </summary>
		public void SetVertexBuffer(VertexBuffer vb, int numVerts)
		{
			_vertexBuffer = vb;
			_numVerticies = numVerts;
		}


		public VertexBuffer VertexBuffer
		{
			get { return _vertexBuffer; }
		}

		public VertexDeclaration VertexDeclaration
		{
			get { return _vertexDeclaration; }
			set
			{
				_vertexDeclaration = value;
				// Keeps the stride in step with the declaration, because Draw passes it when
				// binding stream zero.
				_stride = _vertexDeclaration.GetVertexStrideSize(0);
			}
		}



		public IndexBuffer IndexBuffer
		{
			get { return _indexBuffer; }
			set { _indexBuffer = value; }
		}

		public bool WireFrame
		{
			get { return _wireframe; }
			set { _wireframe = value; }
		}

		public Effect Effect
		{
			get { return _effect; }
			set { _effect = value; }
		}

		public bool HaveDataToDraw
		{
			get { return _haveRequiredDataToDraw; }
			set { _haveRequiredDataToDraw = value; }
		}



		public MeshRenderable()
		{
		}

		public override void Create() { }



		public void SetData(bool wireframe, VertexDeclaration vertexDeclaration,
			VertexBuffer vertexBuffer, IndexBuffer indexBuffer, Effect effect)
		{

			IsActive = Owner.IsActive;
			_wireframe = wireframe;
			_vertexDeclaration = vertexDeclaration;
			_vertexBuffer = vertexBuffer;
			_stride = vertexDeclaration.GetVertexStrideSize(0);
			_indexBuffer = indexBuffer;
			_effect = effect;
			// Vertex count is buffer size divided by stride, so 960 bytes at a 32-byte stride
			// gives 30 vertices.
			_numVerticies = vertexBuffer.SizeInBytes / _stride;
			// Treats each index as two bytes and each triangle as three indices, so a 600-byte
			// index buffer holds 300 indices, giving 100 triangles.
			_primitiveCount = indexBuffer.SizeInBytes / 2 / 3;
			_haveRequiredDataToDraw = true;
		}

		public void SetTexture(Texture2D texture)
		{
			_texture = texture;
		}


		public override void Draw()
		{
			if (!_haveRequiredDataToDraw)
				return;

			base.Draw();

			Game.Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
			Game.Graphics.GraphicsDevice.RenderState.FillMode = _wireframe ? FillMode.WireFrame : FillMode.Solid;
			Game.Graphics.GraphicsDevice.VertexDeclaration = _vertexDeclaration;


			// g_texture is left unset when no texture has been given.
			if (_texture != null)
				_effect.Parameters["g_texture"].SetValue(_texture);

			_effect.Parameters["g_matWorld"].SetValue(Owner.SceneObject.World.Matrix);
			_effect.Parameters["g_matView"].SetValue(Game.GameState.Camera.View);
			_effect.Parameters["g_matProj"].SetValue(Game.GameState.Camera.Projection);
			_effect.Parameters["g_cameraPos"].SetValue(Game.GameState.Camera.Position);


			_effect.Begin();

			foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
			{
				pass.Begin();
				Game.Graphics.GraphicsDevice.Vertices[0].SetSource(_vertexBuffer, 0, _stride);
				Game.Graphics.GraphicsDevice.Indices = _indexBuffer;
				Game.Graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _numVerticies, 0, _primitiveCount);
				pass.End();
			}
			_effect.End();

			Game.Graphics.GraphicsDevice.RenderState.FillMode = FillMode.Solid;
			Game.Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
		}

	}
}
