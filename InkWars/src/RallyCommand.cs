/*
 * A Rally or Attack command aimed at one point on a cube face; any other type is rejected by the
 * full constructor.
 */
using System;
using Microsoft.DirectX;


namespace InkWars
{
	public class RallyCommand : Command
	{
		/// <summary>
		/// Leaves face and point unset.
		/// </summary>
		public RallyCommand(CommandType type) : base(type) {}
		public RallyCommand(CommandType type, int playerNetworkID, InkColor color, CubeFace face, Vector3 point)
			: base(type, playerNetworkID, color)
		{
			if(type != CommandType.Rally && type != CommandType.Attack)
				throw new Exception("Invalid type given for RallyCommand");
			this.face = face;
			this.point = point;
		}

		public CubeFace Face { get { return face; } }
		public Vector3 Point { get { return point; } }

		private CubeFace face;
		private Vector3 point;
	}
}
