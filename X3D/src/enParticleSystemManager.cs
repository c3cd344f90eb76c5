/*
 * Runs a single manager that owns a list of particle systems. Each frame Update asks every system
 * to step, and Render draws those that remain. A system whose update returns true is removed and
 * disposed. Initialize must run before Instance or Destroy is used.
 */
using System;
using System.Collections;

namespace X3D
{	
	#region enParticleSystemManager
	public class enParticleSystemManager : enDisposableObject
	{
		public static void			Initialize()			{ instance = new enParticleSystemManager(); }
		public static void			Destroy()				{ instance.Dispose(); }
		public static enParticleSystemManager Instance		{ get { return instance; } }

		public void AddParticleSystem(enParticleSystem ps)		
		{
			// Duplicates are ignored, so a system is never updated or rendered twice per frame.
			if(!particleSystems.Contains(ps))
				particleSystems.Add(ps);		
		}
		public void RemoveParticleSystem(enParticleSystem ps)	
		{
			if(particleSystems.Contains(ps))
			{
				particleSystems.Remove(ps);
				// Removal also disposes the system, so callers must not use it afterwards.
				ps.Dispose();
			}
		}
		


		public void Render()
		{			
			for(int i = 0; i < particleSystems.Count; ++i)
				((enParticleSystem)particleSystems[i]).DoRender();
		}

		public void Update()
		{
			for(int i = 0; i < particleSystems.Count; ++i)
			{
				enParticleSystem ps = (enParticleSystem)particleSystems[i];

				if(ps.DoUpdate())
				{
					// The list closes up behind the removed system, so the same index is read again.
					RemoveParticleSystem(ps);
					--i;
				}
			}
		}


		private enParticleSystemManager()
		{
		}



		protected override void Dispose(bool disposing)
		{		
			if(disposing)
			{
				// Disposes every remaining system, but the list itself is not cleared.
				foreach(enParticleSystem ps in particleSystems)
					ps.Dispose();
			}

			base.Dispose (disposing);
		}



		// members
		private static enParticleSystemManager instance = null;
		private ArrayList particleSystems = new ArrayList(10);
	}
	#endregion
}
