/*
 * Walks a quadtree depth-first from the root and asks the subclass, through VisitNode, whether to
 * go down into each node. The four children are visited in row order until the leaf level is
 * reached. The tree is kept so that subclasses can reach it during the walk.
 */
namespace X3D {

	public abstract class enQuadTreeTraversal
	{
		#region Fields

		enQuadTree quadTree = null;
		
		#endregion

		#region Constructors

		protected enQuadTreeTraversal()
		{
		}
		
		#endregion

		#region Methods

		public void Traverse( enQuadTree quadTree )
		{
			this.quadTree = quadTree;
			TraverseNode( quadTree.GetNode( 0, 0, 0 ) );
		}

		#endregion

		#region Protected Properties

		protected enQuadTree QuadTree
		{
			get { return quadTree; }
		}
		
		#endregion

		#region Protected Methods

		protected void TraverseNode( enQuadNode node )
		{
			// A false return prunes the whole subtree below this node.
			if ( VisitNode( node ) )
			{
				int level = node.Level + 1;
				if ( level < quadTree.NumLevels )
				{
					// A child's indices are the parent's doubled, plus 0 or 1 on each axis.
					int x2 = node.X * 2;
					int z2 = node.Z * 2;

					TraverseNode( quadTree.GetNode( level, x2    , z2     ) ); 
					TraverseNode( quadTree.GetNode( level, x2 + 1, z2     ) ); 
					TraverseNode( quadTree.GetNode( level, x2	 , z2 + 1 ) ); 
					TraverseNode( quadTree.GetNode( level, x2 + 1, z2 + 1 ) ); 
				}
			}
		}

		protected abstract bool VisitNode( enQuadNode node );
		
		#endregion

	}
	
}
