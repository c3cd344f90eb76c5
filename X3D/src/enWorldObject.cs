using Microsoft.DirectX;

namespace X3D
{
    /// <summary>
    /// Represents generic game world object such as unit,
    /// structure or particle system.
    /// </summary>
    public abstract class enWorldObject : enAIObject
    {
        /// <summary>
        /// The model instance is assumed non-null, because OnReleased reaches through it.
        /// </summary>
        enModelInstance modelInstance;

        /// <summary>
        /// Public fields, so callers and Update change position and velocity directly with no
        /// notification.
        /// </summary>
        public Microsoft.DirectX.Vector3 Position;
        public Microsoft.DirectX.Vector3 Velocity;

        protected enWorldObject(int id, enStateMachine stateMachine,
            enModelInstance modelInstance) : base(id, stateMachine)
        {
            this.modelInstance = modelInstance;
        }

        /// <summary>
        /// Gets model instance.
        /// </summary>
        public enModelInstance ModelInstance
        {
            get { return modelInstance; }
        }
       

        /// <summary>
        /// On final release, this object's hold on the shared model is given back.
        /// </summary>
        protected override void OnReleased()
        {
            // Runs on every Release that drops below one, so the model can be released more than
            // once.
            modelInstance.Model.Release();
        }

         /// <summary>
        /// Controls object's updates in the game.
        /// </summary>
        public abstract void Update();
    }
}
