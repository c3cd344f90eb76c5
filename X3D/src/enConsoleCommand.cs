/*
 * Lists four console command kinds, numbered from zero in declaration order.
 */
namespace X3D
{
	public enum enConsoleCommand
	{
		ShowDebugWindow = 0,
		CommandWindowRect,
		DebugWindowRect,
		ApplicationCommand
	} ;
}
