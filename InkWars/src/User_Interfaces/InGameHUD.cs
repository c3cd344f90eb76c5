/*
 * Builds and drives the in-game heads-up display: four ink-colour checkboxes, six side checkboxes,
 * a control/create toggle, and text showing unit costs and counts over two textured panels. The
 * constructor lays everything out in one Dialog, wires each checkbox's Changed event to a handler,
 * and loads sounds only when a sound device exists. Each Render call first pulls values into the
 * controls: the interactive player's unit counts, ink reserves and current colour, and the
 * camera's active side. It then draws the dialog, the two panels, and the error overlay when
 * showError is set. Handlers write back the other way: colour clicks set the player's ink colour,
 * side clicks move the camera, and the toggle flips CommandCreator's gesture mode and the cursor.
 */
using System;

using System.Windows.Forms;
using System.Drawing;

//DirectX Using Statements
using Microsoft.Samples.DirectX.UtilityToolkit;

using DX = Microsoft.DirectX;
using XD = Microsoft.DirectX.Direct3D;

//X3D using statements
using X3D;

using InkWars.User_Interfaces;

using System.Xml.Serialization;

namespace InkWars.User_Interfaces
{
    public class InGameHUD : HUD
    {
        #region Private Data

        //Dialog Objects
        Dialog dialog = null;

        //Dialog Element IDs
        const int redButtonID = 0;
        /// <summary>
        /// Element IDs must be unique within the dialog; OnColorClicked compares the sender's ID
        /// with these to tell which colour box fired.
        /// </summary>
        const int yellowButtonID = 1;
        const int greenButtonID = 2;
        const int blueButtonID = 3;

        /// <summary>
        /// The six side IDs must stay consecutive from side1ID, because OnSideClicked turns an ID
        /// into a side number by subtracting side1ID and adding one.
        /// </summary>
        const int side1ID = 4;
        const int side2ID = 5;
        const int side3ID = 6;
        const int side4ID = 7;
        const int side5ID = 8;
        const int side6ID = 9;

        const int controlButtonID = 10;

        const int pirateCostID = 11;
        const int ninjaCostID = 12;
        const int zombieCostID = 13;
        const int robotCostID = 14;

        /// <summary>
        /// The count IDs do not follow the numUnits array order, which is pirate, ninja, robot,
        /// zombie and then the total; the IDs only need to be distinct.
        /// </summary>
        const int numPiratesID = 15;
        const int numZombiesID = 16;
        const int numNinjasID = 17;
        const int numRobotsID = 18;
        const int numTotalID = 19;


        //Checkbox Objects
        ColorCheckbox redButton;
        ColorCheckbox yellowButton;
        ColorCheckbox greenButton;
        ColorCheckbox blueButton;

        /// <summary>
        /// Side checkboxes mirror the camera's active side and act as a radio group: at most one is
        /// checked after Render or OnSideClicked has run.
        /// </summary>
        ColorCheckbox side1;
        ColorCheckbox side2;
        ColorCheckbox side3;
        ColorCheckbox side4;
        ColorCheckbox side5;
        ColorCheckbox side6;

        ColorCheckbox controlButton;

        //Static Objects
        StaticText[] numUnits = new StaticText[5];
        /// <summary>
        /// Indices 0 to 3 hold pirate, ninja, robot and zombie costs; numUnits uses the same order,
        /// with index 4 holding the total.
        /// </summary>
        StaticText[] unitCosts = new StaticText[4];

        //Sounds
        enSound inkSound1 = null;
        /// <summary>
        /// All sound fields stay null when no sound device is available, so every Play call below
        /// is guarded by a null check.
        /// </summary>
        enSound inkSound2 = null;
        enSound inkSound3 = null;
        enSound inkSound4 = null;
        enSound controlSound = null;

        /// <summary>
        /// Last side number pushed into the side checkboxes; 0 means none yet, so the first Render
        /// that sees a real side from 1 to 6 updates the boxes.
        /// </summary>
        int activeSide = 0;

        #endregion

