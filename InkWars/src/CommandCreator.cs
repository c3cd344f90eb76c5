/*
 * Turns pointer drags on the visible cube faces into unit commands. BeginCommand starts a stroke,
 * AddPoint extends it, and EndCommand turns it into either a MoveCommand or, in gesture mode, a
 * BuildUnitCommand. Each screen point is cast as a ray and hit-tested against the faces by
 * Get3DPointAndFace. Render uses the same test every frame to place the colour circle under the
 * cursor. While a stroke is active and has at least two points, Render also draws it as a line
 * strip from a dynamic vertex buffer that grows as points arrive. Initialize must run before
 * Instance is read.
 */
using System;
using System.Collections;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

using X3D;
namespace InkWars
{
	public class CommandCreator : enIDeviceObject
	{
		/// <summary>
		/// Creates the singleton; Instance returns null until this has run.
		/// </summary>
		public static void Initialize()
		{
			instance = new CommandCreator();
		}
		public static CommandCreator Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Builds one CommandCircle per ink colour, indexed by the colour's numeric value, and
		/// allocates the stroke vertex buffer. The drawing sound is loaded only when sound is
		/// available, so drawSound may stay null.
		/// </summary>
		private CommandCreator()
		{
			for(int i = 0; i < commandCircles.Length; i++)
				commandCircles[i] = new CommandCircle((InkColor)i, GameSettings.Instance.PathRange);
			RestoreDeviceObject(X3D.enGameForm.Device);
			if( X3D.enGameForm.SoundDevice.IsSoundAvailable == true )
				drawSound = X3D.enGameForm.ResourceManager.CreateSound(new X3D.enSoundID("Sounds", "Write.wav", 1));
		}

		// the cube face the pointer is currently over
		public CubeFace CursorFace
		{
			get
			{
				return cursorFace;
			}
		}
		// the position of the pointer in 3D
		public Vector3 CursorPos3D
		{
			get
			{
				return cursorPos3D;
			}
		}
		public bool CreatingCommand
		{
			get
			{
				return creatingCommand;
			}
		}

		/// <summary>
		/// Ignored while a stroke is already in progress. The stroke starts only if (x, y) hits a
		/// visible face; otherwise creatingCommand stays false, and later AddPoint and EndCommand
		/// calls do nothing.
		/// </summary>
		public void BeginCommand(int x, int y, InkColor color, bool attack)
		{
			if(creatingCommand == true)
				return;

			// Clears points and any move command left over from an earlier stroke.
			ResetCommand();
			this.attack = attack;
			Vector3 point = new Vector3();
			lastFace = null;
			Get3DPointAndFace(x, y, ref point, ref lastFace);
			if(lastFace != null)
			{
				points3D.Add(point);
				points2D.Add(new Vector2(x, y));
				this.color = color;
				creatingCommand = true;
				if(GestureMode == false)
				{
					moveCmd = new MoveCommand((attack == true) ? CommandType.AttackMove : CommandType.Move, 
						Player.InteractivePlayer.NetworkID, color);
					moveCmd.AddPoint(lastFace, point);
				}
			}
		}

		public void AddPoint(int x, int y)
		{
			// In gesture mode moveCmd is never created, so a gesture stroke keeps only its first
			// point.
			if(creatingCommand == false || moveCmd == null)
				return;
			Vector3 point = new Vector3();
			CubeFace face = null;
			Get3DPointAndFace(x, y, ref point, ref face);
			if(face == null)
				return;
			// A point is accepted only on the same face as the previous point or on a face
			// adjacent to it. Points that land further away are dropped, and the stroke continues
			// from lastFace.
			if(face.ID == lastFace.ID || World.Instance.AreFacesAdjacent(face, lastFace))
			{
				lastFace = face;
				points2D.Add(new Vector2(x, y));
				points3D.Add(point);
				if(GestureMode == false)
					moveCmd.AddPoint(lastFace, point);
				if(drawSound != null)
					drawSound.Play(point);
			}
		}

		public float GetPathLength()
		{
			if(creatingCommand == false)
				return 0;
			return 0;
		}

