//	FILE:	GrenadeParticleSystem.cs
//	DESC:	System to render grenade particles.

using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Particle system that renders grenades launched by the riot cop.
	/// </summary>
	public partial class GrenadeParticleSystem : enParticleSystem
	{
		private enModel model = null;
		private enMotion motion = null;
		private ArrayList grenades = new ArrayList(50);

		/// <summary>
		/// Null until Initialize runs, so Instance must not be used before then.
		/// </summary>
		private static GrenadeParticleSystem instance = null;
		/// <summary>
		/// Call once to create instance.
		/// </summary>
		public static void Initialize()
		{
			instance = new GrenadeParticleSystem();
			// Registered with the manager so it is updated and rendered; calling Initialize twice
			// would register a second system.
			enParticleSystemManager.Instance.AddParticleSystem(instance);
		}

		/// <summary>
		/// Returns the single instance of this class.
		/// </summary>
		public static GrenadeParticleSystem Instance { get { return instance; } }		

		/// <summary>
		/// Creates a grenade for this system to manage, given the start and end positions in world coords
		/// </summary>
		public void AddGrenade(CubeFace cubeFace, Vector3 start, Vector3 end)
		{
			// Every grenade shares the single model and motion loaded in the constructor.
			grenades.Add(new Grenade(cubeFace, start, end, model, motion));
		}

		/// <summary>
		/// Embeds all the information about each grenade being managed.
		/// </summary>
		private partial class Grenade
		{
			public Vector3 Position = new Vector3(); // in world coordinates
			public Vector3 Velocity = new Vector3(); // in world coordinates
			public Vector3 End = new Vector3(); // in world coordinates
									  
			public enModelInstance ModelInstance = null;
				
			private const float TIMEOUT = 6.0f;
			private float startTime = 0.0f;
			private CubeFace cubeFace = null;
			private Vector3 endInFaceCoordinates = new Vector3();

			private Vector3 angles = new Vector3();
			private Vector3 angularVelocities = new Vector3();

			public bool Update()
			{
				Position += Velocity;
				angles += angularVelocities;
				// Each angle is reset to 0 once it passes a full turn, so it stays within about 0
				// to 2π plus one step.
				if (angles.X > Angle.TwoPI) angles.X = 0;
				if (angles.Y > Angle.TwoPI) angles.Y = 0;
				if (angles.Z > Angle.TwoPI) angles.Z = 0;

				Matrix rotationMatrix = Matrix.RotationYawPitchRoll(angles.Y, angles.X, angles.Z);
				ModelInstance.WorldTransform = Matrix.Multiply(rotationMatrix, Matrix.Translation(Position));

				// Within one unit of the target (squared length below 1) counts as arrival.
				if ((Position-End).LengthSq() < 1.0f)
				{
					// The cloud is placed at the landing point in face coordinates, raised by its
					// radius so it rests on the face.
					Vector3 tearGasStart = new Vector3(endInFaceCoordinates.X, GameSettings.Instance.TearGasCloudRadius, endInFaceCoordinates.Z);
					enParticleSystemManager.Instance.AddParticleSystem(new TearGasParticleSystem(cubeFace, tearGasStart));
					return true;
				}

				// Even a grenade that never gets close to its end is removed after 6 seconds.
				return enGameForm.CurrentGameMode.CurrentTime - startTime >= TIMEOUT;
			}
		}

		private GrenadeParticleSystem()
		{
			model = enGameForm.ResourceManager.CreateModel(new enModelID("Models",
				"Grenade.mdl"));

			motion = model.LoadMotion("Idle");

			// Also set again before each draw in Render.
			model.Materials[0].Diffuse = Color.Black;

			InitializeDeviceObject(enGameForm.Device);
			RestoreDeviceObject(enGameForm.Device);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		// don't need anything from these
		public override void InitializeDeviceObject(enDevice device) {}
		public override void RestoreDeviceObject(enDevice device) {}
		public override void InvalidateDeviceObject(enDevice device) {}
		public override void DeleteDeviceObject(enDevice device) {}

		/// <summary>
		/// Renders all grenades.
		/// </summary>
		protected override void Render()
		{
			// Nothing is drawn while no grenades are in flight.
			if (grenades.Count > 0)
			{
				// get the instances
				ArrayList instances = new ArrayList(grenades.Count);
				for (int i = 0; i < grenades.Count; i++) instances.Add(((Grenade)grenades[i]).ModelInstance);

				model.Materials[0].Diffuse = Color.Black;

				// Clears any texture left bound by an earlier draw.
				enGameForm.Device.D3DDevice.SetTexture(0, null);
				enModel.DrawInstances(instances, enGameForm.CurrentGameMode.CurrentTime,
					enGameForm.CurrentGameMode.FrameNumber, null, enModel.DrawFlags.PreventSorting);
			}
		}

		/// <summary>
		/// Always returns false so that the system stays alive.
		/// </summary>
		protected override bool Update()
		{
			// update grenades and remove any that have hit their target or are too long on the wing
			for (int i = 0; i < grenades.Count; i++)
			{
				Grenade grenade = (Grenade)grenades[i];
				if (grenade.Update())
				{
					// Decrementing i after removal keeps the next grenade, which has shifted into
					// slot i, from being skipped.
					grenades.RemoveAt(i--);
				}
			}

			// The system itself is never removed; only its grenades are.
			return false;
		}
	}
}
