/*
 * Owns a Direct3D effect pool and the shared terrain and model effects, and passes shader
 * constants to them through properties. LoadEffects creates each enabled effect through the
 * resource manager and subscribes to its Loaded and Unloaded events. The Loaded handlers look up
 * the parameter handles by name, and the Unloaded handlers set them back to null. Each property
 * setter stores the value and uploads it to one effect, so the effect used by that property must
 * have been created before the setter runs. Dispose releases both effects before the pool.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D {

	public class enEffectPool : enDisposableObject
	{
		#region Fields

		/// <summary>
		/// The pool is created with the object, and effects compiled against it can share
		/// parameters.
		/// </summary>
		Microsoft.DirectX.Direct3D.EffectPool effectPool = new Microsoft.DirectX.Direct3D.EffectPool();

		/// <summary>
		/// Both effects load by default; the two-argument constructor can turn either one off.
		/// </summary>
		bool loadTerrainFX = true;
		bool loadModelFX   = true;

		enEffect terrainEffect = null;
		enEffect modelEffect = null;
		
		Microsoft.DirectX.Direct3D.EffectHandle wvpTransformHandle           = null;
		Microsoft.DirectX.Direct3D.EffectHandle vpTransformHandle            = null;
		Microsoft.DirectX.Direct3D.EffectHandle ambientColorHandle           = null;
		Microsoft.DirectX.Direct3D.EffectHandle lightDirHandle               = null;
		Microsoft.DirectX.Direct3D.EffectHandle lightColorHandle             = null;
		Microsoft.DirectX.Direct3D.EffectHandle texture1Handle               = null;
		Microsoft.DirectX.Direct3D.EffectHandle blendWeightsHandle           = null;
		Microsoft.DirectX.Direct3D.EffectHandle lightDirInModelSpaceHandle   = null;
		Microsoft.DirectX.Direct3D.EffectHandle lightAndMaterialColorHandle  = null;
        Microsoft.DirectX.Direct3D.EffectHandle ambientAndMaterialColorHandle = null;

		/// <summary>
		/// Cached copies of the uploaded values, so the getters return the last value set without
		/// reading the effect.
		/// </summary>
		Microsoft.DirectX.Matrix wvpMatrix;
		Microsoft.DirectX.Matrix vpMatrix;
		Vector4 ambientColor;
		Vector4 lightDir;
		Vector4 lightColor;
		
		Microsoft.DirectX.Direct3D.Texture texture1 = null;

		Vector4 blendWeights;
		Vector4 lightDirInModelSpace;
		Vector4 lightAndMaterialColor;
        Vector4 ambientAndMaterialColor;

		#endregion
		
		#region Constructors

		public enEffectPool()
		{
		}
		
		public enEffectPool( bool loadTerrainFX, bool loadModelFX )
		{
			this.loadTerrainFX = loadTerrainFX;
			this.loadModelFX = loadModelFX;
		}

		#endregion
		
		#region Properties

		public Microsoft.DirectX.Direct3D.EffectPool D3DEffectPool
		{
			get { return effectPool; }
		}
		
		public Microsoft.DirectX.Matrix WorldViewProjection
		{
			get { return wvpMatrix; }
			set 
			{ 
				wvpMatrix = value; 
				// World-view-projection goes only to the model effect, and terrain uses the
				// ViewProjection constant instead.
				modelEffect.D3DEffect.SetValue( wvpTransformHandle, value );  
			}
		}

		public Microsoft.DirectX.Matrix ViewProjection
		{
			get { return vpMatrix; }
			set 
			{ 
				vpMatrix = value; 
				// Terrain vertices are given the view-projection matrix alone, without a
				// per-object world matrix.
				terrainEffect.D3DEffect.SetValue( vpTransformHandle, value );  
			}
		}

		public Vector4 LightDirection
		{
			get { return lightDir; }
			set 
			{ 
				lightDir = value; 
				// The shader receives the negated vector, so setting (0,-1,0,0) uploads (0,1,0,0),
				// while the getter still returns the value as it was set.
				terrainEffect.D3DEffect.SetValue( lightDirHandle, Vector4.Scale( value, -1f ) );  
			}
		}
		
		public Vector4 LightColor
		{
			get { return lightColor; }
			set 
			{ 
				lightColor = value; 
				terrainEffect.D3DEffect.SetValue( lightColorHandle, value );  
			}
		}

		public Vector4 AmbientColor  
		{
			get { return ambientColor; }
			set 
			{ 
				ambientColor = value; 
				terrainEffect.D3DEffect.SetValue( ambientColorHandle, value );  
			}
		}

		public Microsoft.DirectX.Direct3D.Texture Texture1
		{
			get { return texture1; }
			set 
			{ 
				texture1 = value; 
				// The texture is bound only to the terrain effect.
				terrainEffect.D3DEffect.SetValue( texture1Handle, value );  
			}
		}

		public Vector4 BlendWeights
		{
			get { return blendWeights; }
			set 
			{ 
				blendWeights = value; 
				// From this setter onward the constants go to the model effect.
				modelEffect.D3DEffect.SetValue( blendWeightsHandle, value );  
			}
		}

		public Vector4 LightDirInModelSpace
		{
			get { return lightDirInModelSpace; }
			set 
			{ 
				lightDirInModelSpace = value; 
				modelEffect.D3DEffect.SetValue( lightDirInModelSpaceHandle, value );  
			}
		}
		
		public Vector4 LightAndMaterialColor 
		{
			get { return lightAndMaterialColor; }
			set 
			{ 
				lightAndMaterialColor = value; 
				modelEffect.D3DEffect.SetValue( lightAndMaterialColorHandle, value );  
			}
		}

		public Vector4 AmbientAndMaterialColor
		{
			get { return ambientAndMaterialColor; }
			set 
			{ 
				ambientAndMaterialColor = value; 
				modelEffect.D3DEffect.SetValue( ambientAndMaterialColorHandle, value );  
			}
		}


		#endregion

		#region Protected Methods

        protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				// Either effect can be null if its load flag was false or LoadEffects never ran.
				if ( terrainEffect != null )
				{
					terrainEffect.Release();
				}

				if ( modelEffect != null )
				{
					modelEffect.Release();
				}

				effectPool.Dispose();
			}

			base.Dispose (disposing);
		}

		/// <summary>
		/// Each effect is subscribed before IsLoaded is checked, and the handler is called directly
		/// when the effect is already loaded, so the handles are fetched in both cases.
		/// </summary>
		protected virtual void LoadEffects()
		{
			if ( loadTerrainFX )
			{
				// Load the terrain shader
				terrainEffect = enGameForm.ResourceManager.CreateEffect( new enEffectID( "System", "Terrain.fx" ) );
				terrainEffect.Loaded += new System.EventHandler( OnTerrainEffectLoaded );
				terrainEffect.Unloaded += new System.EventHandler( OnTerrainEffectUnloaded );
			
				if ( terrainEffect.IsLoaded )
				{
					OnTerrainEffectLoaded( null, null );
				}
			}

			if ( loadModelFX )
			{
				// Load the model shader
				modelEffect = enGameForm.ResourceManager.CreateEffect( new enEffectID( "System", "Model.fx" ) );
				modelEffect.Loaded += new System.EventHandler( OnModelEffectLoaded );
				modelEffect.Unloaded += new System.EventHandler( OnModelEffectUnloaded );

				if ( modelEffect.IsLoaded )
				{
					OnModelEffectLoaded( null, null );
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A null parent handle selects a top-level parameter, and these names must match the
		/// parameters declared in the terrain shader.
		/// </summary>
		private void OnTerrainEffectLoaded( object sender, System.EventArgs e )
		{
			// Directly grab the parameter handles
			vpTransformHandle	= terrainEffect.D3DEffect.GetParameter( null, "ViewProjection" );
			lightDirHandle		= terrainEffect.D3DEffect.GetParameter( null, "LightDirection" );
			lightColorHandle	= terrainEffect.D3DEffect.GetParameter( null, "LightColor" );
			ambientColorHandle	= terrainEffect.D3DEffect.GetParameter( null, "AmbientColor" );
			texture1Handle		= terrainEffect.D3DEffect.GetParameter( null, "Texture1" );
		}

		/// <summary>
		/// Clearing the handles keeps stale handles from a released effect from being passed to
		/// SetValue.
		/// </summary>
		private void OnTerrainEffectUnloaded( object sender, System.EventArgs e )
		{
			vpTransformHandle	= null;	
			lightDirHandle		= null;	
			lightColorHandle	= null;	
			ambientColorHandle	= null;	
			texture1Handle		= null;	
		}

		/// <summary>
		/// Model shader handles are looked up by their declared names in the same way as the
		/// terrain handles.
		/// </summary>
		private void OnModelEffectLoaded( object sender, System.EventArgs e )
		{
			wvpTransformHandle                  = modelEffect.D3DEffect.GetParameter( null, "WorldViewProjection" );
			blendWeightsHandle					= modelEffect.D3DEffect.GetParameter( null, "BlendWeights" );
			lightDirInModelSpaceHandle			= modelEffect.D3DEffect.GetParameter( null, "LightDirectionInModelSpace" );
			lightAndMaterialColorHandle			= modelEffect.D3DEffect.GetParameter( null, "LightAndMaterialColor" );
			ambientAndMaterialColorHandle		= modelEffect.D3DEffect.GetParameter( null, "AmbientAndMaterialColor" );
		}

		private void OnModelEffectUnloaded( object sender, System.EventArgs e )
		{
			wvpTransformHandle                  = null;
			blendWeightsHandle					= null;
			lightDirInModelSpaceHandle			= null;
			lightAndMaterialColorHandle			= null;
			ambientAndMaterialColorHandle		= null;
		}
		#endregion


		#region Internal Methods

		/// <summary>
		/// Lets code in the same assembly start loading while LoadEffects stays protected and
		/// overridable.
		/// </summary>
		internal void DoLoadEffects()
		{
			LoadEffects();
		}

		#endregion

	}
}
