using System;
using System.Collections ;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D ;

namespace X3D
{
	/// <summary>
	/// The terrain geometry
	/// </summary>
	public class enTerrain : enDisposableObject, enIDeviceObject
	{
		/// <summary>
		/// Size of each vertex (position/normal) in the vertex buffer
		/// </summary>
		private struct HeightNormalVertex
		{
			/// <summary>
			/// Height of the terrain
			/// </summary>
			public float Height ;
			/// <summary>
			/// Normal for the terrain
			/// </summary>
			public Vector3 Normal ;

			/// <summary>
			/// Initialize the height normal vertex
			/// </summary>
			/// <param name="height">Height of the terrain vertex</param>
			/// <param name="normal">Normal for the terrain vertex</param>
			public HeightNormalVertex( float height, Vector3 normal )
			{
				Height = height ;
				Normal = normal ;
			}

			/// <summary>
			/// The format for the two elements (float and Vector3)
			/// </summary>
			public static VertexFormats Format = VertexFormats.Position ;
		}

		/// <summary>
		/// Single terrain tile, contains only x, z tile coordinates
		/// </summary>
		public class Tile
		{
			/// <summary>
			/// Tile's x coordinate
			/// </summary>
			private int x ;
			/// <summary>
			/// Tile's z coordinate
			/// </summary>
			private int z ;

			/// <summary>
			/// Initialize the tile with the coordinates
			/// </summary>
			/// <param name="x">Tile's x coordinate</param>
			/// <param name="z">Tile's z coordinate</param>
			internal Tile( int x, int z )
			{
				this.x = x ;
				this.z = z ;
			}

			/// <summary>
			/// The Tile's x-coordinate
			/// </summary>
			public int X
			{
				get { return x ; }
			}

			/// <summary>
			/// The Tile's z-coordinate
			/// </summary>
			public int Z
			{
				get { return z ; }
			}
		}

		// maximum number of triangles stored in a single vertex buffer
		private static readonly int NUM_TRIANGLES_PER_VB = 4096 ;

		private float						scaleFactor ;			// setting the value of a single height unit (x, z axis)
		private float						minWorldHeight ;		// setting the minimum height for terrain (used for scaling the values to a given range)
		private float						maxWorldHeight ;		// setting the maximum height for terrain (used for scaling the values to a given range)
		private int							heightSize ;			// size of the height map
		private float						worldSize ;				// world size calculated from the height size and the scale factor
		private float						tileWorldSize ;			// size of the tile calculated from the tile height size and the sacle factor
		private int							tileHeightSize ;		// size of each tile
		private int							tileDimensions ;		// number of tiles per column/row

		private Tile[][]					tiles ;					// individual blocks that represent the terrain
		private float[][][][]				heights ;				// array for the entire terrain's heights
		private Vector3[][][][]				normals ;				// normal array for the entire terrain
		
		private int							numVerticesPerTile ;	// number of vertices per tile, typically tileHeightSize * tileHeightSize
		private int							numTrisPerTile ;		// number of triangles per tile = (tileHeightSize-1) * (tileHeightSize-1) * 2
		private int							numIndicesPerTile ;		// number of indices per tile to be drawn
		
		private ArrayList					visibleTiles = new ArrayList() ;// tiles that have been added as visible, the terrain is drawn only these tiles (otherwise entire terrain is drawn)
		private int							numTrisDrawn = 0 ;		// number of triangles drawn during the last Draw call
		private string						textureFilename ;		// terrain's texture filename

		private enEffect					effect = null ;
		private enTexture					texture = null ;
		private IndexBuffer					commonIB = null ;		// index buffer the same for all tiles
		private VertexBuffer				tileVB = null ;			// vertex buffer a array of all tiles
		/// <summary>
		/// Replaced in the constructor by NUM_TRIANGLES_PER_VB / numTrisPerTile; with
		/// tileHeightSize 17 that is 4096 / 512 = 8 tiles.
		/// </summary>
		private int							maxTilesInVB = 32 ;		// calculated as NUM_TRIANGLES_PER_VB/numTrisPerTile

