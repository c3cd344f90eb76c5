using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D
{
	public class enQuadNode
	{
		/// <summary>
		/// Creates a new node
		/// </summary>
		/// <param name="level">Level in quadtree (lowest is 0)</param>
		/// <param name="x">x position within level (origin in lower left corner)</param>
		/// <param name="z">z position within level</param>
		/// <param name="terrainTile"></param>
		public enQuadNode(int level, int x, int z, enTerrain.Tile terrainTile)
		{
			m_terrainTile = terrainTile;
			m_level = level;
			m_x = x;
			m_z = z;

			CalculateBoundingSphere();
		}

		#region Accessors
		public int Level { get { return m_level; } }
		public int X { get { return m_x; } }
		public int Z { get { return m_z; } }
		public enTerrain.Tile TerrainTile { get { return m_terrainTile; } }
		public enSphere BoundingSphere { get { return m_boundingSphere; } }

		#endregion

		/// <summary>
		/// Example: HeightSize 257 at level 2 gives tileSize 64, so node (1,3) covers x 64..128 and
		/// z 192..256. The shared edge is part of both neighbouring nodes.
		/// </summary>
		private void CalculateBoundingSphere()
		{
            // Needs a QuadTree with its terrain already assigned before any node is built.
            enTerrain terrain = enGameMode.QuadTree.Terrain;
			// 2^Level heightfield-tiles are on one side of the quad
			int tileSize = (terrain.HeightSize-1) >> Level;
			// compute bounds in the x and z directions
			int minX = X*tileSize;
			int maxX = minX+tileSize;
			int minZ = Z*tileSize;
			int maxZ = minZ+tileSize;
			// calculate the sphere
			m_boundingSphere = terrain.CalculateBoundingSphere(minX, maxX, minZ, maxZ);
		}

		private int m_level;
		private int m_x;
		private int m_z;

		private enTerrain.Tile m_terrainTile;

		private enSphere m_boundingSphere;
	}
}
