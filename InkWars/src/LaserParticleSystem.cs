//	FILE:	LaserParticleSystem.cs
//	DESC:	System to manage the laser particles spit by the soldiers.

using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Particle system used to render lasers.
	/// </summary>
	public class LaserParticleSystem : enParticleSystem
	{
		private ArrayList laserBeams = new ArrayList(200);
		/// <summary>
		/// Capacity in vertices; each beam takes two, so 200 vertices hold 100 beams.
		/// </summary>
		private int maxVerts = 200;
		private VertexBuffer vb = null;

		private static LaserParticleSystem instance = null;
		/// <summary>
		/// Call once to create instance.
		/// </summary>
		public static void Initialize()
		{
			instance = new LaserParticleSystem();
			enParticleSystemManager.Instance.AddParticleSystem(instance);
		}

		/// <summary>
		/// Returns the single instance of this class.
		/// </summary>
		public static LaserParticleSystem Instance { get { return instance; } }

		/// <summary>
		/// Laser beams used to initialize position.
		/// </summary>
		/// <param name="start">In world coordinates.</param>
		/// <param name="end">In world coordinates.</param>
		public void AddLaserBeam(Vector3 start, Vector3 end)
		{
			laserBeams.Add(new LaserBeam(start, end));
		}

		/// <summary>
		/// Embeds all the information used to track a laser.
		/// </summary>
		private class LaserBeam
		{
			public const float TIMEOUT = 5.0f;

			public float StartTime = 0.0f;

			public Vector3 Position;
			public Vector3 End;
			public Vector3 Velocity;

			public LaserBeam(Vector3 start, Vector3 end)
			{
				Position = start;
				End = end;
				// Moves 45 units per second, scaled by the time step, so each Update advances one
				// step's distance.
				Velocity = Vector3.Scale(Vector3.Normalize(end-start), 45.0f * enGameForm.CurrentGameMode.TimeStep);
				StartTime = enGameForm.CurrentGameMode.CurrentTime;
			}
		}

		private LaserParticleSystem()
		{
			InitializeDeviceObject(enGameForm.Device);
			RestoreDeviceObject(enGameForm.Device);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override void InitializeDeviceObject(enDevice device) {}
		public override void RestoreDeviceObject(enDevice device)
		{
			// Pool.Default buffers are lost when the device resets, so they are rebuilt in
			// RestoreDeviceObject.
			vb = new VertexBuffer(typeof(CustomVertex.PositionColored), maxVerts, device.D3DDevice,
				Usage.Dynamic | Usage.WriteOnly, VertexFormats.Diffuse | VertexFormats.Position, Pool.Default);
		}
		public override void InvalidateDeviceObject(enDevice device)
		{
			enHelpers.SafeDispose(vb);
			vb = null;
		}
		public override void DeleteDeviceObject(enDevice device) {}
      
		protected override void Render()
		{
			if (laserBeams.Count > 0)
			{
				if (laserBeams.Count*2 > maxVerts) // if need more data store
				{
					// Grows by at least 50 vertices, e.g. 120 beams need 240 vertices, so 200
					// becomes 250.
					maxVerts += Math.Max(laserBeams.Count*2 - maxVerts, 50);
					// The buffer has a fixed size, so growing it means disposing it and creating a
					// new one.
					InvalidateDeviceObject(enGameForm.Device);
					RestoreDeviceObject(enGameForm.Device);
				}

				// Discard hands back a fresh buffer, so every vertex in use is rewritten below.
				CustomVertex.PositionColored[] vertices = (CustomVertex.PositionColored[])vb.Lock(0, LockFlags.Discard);
				try
				{
					for (int i = 0; i < laserBeams.Count; i++)
					{
						LaserBeam beam = (LaserBeam)laserBeams[i];
						vertices[2*i].Position = beam.Position;
						vertices[2*i].Color = Color.Red.ToArgb();

						// the second vertex trails one unit behind the beam, opposite to its direction of flight
						Vector3 directionOfFlight = Vector3.Scale(Vector3.Normalize(beam.Velocity), -1);
						vertices[2*i+1].Position = beam.Position + directionOfFlight;
						vertices[2*i+1].Color = Color.Red.ToArgb();
					}
				} finally
				{
					vb.Unlock();
				}

				Device device = enGameForm.Device.D3DDevice;
				device.VertexFormat = VertexFormats.Diffuse | VertexFormats.Position;
				device.SetStreamSource(0, vb, 0);

				device.SetTexture(0, null);		
				device.Transform.World = Matrix.Identity;
				device.Transform.View = enGameForm.Device.CurrentContext.Camera.CombinedMatrix;
				// The camera's combined matrix goes into View, so Projection is reset to identity
				// to avoid applying it twice.
				device.Transform.Projection = Matrix.Identity;
				device.RenderState.Lighting = false;
				// A LineList uses two vertices per line, so the line count equals the beam count.
				device.DrawPrimitives(PrimitiveType.LineList, 0, laserBeams.Count);
			}
		}

		/// <summary>
		/// Always returns false so that the system stays alive.
		/// </summary>
		protected override bool Update()
		{			
			for (int i = 0; i < laserBeams.Count; i++)
			{
				LaserBeam beam = (LaserBeam)laserBeams[i];
				beam.Position += beam.Velocity;

				// A beam goes when it is within one unit of its end or has lived for 5 seconds.
				if ((beam.Position-beam.End).LengthSq() < 1.0f || enGameForm.CurrentGameMode.CurrentTime - beam.StartTime >= LaserBeam.TIMEOUT)
				{
					// Step i back so the element that shifted into slot i is still updated.
					laserBeams.RemoveAt(i--);
				}
			}

			return false;
		}
	}
}