		public enTerrain( float scaleFactor, float minWorldHeight, float maxWorldHeight, int tileHeightSize, int tileDimensions, float[][][][] heights, Vector3[][][][] normals, enTextureID texID )
		{
			this.scaleFactor = scaleFactor ;
			this.minWorldHeight = minWorldHeight ;
			this.maxWorldHeight = maxWorldHeight ;
			this.tileHeightSize = tileHeightSize ;
			this.tileDimensions = tileDimensions ;
			// Neighbouring tiles share their edge row, so each tile covers tileHeightSize - 1
			// cells. With 4 tiles of 17 samples, heightSize = 4 * 16 + 1 = 65.
			tileWorldSize = (tileHeightSize - 1) * scaleFactor ;
			heightSize = tileDimensions * (tileHeightSize - 1) + 1 ;
			worldSize = tileDimensions * tileWorldSize ;
			this.heights = heights ;
			this.normals = normals ;

			// register this object to the device so we are informed 
			enGameForm.Instance.RegisterDeviceObject( this ) ;

			numVerticesPerTile = tileHeightSize * tileHeightSize ;
			numTrisPerTile = (tileHeightSize - 1) * (tileHeightSize - 1) * 2 ;
			numIndicesPerTile = numTrisPerTile * 3 ;
			// Integer division truncates; a tile larger than 4096 triangles still gets a batch of
			// its own.
			maxTilesInVB = Math.Max( 1, NUM_TRIANGLES_PER_VB / numTrisPerTile ) ;

			// create the terrain tile
			tiles = new Tile[tileDimensions][] ;
			for ( int z = 0 ; z < tileDimensions ; z ++ )
			{
				tiles[z] = new Tile[tileDimensions] ;
				for ( int x = 0 ; x < tileDimensions ; x ++ )
				{
					tiles[z][x] = new Tile( x, z ) ;
				}
			}

			// load the texture
			texture = enGameForm.ResourceManager.CreateTexture( texID ) ;
			// load the effect
			effect = enGameForm.ResourceManager.CreateEffect( new enEffectID( "System", "Terrain.fx" ) ) ;
			effect.Loaded += new EventHandler( this.OnEffectLoaded ) ;
			// If the effect is already cached, Loaded may have fired before subscription, so the
			// technique is set directly here.
			if ( effect.IsLoaded )
			{
				OnEffectLoaded( null, null ) ;
			}
		}

		/// <summary>
		/// Scale factor for the terrain
		/// </summary>
		public float ScaleFactor
		{
			get
			{
				return scaleFactor ;
			}
		}

		/// <summary>
		/// Number of tiles per row/column
		/// </summary>
		public int TileDimensions
		{
			get
			{
				return tileDimensions ;
			}
		}

		/// <summary>
		/// Size of the height map of each tile
		/// </summary>
		public int TileHeightSize
		{
			get
			{
				return tileHeightSize ;
			}
		}

		/// <summary>
		/// Size of each tile in world
		/// </summary>
		public float TileWorldSize
		{
			get
			{
				return tileWorldSize ;
			}
		}

		/// <summary>
		/// Size of the height map for the entire terrain
		/// </summary>
		public int HeightSize
		{
			get
			{
				return heightSize ;
			}
		}

		/// <summary>
		/// Size of the terrain in world units
		/// </summary>
		public float WorldSize
		{
			get
			{
				return worldSize ;
			}
		}

