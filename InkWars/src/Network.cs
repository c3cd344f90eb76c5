using System;
using System.Collections;
using XNetwork;
using X3D;

namespace InkWars
{
    /// <summary>
    /// Game layer over enNetwork. It creates this game's players and messages, routes received
    /// messages to handlers or events, and tracks lobby readiness.
    /// </summary>
    public class Network : enNetwork
    {
        public delegate void MessageHandler(Network sender, enMessage msg);
        public delegate void GameStatsReceivedHandler(Network sender, GameStats gameStats);

        private static readonly string GUID = "InkWars";

        private string playerName;

        private bool isConnected = false;
        private bool isReady = false;
        /// <summary>
        /// Guarded by the players lock. It holds each ready player at most once, so its count can
        /// be compared with the player count.
        /// </summary>
        private ArrayList readyPlayers = new ArrayList(6);
        /// <summary>
        /// Filled on the network thread and drained in Update, so every access takes this list's
        /// own lock.
        /// </summary>
        private ArrayList timeStepAdjustments = new ArrayList(1);
        /// <summary>
        /// Filled on the network thread and drained by GetNextSyncMessage, so every access takes
        /// this list's own lock.
        /// </summary>
        private ArrayList syncMessages = new ArrayList(4);

        /// <summary>
        /// While true, join requests are rejected, and dropped players are marked inactive instead
        /// of being removed.
        /// </summary>
        public bool IsPlaying = false;

        public Network(string playerName) : base(Network.GUID)
        {
            this.playerName = playerName;
        }

        // Load game event -- fired when "load game" message is received
        private event MessageHandler LoadGameEvent;

        public event MessageHandler LoadGame { add { LoadGameEvent += value; } remove { LoadGameEvent -= value; } }

        public bool IsReady
        {
            get { return isReady; }
            set
            {
                // Setting this to false sends nothing.
                isReady = value;

                // If the user just marked themselves as ready,
                // send a ready message to the host.  Note that
                // if THIS instance is the host, just add itself
                // to the list without the ready message
                if (isReady)
                {
                    if (IsHost)
                    {
                        lock (players)
                        {
                            // The Contains check keeps the host from being counted twice if the
                            // flag is set to true again.
                            if (!readyPlayers.Contains(Player.InteractivePlayer))
                                readyPlayers.Add(Player.InteractivePlayer);
                            StartGameIfEveryoneIsReady();
                        }
                    }
                    else
                    {
                        ReadyMessage readyMessage = new ReadyMessage(null);
                        SendMessage(readyMessage, HostNetworkID);
                    }
                }
            }
        }

        public bool IsConnected { get { return isConnected; } }

        // Start game event -- fired when "start game" message is received.
        // This event is also called if HOST starts the game
        private event MessageHandler StartGameEvent;

        public event MessageHandler StartGame { add { StartGameEvent += value; } remove { StartGameEvent -= value; } }

        // Command event -- fired when a completed command is received from someone
        private event MessageHandler CommandReceivedEvent;

        public event MessageHandler CommandReceived { add { CommandReceivedEvent += value; } remove { CommandReceivedEvent -= value; } }

        // Player updated event -- fired when a remote player sends an update player message.
        private event PlayerEventHandler PlayerUpdatedEvent;

        public event PlayerEventHandler PlayerUpdated { add { PlayerUpdatedEvent += value; } remove { PlayerUpdatedEvent -= value; } }
    
        // Get the next sync message available (that we haven't processed yet)
        public SyncMessage GetNextSyncMessage()
        {
            lock (syncMessages)
            {
                if (syncMessages.Count > 0)
                {
                    SyncMessage msg = (SyncMessage) syncMessages[0];
                    syncMessages.RemoveAt(0); // discard this message since we're processing it now
                    return msg;
                }
            }
            return null;       
        }

        // Stats received event -- fired when a game stats message is received
        private event GameStatsReceivedHandler GameStatsReceivedEvent;

        public event GameStatsReceivedHandler GameStatsReceived { add { GameStatsReceivedEvent += value; } remove { GameStatsReceivedEvent -= value; } }

