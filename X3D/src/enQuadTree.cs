/*
 * Builds a complete quadtree over the terrain, where level 0 is the root and level L holds 2^L by
 * 2^L nodes in one flat array per level. Initialize must run first, because it works out the level
 * count from the terrain size and then creates every node, giving terrain tiles only to the level
 * whose side matches the tile grid. GetNode can look up a node by its indices or find the smallest
 * node that encloses a sphere.
 */
namespace X3D {
	public class enQuadTree
	{
		#region Fields

		enTerrain terrain;
		float leafNodeSize;
		int numLevels = 0;
		enQuadNode[][] nodes = null;
		
		#endregion

		#region Constructors

		public enQuadTree( enTerrain terrain, float leafNodeSize )
		{
			this.terrain      = terrain;
			this.leafNodeSize = leafNodeSize;
		}

		#endregion

		#region Properties

		public enTerrain Terrain
		{
			get { return terrain; }
		}
		
		public int NumLevels
		{
			get { return numLevels; }
		}

		public float LeafNodeSize
		{
			get { return leafNodeSize; }
		}

		#endregion

		#region Methods

		public enQuadNode GetNode( int level, int x, int z )
		{
			// Indexing is row-major, with (z << level) + x; at level 2, x=1 and z=3 give index 13
			// of 16.
			return nodes[level][( z << level ) + x];
		}

		public enQuadNode GetNode( enSphere boundingSphere )
		{
			// The world X and Z extents are moved by half the world size and divided into
			// leaf-cell indices, and Z is negated so that its grid runs the other way.
			int x0 = (int)( ( boundingSphere.Center.X - boundingSphere.Radius + ( Terrain.WorldSize * 0.5f ) ) / LeafNodeSize );
			int x1 = (int)( ( boundingSphere.Center.X + boundingSphere.Radius + ( Terrain.WorldSize * 0.5f ) ) / LeafNodeSize );
			// XOR marks the bits where the two ends differ, and each right shift climbs one level
			// until both ends fall in the same node.
			int xd = x0 ^ x1;
	
			int z0 = (int)( ( -( boundingSphere.Center.Z - boundingSphere.Radius ) + ( Terrain.WorldSize * 0.5f ) ) / LeafNodeSize );
			int z1 = (int)( ( -( boundingSphere.Center.Z + boundingSphere.Radius ) + ( Terrain.WorldSize * 0.5f ) ) / LeafNodeSize );
			int zd = z0 ^ z1;
			
			// Example with four levels: x from 2 to 3 gives xd=1 and equal z values give zd=0, so
			// one pass gives shift 1 and GetNode(2, 1, z0>>1).
			int level = NumLevels;
			int shift = 0;
			
			while ( ( xd + zd ) != 0 )
			{
				xd >>= 1;
				zd >>= 1;
				level--;
				shift++;
			}
	
			x0 >>= shift;
			z0 >>= shift;
	
			return GetNode( level - 1, x0, z0 );
		}
		
		#endregion

		#region Internal Methods

		internal void Initialize()
		{
			CalculateNumLevels();
			CreateNodes();
		}

		#endregion

		#region Protected Virtual Methods

		protected virtual enQuadNode CreateNode( int level, int x, int z, enTerrain.Tile terrainTile )
		{
			return new enQuadNode( level, x, z, terrainTile );
		}
		
		#endregion

		#region Private Methods

		void CalculateNumLevels()
		{
			// Height samples per leaf, then leaves per side. leafNodeSize must be at least
			// ScaleFactor so that the divisor is not zero. For example, 64/2=32 samples and a
			// HeightSize of 257 give 256/32=8 leaves.
			int numLeafNodes = (int)( leafNodeSize / terrain.ScaleFactor ); 
			numLeafNodes = ( terrain.HeightSize - 1 ) / numLeafNodes;
		
			numLevels = 0;

			// With 8 leaves the loop runs three times, and the final increment adds the root,
			// giving 4 levels.
			while ( numLeafNodes > 1 )
			{
				numLeafNodes /= 2;
				numLevels++;
			}
		
			numLevels++;
		}
		
		void CreateNodes()
		{
			nodes = new enQuadNode[NumLevels][];

			int level = 0;
			// Equals d*d at each level and grows fourfold: 1, 4, 16 and so on.
			int numNodes = 1;

			while ( level < numLevels )
			{
				nodes[level] = new enQuadNode[numNodes];

				int z = 0, x;
				int d  = 1 << level;

				// Only the level whose side equals the tile grid gets terrain tiles, and nodes on
				// every other level get null.
				bool tiledLevel = ( terrain.TileDimensions == d );

				for ( ; z < d; z++ )
				{
					for ( x = 0; x < d; x++ )
					{
						enTerrain.Tile terrainTile = null;
						if ( tiledLevel )
						{
							terrainTile = terrain.GetTile( x, z );
						}
						
						SetNode( level, x, z, CreateNode( level, x, z, terrainTile ) );
					}
				}

				level++;
				numNodes *= 4;
			}
		}

		void SetNode( int level, int x, int z, enQuadNode node )
		{
			nodes[level][( z << level ) + x] = node;
		}

		#endregion

	}
	
}
