/*
 * Draws a named CustomModel taken from a static registry and keeps its render-bucket membership in
 * step with its active state. _bucketList maps each bucket to a technique name; while active the
 * renderable is registered in every listed bucket, using the instanced path when the model is
 * instanced. SetModel or Clone must run before activation, since the bucket calls read _model.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Aether.Components;
using Aether.GameStates;

namespace Aether.Renderables
{
	public class StaticModel : Renderable
	{
		/// <summary>
		/// Registry shared by all instances; AddModel throws ArgumentException on a duplicate name
		/// and Create throws KeyNotFoundException on an unregistered one.
		/// </summary>
		public static Dictionary<string, CustomModel> s_modelList = new Dictionary<string, CustomModel>();

		CustomModel _model;
		string _modelName;
		
		public override bool IsActive
		{
			get
			{
				return base.IsActive;
			}
			set
			{
				// Returning on an unchanged value keeps the renderable from being added to a
				// bucket twice.
				if( _isActive == value )
				{
					return;
				}
				_isActive = value;

				// With no buckets only the flag is stored; a later AddToRenderBucket registers it
				// if it is active.
				if( _bucketList.Count == 0 )
				{
					return;
				}

				if( _isActive )
				{
					if( _model.IsInstanced )
					{
						foreach( KeyValuePair<RenderBucket, String> bucketTech in _bucketList )
						{
							bucketTech.Key.AddInstancedRenderable( this );
						}
					}
					else
					{
						foreach( KeyValuePair<RenderBucket, String> bucketTech in _bucketList )
						{
							bucketTech.Key.AddRenderable( this );
						}
					}
				}
				else
				{
					if( _model.IsInstanced )
					{
						foreach( KeyValuePair<RenderBucket, String> bucketTech in _bucketList )
						{
							bucketTech.Key.RemoveInstancedModel( this );
						}
					}
					else
					{
						foreach( KeyValuePair<RenderBucket, String> bucketTech in _bucketList )
						{
							bucketTech.Key.RemoveRenderable( this );
						}
					}
				}
			}
		}

		public CustomModel Model
		{
			get { return _model; }
			set { _model = value; }
		}

		public string ModelName
		{
			get { return _modelName; }
		}

		public StaticModel()
		{
		}

		public void SetModel( string modelName, RenderBucket bucket )
		{
			// Uses Dictionary.Add, so calling SetModel twice with the same bucket throws.
			_bucketList.Add( bucket, null );
			_modelName = modelName;
			// Create must run before the bucket calls below, which read _model.IsInstanced.
			Create();
			if( "yellowBullet" == modelName )
			{
				AddToRenderBucket( Game.GameState.GlowBucket, null );
			}
			// Setting IsActive last registers the model in every listed bucket at once when the
			// owner is active.
			IsActive = Owner.IsActive;
		}

		public static void AddModel( string modelName, CustomModel model )
		{
			s_modelList.Add( modelName, model );
		}

		public static CustomModel GetModel( string modelName )
		{
			CustomModel model;
			s_modelList.TryGetValue( modelName, out model );
			// Returns null when the name is not registered.
			return model;
		}

		public override void RemoveFromRenderBucket( RenderBucket bucket )
		{
			_bucketList.Remove( bucket );
			if( IsActive )
			{
				if( _model.IsInstanced )
				{
					bucket.RemoveInstancedModel( this );
				}
				else
				{
					bucket.RemoveRenderable( this );
				}
			}
		}

		public override void AddToRenderBucket( RenderBucket bucket, string techniqueName )
		{
			// Overwrites previous techniqueName
			_bucketList[ bucket ] = techniqueName;
			if( IsActive )
			{
				if( _model.IsInstanced )
				{
					bucket.AddInstancedRenderable( this );
				}
				else
				{
					bucket.AddRenderable( this );
				}
			}
		}

		public override void Create()
		{
			// Each model part gets its own pooled Material, stored in _materialList under that
			// part.
			_model = s_modelList[ _modelName ];

			Material material;
			foreach( CustomModel.ModelPart modelPart in _model.ModelParts )
			{
				material = Game.GameState.Material.Get();
				material.InitMaterial( this, modelPart );
				_materialList[ modelPart ] = material;
			}
		}

		public override void Draw()
		{
			base.Draw();
			for( int i = 0; i < _model.ModelParts.Count; i++ )
			{
				CustomModel.ModelPart modelPart = _model.ModelParts[i];
				// Prepare runs before the static Material.CurSetEffect is read for this part.
				_materialList[ modelPart ].Prepare();

				Material.CurSetEffect.Begin();

				Effect effect = Material.CurSetEffect;
				for( int k = 0; k < effect.CurrentTechnique.Passes.Count; k++ )
				{
					EffectPass pass = effect.CurrentTechnique.Passes[k];
					pass.Begin();
					// Draws all of the part's triangles once for each pass of the current
					// technique.
					Game.GraphicsDevice.DrawIndexedPrimitives( PrimitiveType.TriangleList, 0, 0, modelPart.VertexCount, 0, modelPart.TriangleCount );
					pass.End();
				}

				Material.CurSetEffect.End();

			}

		}

		public override void Update()
		{
			base.Update();
		}

		public override void Clone( Component comp )
		{
			base.Clone( comp );
			StaticModel staticModel = comp as StaticModel;
			this._model = staticModel._model;
			this._modelName = staticModel._modelName;
			// Assigning IsActive goes through the setter, so this copy joins its listed buckets
			// when comp is active.
			this.IsActive = comp.IsActive;
		}
	}
}
