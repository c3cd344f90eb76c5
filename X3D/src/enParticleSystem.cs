namespace X3D
{	
	#region Abstract enParticleSystem
	public abstract class enParticleSystem : enDisposableObject, enIDeviceObject
	{
		#region enIDeviceObject Members

		// NOTE: we have to define these methods as public, even though we want them
		// to be internal in the concrete implementation, because interface members
		// can not define an access-level, so they'll always be public when used
		// in a concrete implementation

		public abstract void InitializeDeviceObject(enDevice device);
		public abstract void RestoreDeviceObject(enDevice device);
		public abstract void InvalidateDeviceObject(enDevice device);
		public abstract void DeleteDeviceObject(enDevice device);

		#endregion

		protected abstract void Render();
		protected abstract bool Update();


		protected enParticleSystem()
		{
		}

		// internal wrapper to the _really_ private virtual update/render methods
		internal void DoRender()
		{
			Render();
		}
		internal bool DoUpdate()
		{
			return Update();
		}

		
		
		/// <summary>
		/// Releases the GPU resources and unregisters from the game form before the base cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				InvalidateDeviceObject(enGameForm.Device);
				DeleteDeviceObject(enGameForm.Device);
				enGameForm.Instance.UnregisterDeviceObject(this);
			}
			
			base.Dispose(disposing);
		}
	}
	#endregion
}
