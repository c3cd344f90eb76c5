namespace X3D
{
	/// <summary>
	/// Angle constants, in radians.
	/// </summary>
	public class Angle
	{
		public const float TwoPI = (float)(System.Math.PI * 2.0);
	}
}
