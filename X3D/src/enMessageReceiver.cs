namespace X3D
{
   /// <summary>
    /// Base class for objects that receive message
    /// </summary>
    public abstract class enMessageReceiver : enRefCountedObject
    {
        /// <summary>
        /// Single entry point through which the scheduler delivers both immediate and delayed
        /// messages.
        /// </summary>
        public abstract void SendMessage(enAIMessage msg);
    }
}
