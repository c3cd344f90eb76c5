/*
 * Checks engine rules without the menus: a join response written into a packet, relayed to a new
 * receiver and read back; how the camera classifies spheres against its view; which hosts count as
 * the same hashtable key; log files; and resources and terrain tiles inside a launched game. Tests
 * that need the game's device run static helpers there through game.Eval. They then quit with
 * Escape and wait for the process to end.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.DirectX;
using X3D;
using Xunit;

// The engine's own rules: messages in packets, the camera's clip planes, hosts as keys, logs, model and other
// resource files, terrain tiles.
[Collection("Game")]
public class EngineTests
{
	[Fact]
	public void AMessageSurvivesAPacket()
	{
		JoinRequestArgs sent = new JoinRequestArgs(null);
		sent.AcceptIt = true;
		sent.RejectionReason = "Wait";
		// Each buffer holds 256 bytes, room for the small message and the packet around it.
		IntPtr body = Marshal.AllocHGlobal(256), wire = Marshal.AllocHGlobal(256);
		try
		{
			IntPtr at = body;
			uint length = sent.WriteToBuffer(ref at);
			Assert.Equal(sent.CalculateSize(), length);
			at = wire;
			// The packet's header is 16 bytes, since its written length is the body's plus 16.
			Assert.Equal(16 + length, new Packet(PacketControlCode.JoinResponse, 1, -2, body, length).WriteToBuffer(ref at));

			byte[] relayed = new byte[16 + length];
			Marshal.Copy(wire, relayed, 0, relayed.Length);
			// The relayed copy differs only in its receiver, which becomes -3; it is written back
			// over wire so the read below sees the relayed bytes.
			Marshal.Copy(Packet.CopyForReceiver(relayed, -3), 0, wire, relayed.Length);
			at = wire;
			Packet packet = new Packet(16 + length);
			packet.ReadFromBuffer(ref at);
			Assert.Equal(PacketControlCode.JoinResponse, packet.ControlCode);
			Assert.Equal(1, packet.Sender);
			Assert.Equal(-3, packet.Receiver);

			// Starting from "stale" shows that reading replaces the IP with the null that was
			// sent.
			JoinRequestArgs read = new JoinRequestArgs("stale");
			IntPtr data = packet.Data;
			Assert.Equal(length, read.ReadFromBuffer(ref data));
			Assert.Null(read.IP);
			Assert.True(read.AcceptIt);
			Assert.Equal("Wait", read.RejectionReason);
		}
		finally
		{
			Marshal.FreeHGlobal(body);
			Marshal.FreeHGlobal(wire);
		}
	}

	[Fact]
	public void TheCameraSeesWhatIsInFrontOnly()
	{
		enCamera camera = new enCamera();
		// Camera at z = -100 looking at the origin: a small sphere there is inside, one around the
		// camera itself crosses a plane, one behind it and one far to the side are outside.
		camera.Position = new Vector3(0, 0, -100);
		camera.Target = new Vector3(0, 0, 0);
		camera.CalculateViewMatrix();
		Assert.Equal(enCamera.Visibility.InsideFrustum, camera.CheckVisibility(new enSphere(new Vector3(0, 0, 0), 1)));
		Assert.Equal(enCamera.Visibility.IntersectsFrustum, camera.CheckVisibility(new enSphere(new Vector3(0, 0, -100), 5)));
		Assert.Equal(enCamera.Visibility.OutsideFrustum, camera.CheckVisibility(new enSphere(new Vector3(0, 0, -200), 1)));
		Assert.Equal(enCamera.Visibility.OutsideFrustum, camera.CheckVisibility(new enSphere(new Vector3(500, 0, 0), 1)));
	}

	[Fact]
	public void EqualHostsShareAHash()
	{
		System.Collections.Hashtable hosts = new System.Collections.Hashtable();
		// The two hosts differ in address name and in the game info's last argument, yet the
		// second finds the first's entry, so neither takes part in their equality or hash.
		hosts[new enHost(new enAddress("one", 4567), new enGameInfo("Test", null, 6))] = "found";
		Assert.Equal("found", hosts[new enHost(new enAddress("two", 4567), new enGameInfo("Test", null, 2))]);
	}

	[Fact]
	public void ALogTakesAPlainFileName()
	{
		// A bare, unique file name, so the log is made in the working directory; the using block
		// ends the log before the file is read.
		string name = "X3DTest" + Guid.NewGuid().ToString("N") + ".txt";
		using (enMessageLog log = new enMessageLog(name))
			log.Write("written");
		Assert.Contains("written", System.IO.File.ReadAllText(name));
		System.IO.File.Delete(name);
	}

	static string LoadInkWell()
	{
		enModel model = enGameForm.ResourceManager.CreateModel(new enModelID("Models", "InkWell.mdl"));
		enMotion idle = model.LoadMotion("Idle");
		return string.Format("{0:0.00} {1:0.0} {2} {3}", model.BoundingSphere.Radius, model.Height, idle.Name, idle.Frames.Length);
	}

	/// <summary>How often creating a resource whose file is missing fails, in three tries.</summary>
	static string MissingFiles()
	{
		int stream = 0, texture = 0;
		// "3 3" means every try fails, so a failed load is tried again rather than remembered.
		for (int i = 0; i < 3; i++)
		{
			try { enGameForm.ResourceManager.CreateStream(new enStreamID("System", "Missing.txt")); }
			catch (System.IO.IOException) { stream++; }
			try { enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "Missing.png")); }
			catch (System.IO.IOException) { texture++; }
		}
		return stream + " " + texture;
	}

	/// <summary>A terrain's per-tile arrays (heights or normals), all zero.</summary>
	static T[][][][] Tiles<T>(int count, int size)
	{
		// Indexed as tiles[z][x][row][column], count by count tiles of size by size values.
		T[][][][] tiles = new T[count][][][];
		for (int z = 0; z < count; z++)
		{
			tiles[z] = new T[count][][];
			for (int x = 0; x < count; x++)
			{
				tiles[z][x] = new T[size][];
				for (int row = 0; row < size; row++)
					tiles[z][x][row] = new T[size];
			}
		}
		return tiles;
	}

	/// <summary>Draws the first tile of a terrain and tells where its first vertex stands.</summary>
	static string DrawTerrain(int count, int size)
	{
		enTerrain terrain = new enTerrain(1, 0, 1, size, count, Tiles<float>(count, size), Tiles<Vector3>(count, size), new enTextureID("Textures", "RedCircle.png"));
		terrain.InitializeDeviceObject(enGameForm.Device);
		terrain.RestoreDeviceObject(enGameForm.Device);
		terrain.AddVisibleTile(terrain.GetTile(0, 0));
		terrain.Render();
		// tileVB is a private field, read by reflection; locking from 0 with size 0 returns the
		// whole buffer.
		Microsoft.DirectX.Direct3D.VertexBuffer vb = (Microsoft.DirectX.Direct3D.VertexBuffer)GameRun.Get(terrain, "tileVB");
		Vector3 first = ((Microsoft.DirectX.Direct3D.CustomVertex.PositionNormalTextured[])vb.Lock(0, 0))[0].Position;
		terrain.Dispose();
		return first.X + " " + first.Z;
	}

	[Fact]
	public void ResourcesLoadOrFailEachTimeAndTerrainTilesStandWhereTheyAre()
	{
		GameRun game = GameRun.Launch();
		// Eval runs each helper in the game's domain, where the device and resource manager exist.
		Assert.Equal("2.77 3.2 Idle 2", game.Eval(() => LoadInkWell()));
		Assert.Equal("3 3", game.Eval(() => MissingFiles()));
		// three tiles of two cells: the terrain runs from -3 to 3, as GetHeight takes it
		Assert.Equal("-3 3", game.Eval(() => DrawTerrain(3, 3)));
		// a tile of more triangles than a batch holds is drawn in a batch of its own
		Assert.Equal("-32 32", game.Eval(() => DrawTerrain(1, 65)));
		game.Key(System.Windows.Forms.Keys.Escape, (char)27);
		Assert.True(game.WaitForEnd());
	}
}
