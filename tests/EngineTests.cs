using System;
using System.Runtime.InteropServices;
using Microsoft.DirectX;
using X3D;
using Xunit;

// The engine's own rules: messages in packets, the camera's clip planes, model files.
[Collection("Game")]
public class EngineTests
{
	[Fact]
	public void AMessageSurvivesAPacket()
	{
		JoinRequestArgs sent = new JoinRequestArgs(null);
		sent.AcceptIt = true;
		sent.RejectionReason = "Wait";
		IntPtr body = Marshal.AllocHGlobal(256), wire = Marshal.AllocHGlobal(256);
		try
		{
			IntPtr at = body;
			uint length = sent.WriteToBuffer(ref at);
			Assert.Equal(sent.CalculateSize(), length);
			at = wire;
			Assert.Equal(16 + length, new Packet(PacketControlCode.JoinResponse, 1, -2, body, length).WriteToBuffer(ref at));

			byte[] relayed = new byte[16 + length];
			Marshal.Copy(wire, relayed, 0, relayed.Length);
			Marshal.Copy(Packet.CopyForReceiver(relayed, -3), 0, wire, relayed.Length);
			at = wire;
			Packet packet = new Packet(16 + length);
			packet.ReadFromBuffer(ref at);
			Assert.Equal(PacketControlCode.JoinResponse, packet.ControlCode);
			Assert.Equal(1, packet.Sender);
			Assert.Equal(-3, packet.Receiver);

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
		camera.Position = new Vector3(0, 0, -100);
		camera.Target = new Vector3(0, 0, 0);
		camera.CalculateViewMatrix();
		Assert.Equal(enCamera.Visibility.InsideFrustum, camera.CheckVisibility(new enSphere(new Vector3(0, 0, 0), 1)));
		Assert.Equal(enCamera.Visibility.IntersectsFrustum, camera.CheckVisibility(new enSphere(new Vector3(0, 0, -100), 5)));
		Assert.Equal(enCamera.Visibility.OutsideFrustum, camera.CheckVisibility(new enSphere(new Vector3(0, 0, -200), 1)));
		Assert.Equal(enCamera.Visibility.OutsideFrustum, camera.CheckVisibility(new enSphere(new Vector3(500, 0, 0), 1)));
	}

	static string LoadInkWell()
	{
		enModel model = enGameForm.ResourceManager.CreateModel(new enModelID("Models", "InkWell.mdl"));
		enMotion idle = model.LoadMotion("Idle");
		return string.Format("{0:0.00} {1:0.0} {2} {3}", model.BoundingSphere.Radius, model.Height, idle.Name, idle.Frames.Length);
	}

	[Fact]
	public void AModelLoadsWithItsBoundingSphereAndMotions()
	{
		GameRun game = GameRun.Launch();
		Assert.Equal("2.77 3.2 Idle 2", game.Eval(() => LoadInkWell()));
		game.Key(System.Windows.Forms.Keys.Escape, (char)27);
		Assert.True(game.WaitForEnd());
	}
}
