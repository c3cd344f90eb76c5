/*
 * Orders world objects by ascending owner ID and places objects with no owner after all owned
 * ones, equal among themselves.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public class OwnerComparer : IComparer
	{
		private OwnerComparer()
		{
		}

		public static void Sort(ArrayList list)
		{
			list.Sort(new OwnerComparer());
		}

		#region Implementation of IComparer
		public int Compare(object x, object y)
		{
			WorldObject objX = (WorldObject)x;
			WorldObject objY = (WorldObject)y;

			if (objX.Owner == null && objY.Owner == null)
				return 0;
			if (objX.Owner == null)
				return 1;
			if (objY.Owner == null)
				return -1;

			return objX.Owner.ID.CompareTo(objY.Owner.ID);
		}
		#endregion
	}
}
