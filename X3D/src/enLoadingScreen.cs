using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D
{
	public abstract class enLoadingScreen : enGameMode
	{
        protected enLoadingScreen()
		{
		}

		// Do not call this unless you really want the loading screen
		// to happen asynchronously, even on top of the loading screen
		// that shows for the mode that is loading this screen
		internal void Load()
		{
            // load the screen
            BeginLoad();
            do
            {
                // wait until it's done
            } while(StepLoad());
		}

	}
}
