// Stand-in for Managed DirectX 1.1's Microsoft.DirectX.Direct3DX: the code only imports the namespace, nothing is drawn.
namespace Microsoft.DirectX.Direct3DX
{
	internal static class Placeholder { }
}