		/// <summary>
		/// Converts world x, z (centred on the origin, z pointing the other way from the height
		/// rows) to height-map coordinates and interpolates bilinearly. The point must lie inside
		/// the terrain, since there is no range check.
		/// </summary>
		public float GetHeight( float x, float z )
		{
			x = (x + WorldSize * 0.5f) / ScaleFactor ;
			z = (-z + WorldSize * 0.5f) / ScaleFactor ;

			// clamp the values, so bottom right rule works ok
			if ( x == (heightSize - 1) )
				x -= 0.01f ;
			// At exactly the far edge, ix + 1 would index past the last sample, so the coordinate
			// is pulled just inside.
			if ( z == (heightSize - 1) )
				z -= 0.01f ;

			int ix = (int)x ;
			int iz = (int)z ;
			
			// grab the fraction part of x and z for bilinear interpolation
			float fracx = x - ix ;
			float fracz = z - iz ;

			// determine the tile
			int tilex = ix / (TileHeightSize - 1) ;
			int tilez = iz / (TileHeightSize - 1) ;

			// make sure the pixels are within this tile
			ix %= (TileHeightSize - 1) ;
			iz %= (TileHeightSize - 1) ;

			// Reading ix + 1 relies on each tile storing tileHeightSize samples, including the
			// shared edge.
			float h00 = heights[tilez][tilex][iz][ix] ;
			float h01 = heights[tilez][tilex][iz][ix + 1] ;
			float h10 = heights[tilez][tilex][iz + 1][ix] ;
			float h11 = heights[tilez][tilex][iz + 1][ix + 1] ;

			h00 = h00 * (1 - fracx) + h01 * fracx ;
			h10 = h10 * (1 - fracx) + h11 * fracx ;

			return h00 * (1 - fracz) + h10 * fracz ;
		}

		/// <summary>
		/// Clears up all the visible tiles, call this before determining visibility
		/// </summary>
		public void ClearVisibleTiles()
		{
			visibleTiles.Clear() ;
		}

		/// <summary>
		/// Adds the terrain tile to the visible tiles list so it can be drawn
		/// </summary>
		/// <param name="tile">Terrain tile to add</param>
		public void AddVisibleTile( Tile tile )
		{
			visibleTiles.Add( tile ) ;
		}

		/// <summary>
		/// Renders the terrain (not initial state must be set -- use enBeginSceneState)
		/// </summary>
		public void Render()
		{
			// Refills the dynamic vertex buffer with as many visible tiles as fit and draws each
			// batch with the shared index buffer. RestoreDeviceObject must have created tileVB
			// beforehand.
			enGameForm.EffectPool.ViewProjection = enGameForm.Device.CurrentContext.Camera.CombinedMatrix ;
			enGameForm.EffectPool.Texture1 = texture.D3DTexture ;

			Microsoft.DirectX.Direct3D.Device device = enGameForm.Device.D3DDevice ;

			device.VertexFormat = tileVB.Description.VertexFormat ;

			// Centred on the origin, as GetHeight and GetVertex take it.
			float halfBaseSize = worldSize * 0.5f ;
			// Texture coordinates advance by one cell of the whole map, so each tile maps to its
			// own 1/tileDimensions slice.
			float vincr = (float)1.0 / ((tileHeightSize - 1) * tileDimensions) ;
			float htexincr = (float)1.0 / tileDimensions ;

			int currentTile = 0 ;

			while ( currentTile < visibleTiles.Count )
			{
				// Discard gives a fresh buffer, so the GPU can still read the previous batch while
				// this one is written.
				CustomVertex.PositionNormalTextured[] heightData = (CustomVertex.PositionNormalTextured[])(tileVB.Lock( 0, LockFlags.Discard )) ;

				int tilesInBatch = 0 ;
				int vertexIndex = 0 ;
				while (tilesInBatch < maxTilesInVB && currentTile < visibleTiles.Count)
				{
					// calculate the displacement of this tile
					Tile tile = (Tile)visibleTiles[ currentTile ] ;

					// get the heights and normals
					float[][] displacementHeights = heights[tile.Z][tile.X] ;
					Vector3[][] displacementNormals = normals[tile.Z][tile.X] ;

					float tileNegativeZCoord = (tile.Z * -tileWorldSize + halfBaseSize) ;
					float vPos = tile.Z * htexincr ;

					for ( int z = 0 ; z < tileHeightSize ; z ++ )
					{
						float tileNegativeXCoord = tile.X * tileWorldSize - halfBaseSize ;
						float hPos = tile.X * htexincr ;
						
						for ( int x = 0 ; x < tileHeightSize ; x ++ )
						{
							heightData[vertexIndex].Position = new Vector3( tileNegativeXCoord, displacementHeights[z][x], tileNegativeZCoord ) ; 
							heightData[vertexIndex].Tu = hPos ;
							heightData[vertexIndex].Tv = vPos ;
							heightData[vertexIndex ++].Normal = displacementNormals[z][x] ;

							tileNegativeXCoord += scaleFactor ;
							hPos += vincr ;
						}
						tileNegativeZCoord -= scaleFactor ;
						vPos += vincr ;
					}
					tilesInBatch ++ ;
					currentTile ++ ;
				}
				tileVB.Unlock() ;
				effect.D3DEffect.Begin( 0 ) ;

				effect.D3DEffect.BeginPass( 0 ) ;
						
				device.Indices = commonIB ;
				device.SetStreamSource( 0, tileVB, 0 ) ;
				// Vertex count and triangle count cover only the tilesInBatch tiles written in this
				// batch.
				device.DrawIndexedPrimitives( PrimitiveType.TriangleList, 0, 0, numVerticesPerTile * tilesInBatch, 0, numTrisPerTile * tilesInBatch ) ;
					
				effect.D3DEffect.EndPass() ;
				effect.D3DEffect.End() ;
			}
			// Counts triangles submitted, not triangles on screen after culling.
			numTrisDrawn = visibleTiles.Count * numTrisPerTile ;
		}