		/// <summary>
		/// Runs every frame. It first refreshes CursorFace and CursorPos3D from CursorPos, then
		/// draws the stroke in progress.
		/// </summary>
		public void Render()
		{
			cursorFace = null;
			Get3DPointAndFace(CursorPos.X, CursorPos.Y, ref cursorPos3D, ref cursorFace);

			if(cursorFace != null)
			{
				// The hit is in world coordinates; this converts it to CursorFace-local
				// coordinates. When no face is hit, CursorPos3D keeps its previous value.
				cursorPos3D = Vector3.TransformCoordinate(cursorPos3D, cursorFace.InvFaceToWorldTransform);
				
				if(GestureMode == false)
				{
					X3D.enGameForm.Instance.SetCursor(MainForm.Instance.DrawCursorTexture);
					commandCircles[(int)Player.InteractivePlayer.CurrentInkColor].Render(
					Matrix.Multiply(Matrix.Translation(cursorPos3D), cursorFace.FaceToWorldTransform));
				}
			}
			else if(GestureMode == false)
				X3D.enGameForm.Instance.SetCursor(MainForm.Instance.DefaultCursorTexture);

			// if there isn't a command being created or not enough points have been added to the list, then there isn't any reason to continue
			if(creatingCommand == false || points3D.Count < 2 || GestureMode == true)
				return;
			
			Device device = X3D.enGameForm.Device.D3DDevice;
			// Capacity grows by at least 100 vertices. For example, a capacity of 200 with 205
			// points becomes 300, and with 350 points it becomes 350. The old buffer is disposed
			// before the larger one is created.
			if(points3D.Count > maxVertices)
			{
				X3D.enHelpers.SafeDispose(vb);
				maxVertices += Math.Max(100, points3D.Count - maxVertices);
				RestoreDeviceObject(X3D.enGameForm.Device);
			}

			// The buffer is rewritten only when points were added since the last upload. Discard
			// gives fresh contents, so every point is written again, not just the new ones.
			if(points3D.Count > numVertices)
			{
				CustomVertex.PositionColored[] vertices = (CustomVertex.PositionColored[])vb.Lock(0, LockFlags.Discard);
				try
				{
					for(int i = 0; i < points3D.Count; i++)
					{
						vertices[i].Position = (Vector3)points3D[i];
						vertices[i].Color = InkWell.ColorMap[(int)color];
					}
				}
				finally
				{
					vb.Unlock();
				}
				numVertices = points3D.Count;
			}
			device.VertexFormat = CustomVertex.PositionColored.Format;
			device.SetStreamSource(0, vb, 0);
			device.SetTexture(0, null);

			device.Transform.World = Matrix.Identity;
			device.Transform.View  = X3D.enGameForm.Device.CurrentContext.Camera.CombinedMatrix;
			// World is identity because the points are already in world space. A strip of n
			// vertices has n-1 segments.
			device.DrawPrimitives(PrimitiveType.LineStrip, 0, numVertices-1);
		}

		/// <summary>
		/// Returns null if no stroke was in progress. Otherwise the stroke state is cleared, and
		/// any command returned has already been finalized.
		/// </summary>
		public Command EndCommand()
		{
			if(creatingCommand == false)
				return null;

			Command cmd = null;
			if(GestureMode == true)
			{
				// In gesture mode the stroke becomes a build order for the unit type mapped to its
				// colour. This happens only if the player can afford the unit and may have more
				// units.
				UnitType type = Unit.InkColorToTypeMap[(int)color];
				if(Player.InteractivePlayer.InkReserves[(int)color] >= UnitDefinition.Definitions[(int)type].Cost
					&& Player.InteractivePlayer.CanHaveMoreUnits == true)
				{
					// Only the first point exists in gesture mode, so lastFace is that point's
					// face. The point is converted to lastFace-local coordinates before the
					// distance test, and the first owned well of the same colour within activation
					// radius ends the search.
					Vector3 point = Vector3.TransformCoordinate((Vector3)points3D[0], lastFace.InvFaceToWorldTransform);
					ArrayList wells = lastFace.GetInkWells();
					for(int i = 0; i < wells.Count; i++)
					{
						InkWell well = (InkWell)wells[i];
						if(well.Color == color && well.Owner != null && well.Owner.NetworkID == Player.InteractivePlayer.NetworkID)
						{
							if((well.Position - point).LengthSq() <= InkWellDefinition.Instance.GetActivationRadiusSq())
							{
								cmd = new BuildUnitCommand(type, lastFace.ID, point, Player.InteractivePlayer.NetworkID, color);
								break;
							}
						}
					}
				}
			}
			else if(moveCmd != null && moveCmd.IsValid == true)
				cmd = moveCmd;
			
			if(drawSound != null)
				drawSound.Stop();
			creatingCommand = false;
			ResetCommand();
			if(cmd != null)
				cmd.Finalize();
			return cmd;
		}

