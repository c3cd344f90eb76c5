using System;

using System.Windows.Forms;

//DirectX Using Statements
using Microsoft.Samples.DirectX.UtilityToolkit;

using DX = Microsoft.DirectX;
using XD = Microsoft.DirectX.Direct3D;

//X3D using statements
using X3D;


namespace InkWars.User_Interfaces
{
    /// <summary>
    /// Loading screen. It adds no windows itself, so it draws whatever the base HUD holds.
    /// </summary>
    class LoadingHUD : HUD
    {
        public LoadingHUD()
        {
            //Register As Device Object
            enGameForm.Instance.RegisterDeviceObject(this);

            //Let Super-Object set up Vertex Buffer
            InitializeDeviceObject(enGameForm.Device);
        }

        public void Animate()
        {
            // Each call flips every window's visibility, so calling this repeatedly makes the
            // windows blink.
            foreach (UIWindow window in UIWindows)
            {
                window.Visible = !window.Visible;
            }
        }
    }
}