		public Tile GetTile( int tilex, int tilez )
		{
			return tiles[tilez][tilex] ;
		}

		/// <summary>
		/// Builds an approximate bounding sphere over an inclusive range of height-map samples.
		/// </summary>
		internal enSphere CalculateBoundingSphere( int startX, int endX, int startZ, int endZ )
		{
			Vector3 min = new Vector3( float.MaxValue, float.MaxValue, float.MaxValue ) ;
			Vector3 max = new Vector3( float.MinValue, float.MinValue, float.MinValue ) ;

			for ( int z = startZ, rowCount = 0 ; z <= endZ ; z ++, rowCount ++ )
			{
				for ( int x = startX, colCount = 0 ; x <= endX ; x ++, colCount ++ )
				{
					Vector3 vtx = GetVertex( x, z ) ;
					if ( vtx.X < min.X )
						min.X = vtx.X ;
					if ( vtx.X > max.X )
						max.X = vtx.X ;
					if ( vtx.Y < min.Y )
						min.Y = vtx.Y ;
					if ( vtx.Y > max.Y )
						max.Y = vtx.Y ;
					if ( vtx.Z < min.Z )
						min.Z = vtx.Z ;
					if ( vtx.Z > max.Z )
						max.Z = vtx.Z ;
				}
			}

			// center of the sphere is the center of the min, max points
			Vector3 center = Vector3.Scale( Vector3.Add( min, max ), 0.5f ) ;

			// the radius of the sphere will be distance from min/max (for all 3 axis) ;
			min.Subtract( max ) ;
			// Half the box diagonal; the box 0..2, 0..2, 0..1 gives radius 1.5.
			return new enSphere( center, (min.Length() * 0.5f) ) ;
		}

		/// <summary>
		/// The number of triangles being drawn
		/// </summary>
		internal int NumTrianglesDrawn
		{
			get
			{
				return numTrisDrawn ;
			}
		}

		/// <summary>
		/// The number of tiles that were visible so far
		/// </summary>
		internal int NumVisibleTiles
		{
			get
			{
				return visibleTiles.Count ;
			}
		}

		#region IDeviceObject Members