		public void InitializeDeviceObject(enDevice device)
		{
		}

		/// <summary>
		/// Default-pool buffers do not survive device loss, which is why InvalidateDeviceObject
		/// disposes this buffer and it is created again here.
		/// </summary>
		public void RestoreDeviceObject(enDevice device)
		{
			vb = new VertexBuffer(typeof(CustomVertex.PositionColored), maxVertices, device.D3DDevice, Usage.Dynamic | Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Default);
		}

		public void InvalidateDeviceObject(enDevice device)
		{
			enHelpers.SafeDispose(vb);
			vb = null;
		}

		public void DeleteDeviceObject(enDevice device)
		{
		}

		private bool creatingCommand = false;
		private bool attack = false;
		/// <summary>
		/// Capacity of vb in vertices; it only grows.
		/// </summary>
		private int maxVertices = 200;
		private ArrayList points2D = new ArrayList(200);
		private ArrayList points3D = new ArrayList(200);
		/// <summary>
		/// Count of points last uploaded to vb. ResetCommand sets it to 0 so that a new stroke is
		/// rewritten.
		/// </summary>
		private int numVertices = 0;
		private VertexBuffer vb = null;
		enSound drawSound = null;
		CubeFace lastFace = null;
		MoveCommand moveCmd = null;
		CubeFace cursorFace = null;
		Vector3 cursorPos3D;
		/// <summary>
		/// Screen position of the pointer, set from outside and read by Render each frame.
		/// </summary>
		public Point CursorPos;
		InkColor color;
		static CommandCreator instance = null;
		CommandCircle[] commandCircles = new CommandCircle[InkWellDefinition.NUM_INK_COLORS];
		public bool GestureMode = false;

		void ResetCommand()
		{
			points2D.Clear();
			points3D.Clear();
			numVertices = 0;
			moveCmd = null;

		}
		/// <summary>
		/// Converts pixel (x, y) to normalized device coordinates. On an 800x600 target, (400, 300)
		/// maps to (0, 0), and (0, 0) maps to (-1, 1) because screen Y grows downward. Points at
		/// depth 0 and 1 are taken back through the inverse camera matrix to form a ray, which is
		/// tested against visible faces in index order; the first face containing the hit wins. On
		/// a miss, point and face are left unchanged.
		/// </summary>
		private void Get3DPointAndFace(int x, int y, ref Vector3 point, ref CubeFace face)
		{
			Matrix matInverseViewProjection = Matrix.Invert(enGameForm.Device.CurrentContext.Camera.CombinedMatrix);

			float halfWidth = enGameForm.Device.CurrentRenderTarget.Width * 0.5f;
			float halfHeight = enGameForm.Device.CurrentRenderTarget.Height * 0.5f;
			Vector3 nearPoint = new Vector3((x - halfWidth) / halfWidth, (halfHeight - y) / halfHeight, 0.0f);
			Vector3 farPoint = new Vector3((x - halfWidth) / halfWidth, (halfHeight - y) / halfHeight, 1.0f);

			nearPoint = Vector3.TransformCoordinate(nearPoint, matInverseViewProjection);
			farPoint = Vector3.TransformCoordinate(farPoint, matInverseViewProjection);
			for(int i = 0; i < World.NUM_FACES; i++)
			{
				if(World.Instance.Faces[i].Visible)
				{
					Vector3 intersect = Plane.IntersectLine(World.Instance.Faces[i].Plane, nearPoint, farPoint);
					if(World.Instance.Faces[i].ContainsPlanarPoint(ref intersect))
					{
						point = intersect;
						face = World.Instance.Faces[i];
						return;
					}
				}
			}
		}
	}

}