        /// <summary>
        /// Layout uses relative anchors plus pixel offsets: each control is placed at a fraction of
        /// the screen and then shifted by SetOffset. Panels are added to UIWindows before
        /// InitializeDeviceObject runs at the end.
        /// </summary>
        public InGameHUD()
        {
            //Register As Device Object
            enGameForm.Instance.RegisterDeviceObject(this);


            // Panel behind the ink-cost texts. Its anchor (0.0, 0.78) is shared by the four
            // unitCosts statics, so their offsets land inside it. It is UIWindows[0], the first
            // panel Render draws.
            UIWindows.Add(new UIWindow(
                null,
                0.0f,
                0.78f,
                105,
                128,
                "Unit_Cost.png"));

            // Panel behind the unit counts, anchored at (0.025, 0.02) like the numUnits statics;
            // Render draws it as UIWindows[1].
            UIWindows.Add(new UIWindow(
              null,
              0.025f,
              0.02f,
              96,
              128,
              "Unit_Names.png"));

            // The shared dialog resources are created and then reset for the current Direct3D
            // device before any Dialog is built on them.
            DialogResourceManager.GetGlobalInstance().OnCreateDevice(enGameForm.Device.D3DDevice);
            DialogResourceManager.GetGlobalInstance().OnResetDevice(enGameForm.Device.D3DDevice);

            //Create Dialog
            dialog = new Dialog();
            // A zero size at the origin leaves the dialog as a container; each control places
            // itself from its own screen-relative anchor.
            dialog.SetLocation(0, 0);
            dialog.SetSize(0, 0);

            #region Create Color Checkboxes

            //Create Color Checkboxes

            //Red Checkbox
            redButton = dialog.AddColorCheckBox(
                redButtonID,        //ID
                "Test",             //Label
                0, .5f,             //Location Relative to Screen
                100, 100,           //Size
                false,              //Hotkey Modifiers
                Keys.None,          //Hotkey
                false);             //Default Hotkey Handler
            // The colour boxes share the anchor (0, 0.5), the middle of the left edge, and stack
            // 100 pixels apart: red at -200, green at -100, blue at 0, yellow at +100.
            redButton.SetOffset(0, -200);
            // Texture rows differ from the on-screen order: red uses source row y 0, yellow 100,
            // green 200 and blue 300, each 100 by 100 pixels.
            redButton.SetTexture(
                1,                  //Element On Which to Set
                new Rectangle(0, 0, 100, 100), //Source Rect
                new Rectangle(0, 0, 100, 100), //Dest Rect
                1);                 //Texture Index
            // Red starts checked; from the first Render on, the checked box is recomputed from the
            // player's current ink colour.
            redButton.IsChecked = true;
            redButton.Changed += new EventHandler(this.OnColorClicked);

            //Green Checkbox
            greenButton = dialog.AddColorCheckBox(
                greenButtonID,
                "Test",
                0, .5f,
                100, 100,
                false,
                Keys.None,
                false);
            greenButton.SetOffset(0, -100);
            greenButton.SetTexture(
                1,
                new Rectangle(0, 200, 100, 100),
                new Rectangle(0, 200, 100, 100),
                1);
            greenButton.Changed += new EventHandler(this.OnColorClicked);

            //Blue Checkbox
            blueButton = dialog.AddColorCheckBox(
                blueButtonID,
                "Test",
                0, .5f,
                100, 100,
                false,
                Keys.None,
                false);
            blueButton.SetOffset(0, 0);
            blueButton.SetTexture(
                1,
                new Rectangle(0, 300, 100, 100),
                new Rectangle(0, 300, 100, 100),
                1);
            blueButton.Changed += new EventHandler(this.OnColorClicked);

            //Yellow Checkbox
            yellowButton = dialog.AddColorCheckBox(
                yellowButtonID,
                "Test",
                0, .5f,
                100, 100,
                false,
                Keys.None,
                false);
            yellowButton.SetOffset(0, 100);
            yellowButton.SetTexture(
                1,
                new Rectangle(0, 100, 100, 100),
                new Rectangle(0, 100, 100, 100),
                1);
            yellowButton.Changed += new EventHandler(this.OnColorClicked);

            #endregion

            #region Create Side Checkboxes

            //Create Side Checkboxes

            //Side 1 (FRONT)
            side1 = dialog.AddColorCheckBox(
                side1ID,
                "",
                1, .5f,
                77, 78,
                false,
                Keys.F1,
                false);
            // Side boxes sit 78 pixels in from the right edge, centred vertically, and step 78
            // pixels down from -234 for side 1 to 156 for side 6. Their texture rows step by 78 in
            // the same way.
            side1.SetOffset(-78, -234);
            side1.SetTexture(
                1,                          //Element On Which to Set
                new Rectangle(200, 0, 77, 78), //Source Rect
                new Rectangle(200, 0, 77, 78), //Dest Rect
                1);
            side1.Changed += new EventHandler(this.OnSideClicked);

            //Side 2 (RIGHT)
            side2 = dialog.AddColorCheckBox(
                side2ID,
                "",
                1, .5f,
                77, 78,
                false,
                Keys.F2,
                false);
            side2.SetOffset(-78, -156);
            side2.SetTexture(
                1,                          //Element On Which to Set
                new Rectangle(200, 78, 77, 78), //Source Rect
                new Rectangle(200, 78, 77, 78), //Dest Rect
                1);
            side2.Changed += new EventHandler(this.OnSideClicked);

            //Side 3 (BACK)
            side3 = dialog.AddColorCheckBox(
               side3ID,
                "",
                1, .5f,
                77, 78,
                false,
                Keys.F3,
                false);
            side3.SetOffset(-78, -78);
            side3.SetTexture(
                1,                          //Element On Which to Set
                new Rectangle(200, 156, 77, 78), //Source Rect
                new Rectangle(200, 156, 77, 78), //Dest Rect
                1);
            side3.Changed += new EventHandler(this.OnSideClicked);

            //Side 4 (LEFT)
            side4 = dialog.AddColorCheckBox(
               side4ID,
                "",
                1, .5f,
                77, 78,
                false,
                Keys.F4,
                false);
            side4.SetOffset(-78, 0);
            side4.SetTexture(
                1,                          //Element On Which to Set
                new Rectangle(200, 234, 77, 78), //Source Rect
                new Rectangle(200, 234, 77, 78), //Dest Rect
                1);
            side4.Changed += new EventHandler(this.OnSideClicked);

            //Side 5 (TOP)
            side5 = dialog.AddColorCheckBox(
               side5ID,
                "",
                1, .5f,
                77, 78,
                false,
                Keys.F5,
                false);
            side5.SetOffset(-78, 78);
            side5.SetTexture(
                1,                          //Element On Which to Set
                new Rectangle(200, 312, 77, 78), //Source Rect
                new Rectangle(200, 312, 77, 78), //Dest Rect
                1);
            side5.Changed += new EventHandler(this.OnSideClicked);

            //Side 6 (BOTTOM)
            side6 = dialog.AddColorCheckBox(
               side6ID,
                "",
                1, .5f,
                77, 78,
                false,
                Keys.F6,
                false);
            side6.SetOffset(-78, 156);
            side6.SetTexture(
                1,                          //Element On Which to Set
                new Rectangle(200, 390, 77, 78), //Source Rect
                new Rectangle(200, 390, 77, 78), //Dest Rect
                1);
            side6.Changed += new EventHandler(this.OnSideClicked);

            #endregion

            //Create Command Button
            controlButton = dialog.AddColorCheckBox(
                controlButtonID,
                "Control",
                1, 0.0f,
                100, 102,
                false,
                Keys.Space,
                false);
            // Anchored at the top-right corner and shifted left by its own 100-pixel width so it
            // sits fully on screen; Space is its hotkey.
            controlButton.SetOffset(-100, 0);
            controlButton.SetTexture(
                1,                          //Element On Which to Set
                new Rectangle(277, 0, 100, 102), //Source Rect
                new Rectangle(277, 0, 100, 102), //Dest Rect
                1);
            controlButton.Changed += new EventHandler(this.OnCommandClicked);

            //Create Static Elements - ink costs
            unitCosts[0] = dialog.AddStatic(
                pirateCostID,     //ID
                UnitDefinition.Pirate.Cost.ToString(),      //Default Text
                0.0f, 0.78f,      //Location Relative to Screen
                30, 20);          //Size
            // Cost texts sit 41 pixels right of the cost panel's anchor, 32 pixels apart, in
            // pirate, ninja, robot, zombie order. Their text is set only here; Render does not
            // refresh it.
            unitCosts[0].SetOffset(41, 8);

            unitCosts[1] = dialog.AddStatic(
                ninjaCostID,     //ID
                UnitDefinition.Ninja.Cost.ToString(),      //Default Text
                0.0f, 0.78f,      //Location Relative to Screen
                30, 20);          //Size
            unitCosts[1].SetOffset(41, 40);

            unitCosts[2] = dialog.AddStatic(
                robotCostID,     //ID
                UnitDefinition.Robot.Cost.ToString(),      //Default Text
                0.0f, 0.78f,      //Location Relative to Screen
                30, 20);          //Size
            unitCosts[2].SetOffset(41, 72);

            unitCosts[3] = dialog.AddStatic(
                zombieCostID,     //ID
                UnitDefinition.Zombie.Cost.ToString(),      //Default Text
                0.0f, 0.78f,      //Location Relative to Screen
                30, 20);          //Size
            unitCosts[3].SetOffset(41, 104);

            //Create Static Elements - units

            numUnits[0] = dialog.AddStatic(
                numPiratesID,     //ID
                Player.InteractivePlayer.GetNumUnitsByType( UnitType.Pirate ).ToString(),      //Default Text
                0.025f, 0.02f,      //Location Relative to Screen
                30, 20);          //Size
            // Count texts sit 20 pixels left of the names panel's anchor, about 32 pixels apart;
            // this initial text is replaced on every Render.
            numUnits[0].SetOffset(-20, 8);

            numUnits[1] = dialog.AddStatic(
                numNinjasID,     //ID
                Player.InteractivePlayer.GetNumUnitsByType(UnitType.Ninja).ToString(),      //Default Text
                0.025f, 0.02f,      //Location Relative to Screen
                30, 20);          //Size
            numUnits[1].SetOffset(-20, 40);

            numUnits[2] = dialog.AddStatic(
                numRobotsID,     //ID
                Player.InteractivePlayer.GetNumUnitsByType(UnitType.Robot).ToString(),      //Default Text
                0.025f, 0.02f,      //Location Relative to Screen
                30, 20);          //Size
            numUnits[2].SetOffset(-20, 71);

            numUnits[3] = dialog.AddStatic(
                numZombiesID,     //ID
                Player.InteractivePlayer.GetNumUnitsByType(UnitType.Zombie).ToString(),      //Default Text
                0.025f, 0.02f,      //Location Relative to Screen
                30, 20);          //Size
            numUnits[3].SetOffset(-20, 103);

            // Total shows units owned over the cap. Multiplication binds before the string join,
            // so 7 units with 3 ink wells and 5 per well shows "7 / 15". The box is widened to 50
            // pixels to fit both numbers.
            numUnits[4] = dialog.AddStatic(
                numTotalID,     //ID
                Player.InteractivePlayer.NumUnits + " / " + Player.InteractivePlayer.NumOwnedInkWells * GameSettings.Instance.MaxUnitsPerInkWell,      //Default Text
                0.025f, 0.02f,      //Location Relative to Screen
                50, 20);          //Size
            numUnits[4].SetOffset(-14, 134);

            LoadErrorComponents();


            //Let Superclass setup Vertex Buffer
            InitializeDeviceObject(enGameForm.Device);

            if(enGameForm.SoundDevice.IsSoundAvailable)
            {
                // Each ink sound is tied to one colour by OnColorClicked: 1 red, 2 green, 3 blue,
                // 4 yellow.
                inkSound1 = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ink1.wav", 2));
                inkSound2 = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ink2.wav", 2));
                inkSound3 = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ink3.wav", 2));
                inkSound4 = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ink4.wav", 2));

                controlSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "control.wav", 2));
            }

        }

        //--------------------------------------------------------------------------------
        //-----------------------RENDER THE DIALOG BOX

        public override void Render()
        {
            // Elapsed time is read once and passed to both the main dialog and the error dialog,
            // so they advance by the same step.
            float elapsed = (float)FrameworkTimer.GetElapsedTime();

            // Counts are re-read from the interactive player each frame, so the HUD tracks units
            // gained or lost elsewhere without any callback.
            numUnits[0].SetText(Player.InteractivePlayer.GetNumUnitsByType( UnitType.Pirate).ToString());
            numUnits[1].SetText(Player.InteractivePlayer.GetNumUnitsByType(UnitType.Ninja).ToString());
            numUnits[2].SetText(Player.InteractivePlayer.GetNumUnitsByType(UnitType.Robot).ToString());
            numUnits[3].SetText(Player.InteractivePlayer.GetNumUnitsByType( UnitType.Zombie).ToString());
            numUnits[4].SetText(Player.InteractivePlayer.NumUnits + " / " + Player.InteractivePlayer.NumOwnedInkWells * GameSettings.Instance.MaxUnitsPerInkWell);

            // Colour boxes show the reserve for that colour, with any fraction dropped by the int
            // cast, so 12.7 reads "12"; InkReserves is indexed by the InkColor value.
            redButton.SetText( ((int)Player.InteractivePlayer.InkReserves[(int)InkColor.Red]).ToString());
            yellowButton.SetText( ((int)Player.InteractivePlayer.InkReserves[(int)InkColor.Yellow]).ToString());
            greenButton.SetText( ((int)Player.InteractivePlayer.InkReserves[(int)InkColor.Green]).ToString());
            blueButton.SetText( ((int)Player.InteractivePlayer.InkReserves[(int)InkColor.Blue]).ToString());

            // All four boxes are cleared, and the one matching CurrentInkColor is rechecked every
            // frame. The boxes therefore reflect the player's colour even if a click unchecked
            // one, and a colour outside the four leaves none checked.
            redButton.IsChecked = false;
            yellowButton.IsChecked = false;
            greenButton.IsChecked = false;
            blueButton.IsChecked = false;
            switch(Player.InteractivePlayer.CurrentInkColor)
            {
                case InkColor.Red:      redButton.IsChecked = true;     break;
                case InkColor.Yellow:   yellowButton.IsChecked = true;  break;
                case InkColor.Green:    greenButton.IsChecked = true;   break;
                case InkColor.Blue:     blueButton.IsChecked = true;    break;
            }
            
            // Side boxes are rebuilt only when the camera reports a different side, which leaves a
            // box set by OnSideClicked alone while the camera agrees with it.
            int newActiveSide = InGameMode.Instance.Camera.GetActiveSide();

            if (newActiveSide != activeSide)
            {
                activeSide = newActiveSide;

                side1.IsChecked = false;
                side2.IsChecked = false;
                side3.IsChecked = false;
                side4.IsChecked = false;
                side5.IsChecked = false;
                side6.IsChecked = false;

                switch (activeSide)
                {
                    case 1: side1.IsChecked = true; break;
                    case 2: side2.IsChecked = true; break;
                    case 3: side3.IsChecked = true; break;
                    case 4: side4.IsChecked = true; break;
                    case 5: side5.IsChecked = true; break;
                    case 6: side6.IsChecked = true; break;
                    // Any value outside 1 to 6 leaves every side box cleared.
                    default: break;
                }
            }

            //Update the dialog box
            dialog.OnRender(elapsed);

            //Set Up Device
            XD.Device device = enGameForm.Device.D3DDevice;

            // Pretransformed vertices with identity matrices mean the panel vertex buffer is drawn
            // directly in screen coordinates. Lighting is off, and source-alpha blending lets
            // transparent texture areas blend with what is behind.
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

            // Only the first two panels are drawn, after the dialog, in the order they were added
            // in the constructor.
            RecurseRender((UIWindow)UIWindows[0], device);
            RecurseRender((UIWindow)UIWindows[1], device);

            // The error overlay is drawn last, so it lies over the rest of the HUD.
            if (showError)
            {
                RecurseRender(errorWindow, device);
                errorDialog.OnRender(elapsed);
            }
        }

        //--------------------------------------------------------------------------------
        //-----------------------HANDLERS FOR DIALOG BOX

        //Input Handlers
        public bool OnMouseDown(MouseEventArgs args)
        {
            // While an error is shown, mouse input goes only to the error dialog and is reported
            // as handled (true), so the HUD's checkboxes cannot be clicked behind it.
            if (showError)
            {
                errorDialog.OnMouseDown(args);
                return true;
            }

            // Otherwise the result is the main dialog's own report of whether it used the event.
            return dialog.OnMouseDown(args);
        }

        public bool OnMouseMove(MouseEventArgs args)
        {
            if (showError)
            {
                errorDialog.OnMouseMove(args);
                return true;
            }

            return dialog.OnMouseMove(args);
        }

        public bool OnMouseUp(MouseEventArgs args)
        {
            if (showError)
            {
                errorDialog.OnMouseUp(args);
                return true;
            }

            return dialog.OnMouseUp(args);
        }

        /// <summary>
        /// Keyboard input is not diverted by showError; it always reaches the main dialog, where F1
        /// to F6 and Space are hotkeys for the side and control boxes.
        /// </summary>
        public void OnKeyDown(KeyEventArgs args)
        {
            dialog.OnKeyDown(args);
        }

        public void OnKeyUp(KeyEventArgs args)
        {
            dialog.OnKeyUp(args);
        }

        public void OnKeyPressed(KeyPressEventArgs args)
        {
            // Digit keys 1 to 4 only play the matching ink sound here; the key is then still
            // forwarded to the dialog.
            switch (args.KeyChar)
            {
                case '1':
                    if (inkSound1 != null)
                    {
                        inkSound1.Play(InGameMode.Instance.Camera.Position);
                    }
                    break;

                case '2':
                    if (inkSound2 != null)
                    {
                        inkSound2.Play(InGameMode.Instance.Camera.Position);
                    }
                    break;

                case '3':
                    if (inkSound3 != null)
                    {
                        inkSound3.Play(InGameMode.Instance.Camera.Position);
                    }
                    break;

                case '4':
                    if (inkSound4 != null)
                    {
                        inkSound4.Play(InGameMode.Instance.Camera.Position);
                    }
                    break;
            }

            dialog.OnKeyPressed(args);
        }

        //Button click handlers
        public void OnColorClicked(object sender, EventArgs args)
        {
            // The sender is expected to be one of the four colour boxes; only its ID is used to
            // pick the branch.
            ColorCheckbox clicked = sender as ColorCheckbox;

            // Red and yellow are applied whether the click left the box checked or not.
            if (clicked.ID == redButtonID)
            {
                Player.InteractivePlayer.CurrentInkColor = InkColor.Red;
                yellowButton.IsChecked = false;
                greenButton.IsChecked = false;
                blueButton.IsChecked = false;

                if (inkSound1 != null)
                {
                    inkSound1.Play(InGameMode.Instance.Camera.Position);
                }
            }

            if (clicked.ID == yellowButtonID)
            {
                Player.InteractivePlayer.CurrentInkColor = InkColor.Yellow;
                redButton.IsChecked = false;
                greenButton.IsChecked = false;
                blueButton.IsChecked = false;

                if (inkSound4 != null)
                {
                    inkSound4.Play(InGameMode.Instance.Camera.Position);
                }
            }

            // Green and blue are applied only when the click left the box checked.
            if (clicked.ID == greenButtonID && clicked.IsChecked)
            {
                Player.InteractivePlayer.CurrentInkColor = InkColor.Green;
                yellowButton.IsChecked = false;
                redButton.IsChecked = false;
                blueButton.IsChecked = false;

                if (inkSound2 != null)
                {
                    inkSound2.Play(InGameMode.Instance.Camera.Position);
                }
            }

            if (clicked.ID == blueButtonID && clicked.IsChecked)
            {
                Player.InteractivePlayer.CurrentInkColor = InkColor.Blue;
                yellowButton.IsChecked = false;
                greenButton.IsChecked = false;
                redButton.IsChecked = false;

                if (inkSound3 != null)
                {
                    inkSound3.Play(InGameMode.Instance.Camera.Position);
                }
            }
        }

        /// <summary>
        /// Keeps the side boxes as a radio group and moves the camera to the chosen side.
        /// </summary>
        private void OnSideClicked(object sender, EventArgs args)
        {
            ColorCheckbox clicked = sender as ColorCheckbox;

            // Forced checked so that clicking the already selected side does not leave every box
            // unchecked.
            clicked.IsChecked = true;

            if (clicked != side1)
                side1.IsChecked = false;

            if (clicked != side2)
                side2.IsChecked = false;

            if (clicked != side3)
                side3.IsChecked = false;

            if (clicked != side4)
                side4.IsChecked = false;

            if (clicked != side5)
                side5.IsChecked = false;
            
            if (clicked != side6)
                side6.IsChecked = false;

            // Side number from the ID: side3 has ID 6, so 6 - 4 + 1 = 3. It is stored before the
            // jump so the next Render sees no change and keeps these boxes.
            activeSide = clicked.ID - side1ID + 1;

            InGameMode.Instance.Camera.JumpFace(activeSide);
        }

        /// <summary>
        /// Switches between control and create modes; each Changed event flips GestureMode once,
        /// whatever the box's checked state.
        /// </summary>
        private void OnCommandClicked(object sender, EventArgs args)
        {
            ColorCheckbox clicked = sender as ColorCheckbox;

            // The label follows the checked state: checked shows "Create", unchecked shows
            // "Control".
            if (clicked.IsChecked)
            {
                clicked.SetText("Create");
            }
            else
            {
                clicked.SetText("Control");
            }

            CommandCreator.Instance.GestureMode
                = !CommandCreator.Instance.GestureMode;

            // In gesture mode the cursor takes the create texture for the ink colour current at
            // this moment; otherwise the draw cursor is restored.
            if (CommandCreator.Instance.GestureMode)
            {
                enGameForm.Instance.SetCursor(MainForm.Instance.GetCreateCursorTexture(Player.InteractivePlayer.CurrentInkColor));
            }
            else
            {
                enGameForm.Instance.SetCursor(MainForm.Instance.DrawCursorTexture);
            }

            if (controlSound != null)
            {
                controlSound.Play(InGameMode.Instance.Camera.Position);
            }
        }
    }
}