		public void InitializeDeviceObject(enDevice device)
		{
			enGameForm.EffectPool.Texture1 = texture.D3DTexture ;

			// Managed pool survives device reset, so the index buffer is only built once per
			// device.
			commonIB = new IndexBuffer( typeof( int ), numIndicesPerTile * maxTilesInVB, device.D3DDevice, 0, Pool.Managed ) ;

			int[] pIndices = (int[])(commonIB.Lock( 0, 0 )) ;
			
			try
			{
				int currentIndice = 0 ;

				// Each tile's index block is offset by its own vertex range, so one buffer serves
				// up to maxTilesInVB tiles drawn together.
				for ( int multipleIndex = 0 ; multipleIndex < maxTilesInVB ; multipleIndex ++ )
				{
					int ibTopStart = multipleIndex * numVerticesPerTile ;

					for ( int y = 0 ; y < tileHeightSize - 1 ; y ++ )
					{
						for ( int x = 0 ; x < tileHeightSize - 1 ; x ++ )
						{
							// start with triangle points on the top left, upper right, lower left
							pIndices[currentIndice ++] = ibTopStart + y * tileHeightSize + x ;
							pIndices[currentIndice ++] = ibTopStart + y * tileHeightSize + x + 1 ;
							pIndices[currentIndice ++] = ibTopStart + (y+1) * tileHeightSize + x ;

							// finish with triangle points on the upper right, lower right, lower left
							pIndices[currentIndice ++] = ibTopStart + y * tileHeightSize + x + 1 ;
							pIndices[currentIndice ++] = ibTopStart + (y+1) * tileHeightSize + x + 1 ;
							pIndices[currentIndice ++] = ibTopStart + (y+1) * tileHeightSize + x ;
						}
					}
				}
			}
			finally
			{
				commonIB.Unlock() ;
			}
		}

		public void RestoreDeviceObject(enDevice device)
		{
			// Dynamic default-pool buffer is lost on reset, hence created in Restore and freed in
			// Invalidate.
			tileVB = new VertexBuffer( typeof( CustomVertex.PositionNormalTextured ), numVerticesPerTile * maxTilesInVB, device.D3DDevice, Usage.Dynamic | Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Default ) ;
		}

		public void InvalidateDeviceObject(enDevice device)
		{
			// The buffer is set to null afterwards so a second release does nothing.
			enHelpers.SafeDispose( tileVB ) ;
			tileVB = null ;
		}

		public void DeleteDeviceObject(enDevice device)
		{
			enHelpers.SafeDispose( commonIB ) ;
			commonIB = null ;
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// invalidate/delete the device objects
				InvalidateDeviceObject( enGameForm.Device ) ;
				DeleteDeviceObject( enGameForm.Device ) ;

				// release the texture
				texture.Release() ;
				// release the effect
				effect.Release() ;
				// unregister the device object
				enGameForm.Instance.UnregisterDeviceObject( this ) ;
			}
			base.Dispose( disposing) ;
		}

		/// <summary>
		/// Grabs the vertex position from the height and tile offsets
		/// </summary>
		/// <param name="heightx">X position in the height map</param>
		/// <param name="heightz">Z position in the height map</param>
		/// <returns>The vertex position</returns>
		private Vector3 GetVertex( int heightx, int heightz )
		{
			Vector3 vertex = new Vector3() ;
			vertex.X = heightx * scaleFactor - worldSize * 0.5f ;
			vertex.Z = -(heightz * scaleFactor) + worldSize * 0.5f ;

			// determine which tile and which height in the tile heights
			int tilex = heightx / (tileHeightSize - 1) ;
			int hx = heightx % (tileHeightSize - 1) ;

			int tilez = heightz / (tileHeightSize - 1) ;
			int hz = heightz % (tileHeightSize - 1) ;

			// The last sample of the map lies on the far edge of the final tile, which is stored
			// as its index tileHeightSize - 1.
			if ( tilex >= tileDimensions )
			{
				tilex = tileDimensions - 1 ;
				hx = tileHeightSize - 1 ; 
			}

			if ( tilez >= tileDimensions )
			{
				tilez = tileDimensions - 1 ;
				hz = tileHeightSize - 1 ; 
			}
			vertex.Y = heights[tilez][tilex][hz][hx] ;

			return vertex ;
		}

		/// <summary>
		/// Called when the effect is loaded (either from file or from cache)
		/// </summary>
		/// <param name="sender">N/A</param>
		/// <param name="e">N/A</param>
		private void OnEffectLoaded( object sender, EventArgs e )
		{
			// set the directional light technique
            effect.D3DEffect.Technique = "DirectionalLight" ;
		}
	}
}
