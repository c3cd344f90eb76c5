/*
 * Shows a paged instruction screen: a centred full-screen background, two of five instruction
 * images side by side, and back, forward and cancel buttons. OnPage moves a page index by two
 * between 0 and 4. Render draws the background, then images page and page + 1, then the button
 * dialog. Cancel only sets the owning game mode's Quit flag, and every mouse and key event is
 * forwarded to the button dialog.
 */
using System;

using System.Windows.Forms;

//DirectX Using Statements
using Microsoft.Samples.DirectX.UtilityToolkit;

using DX = Microsoft.DirectX;
using XD = Microsoft.DirectX.Direct3D;
using Button = Microsoft.Samples.DirectX.UtilityToolkit.Button;

//X3D using statements
using X3D;


namespace InkWars.User_Interfaces
{
    class InstructionsHUD : HUD
    {
        #region Private Data

        /// <summary>
        /// Holds the three page buttons; every input handler forwards to it.
        /// </summary>
        Dialog instructionDialog = null;

        /// <summary>
        /// IDs 23 to 25 only need to be unique within this dialog; OnPage treats any ID other than
        /// InstructionBackID as forward.
        /// </summary>
        const int InstructionBackID = 23;
        const int InstructionForwardID = 24;
        const int InstructionCancelID = 25;

        InstructionsGameMode gameMode = null;

        /// <summary>
        /// Index of the left-hand image in UIWindows; kept even, from 0 to 4.
        /// </summary>
        int page = 0;

        #endregion

        public InstructionsHUD(InstructionsGameMode mode)
        {
            gameMode = mode;

            //Register As Device Object
            enGameForm.Instance.RegisterDeviceObject(this);

            // Instruction images are added as indices 0 to 4, alternating between the left half (x
            // 0) and the right half (x 0.5), so each even page pairs with the next odd image.
            UIWindows.Add(new UIWindow(
                null,
                0, 0,
                513, 768,
                "instructions1.jpg"));
            UIWindows.Add(new UIWindow(
                null,
                0.5f, 0,
                513, 768,
                "instructions2.jpg"));
            UIWindows.Add(new UIWindow(
                null,
                0, 0,
                513, 768,
                "instructions3.jpg"));
            UIWindows.Add(new UIWindow(
                null,
                0.5f, 0,
                513, 768,
                "instructions4.jpg"));
            UIWindows.Add(new UIWindow(
                null,
                0, 0,
                513, 768,
                "instructions5.jpg"));

            // Index 5: a background the size of the render target, centred on both axes and drawn
            // before the pages in Render.
            UIWindows.Add(new UIWindow(
                null,
                0, 0,
                enGameForm.Device.CurrentRenderTarget.Width, enGameForm.Device.CurrentRenderTarget.Height,
                "inkposse.jpg",
                UIWindow.Snap.CenterH | UIWindow.Snap.CenterV));

            DialogResourceManager.GetGlobalInstance().OnCreateDevice(enGameForm.Device.D3DDevice);
            DialogResourceManager.GetGlobalInstance().OnResetDevice(enGameForm.Device.D3DDevice);

            //Create Dialog
            instructionDialog = new Dialog();
            instructionDialog.SetLocation(0, 0);
            instructionDialog.SetSize(0, 0);

            #region Create Instruction Screen Buttons

            //Create Instruction Screen Buttons

            Button instructionBack = instructionDialog.AddButton(
                InstructionBackID,
                "<<",
                0.0f, 1.0f,
                73, 31);
            // Buttons are anchored at the bottom-left corner, 70 pixels up from the bottom and
            // spaced 100 pixels apart.
            instructionBack.SetOffset(50, -70);
            instructionBack.Click += new EventHandler(this.OnPage);

            Button instructionForward = instructionDialog.AddButton(
                InstructionForwardID,
                ">>",
                0.0f, 1.0f,
                73, 31);
            instructionForward.SetOffset(150, -70);
            instructionForward.Click += new EventHandler(this.OnPage);

            Button cancel = instructionDialog.AddButton(
                InstructionCancelID,
                "Cancel",
                0.0f, 1.0f,
                73, 31,
                Keys.None,
                true);
            cancel.SetOffset(250, -70);
             cancel.Click += new EventHandler(this.OnCancelClicked);  

            #endregion

            InitializeDeviceObject(enGameForm.Device);
        }

        private void OnCancelClicked(Object sender, EventArgs e)
        {
            gameMode.Quit = true;
        }

        private void OnPage(Object sender, EventArgs e)
        {
            Button clicked = sender as Button;

            if (clicked.ID == InstructionBackID)
            {
                // Steps back one spread and clamps at 0.
                page -= 2;
                if (page < 0)
                    page = 0;
            }
            else
            {
                // Forward clamps at 4, the last image, which has no partner.
                page += 2;
                if (page > 4)
                    page = 4;
            }        
        }

        //--------------------------------------------------------------------------------
        //-----------------------RENDER THE DIALOG BOX

        public override void Render()
        {
            //Set Up Device
            XD.Device device = enGameForm.Device.D3DDevice;

            device.VertexFormat = XD.VertexFormats.Transformed | XD.VertexFormats.Texture1;
            device.SetStreamSource(0, vertexBuffer, 0);
            device.RenderState.CullMode = XD.Cull.CounterClockwise;

            device.Transform.World = DX.Matrix.Identity;

            device.Transform.View = DX.Matrix.Identity;
            device.Transform.Projection = DX.Matrix.Identity;

            device.RenderState.Lighting = false;
            device.RenderState.SourceBlend = XD.Blend.SourceAlpha;
            device.RenderState.DestinationBlend = XD.Blend.InvSourceAlpha;
            device.RenderState.AlphaBlendEnable = true;

            // Background first, so the page images draw over it.
            RecurseRender((UIWindow)UIWindows[5], device);

            float elapsed = (float)FrameworkTimer.GetElapsedTime();

            RecurseRender((UIWindow)UIWindows[page], device);
            // Page 4 is the fifth image alone; without this check, page + 1 would reach index 5
            // and redraw the background.
            if (page < 4)
            { RecurseRender((UIWindow)UIWindows[page + 1], device); }

            //Update the dialog box
            instructionDialog.OnRender(elapsed);
        }

        //--------------------------------------------------------------------------------
        //-----------------------HANDLERS FOR DIALOG BOX

        //Input Handlers
        public void OnMouseDown(System.Windows.Forms.MouseEventArgs args)
        {
            // Return values are not passed on; these handlers report nothing to the caller.
            instructionDialog.OnMouseDown(args);
        }

        public void OnMouseMove(System.Windows.Forms.MouseEventArgs args)
        {
            instructionDialog.OnMouseMove(args);
        }

        public void OnMouseUp(System.Windows.Forms.MouseEventArgs args)
        {
            instructionDialog.OnMouseUp(args);
        }

        public void OnKeyDown(System.Windows.Forms.KeyEventArgs args)
        {
            instructionDialog.OnKeyDown(args);
        }

        public void OnKeyUp(System.Windows.Forms.KeyEventArgs args)
        {
            instructionDialog.OnKeyUp(args);
        }

        public void OnKeyPressed(System.Windows.Forms.KeyPressEventArgs args)
        {
            instructionDialog.OnKeyPressed(args);
        }
    }
}