        /// <summary>
        /// Applies queued time step changes whose frame has been reached, then runs the base
        /// update.
        /// </summary>
        public override void Update()
        {
            MultiplayerGameMode gameMode = enGameForm.CurrentGameMode as MultiplayerGameMode;
            if (gameMode != null)
            {
                // Check for pending timestep updates
                lock (timeStepAdjustments)
                {
                    for (int i = 0; i < timeStepAdjustments.Count; i++)
                    {
                        TimeStepUpdateMessage msg = (TimeStepUpdateMessage) timeStepAdjustments[i];
                        // Uses <= so that a change for a frame already passed is applied at once
                        // instead of staying queued.
                        if (msg.FrameToChange <= gameMode.FrameNumber)
                        {
                            gameMode.TimeStep = msg.NewTimeStep;
                            gameMode.CommandFrameDelay = (uint) msg.NewFrameDelay;
                            // The i-- keeps the index on the element that shifted into the removed
                            // slot.
                            timeStepAdjustments.RemoveAt(i--);
                        }
                    }
                }
            }

            base.Update();
        }

        // Create server and client player instances
        protected override enPlayer CreatePlayer(int networkID)
        {
            lock (players)
            {
                Player player = new Player(networkID, true);
                enConsole.WriteLine(String.Format("Player {0} ({1}) created.", player.ID, player.NetworkID));
                return player;
            }
        }

        protected override enGameInfo CreateGameInfo()
        {
            return new enGameInfo();
        }

        /// <summary>
        /// Maps a wire type to an empty message that then reads its own payload. An unknown type
        /// yields null.
        /// </summary>
        protected override enMessage CreateMessage(int type, enPlayer sender)
        {
            switch ((MessageType) type)
            {
                case MessageType.Welcome: return new WelcomeMessage((Player) sender);
                case MessageType.LoadGame: return new LoadGameMessage((Player) sender);
                case MessageType.Ready: return new ReadyMessage((Player) sender);
                case MessageType.StartGame: return new StartGameMessage((Player) sender);
                case MessageType.Command: return new CommandMessage((Player) sender);
                case MessageType.TimeStepUpdate: return new TimeStepUpdateMessage((Player) sender);
                case MessageType.TimeStepReport: return new TimeStepReportMessage((Player)sender);
                case MessageType.NewPlayer: return new NewPlayerMessage((Player)sender);
                case MessageType.UpdatePlayer: return new UpdatePlayerMessage((Player)sender);
                case MessageType.PlayerDropped: return new PlayerDroppedMessage((Player)sender);
                case MessageType.GameStats: return new GameStatsMessage((Player) sender);
                case MessageType.Sync: return new SyncMessage((Player) sender);
            }

            return null;
        }

        protected override void OnMessageReceived(enMessage message, bool firstMessageFromSender)
        {
            switch ((MessageType) message.Type)
            {
                case MessageType.Welcome: ProcessWelcomeMessage((WelcomeMessage) message); break;
                case MessageType.LoadGame: ProcessLoadGameMessage((LoadGameMessage) message); break;
                case MessageType.Ready: ProcessReadyMessage((ReadyMessage) message); break;
                case MessageType.StartGame: ProcessStartGameMessage((StartGameMessage) message); break;
                case MessageType.Command: ProcessCommandMessage((CommandMessage) message); break;
                case MessageType.TimeStepUpdate: ProcessTimeStepUpdateMessage((TimeStepUpdateMessage) message); break;
                case MessageType.TimeStepReport: ProcessTimeStepReportMessage((TimeStepReportMessage) message); break;
                case MessageType.NewPlayer: ProcessNewPlayerMessage((NewPlayerMessage)message); break;
                case MessageType.UpdatePlayer: ProcessUpdatePlayerMessage((UpdatePlayerMessage)message, firstMessageFromSender); break;
                case MessageType.PlayerDropped: ProcessPlayerDroppedMessage((PlayerDroppedMessage)message); break;
                case MessageType.GameStats: ProcessGameStatsMessage((GameStatsMessage) message); break;
                case MessageType.Sync: ProcessSyncMessage((SyncMessage) message); break;
            }
        }

