namespace X3D
{
    /// <summary>
    /// General finite state machine
    /// </summary>
    public abstract class enStateMachine
    {
        /// <summary>
        /// Abstact base state for state machines
        /// </summary>
        public abstract class State
        {
            /// <summary>
            /// Owning machine, fixed at construction.
            /// </summary>
            enStateMachine stateMachine;

            /// <summary>
            /// State update.
            /// </summary>
            /// <param name="state">Host AI object reference.</param>
            public abstract void Update(enStateMachineState state);

            /// <summary>
            /// Called by state machine when host have entered this state.
            /// </summary>
            protected abstract void OnStateEntered(enStateMachineState state);

            /// <summary>
            /// Called by state machine when host has received message.
            /// </summary>
            /// <param name="state">Host AI object.</param>
            /// <param name="msg">The message.</param>
            /// <returns>True if message has been handled; otherwise false;</returns>
            protected abstract bool OnMessageReceived(enStateMachineState state, enAIMessage msg);
         
            /// <summary>
            /// Called by state machine when host has left this state.
            /// </summary>
            /// <param name="state">Host AI object.</param>
            protected abstract void OnStateLeft(enStateMachineState state);

            protected State(enStateMachine stateMachine)
            {
                this.stateMachine = stateMachine;               
            }

            /// <summary>
            /// Gets state machine reference.
            /// </summary>
            public enStateMachine StateMachine
            {
                get {
                    return stateMachine; }
            }

            /// <summary>
            /// Called by state machine when host have entered this state.
            /// </summary>
            /// <param name="state"></param>
            internal void StateEntered(enStateMachineState state)
            {
                OnStateEntered(state);
            }

            /// <summary>
            /// Called by state machine when host has received message.
            /// </summary>
            /// <param name="state">Host AI object.</param>
            /// <param name="msg">The message.</param>
            /// <returns>True if message has been handled; otherwise false;</returns>
            internal bool SendMessage(enStateMachineState state, enAIMessage msg)
            {
                return OnMessageReceived(state, msg);
            }

            /// <summary>
            /// Called by state machine when host has left this state.
            /// </summary>
            /// <param name="state">Host AI object.</param>
            internal void StateLeft(enStateMachineState state)
            {
                OnStateLeft(state);
            }
        }

        /// <summary>
        /// Indexed by state ID; stays null until a subclass calls Initialize.
        /// </summary>
        State[] states = null;

        /// <summary>
        /// -1 until Initialize sets a real starting state.
        /// </summary>
        int startingState = -1;

        protected enStateMachine()
        {}

        /// <summary>
        /// Creates state for host object.
        /// </summary>
        /// <param name="aiObject">The host object.</param>
        /// <returns>The created <see cref="enStateMachineState"/></returns>
        public abstract enStateMachineState CreateState(enAIObject aiObject);
       

        /// <summary>
        /// Inital-sets the state machine state to default state.
        /// Called when host object is first created.
        /// </summary>
        /// <param name="state">Host AI object.</param>
        public void InitializeState(enStateMachineState state)
        {
            // Must come after Initialize, or startingState is -1 and states is null.
            SwitchToState(state, startingState);
        }
                
        /// <summary>
        /// Leave runs before CurrentState changes and Enter after, so each callback sees its own
        /// state as current.
        /// </summary>
        public virtual void SwitchToState(enStateMachineState state,int stateID)
        {
            // A fresh host has CurrentState -1, so it has no state to leave.
            if (state.CurrentState >= 0)
            {
                states[state.CurrentState].StateLeft(state);
            }

            state.CurrentState = stateID;

            // No range check; an ID outside the states array throws.
            states[state.CurrentState].StateEntered(state);
        }

        /// <summary>
        /// Performs host-object states' think update.
        /// </summary>
        /// <param name="state">Host AI object.</param>
        public void Update(enStateMachineState state)
        {
            // Requires that the host was initialized, since CurrentState -1 would index out of
            // range.
            states[state.CurrentState].Update(state);
        }
        
        /// <summary>
        /// Subclasses set their state table and starting ID here before any host is initialized.
        /// </summary>
        protected void Initialize(State[] states, int startingState)
        {
            this.states = states;
            this.startingState = startingState;
        }

        protected State [] States
        {
            get { return states; }
       
        }

        protected int StartingState
        {
            get{ return startingState; }
        }
        
        /// <summary>
        /// Default ignores messages the current state returns false for.
        /// </summary>
        protected virtual void OnUnhandledMessageReceived(enStateMachineState state,
            enAIMessage msg)
        {
        }
       
        /// <summary>
        /// Called by host AI object to send message
        /// </summary>
        /// <param name="state"></param>
        /// <param name="msg"></param>
        internal void SendMessage(enStateMachineState state, enAIMessage msg)
        {          
            // Only the current state sees the message; the machine gets it only when that state
            // declines it.
            if (!states[state.CurrentState].SendMessage(state, msg))
            {
                OnUnhandledMessageReceived(state,msg);
            }
        }        
    }


    /// <summary>
    /// Abstract class for state 
    /// </summary>
    public abstract class enStateMachineState
    {
        /// <summary>
        /// ID of the current state.
        /// </summary>
        public int CurrentState = -1;

        /// <summary>
        /// A new state starts with CurrentState -1, meaning no state entered yet.
        /// </summary>
        public enStateMachineState()
        {}
    }
}
