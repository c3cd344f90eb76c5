/*
 * Builds the pre-game lobby screen as a HUD: a full-screen background window plus a toolkit dialog
 * whose controls depend on the skirmish flag. In network play it lists players keyed by network ID
 * and gives the host Start and Cancel buttons; in skirmish it offers difficulty buttons that set
 * the difficulty on the lobby mode and then take the same start path. Network player events keep
 * the list in step, and Dispose unhooks them. While an error is showing, mouse input goes to the
 * error dialog instead of the main dialog, but keyboard input always reaches the main dialog.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.Samples.DirectX.UtilityToolkit;
using System.Windows.Forms;
using X3D;

using XNetwork;

using ListBox = Microsoft.Samples.DirectX.UtilityToolkit.ListBox;
using Button = Microsoft.Samples.DirectX.UtilityToolkit.Button;

namespace InkWars
{
    namespace User_Interfaces
    {
        class LobbyGameHUD : HUD
        {
            /// <summary>
            /// Control IDs given to the dialog; OnDifficulty compares a clicked button's ID with
            /// EasyID, MedID and HardID to pick the difficulty.
            /// </summary>
            const int chatInputID = 0;
            const int chatOutputID = 1;
            const int playersID = 2;
            const int readyID = 3;
            const int cancelID = 4;
            const int kickID = 5;
            const int EasyID = 6;
            const int MedID = 7;
            const int HardID = 8;
            const int DiffID = 9;

            LobbyGameMode lobbyGameMode;
            bool isHost;

            /// <summary>
            /// players is only created when skirmish is false, so it stays null in skirmish and
            /// every handler that touches it checks skirmish first.
            /// </summary>
            ListBox chatOutput, players;
            EditBox chatInput;

            Dialog dialog = null;
            bool skirmish;

            public LobbyGameHUD(LobbyGameMode lobbyGameMode,
                bool isHost, bool skirmish)
            {
                this.skirmish = skirmish;
                enGameForm.Instance.RegisterDeviceObject(this);
                this.lobbyGameMode = lobbyGameMode;
                this.isHost = isHost;

                // Background window sized to the current render target; it becomes UIWindows[0],
                // which Render draws.
                UIWindows.Add(new UIWindow(null, 0, 0,
                    enGameForm.Device.CurrentRenderTarget.Width,
                    enGameForm.Device.CurrentRenderTarget.Height,
                    "trapper1024.jpg",
                    UIWindow.Snap.CenterH | UIWindow.Snap.CenterV));

                // Prepares the toolkit's shared dialog resources for the current device before the
                // dialog and its controls are created.
                DialogResourceManager.GetGlobalInstance().OnCreateDevice(enGameForm.Device.D3DDevice);
                DialogResourceManager.GetGlobalInstance().OnResetDevice(enGameForm.Device.D3DDevice);

                dialog = new Dialog();
                dialog.SetLocation(0, 0);
                // Every control is added at the same 0.5f, 0.5f position and then separated from
                // the others by its SetOffset pixel values.
                dialog.SetSize(0, 0);

                if (!skirmish)
                {
                    players = dialog.AddListBox(playersID, 0.5f, 0.5f, 230, 200, ListBoxStyle.SingleSelection);
                    players.SetOffset(-230, -220);
                    // Only the host gets Start and Cancel; other clients see just the player list.
                    if (isHost)
                    {
                        Button readyButton = dialog.AddButton(readyID, "Start",
                            0.5f, 0.5f, 73, 31);
                        readyButton.SetOffset(50, -220);
                        readyButton.Click += new EventHandler(OnStartClicked);
                        Button cancelButton = dialog.AddButton(cancelID, "Cancel",
                            0.5f, 0.5f, 73, 31);
                        cancelButton.SetOffset(50, -51);
                        cancelButton.Click += new EventHandler(OnCancelClicked);
                    }
                }
                else
                {
                    // Skirmish layout: three difficulty buttons stacked 75 pixels apart (offsets
                    // -75, 0, 75) share the OnDifficulty handler, with Cancel below at 150.
                    StaticText t = dialog.AddStatic(DiffID, "Please choose a Difficulty Level\n\nCapture or Destroy all inkwells to win.", 0.5f, 0.5f, 300, 100);
                    t.SetOffset(-150, -250);
                    Button EasyButton = dialog.AddButton(EasyID, "Easy",
                        0.5f, 0.5f, 150, 31);
                    EasyButton.SetOffset(-75, -75);
                    EasyButton.Click += new EventHandler(OnDifficulty);
       
                    Button MedButton = dialog.AddButton(MedID, "Medium",
                        0.5f, 0.5f, 150, 31);
                    MedButton.SetOffset(-75, 0);
                    MedButton.Click += new EventHandler(OnDifficulty);

                    Button HardButton = dialog.AddButton(HardID, "Hard",
                        0.5f, 0.5f, 150, 31);
                    HardButton.SetOffset(-75, 75);
                    HardButton.Click += new EventHandler(OnDifficulty);

                    Button cancelButton = dialog.AddButton(cancelID, "Cancel",
                        0.5f, 0.5f, 73, 31);
                    cancelButton.SetOffset(-36, 150);
                    cancelButton.Click += new EventHandler(OnCancelClicked);
                }

                // Sets up the inherited error window and dialog, which Render and the mouse
                // handlers use whenever showError is set.
                LoadErrorComponents();
                InitializeDeviceObject(enGameForm.Device);

                // These subscriptions must be matched by the removals in Dispose.
                lobbyGameMode.Network.PlayerConnected +=
                    new enNetwork.PlayerEventHandler(OnNetworkPlayerConnected);
                lobbyGameMode.Network.PlayerDropped +=
                    new enNetwork.PlayerEventHandler(OnNetworkPlayerDropped);
                lobbyGameMode.Network.PlayerUpdated +=
                    new enNetwork.PlayerEventHandler(OnNetworkPlayerUpdated);

                // Seeds the list with players already known, storing each NetworkID as the item
                // data that the drop and update handlers match on.
                if (!skirmish)
                {
                    for (int i = 0; i < Player.NumPlayers; i++)
                    {
                        players.AddItem(Player.Players[i].Name,
                            Player.Players[i].NetworkID);
                    }
                }
            }

            public override void Render()
            {
                // Fixed-function state for the 2D UI: position-textured vertices from
                // vertexBuffer, identity transforms, no lighting, and source-alpha blending so
                // textures with transparency show the layer beneath.
                Device device = enGameForm.Device.D3DDevice;

                device.VertexFormat = CustomVertex.PositionTextured.Format;
                device.SetStreamSource(0, vertexBuffer, 0);

                device.RenderState.CullMode = Cull.CounterClockwise;

                device.Transform.World = Matrix.Identity;
                device.Transform.View = Matrix.Identity;
                device.Transform.Projection = Matrix.Identity;

                device.RenderState.Lighting = false;

                device.RenderState.SourceBlend = Blend.SourceAlpha;
                device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
                device.RenderState.AlphaBlendEnable = true;

                RecurseRender(UIWindows[0] as UIWindow, device);

                // A single elapsed time is read once per frame and shared by the main dialog and
                // the error dialog.
                float elapsedTime = (float)FrameworkTimer.GetElapsedTime();
                RecurseRender(UIWindows[0] as UIWindow, device);
                dialog.OnRender(elapsedTime);

                // The error overlay is drawn last so it sits on top of the lobby.
                if (showError)
                {
                    RecurseRender(errorWindow, device);
                    errorDialog.OnRender(elapsedTime);
                }
            }

            void OnCancelClicked(object sender, EventArgs e)
            {
                // Only raises the mode's Quit flag; the screen is left by whatever code reads that
                // flag.
                lobbyGameMode.Quit = true;
            }

            /// <summary>
            /// While an error is shown, the error dialog takes the mouse event and the lobby dialog
            /// never sees it.
            /// </summary>
            public void OnMouseDown(MouseEventArgs args)
            {
                if (showError)
                {
                    errorDialog.OnMouseDown(args);
                    return;
                }
                dialog.OnMouseDown(args);
            }

            public void OnMouseMove(MouseEventArgs args)
            {
                if (showError)
                {
                    errorDialog.OnMouseMove(args);
                    return;
                }
                dialog.OnMouseMove(args);
            }

            public void OnMouseUp(MouseEventArgs args)
            {
                if (showError)
                {
                    errorDialog.OnMouseUp(args);
                    return;
                }
                dialog.OnMouseUp(args);
            }

            public void OnKeyDown(KeyEventArgs args)
            {
                Keys key = args.KeyCode;
                // F7 calls ShowError, and the key is still passed on to the dialog afterwards.
                if (key == Keys.F7)
                    ShowError("lobby", false);
                dialog.OnKeyDown(args);
            }

            public void OnKeyUp(KeyEventArgs args)
            {
                dialog.OnKeyUp(args);
            }

            public void OnKeyPressed(KeyPressEventArgs args)
            {
                dialog.OnKeyPressed(args);
            }
            /// <summary>
            /// Collects the NetworkIDs in Player.Players order and broadcasts them in one
            /// LoadGameMessage to all players; nothing is sent unless isHost was set in the
            /// constructor.
            /// </summary>
            void OnStartClicked(object sender, EventArgs args)
            {
                if (isHost)
                {
                    int[] networkIDs = new int[Player.NumPlayers];
                    for (int i = 0; i < Player.NumPlayers; i++)
                    {
                        networkIDs[i] = Player.Players[i].NetworkID;
                    }
                    lobbyGameMode.Network.SendMessage(new LoadGameMessage(networkIDs), enNetwork.AllPlayers);
                }
            }

            void OnKickClicked(object sender, EventArgs e)
            {

            }

            void OnDifficulty(object sender, EventArgs e)
            {
                // Each check is independent, so only the one matching the clicked button's ID
                // applies; for example, Medium has ID 7, matches MedID and sets
                // GameDifficulty.Medium.
                Button btn = sender as Button;

                if (btn.ID == EasyID)
                    lobbyGameMode.Difficulty = GameDifficulty.Easy;
                if (btn.ID == MedID)
                    lobbyGameMode.Difficulty = GameDifficulty.Medium;
                if (btn.ID == HardID)
                    lobbyGameMode.Difficulty = GameDifficulty.Hard;

                // Once the difficulty is stored, the same start path as the Start button is taken.
                OnStartClicked(null, new EventArgs());
            }


            void OnNetworkPlayerConnected(enNetwork sender, int playerNetworkID)
            {

            }

            void OnNetworkPlayerDropped(enNetwork sender, int playerNetworkID)
            {
                // In skirmish the players list is null, so there is nothing to remove.
                if (skirmish)
                    return;

                // Linear search on ItemData; only the first entry with this network ID is removed.
                for (int i = 0; i < players.NumberItems; i++)
                {
                    if ((int)players[i].ItemData == playerNetworkID)
                    {
                        players.RemoveAt(i);
                        break;
                    }
                }
            }

            void OnNetworkPlayerUpdated(enNetwork sender, int playerNetworkID)
            {
                if (skirmish)
                    return;

                // An update is handled as remove-then-add, so the updated player's entry moves to
                // the end of the list; for example, updating the first of three entries leaves it
                // third.
                for (int i = 0; i < players.NumberItems; i++)
                {
                    if ((int)players[i].ItemData == playerNetworkID)
                    {
                        players.RemoveAt(i);
                        break;
                    }
                }

                // Reads the player's current name from the network's records for the re-added
                // entry.
                Player player =
                        (Player)sender.FindPlayerByNetworkID(playerNetworkID);

                players.AddItem(player.Name, playerNetworkID);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Removing a freshly built delegate works because C# delegates with the same
                    // target and method compare equal, so the handlers added in the constructor
                    // are detached.
                    lobbyGameMode.Network.PlayerConnected -=
                        new enNetwork.PlayerEventHandler(OnNetworkPlayerConnected);
                    lobbyGameMode.Network.PlayerDropped -=
                        new enNetwork.PlayerEventHandler(OnNetworkPlayerDropped);
                    lobbyGameMode.Network.PlayerUpdated -=
                        new enNetwork.PlayerEventHandler(OnNetworkPlayerUpdated);
                }
                base.Dispose(disposing);
            }
        }
    }
}