        // Process welcome message
        private void ProcessWelcomeMessage(WelcomeMessage msg)
        {
            lock (players)
            {
                enConsole.WriteLine(String.Format("Welcome: HostNetworkID = {0}, MyNetworkID = {1}", msg.HostNetworkID, msg.YourNetworkID));
                
                // The host and own network IDs are stored before the interactive player is looked
                // up by ID.
                HostNetworkID = msg.HostNetworkID;
                OurID = msg.YourNetworkID;
                Player.InteractivePlayer = (Player) FindPlayerByNetworkID(msg.YourNetworkID);
                Player.InteractivePlayer.Name = playerName;

                // Let everyone know our name
                enConsole.WriteLine("Sending update to all players...");
                UpdatePlayerMessage updateMsg = new UpdatePlayerMessage(msg.YourNetworkID, playerName);
                SendMessage(updateMsg, AllPlayers);
            }
        }

        // Process load message
        private void ProcessLoadGameMessage(LoadGameMessage msg)
        {
            enConsole.WriteLine(String.Format("Loading game."));
            if (LoadGameEvent != null)
            {
                LoadGameEvent(this, msg);
            }
        }

        // Process ready message
        private void ProcessReadyMessage(ReadyMessage msg)
        {
            // Only the host collects readiness; clients ignore ready messages.
            if (IsHost)
            {
                lock (players)
                {
                    // A repeated ready message from the same sender is not counted twice.
                    if (!readyPlayers.Contains(msg.Sender))
                        readyPlayers.Add(msg.Sender);
                    enConsole.WriteLine(String.Format("Player {0} ({1}) is ready.", ((Player) msg.Sender).Name, msg.Sender.NetworkID));
                    StartGameIfEveryoneIsReady();
                }
            }
        }

        // Process start game message
        private void ProcessStartGameMessage(StartGameMessage msg)
        {
            enConsole.WriteLine(String.Format("Starting game."));
            // The time step is applied before the handlers run, so they already see the host's
            // value.
            enGameForm.CurrentGameMode.TimeStep = msg.TimeStep;
            if (StartGameEvent != null)
            {
                StartGameEvent(this, msg);
            }
        }

        // Process command message
        private void ProcessCommandMessage(CommandMessage msg)
        {
            if (CommandReceivedEvent != null)
            {
                CommandReceivedEvent(this, msg);
            }
        }

        // Process time step update message
        private void ProcessTimeStepUpdateMessage(TimeStepUpdateMessage msg)
        {
            enConsole.WriteLine(String.Format("Queueing timestep update for frame {0}", msg.FrameToChange));
            lock (timeStepAdjustments)
            {
                timeStepAdjustments.Add(msg);
            }
        }

        // Process time step report message
        private void ProcessTimeStepReportMessage(TimeStepReportMessage msg)
        {
        }

        // Process new player message
        private void ProcessNewPlayerMessage(NewPlayerMessage msg)
        {
            lock (players)
            {
                Player player = (Player)FindPlayerByNetworkID(msg.NetworkID);

                // Only clients reply, and the reply goes to the network ID carried by the message.
                if (!IsHost)
                {
                    // Send the host a welcome message immediately
                    UpdatePlayerMessage response = new UpdatePlayerMessage(Player.InteractivePlayer.NetworkID, Player.InteractivePlayer.Name);
                    SendMessage(response, msg.NetworkID);
                }

                enConsole.WriteLine(String.Format("Player {0} ({1}) connected.", player.ID, player.NetworkID));
            }
        }

        // Process update player message
        private void ProcessUpdatePlayerMessage(UpdatePlayerMessage msg, bool firstMessageFromSender)
        {
            lock (players)
            {
                Player player = (Player) FindPlayerByNetworkID(msg.NetworkID);
                // Replying only to a sender's first message keeps two peers from answering each
                // other without end.
                if (firstMessageFromSender)
                {
                    // Send our info directly to the player who is requesting it
                    enConsole.WriteLine(String.Format("UpdatePlayerMessage -> first message from player {0}", msg.Sender.NetworkID));
                    UpdatePlayerMessage response = new UpdatePlayerMessage(Player.InteractivePlayer.NetworkID, Player.InteractivePlayer.Name);
                    SendMessage(response, msg.Sender.NetworkID);
                }
                player.Name = msg.Name;
                enConsole.WriteLine(String.Format("Player {0} updated: {1} ({2})", player.ID, player.Name, player.NetworkID));

                if (PlayerUpdatedEvent != null)
                {
                    // The event receives the sender's network ID.
                    PlayerUpdatedEvent(this, msg.Sender.NetworkID);
                }
            }
        }

