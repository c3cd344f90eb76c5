/*
 * Defines timed player commands that serialize into a raw buffer, a textured ground circle drawn
 * in a command's color, and a comparer that orders commands by player. A command's lifetime starts
 * at StartCountdown. Repeated Update calls run it until the game-mode clock has moved
 * CommandTimeout past the start time, and then Player.UpdateCommands removes and disposes it.
 * Serialization is layered: the base writes type, player ID and color, and BuildUnitCommand
 * appends its own fields after the base call, so reads must follow the same order. CommandCircle
 * builds its vertex buffer when constructed and stays registered for device events until disposed.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars
{
	public class Command : enDisposableObject, enISerializable
	{
		public Command()
		{
			this.type = CommandType.Null;
		}

		public Command(CommandType type)
		{
			this.type = type;
		}

		public Command(int playerNetworkID)
		{
			this.type = CommandType.Null;
			this.playerNetworkID = playerNetworkID;
		}

		protected Command(CommandType type, int playerNetworkID, InkColor color)
		{
			this.type = type;
			this.playerNetworkID = playerNetworkID;
			this.color = color;
		}

		public CommandType Type { get { return type; } }
		public int PlayerNetworkID { get { return playerNetworkID; } }
		public InkColor Color { get { return color; } }
		public bool IsActive { get { return isActive; } }
		public float StartTime { get { return startTime; } }

		public virtual void Finalize()
		{
		}

		/// <summary>
		/// Records the game-mode time. Until this is called, startTime is -1, so Update measures
		/// elapsed time as CurrentTime + 1.
		/// </summary>
		public void StartCountdown()
		{
			startTime = enGameForm.CurrentGameMode.CurrentTime;
		}

		public virtual void Render()
		{
		}

		/// <summary>
		/// Returns true once the command has expired. Example with start 10 and timeout 5: at time
		/// 14 elapsed is 4, so isActive stays true and false is returned. At 15 elapsed is 5, so
		/// isActive becomes false and true is returned.
		/// </summary>
		public virtual bool Update()
		{
			isActive = !((enGameForm.CurrentGameMode.CurrentTime - startTime) >= GameSettings.Instance.CommandTimeout);
			return !isActive;
		}

		public virtual bool AppliesToUnit(Unit unit)
		{
			return (unit.Color == Color);
		}

		private CommandType type;
		private int playerNetworkID;
		private InkColor color = InkColor.Red;
		private float startTime = -1;
		private bool isActive = true;

		/// <summary>
		/// Three 4-byte ints, 12 bytes, matching the three fields that WriteToBuffer emits.
		/// </summary>
		public virtual uint CalculateSize()
		{
			return 3 * sizeof(int); // type + player network ID + color
		}

		/// <summary>
		/// Each Serialize call advances buffer, so the total is the number of bytes written and the
		/// pointer ends just past them.
		/// </summary>
		public virtual uint WriteToBuffer(ref IntPtr buffer)
		{
			uint size = 0;
			size += enHelpers.Serialize(ref buffer, (int)type);
			size += enHelpers.Serialize(ref buffer, playerNetworkID);
			size += enHelpers.Serialize(ref buffer, (int)color);
			return size;
		}

		/// <summary>
		/// Reading starts at the player network ID, not the type, so the buffer must already sit
		/// past the type field that WriteToBuffer puts first. Color is read as an int and cast with
		/// no range check.
		/// </summary>
		public virtual uint ReadFromBuffer(ref IntPtr buffer)
		{
			uint size = 0;
			size += enHelpers.Deserialize(ref buffer, ref playerNetworkID);
			int c = 0;
			size += enHelpers.Deserialize(ref buffer, ref c);
			color = (InkColor)c;
			return size;
		}
	}

	public class BuildUnitCommand : Command
	{
		public BuildUnitCommand() : base(CommandType.BuildUnit)
		{
		}

		public BuildUnitCommand(UnitType unitType, int faceID, Vector3 location, int playerNetworkID, InkColor color) : base(CommandType.BuildUnit, playerNetworkID, color)
		{
			this.unitType = unitType;
			this.faceID = faceID;
			this.location = location;
		}

		public UnitType UnitType { get { return unitType; } }
		public int FaceID { get { return faceID; } }
		public Vector3 Location { get { return location; } }

		private UnitType unitType;
		private int faceID;
		private Vector3 location;

		/// <summary>
		/// 12 base bytes, plus 4 for the unit type, 4 for the face ID and 12 for the three-float
		/// Vector3, 32 bytes in all.
		/// </summary>
		public override unsafe uint CalculateSize()
		{
			return base.CalculateSize() + 4 + 4 + (uint)sizeof(Vector3);
		}

		public override uint WriteToBuffer(ref IntPtr buffer)
		{
			uint size = base.WriteToBuffer(ref buffer);
			size += enHelpers.Serialize(ref buffer, (int)unitType);
			size += enHelpers.Serialize(ref buffer, faceID);
			size += enHelpers.Serialize(ref buffer, location);
			return size;
		}

		public override uint ReadFromBuffer(ref IntPtr buffer)
		{
			// The base read must come first because the subclass fields follow the base fields in
			// the buffer.
			uint size = base.ReadFromBuffer(ref buffer);
			int c = 0;
			size += enHelpers.Deserialize(ref buffer, ref c);
			unitType = (UnitType)c;
			size += enHelpers.Deserialize(ref buffer, ref faceID);
			size += enHelpers.Deserialize(ref buffer, ref location);
			return size;
		}
	}

	public class CommandCircle : enDisposableObject, enIDeviceObject
	{
		public CommandCircle(InkColor color, float radius)
		{
			this.color = color;
			this.radius = radius;
			// The texture file name comes from the color name; Red gives RedCircle.png.
			this.texture = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", String.Format("{0}Circle.png", color.ToString()), Usage.None));
			this.InitializeDeviceObject(enGameForm.Device);
			enGameForm.Instance.RegisterDeviceObject(this);
		}

		public InkColor Color { get { return color; } }

		private enTexture texture;
		private InkColor color;
		private float radius;
		
		private VertexBuffer vb = null;

		public void Render(Matrix worldTransform)
		{
			Device d3dDevice = enGameForm.Device.D3DDevice;

			d3dDevice.RenderState.CullMode = Cull.CounterClockwise;

			// draw it
			d3dDevice.Transform.View = Matrix.Multiply(worldTransform, enGameForm.Device.CurrentContext.Camera.CombinedMatrix);
			d3dDevice.RenderState.Lighting = false;
			
			d3dDevice.RenderState.SourceBlend = Blend.SourceAlpha;
			d3dDevice.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			d3dDevice.RenderState.AlphaBlendEnable = true;
			
			d3dDevice.VertexFormat = CustomVertex.PositionTextured.Format;
			d3dDevice.SetStreamSource(0, vb, 0);			
			d3dDevice.SetTexture(0, texture.D3DTexture);
			d3dDevice.DrawPrimitives(PrimitiveType.TriangleFan, 0, 2);
		}

		/// <summary>
		/// Releases the vertex buffer and unregisters only on explicit disposal, so the device
		/// stops calling back into this object.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.InvalidateDeviceObject(enGameForm.Device);
				this.DeleteDeviceObject(enGameForm.Device);
				enGameForm.Instance.UnregisterDeviceObject(this);
			}
			base.Dispose (disposing);
		}

		#region Implementation of enIDeviceObject
		public void InitializeDeviceObject(enDevice device)
		{
			// Direct3D keeps a managed-pool buffer across device resets, which is why
			// RestoreDeviceObject and InvalidateDeviceObject have nothing to do.
			vb = new VertexBuffer(typeof(CustomVertex.PositionTextured), 4, device.D3DDevice, Usage.WriteOnly, CustomVertex.PositionTextured.Format, Pool.Managed);
			CustomVertex.PositionTextured[] verts = (CustomVertex.PositionTextured[])vb.Lock(0, 0);
			try
			{
				// Builds a square in the XZ plane from -radius to +radius, raised 0.01 above y=0.
				// Radius 2 gives corners (-2,2), (2,2), (2,-2) and (-2,-2), with texture
				// coordinates (0,0), (1,0), (1,1) and (0,1).
				verts[0].X = -radius;
				verts[0].Y = 0.01f;
				verts[0].Z = radius;
				verts[0].Tu = 0;
				verts[0].Tv = 0;

				verts[1].X = radius;
				verts[1].Y = 0.01f;
				verts[1].Z = radius;
				verts[1].Tu = 1;
				verts[1].Tv = 0;

				verts[2].X = radius;
				verts[2].Y = 0.01f;
				verts[2].Z = -radius;
				verts[2].Tu = 1;
				verts[2].Tv = 1;

				verts[3].X = -radius;
				verts[3].Y = 0.01f;
				verts[3].Z = -radius;
				verts[3].Tu = 0;
				verts[3].Tv = 1;
			}
			finally
			{
				vb.Unlock();
			}
		}

		public void RestoreDeviceObject(enDevice device)
		{
		}

		public void InvalidateDeviceObject(enDevice device)
		{
		}

		public void DeleteDeviceObject(enDevice device)
		{
			enHelpers.SafeDispose(vb);
			vb = null;
		}
		#endregion
	}

	public class CommandComparer : IComparer
	{
		private CommandComparer()
		{
		}

		/// <summary>
		/// Sorts in place by ascending player network ID. ArrayList.Sort is not stable, so commands
		/// from the same player may change order.
		/// </summary>
		public static void Sort(ArrayList list)
		{
			list.Sort(new CommandComparer());
		}

		#region Implementation of IComparer
		public int Compare(object x, object y)
		{
			Command c1 = (Command)x;
			Command c2 = (Command)y;

			return c1.PlayerNetworkID.CompareTo(c2.PlayerNetworkID);
		}
		#endregion
	}
}
