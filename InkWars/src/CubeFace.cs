using System;
using System.Collections;
using X3D;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace InkWars
{
	/// <summary>
	/// One of the six cube faces, acting as a room: it owns per-owner unit lists, its inkwells and
	/// gas clouds, and draws them relative to its own plane. Units are filed by owner ID, so every
	/// unit added needs a non-null owner whose ID indexes the units array.
	/// </summary>
	public class CubeFace : enDisposableObject
	{
		/// <summary>
		/// Per-face vertex buffer for rendering doodle quad
		/// </summary>
		private static Microsoft.DirectX.Direct3D.VertexBuffer doodleVB = null;

		// Unique ID, specifying one of the 6 cube faces
		private int id;

		// Properties of the face
		// Size = diameter, SizeDiv2 = sizeDiv2
		private float size;				
		/// <summary>
		/// Half the face width; local X and Z within plus or minus this value count as on the face.
		/// </summary>
		private float sizeDiv2;			

		// Plane representing the face
		private Microsoft.DirectX.Plane plane;

		// Center of the face in world space
		private Microsoft.DirectX.Vector3 center;		

		// The angle a face has in the world when
		// it is unwrapped. Also used when we get
		// foldin/unfolding animations working
		private float defaultAngle;	

		// The doodle rotation relative to the cube face.
		// Each cube face has 1 doodle
		private float doodleRotation;

		// The doodle texture
		private enTexture doodle;	

		/// <summary>
		/// Matrix that transforms a point on the cube face plane
		/// into world space
		/// </summary>
		private Microsoft.DirectX.Matrix faceToWorldTransform;

		/// <summary>
		/// Matrix that transforms a point in world space onto
		/// the cube face plane
		/// </summary>
		private Matrix invFaceToWorldTransform;

		/// <summary>
		/// Don't access this directly, use the Visible property
		/// </summary>
		private bool visible;

		/// <summary>
		/// Managing visibility
		/// </summary>
		private uint lastFrameVisibleWasCalculated;

		/// <summary>
		/// All of the units currently in this room.
		/// Units can move between rooms.
		/// </summary>
		private ArrayList[] units;

		/// <summary>
		/// All of the inkwells currently in this room.
		/// </summary>
		private ArrayList inkWells;

		private ArrayList gasClouds;

		/// <summary>
		/// Constructor; faceToWorldTransform places the face plane (XZ, centered at the origin) in the world
		/// </summary>
		public CubeFace(int id, float size, Plane plane, float doodleRotation, Matrix faceToWorldTransform, float defaultAngle, enTexture doodle)
		{
			this.id = id;
			this.size = size;
			this.sizeDiv2 = size / 2;
			this.plane = plane;
			this.doodleRotation = doodleRotation;
			this.faceToWorldTransform = faceToWorldTransform;
			this.invFaceToWorldTransform = Matrix.Invert(faceToWorldTransform);
			this.defaultAngle = defaultAngle;
			this.doodle = doodle;
			this.center = Vector3.TransformCoordinate(new Vector3(0, 0, 0), faceToWorldTransform);

			// Visibility is calculated on the first frame too
			lastFrameVisibleWasCalculated = uint.MaxValue;

			// One unit list per player, indexed by Player.ID
			units = new ArrayList[Player.MAX_PLAYERS];
			for (int i = 0; i < units.Length; i++)
			{
				units[i] = new ArrayList(20);
			}
			inkWells = new ArrayList(InkWellDefinition.NUM_INK_COLORS);
			gasClouds = new ArrayList(4);
		}

		/// <summary>
		/// Static class initializer
		/// </summary>
		public static void Initialize(float size)
		{
			// The doodle quad spans half the face: a face of size 8 gives hsz 2, so the quad runs
			// from -2 to 2.
			float hsz = size / 4.0f;

			// Reserve space for vertices
			doodleVB = new VertexBuffer(typeof(CustomVertex.PositionTextured), 4,
				enGameForm.Device.D3DDevice, 0, VertexFormats.Position | VertexFormats.Texture1, Pool.Managed);
			// The device must exist before this runs, and the buffer is shared by all faces, so it
			// is built once and freed only through Destroy.
			CustomVertex.PositionTextured[] vertices = 
				(CustomVertex.PositionTextured[])doodleVB.Lock(0, 0);

			// The finally block unlocks the buffer even if a write throws; leaving it locked would
			// break later draws from it.
			try
			{
				int index = 0;

				// The small Y offset lifts the quad just off the face plane to keep it from
				// z-fighting with the floor. Vertices run around the square in order so that a
				// two-triangle fan covers it.
				vertices[index].Position = new
					Vector3(-hsz, 0.0005f, hsz);
				vertices[index].Tu = 0;
				vertices[index++].Tv = 0;

				vertices[index].Position = new
					Vector3(hsz, 0.0005f, hsz);
				vertices[index].Tu = 1;
				vertices[index++].Tv = 0;

				vertices[index].Position = new
					Vector3(hsz, 0.0005f, -hsz);
				vertices[index].Tu = 1;
				vertices[index++].Tv = 1;

				vertices[index].Position = new
					Vector3(-hsz, 0.0005f, -hsz);
				vertices[index].Tu = 0;
				vertices[index++].Tv = 1;
			}
			finally
			{
				doodleVB.Unlock();
			}
		}

		/// <summary>
		/// Static class destructor
		/// </summary>
		public static void Destroy()
		{
			// Clears the static reference so a second Destroy, or a later Initialize, starts from
			// a known state.
			enHelpers.SafeDispose(doodleVB);
			doodleVB = null;
		}

		#region Public Accessors

		/// <summary>
		/// Unique ID of this cube face
		/// </summary>
		public int ID { get { return id; } }

		public Plane Plane { get { return plane; } }

		public float DefaultAngle { get { return defaultAngle; } }

		public bool Visible 
		{
			get 
			{
				// Visibility is computed at most once per frame and cached; later calls in the
				// same frame reuse the result even if the camera has moved.
				if (lastFrameVisibleWasCalculated != 
					enGameForm.CurrentGameMode.FrameNumber)
				{
					lastFrameVisibleWasCalculated = 
						enGameForm.CurrentGameMode.FrameNumber;
					Vector3 viewDir = 
						Vector3.Subtract
						(enGameForm.Device.CurrentContext.Camera.Position,
						center);

					// The face counts as visible when the camera lies on the side its normal
					// points to. A dot product of exactly zero, edge-on, counts as hidden.
					visible = Plane.DotNormal(Plane, viewDir) > 0;
				}

				return visible;
			}
		}

		public Matrix FaceToWorldTransform { get { return faceToWorldTransform; } }

		public Matrix InvFaceToWorldTransform { get { return invFaceToWorldTransform; } }

		#endregion

		/// <summary>
		/// Snaps a point to the face's plane if it lies within the face
		/// </summary>
		/// <returns></returns>
		public bool ContainsPlanarPoint(ref Vector3 point)
		{
			// Maps the point into face space, where the face is a square centered at the origin on
			// the XZ plane.
			Vector3 local = Vector3.TransformCoordinate(point, invFaceToWorldTransform);

			// Points exactly on an edge count as inside. When the test fails, the point is left
			// unchanged.
			if (local.X < -sizeDiv2 || local.X > sizeDiv2 || local.Z < -sizeDiv2 || local.Z > sizeDiv2)
			{
				return false;
			}
			else
			{
				// Moves the point to a fixed small height above the face before mapping back, so
				// it sits on the face and never below it.
				local.Y = 0.02f;
				point = Vector3.TransformCoordinate(local, faceToWorldTransform);
				return true;
			}
		}

		public void RenderObjects(MultiplayerGameMode gameMode)
		{
			Device d3dDevice = enGameForm.Device.D3DDevice;

			d3dDevice.VertexFormat = VertexFormats.Position | VertexFormats.Texture1;
			d3dDevice.SetStreamSource(0, doodleVB, 0);
			// The quad is rotated about the face normal first, then placed on the face, then
			// projected. Swapping the multiply order would rotate it about the world Y axis
			// instead.
			d3dDevice.Transform.View = 
				Matrix.Multiply(
				Matrix.Multiply(Matrix.RotationY(doodleRotation), faceToWorldTransform), 
				enGameForm.Device.CurrentContext.Camera.CombinedMatrix);
			d3dDevice.SetTexture(0, doodle.D3DTexture);
			// Two triangles from the four-vertex fan; the count must match the vertices written in
			// Initialize.
			d3dDevice.DrawPrimitives(PrimitiveType.TriangleFan, 0, 2);

			ArrayList allObjs = new ArrayList(1);

			// Render units of this player
			ArrayList visibleUnits = GetAllVisibleUnitsForPlayer(
				Player.InteractivePlayer, false);

			// Determine if the current player owns any inkwells on this cube face
			bool ownsVisibleInkwells = false;
			int i;
			// Only inkwells owned by the interactive player count; unowned and enemy wells do not.
			for (i = 0; i < inkWells.Count; i++)
			{
				InkWell w = (InkWell)inkWells[i];
				if (w.Owner != null && w.Owner.ID == Player.InteractivePlayer.ID)
				{
					ownsVisibleInkwells = true;
					break;
				}
			}

			// Render inkwell activation zones after the floor quads are rendered, 
			// but before any units are rendered
			bool noVisibleUnits = (visibleUnits.Count == 0);
			// With no visible units on this face, only the player's own inkwells and their zones
			// are drawn.
			if (visibleUnits.Count > 0 || ownsVisibleInkwells)
			{
				for (i = 0; i < inkWells.Count; i++)
				{
					InkWell w = (InkWell)inkWells[i];
					if (!noVisibleUnits || (w.Owner != null && w.Owner.ID == Player.InteractivePlayer.ID))
					{
						if (w.ShowActivationZone)
						{
							CommandCircle circle = World.Instance.GetInkWellCircleByColor(w.Color);
							circle.Render(
								Matrix.Multiply(Matrix.Translation(w.Position), 
								faceToWorldTransform));
						}
					}
				}
			}

			// Reset texture stage and texture so later draws don't stomp on this texture
			enGameForm.EffectPool.Texture1 = null;
			enGameForm.Device.D3DDevice.SetTexture(0, null);
			
			// Draw inkwells
			if (visibleUnits.Count > 0 || ownsVisibleInkwells)
			{
				for (i = 0; i < inkWells.Count; i++)
				{
					InkWell w = (InkWell)inkWells[i];
					if (!noVisibleUnits || (w.Owner != null && w.Owner.ID == Player.InteractivePlayer.ID))
					{
						allObjs.Clear();
						allObjs.Add(w.ModelInstance);

						// Material colors are set on the shared model before every draw because
						// models are shared between instances; skipping this would draw with
						// whatever color was set last.
						w.ModelInstance.Model.Materials[0].DiffuseColor = ColorValue.FromArgb(InkWell.ColorMap[(int)w.Color]);
						w.ModelInstance.Model.Materials[0].AmbientColor = ColorValue.FromArgb(InkWell.ColorMap[(int)w.Color]);

						w.ModelInstance.Model.Materials[1].DiffuseColor = new ColorValue(1.0f, 1.0f, 1.0f, 0.3f);
						w.ModelInstance.Model.Materials[1].AmbientColor = new ColorValue(1.0f, 1.0f, 1.0f, 0.3f);

						enModel.DrawInstances(allObjs, gameMode.CurrentTime, gameMode.FrameNumber, 
							null, enModel.DrawFlags.Large);
					}
				}
			}

			// Sort units by type to render them all at once
			TypeComparer.Sort(visibleUnits);
	
			// The list is sorted by type, so each run of units
			// of the same type is drawn in one batch
			int index = 0;
			// Batching relies on the sort above grouping equal types next to each other. The whole
			// batch takes the color of the first unit, so units sharing a type but differing in
			// color get drawn alike.
			while (index < visibleUnits.Count)
			{
				allObjs.Clear();

				// Add all the units of the type of the first item
				Unit unit = ((Unit)visibleUnits[index++]);
				allObjs.Add(unit.ModelInstance);
				while (index < visibleUnits.Count)
				{
					Unit test = ((Unit)visibleUnits[index++]);
					if (test.Type == unit.Type)
					{
						allObjs.Add(test.ModelInstance);
					}
					else
					{
						// Steps back so the first unit of the next type starts the next batch.
						index--;
						break;
					}
				}

				unit.ModelInstance.Model.Materials[0].DiffuseColor = 
					ColorValue.FromArgb(InkWell.ColorMap[(int)unit.Color]);

				unit.ModelInstance.Model.Materials[0].AmbientColor = 
					ColorValue.FromArgb(InkWell.ColorMap[(int)unit.Color]);

				enModel.DrawInstances(allObjs, gameMode.CurrentTime, gameMode.FrameNumber, 
					null, enModel.DrawFlags.Large);
			}

			// Render unit owner tags
			if (visibleUnits.Count > 0 || ownsVisibleInkwells)
			{
				// Add in the inkwells with the units for rendering owner tags
				visibleUnits.AddRange(inkWells);
				// The sort must put ownerless objects last, because the loop below stops at the
				// first one it finds.
				OwnerComparer.Sort(visibleUnits);
	
				// Draw unit owner tag
				World.Instance.OwnerTag.BeginRender();
				for (int j = 0; j < visibleUnits.Count; j++)
				{
					WorldObject obj = (WorldObject)visibleUnits[j];

					// Objects without an owner are at the end of the list
					if (obj.Owner == null)
					{
						break;
					}

					if (noVisibleUnits && (obj is InkWell) && 
						(obj.Owner.ID != Player.InteractivePlayer.ID))
					{
						continue;
					}

					World.Instance.OwnerTag.RenderTag(obj);
				}
				World.Instance.OwnerTag.EndRender();
			}

			// Gas clouds show only while the player has units on this face, and they are updated
			// even when nothing else is drawn.
			for (i = 0; i < gasClouds.Count; i++)
			{
				((TearGasParticleSystem)gasClouds[i]).Visible = 
					!noVisibleUnits;
			}
		}

		#region Object Management
		
		/// <summary>
		/// Adds an inkwell to this room. Called from simulation. 
		/// It is the caller's responsibility to ensure correct locations.
		/// </summary>
		public void AddInkWell(InkWell inkWell)
		{
			// The back reference is set before the add, so the inkwell knows its face from then
			// on.
			inkWell.CubeFace = this;
			inkWells.Add(inkWell);
		}

		/// <summary>
		/// Removes an inkwell from this room. Called from simulation.
		/// </summary>
		public void RemoveInkWell(InkWell inkWell)
		{
			inkWells.Remove(inkWell);
			// Only dead inkwells are torn down further; a living one that is removed stays in the
			// simulation and with its owner.
			if (inkWell.IsDead)
			{
				if (inkWell.Owner != null)
				{
					inkWell.Owner.RemoveInkWell(inkWell);
				}
				enScheduler.Instance.UnscheduleForWorldUpdates(inkWell);
				enScheduler.Instance.UnscheduleForAIUpdates(inkWell);
				Simulation.Instance.RemoveInkWell(inkWell);
			}
		}
		/// <summary>
		/// All the inkwells in this room
		/// </summary>
		/// <returns></returns>
		public ArrayList GetInkWells() { return inkWells; }

		/// <summary>
		/// Add a unit to this room. Called from inkwell either on fresh spawn,
		/// or because the unit crossed a room boundry. It is the client's
		/// responsibility to ensure the unit's starting position within this room.
		/// </summary>
		public void AddUnit(Unit unit)
		{
			// The owner must not change between AddUnit and RemoveUnit, otherwise Remove looks in
			// the wrong list and the unit stays behind.
			units[unit.Owner.ID].Add(unit);
			unit.CubeFace = this;
		}

		/// <summary>
		/// Called when moving units between rooms or when unit dies
		/// </summary>
		public void RemoveUnit(Unit unit)
		{
			units[unit.Owner.ID].Remove(unit);
		}

		/// <summary>
		/// Get all units in this room regardless of owner
		/// </summary>
		public ArrayList GetAllUnits()
		{
			// Returns a fresh list, so callers may change it freely, unlike GetInkWells and
			// GetGasClouds, which return the live lists.
			ArrayList newUnits = new ArrayList(50);
			for (int i = 0; i < units.Length; i++)
			{
				newUnits.AddRange(units[i]);
			}
			return newUnits;
		}

		/// <summary>
		/// Returns a list of units of all colors for a given player.
		/// </summary>
		public ArrayList GetAllVisibleUnitsForPlayer(Player player, bool excludeOwnUnits)
		{
			ArrayList newUnits = new ArrayList(50);
			// A player with no units of their own on this face sees no units here at all,
			// including enemy ones.
			if (units[player.ID].Count > 0)
			{
				for (int i = 0; i < Player.NumPlayers; i++)
				{
					if (excludeOwnUnits && i == player.ID)
					{
						continue;
					}

					for (int j = 0; j < units[i].Count; j++)
					{
						Unit unit = (Unit)units[i][j];
						// Enemy ninjas are visible only while in the GoToPosition state; every
						// other unit of the player's own, and every non-ninja, is always listed.
						if (i == player.ID || unit.Type != UnitType.Ninja ||
							unit.StateMachineState.CurrentState == ((int)Unit.UnitState.GoToPosition))
						{
							newUnits.Add(unit);
						}
					}
				}
			}
			return newUnits;
		}

		/// <summary>
		/// Return all the units for a player with a given type,
		/// or all of them for the type UnitType.All
		/// </summary>
		public ArrayList GetAllUnitsForPlayer(Player player, UnitType type)
		{
			ArrayList newUnits = new ArrayList(50);
			for (int i = 0; i < units[player.ID].Count; i++)
			{
				if (type == UnitType.All || ((Unit)(units[player.ID][i])).Type == type)
				{
					newUnits.Add(units[player.ID][i]);
				}
			}
			return newUnits;
		}

		public void AddGasCloud(TearGasParticleSystem cloud)
		{
			gasClouds.Add(cloud);
		}

		public void RemoveGasCloud(TearGasParticleSystem cloud)
		{
			gasClouds.Remove(cloud);
		}

		public ArrayList GetGasClouds()
		{
			return gasClouds;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				enHelpers.SafeRelease(doodle);
				doodle = null;
			}

			base.Dispose(disposing);
		}
	}
}
