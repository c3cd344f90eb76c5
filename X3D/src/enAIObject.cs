/*
 * Ties an AI object to a state machine: the constructor obtains this object's own
 * enStateMachineState from the machine, and each incoming message goes to the machine together
 * with that state.
 */
namespace X3D
{
    /// <summary>
    /// Base class for AI objects,
    /// receive messages and thinks!
    /// </summary>
    public abstract class enAIObject : enMessageReceiver
    {
        int id;
        enStateMachine stateMachine;
        enStateMachineState stateMachineState;

        protected enAIObject(int id, enStateMachine stateMachine)
        {
            this.id= id;
            this.stateMachine = stateMachine;
            // Runs before any subclass constructor body, so CreateState receives a partly built
            // object.
            this.stateMachineState = stateMachine.CreateState(this);
        }

        public int ID
        {
            get{ return id; }
        }

        public enStateMachine StateMachine
        {
            get{ return stateMachine; }
        }

        public override void SendMessage(enAIMessage msg)
        {
            stateMachine.SendMessage(stateMachineState, msg);
        }


        public abstract void AIUpdate();
    }
}