        // Process player dropped message
        private void ProcessPlayerDroppedMessage(PlayerDroppedMessage msg)
        {
            // The host handles drops in OnPlayerDropped, so it skips this message.
            if (IsHost)
                return;

            lock (players)
            {
                Player player = (Player)FindPlayerByNetworkID(msg.NetworkID);
                // During play the player is kept but marked inactive; in the lobby it is removed
                // outright.
                if (IsPlaying)
                {
                    player.IsActive = false;
                    Player.UpdateActivePlayers();
                }
                else
                {
                    Player.RemovePlayer(player);
                }
                enConsole.WriteLine(String.Format("{0} ({1}) dropped.", player.Name, player.NetworkID));
            }
        }

        // Process game stats message
        private void ProcessGameStatsMessage(GameStatsMessage msg)
        {
            if (GameStatsReceivedEvent != null)
            {
                GameStatsReceivedEvent(this, msg.GameStats);
            }
        }

        // Process sync message
        private void ProcessSyncMessage(SyncMessage msg)
        {
            // Only clients queue sync messages; the host ignores them.
            if (IsHost)
                return;

            lock (syncMessages)
            {
                // Even if we don't process this message yet, save it for later processing
                syncMessages.Add(msg); // We can't process it here since it would be processed by the network thread
            }                    
        }

        // Handle a join request -- allow only if we're not playing already
        protected override void OnJoinRequestReceived(JoinRequestArgs args)
        {
            // The base class decides first. This override can only turn an acceptance into a
            // rejection.
            base.OnJoinRequestReceived(args);

            if (args.AcceptIt && IsPlaying)
            {
                args.AcceptIt = false;
                args.RejectionReason = "Game already in progress.";
            }
        }

        // Handler for on player connected -- send "welcome message" and request info from player
        protected override void OnPlayerConnected(enPlayer player)
        {
            lock (players)
            {
                Player winPlayer = (Player) player;
                enConsole.WriteLine(String.Format("Player {0} ({1}) connected.", winPlayer.ID, winPlayer.NetworkID));

                // Send welcome message
                // We only need to send a single welcome message, but we
                // can infer the host (or server) network ID by the
                // number of players.  If there are two players (us + the new player),
                // the host is the first player because they've just joined.  Otherwise,
                // we can use the host's networkID normally.
                WelcomeMessage welcomeMsg = new WelcomeMessage((Player.NumPlayers == 1) ? winPlayer.NetworkID : HostNetworkID, winPlayer.NetworkID);
                SendMessage(welcomeMsg, winPlayer.NetworkID);

                // Request player info from them
                UpdatePlayerMessage updateMsg = new UpdatePlayerMessage(HostNetworkID, playerName);
                SendMessage(updateMsg, winPlayer.NetworkID);
            }
        }

        // Handler for on player dropped -- send "player dropped" message to everyone else
        protected override void OnPlayerDropped(enPlayer player, string reason)
        {
            lock (players)
            {
                PlayerDroppedMessage msg = new PlayerDroppedMessage(player.NetworkID);
                this.SendMessage(msg, AllPlayers);
                // Removed so that a dropped player is not counted as ready.
                readyPlayers.Remove(player);

                Player winPlayer = (Player) player;
                if (IsPlaying)
                {
                    winPlayer.IsActive = false;
                    Player.UpdateActivePlayers();
                }
                else
                {
                    Player.RemovePlayer(winPlayer);
                }
                enConsole.WriteLine(String.Format("{0} ({1}) dropped.", player.Name, player.NetworkID));
            }
        }

        // Only called while in lobby (not during game start)
        private void StartGameIfEveryoneIsReady()
        {
            // This calls is not fired if we are the host.  We need to check here
            // for the case that all the other players are ready and then WE
            // set our ready status to true, meaning that we're the last guy to load
            lock (players)
            {
                if (readyPlayers.Count == players.Count)
                {
                    enConsole.WriteLine(String.Format("Everyone is loaded!"));
                    StartGameMessage startMsg = new StartGameMessage(1.0f / 30.0f);
                    SendMessage(startMsg, AllPlayers);
                }
            }
        }
    }
}
