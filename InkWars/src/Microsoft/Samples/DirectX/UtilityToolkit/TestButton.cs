namespace Microsoft.Samples.DirectX.UtilityToolkit
{
	//-----------------------------------------------------------------------------
	// Name: class TestButton
	// Desc: simple button object test
	//-----------------------------------------------------------------------------
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;

	/// <summary>
	/// Adds nothing to Button; it only passes the parent dialog to the base constructor.
	/// </summary>
	public class TestButton : Button
	{
		public TestButton( Dialog parent ) : base( parent )
		{
		}
	}
}
