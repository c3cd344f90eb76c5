// Stand-in for Managed DirectX 1.1's Microsoft.DirectX.Direct3D, written from this project's callers: nothing is drawn.
// It keeps what the code reads back: present parameters, the adapters' display modes (from the real screens), texture
// sizes (read from the image), locked vertex/index arrays and the vertex format of a buffer.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	public enum Blend { SourceAlpha = 5, InvSourceAlpha = 6 }
	public enum CharacterSet { Default = 1 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
	[Flags] public enum CreateFlags { MultiThreaded = 4, SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40, MixedVertexProcessing = 0x80, PureDevice = 0x10 }
	public enum Cull { None = 1, CounterClockwise = 3 }
	public enum DeclarationMethod : byte { Default }
	public enum DeclarationType : byte { Float2 = 1, Float3 = 2 }
	public enum DeclarationUsage : byte { Position, Normal = 3, TextureCoordinate = 5 }
	/// <summary>
	/// The values here and in Format below count up from 0. They are not the codes the real enums
	/// carry (the real D16 is 80), so only the names carry over, not the numbers.
	/// </summary>
	public enum DepthFormat { Unknown, D16, D15S1, D24X4S4, D24S8, D24X8, D32 }
	public enum DeviceType { Hardware = 1 }
	[Flags] public enum DrawTextFormat { VerticalCenter = 4 }
	public enum FontQuality { Default }
	public enum FontWeight { Normal = 400 }
	public enum Format { Unknown, R8G8B8, A8R8G8B8, X8R8G8B8, R5G6B5, X1R5G5B5, A1R5G5B5, A4R4G4B4, R3G3B2, A8R3G3B2, X4R4G4B4, A2B10G10R10, A2R10G10B10 }
	public enum FX { }
	[Flags] public enum LockFlags { None = 0, Discard = 0x2000 }
	public enum MultiSampleType { None }
	public enum PitchAndFamily { DefaultPitch }
	public enum Pool { Default, Managed }
	public enum Precision { Default }
	[Flags] public enum PresentFlag { None }
	public enum PresentInterval { Default = 0, Immediate = unchecked((int)0x80000000) }
	public enum PrimitiveType { LineList = 2, LineStrip = 3, TriangleList = 4, TriangleFan = 6 }
	public enum ResourceType { }
	[Flags] public enum ShaderFlags { }
	[Flags] public enum SpriteFlags { AlphaBlend = 0x10, SortTexture = 0x80 }
	public enum SwapEffect { Discard = 1 }
	[Flags] public enum Usage { None = 0, WriteOnly = 8, Dynamic = 0x200 }
	[Flags] public enum VertexFormats { Position = 2, Transformed = 4, Normal = 0x10, Diffuse = 0x40, Texture1 = 0x100 }

	public class DeviceLostException : Exception { }
	public class DeviceNotResetException : Exception { }

	public struct Caps { }

	public struct ColorValue
	{
		public float Red, Green, Blue, Alpha;
		public ColorValue(float r, float g, float b, float a) { Red = r; Green = g; Blue = b; Alpha = a; }
		public static ColorValue FromArgb(int argb)
		{
			Color c = Color.FromArgb(argb);
			return new ColorValue(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
		}
	}

	public struct Material
	{
		public ColorValue DiffuseColor, AmbientColor;
		public Color Diffuse { set { DiffuseColor = ColorValue.FromArgb(value.ToArgb()); } }
	}

	public struct AttributeRange { public int FaceStart, FaceCount, VertexStart, VertexCount; }
	public struct Viewport { public int X, Y, Width, Height; public float MinZ, MaxZ; }
	public struct SurfaceDescription { public int Width, Height; }
	public struct DisplayMode { public int Width, Height, RefreshRate; public Format Format; }

	public struct FontDescription
	{
		public int Height, Width, MipLevels;
		public FontWeight Weight;
		public bool IsItalic;
		public CharacterSet CharSet;
		public Precision OutputPrecision;
		public FontQuality Quality;
		public PitchAndFamily PitchAndFamily;
		public string FaceName;
	}

	public class PresentParameters
	{
		public bool Windowed, EnableAutoDepthStencil;
		public int BackBufferCount, BackBufferWidth, BackBufferHeight, MultiSampleQuality, FullScreenRefreshRateInHz;
		public Format BackBufferFormat;
		public MultiSampleType MultiSample;
		public SwapEffect SwapEffect;
		public DepthFormat AutoDepthStencilFormat;
		public PresentFlag PresentFlag;
		public PresentInterval PresentationInterval;
		public Control DeviceWindow;
	}

	/// <summary>
	/// One adapter per screen. The current mode is the screen's size and depth (the refresh rate is not known: 60); the
	/// supported modes are the common sizes that fit on the screen and the screen's own size, each at 60 and 75 Hz.
	/// </summary>
	public class AdapterInformation
	{
		public readonly DisplayMode CurrentDisplayMode;
		public readonly System.Collections.Generic.List<DisplayMode> SupportedDisplayModes = new System.Collections.Generic.List<DisplayMode>();
		internal AdapterInformation(Screen screen)
		{
			CurrentDisplayMode = Mode(screen.Bounds.Width, screen.Bounds.Height, 60, screen.BitsPerPixel == 16 ? Format.R5G6B5 : Format.X8R8G8B8);
			int[] widths = { 640, 800, 1024, 1152, 1280, 1280, 1600 }, heights = { 480, 600, 768, 864, 960, 1024, 1200 };
			// For a 1280x1024 screen, 640x480 through 1280x960 are taken, the listed 1280x1024 is
			// skipped as equal to the screen, 1600x1200 does not fit, and the last pass adds the
			// screen's own size. That gives six sizes and twelve modes, whereas the real adapter
			// lists what its driver reports.
			for (int i = 0; i <= widths.Length; i++)
			{
				int w = i < widths.Length ? widths[i] : CurrentDisplayMode.Width, h = i < widths.Length ? heights[i] : CurrentDisplayMode.Height;
				if (i == widths.Length || w <= CurrentDisplayMode.Width && h <= CurrentDisplayMode.Height && (w != CurrentDisplayMode.Width || h != CurrentDisplayMode.Height))
				{
					SupportedDisplayModes.Add(Mode(w, h, 60, CurrentDisplayMode.Format));
					SupportedDisplayModes.Add(Mode(w, h, 75, CurrentDisplayMode.Format));
				}
			}
		}
		static DisplayMode Mode(int width, int height, int refreshRate, Format format)
		{
			return new DisplayMode { Width = width, Height = height, RefreshRate = refreshRate, Format = format };
		}
	}

	public class AdapterListCollection : System.Collections.ObjectModel.ReadOnlyCollection<AdapterInformation>
	{
		internal AdapterListCollection() : base(new System.Collections.Generic.List<AdapterInformation>())
		{
			foreach (Screen screen in Screen.AllScreens)
				Items.Add(new AdapterInformation(screen));
		}
	}

	public static class Manager
	{
		public static AdapterListCollection Adapters { get { return new AdapterListCollection(); } }
	}

	public class RenderStates
	{
		public bool AlphaBlendEnable { get; set; }
		public bool Lighting { get; set; }
		public Cull CullMode { get; set; }
		public Blend SourceBlend { get; set; }
		public Blend DestinationBlend { get; set; }
	}

	public class Transforms
	{
		public Matrix World { get; set; }
		public Matrix View { get; set; }
		public Matrix Projection { get; set; }
	}

	public class Device : IDisposable
	{
		PresentParameters presentParameters;
		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
			// Only the first parameter set is kept, by reference, and nothing is checked; the real
			// constructor creates a device on the given adapter and throws when it cannot.
			presentParameters = presentationParameters[0];
		}
		public PresentParameters PresentationParameters { get { return presentParameters; } }
		public RenderStates RenderState { get; } = new RenderStates();
		public Transforms Transform { get; } = new Transforms();
		public VertexFormats VertexFormat { get; set; }
		public VertexDeclaration VertexDeclaration { get; set; }
		public IndexBuffer Indices { get; set; }

		public void Reset(params PresentParameters[] presentationParameters) { presentParameters = presentationParameters[0]; }
		/// <summary>
		/// Never throws, so DeviceLostException and DeviceNotResetException never arise here; the
		/// real call throws them when the device is lost or awaits Reset.
		/// </summary>
		public void TestCooperativeLevel() { }
		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }
		public void BeginScene() { }
		public void EndScene() { }
		public void Present() { }
		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes) { }
		public void SetTexture(int stage, Texture texture) { }
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
		public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primCount) { }
		public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData) { }
		public void Dispose() { }
	}

	public struct VertexBufferDescription { public VertexFormats VertexFormat; }

	/// <summary>Lock hands out the buffer's own array of the vertex type asked for, so what is written stays.</summary>
	public class VertexBuffer : IDisposable
	{
		readonly Array data;
		readonly VertexBufferDescription description;
		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
			data = Array.CreateInstance(typeVertexType, numVerts);
			description.VertexFormat = vertexFormat;
		}
		public VertexBufferDescription Description { get { return description; } }
		/// <summary>
		/// offsetToLock and flags are ignored and the whole array comes back each time; the real
		/// lock starts at the given offset.
		/// </summary>
		public Array Lock(int offsetToLock, LockFlags flags) { return data; }
		public void Unlock() { }
		public void Dispose() { }
	}

	public class IndexBuffer : IDisposable
	{
		readonly Array data;
		public IndexBuffer(Type typeIndexType, int numberIndices, Device device, Usage usage, Pool pool)
		{
			data = Array.CreateInstance(typeIndexType, numberIndices);
		}
		public Array Lock(int offsetToLock, LockFlags flags) { return data; }
		public void Unlock() { }
		public void Dispose() { }
	}

	public struct VertexElement
	{
		/// <summary>
		/// Every argument is dropped, so each element equals the default, as does
		/// VertexDeclarationEnd, whose real value marks the end with stream 0xFF and an unused
		/// type.
		/// </summary>
		public VertexElement(short stream, short offset, DeclarationType declType, DeclarationMethod declMethod, DeclarationUsage declUsage, byte usageIndex) { }
		public static VertexElement VertexDeclarationEnd { get { return new VertexElement(); } }
	}

	public class VertexDeclaration : IDisposable
	{
		public VertexDeclaration(Device device, VertexElement[] elements) { }
		public void Dispose() { }
	}

	/// <summary>Its size is read from the image; an undecodable stream throws.</summary>
	public class Texture : IDisposable
	{
		int width, height;
		public static Texture FromStream(Device device, Stream stream, Usage usage, Pool pool)
		{
			using (Image image = Image.FromStream(stream))
				return new Texture { width = image.Width, height = image.Height };
		}
		/// <summary>
		/// Any level is answered, halving down to 1: a 300x100 image gives 75x25 at level 2 and 1x1
		/// from level 9; a real texture rejects a level past its mip chain.
		/// </summary>
		public SurfaceDescription GetLevelDescription(int level)
		{
			return new SurfaceDescription { Width = Math.Max(1, width >> level), Height = Math.Max(1, height >> level) };
		}
		public void Dispose() { }
	}

	public class EffectHandle
	{
		public static implicit operator EffectHandle(string name) { return new EffectHandle(); }
	}

	public class EffectPool : IDisposable { public void Dispose() { } }

	public class Effect : IDisposable
	{
		/// <summary>Nothing is compiled, so there are no errors.</summary>
		public static Effect FromStream(Device device, Stream stream, string[] preprocessorDefines, object includeFile, string skipConstants, ShaderFlags flags, EffectPool pool, out string compilationErrors)
		{
			compilationErrors = null;
			return new Effect();
		}
		public EffectHandle Technique { get; set; }
		public EffectHandle GetParameter(EffectHandle parameter, string name) { return name; }
		public void SetValue(EffectHandle parameter, Matrix value) { }
		public void SetValue(EffectHandle parameter, Vector4 value) { }
		public void SetValue(EffectHandle parameter, Texture value) { }
		/// <summary>Returns the pass count: one pass.</summary>
		public int Begin(FX flags) { return 1; }
		public void BeginPass(int pass) { }
		public void EndPass() { }
		public void End() { }
		public void Dispose() { }
	}

	public class Sprite : IDisposable
	{
		public Sprite(Device device) { }
		public void Begin(SpriteFlags flags) { }
		public void End() { }
		public void Dispose() { }
	}

	public class Font : IDisposable
	{
		public Font(Device device, FontDescription description) { }
		public void DrawText(Sprite sprite, string text, int x, int y, int color) { }
		public void Dispose() { }
	}

	public class CustomVertex
	{
		public struct PositionColored
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
			public float X, Y, Z;
			public int Color;
			public Vector3 Position { get { return new Vector3(X, Y, Z); } set { X = value.X; Y = value.Y; Z = value.Z; } }
		}
		public struct PositionTextured
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;
			public float X, Y, Z, Tu, Tv;
			public Vector3 Position { get { return new Vector3(X, Y, Z); } set { X = value.X; Y = value.Y; Z = value.Z; } }
		}
		public struct PositionNormalTextured
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1;
			public float X, Y, Z, Nx, Ny, Nz, Tu, Tv;
			public Vector3 Position { get { return new Vector3(X, Y, Z); } set { X = value.X; Y = value.Y; Z = value.Z; } }
			public Vector3 Normal { get { return new Vector3(Nx, Ny, Nz); } set { Nx = value.X; Ny = value.Y; Nz = value.Z; } }
		}
		public struct TransformedColored
		{
			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse;
			public float X, Y, Z, Rhw;
			public int Color;
			public Vector4 Position { get { return new Vector4(X, Y, Z, Rhw); } set { X = value.X; Y = value.Y; Z = value.Z; Rhw = value.W; } }
		}
		public struct TransformedTextured
		{
			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Texture1;
			public float X, Y, Z, Rhw, Tu, Tv;
			public Vector4 Position { get { return new Vector4(X, Y, Z, Rhw); } set { X = value.X; Y = value.Y; Z = value.Z; Rhw = value.W; } }
		}
	}
}
