/*
 * Sorts world objects by squared distance to a point, nearest first or farthest first, and sets
 * each object's DistanceSq as a side effect of comparing. A one-item list is never compared, so
 * Sort sets that item's distance directly. An empty list is left untouched.
 */
using System;
using System.Collections;
using Microsoft.DirectX;

namespace InkWars
{
	public class DistanceComparer : IComparer
	{
		private DistanceComparer(Vector3 point)
		{
			refPoint = point;
		}

		public static void Sort(ArrayList list, Vector3 point)
		{
			list.Sort(new DistanceComparer(point));
			
			if (list.Count == 1)
			{
				// we still need to set the distance if there is only one item
				WorldObject obj = (WorldObject)list[0];
				obj.DistanceSq = (obj.Position - point).LengthSq();
			}
		}

		/// <summary>
		/// With the point at the origin, objects at (3,0,4) and (1,0,0) get DistanceSq 25 and 1, so
		/// the second object sorts first.
		/// </summary>
		public int Compare(Object x, Object y)
		{
			WorldObject objX = (WorldObject)x;
			WorldObject objY = (WorldObject)y;

			objX.DistanceSq = (objX.Position - refPoint).LengthSq();
			objY.DistanceSq = (objY.Position - refPoint).LengthSq();

			return objX.DistanceSq.CompareTo(objY.DistanceSq);
		}

		private Vector3 refPoint;
	}

	public class ReverseDistanceComparer : IComparer
	{
		private ReverseDistanceComparer(Vector3 point)
		{
			refPoint = point;
		}

		public static void Sort(ArrayList list, Vector3 point)
		{
			list.Sort(new ReverseDistanceComparer(point));

			if (list.Count == 1)
			{
				// we still need to set the distance if there is only one item
				WorldObject obj = (WorldObject)list[0];
				obj.DistanceSq = (obj.Position - point).LengthSq();
			}
		}

		public int Compare(Object x, Object y)
		{
			WorldObject objX = (WorldObject)x;
			WorldObject objY = (WorldObject)y;

			objX.DistanceSq = (objX.Position - refPoint).LengthSq();
			objY.DistanceSq = (objY.Position - refPoint).LengthSq();

			// The operands are swapped, so farther objects come first.
			return objY.DistanceSq.CompareTo(objX.DistanceSq);
		}

		private Vector3 refPoint;
	}
}
