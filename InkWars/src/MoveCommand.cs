/*
 * A Move or AttackMove command whose payload is a UnitPath. Points are fed in while drawing, and
 * the path is finalized, drawn and serialized along with the command. The path also decides which
 * units the command reaches.
 */
using System;
using Microsoft.DirectX;


namespace InkWars
{
	public class MoveCommand : Command
	{
		/// <summary>
		/// Leaves path null until ReadFromBuffer creates it.
		/// </summary>
		public MoveCommand(CommandType type) : base(type)
		{

		}
		public MoveCommand(CommandType type, int playerNetworkID, InkColor color) : base(type, playerNetworkID, color)
		{
			if(type != CommandType.Move && type != CommandType.AttackMove)
				throw new Exception("Invalid type given for MoveCommand");
			path = new UnitPath(color);
		}
		public void AddPoint(CubeFace face, Vector3 point)
		{
			path.AddPoint(face, point);
		}
		public bool IsValid
		{
			get
			{
				return path.IsValid;
			}
		}
		public UnitPath Path
		{
			get
			{
				return path;
			}
		}
		public override void Finalize()
		{
			path.Finalize();
			base.Finalize();
		}
		public override void Render()
		{
			path.Render();
		}
		public override bool Update()
		{
			return base.Update() || path.Update();
		}
		/// <summary>
		/// A unit qualifies only if the base rules accept it and the path's closest point on the
		/// unit's face lies within path range. Distances are compared as squares.
		/// </summary>
		public override bool AppliesToUnit(Unit unit)
		{
			if(base.AppliesToUnit(unit))
			{
				UnitPath.Point point = path.GetClosestPoint(unit.CubeFace, unit.Position);
				if(point != null)
					return(point.Vector3 - unit.Position).LengthSq() <= GameSettings.Instance.GetPathRangeSq();
			}
			return false;
		}
		public override uint CalculateSize()
		{
			return base.CalculateSize() + path.CalculateSize();
		}
		/// <summary>
		/// Writes the base fields and then the path. ReadFromBuffer reads in the same order and
		/// rebuilds the path with the colour the base has just read.
		/// </summary>
		public override uint WriteToBuffer(ref IntPtr buffer)
		{
			uint ret = base.WriteToBuffer(ref buffer);
			ret += path.WriteToBuffer(ref buffer);
			return ret;
		}
		public override uint ReadFromBuffer(ref IntPtr buffer)
		{
			uint ret = base.ReadFromBuffer(ref buffer);
			path = new UnitPath(Color);
			ret += path.ReadFromBuffer(ref buffer);
			return ret;
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				path.Dispose();
			}
			base.Dispose(disposing);
		}
		UnitPath path;
	}
}
