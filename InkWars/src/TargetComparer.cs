using System;
using System.Collections;
using Microsoft.DirectX;

namespace InkWars
{
	/// <summary>
	/// Ranks candidate targets for refUnit: its favorite type first, its feared type last, others
	/// in between, and ties broken by squared distance.
	/// </summary>
	public class TargetComparer : IComparer
	{
		private TargetComparer(Unit refUnit)
		{
			this.refUnit = refUnit;
		}

		public static void Sort(ArrayList list, Unit refUnit)
		{
			list.Sort(new TargetComparer(refUnit));

			if (list.Count == 1)
			{
				// we still need to set the distance if there is only one item
				WorldObject obj = (WorldObject)list[0];
				obj.DistanceSq = (obj.Position - refUnit.Position).LengthSq();
			}
		}

		#region Implementation of IComparer
		public int Compare(object x, object y)
		{
			Unit unitX = (Unit)x;
			Unit unitY = (Unit)y;

			int xResult = 0;
			int yResult = 0;

			// check if this unit is our favorite target type
			if (unitX.Type == UnitDefinition.Definitions[(int)refUnit.Type].FavoriteTargetType)
				xResult = -1;
			// check if this unit is our feared unit type
			else if (unitX.Type == UnitDefinition.Definitions[(int)refUnit.Type].FearedType)
				xResult = 1;

			if (unitY.Type == UnitDefinition.Definitions[(int)refUnit.Type].FavoriteTargetType)
				yResult = -1;
			else if (unitY.Type == UnitDefinition.Definitions[(int)refUnit.Type].FearedType)
				yResult = 1;
			
			int compareResult = xResult.CompareTo(yResult);
			// DistanceSq is written only for pairs tied on preference, so some items may keep
			// stale values.
			if (compareResult == 0)
			{
				unitX.DistanceSq = (refUnit.Position - unitX.Position).LengthSq();
				unitY.DistanceSq = (refUnit.Position - unitY.Position).LengthSq();
				compareResult = unitX.DistanceSq.CompareTo(unitY.DistanceSq);
			}

			return compareResult;
		}
		#endregion

		private Unit refUnit;
	}
}
