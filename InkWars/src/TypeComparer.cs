/*
 * Sorts units in place by ascending UnitType value. ArrayList.Sort is unstable, so units of the
 * same type keep no set order.
 */
using System;
using System.Collections;
using Microsoft.DirectX;

namespace InkWars
{
	public class TypeComparer : IComparer
	{
		private TypeComparer()
		{
		}

		public static void Sort(ArrayList list)
		{
			list.Sort(new TypeComparer());
		}

		#region Implementation of IComparer
		public int Compare(object x, object y)
		{
			Unit unitX = (Unit)x;
			Unit unitY = (Unit)y;

			return unitX.Type.CompareTo(unitY.Type);
		}
		#endregion
	}
}
