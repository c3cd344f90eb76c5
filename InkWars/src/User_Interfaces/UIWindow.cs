/*
 * Places a textured screen rectangle from a position given as fractions of the render target plus
 * pixel offsets, which recalc turns into the pixel coordinates rx and ry. The constructor that
 * takes snap flags can then replace rx or ry to align the window with its parent or with the
 * screen. Windows form a tree through children, and Dispose releases this window's texture and
 * disposes each child.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars.User_Interfaces
{
	public class UIWindow : enDisposableObject
	{
		[Flags]
		public enum Snap 
		{
			Left = 0x01,
			Right = 0x02,
			Up = 0x04,
			Down = 0x08,
			CenterH = 0x10,
			CenterV = 0x20
		}

		enTexture texture;
		float x, y;
		/// <summary>
		/// rx and ry are pixels, while x and y are fractions of the render target size.
		/// </summary>
		int rx, ry;
		private int offX = 0;
		private int offY = 0;
		int width;
		int height;
		int index;
		private bool visible = true;

		private Snap snap;
		/// <summary>
		/// Allocated with 4 entries only for solo windows; otherwise null until set through
		/// Vertices.
		/// </summary>
		protected CustomVertex.TransformedTextured[] vertices = null;

		ArrayList children;
		UIWindow parent;

		
		public UIWindow(UIWindow parent, float x, float y, int w, int h, string texFile, Snap snap)
			: this(false, parent, x, y, w, h, texFile, snap)
			{}

		/// <summary>
		/// Flags are applied in the order written, each overwriting rx or ry, so CenterH wins over
		/// Left or Right and CenterV over Up or Down. Example: a 454-wide window with CenterH and
		/// no parent on a 1024-wide target gets rx (1024 - 454) / 2 = 285.
		/// </summary>
		public UIWindow(bool solo, UIWindow parent, float x, float y, int w, int h, string texFile, UIWindow.Snap snap)
			: this(solo, parent, x, y, w, h, texFile)
		{
			this.snap = snap;

			//snap to left
			if ((snap & Snap.Left) > 0)
			{
				if (parent != null)
					rx = parent.RX;
				else
					rx = 0;
			}

			//snap to right
			if ((snap & Snap.Right) > 0)
			{
				if (parent != null)
					rx = parent.RX + parent.Width - width;
				else
					rx = enGameForm.Device.CurrentRenderTarget.Width - width;
			}

			//snap to top
			if ((snap & Snap.Up) > 0)
			{
				if (parent != null)
					ry = parent.RY;
				else
					ry = 0;
			}

			//snap to bottom
			if ((snap & Snap.Down) > 0) 
			{
				if (parent != null)
					ry = parent.RY + parent.Height - height;
				else
					ry = enGameForm.Device.CurrentRenderTarget.Height - height;
			}

			//center horizontal
			if ((snap & Snap.CenterH) > 0)
			{
				if (parent != null)
					rx = parent.RX + (parent.Width - width) / 2;
				else
					rx = (enGameForm.Device.CurrentRenderTarget.Width - width) / 2;
			}

			//center vertical
			if ((snap & Snap.CenterV) > 0)
			{
				if (parent != null)
					ry = parent.RY + (parent.Height - height) / 2;
				else
					ry = (enGameForm.Device.CurrentRenderTarget.Height - height) / 2;
			}
		}

		public UIWindow(UIWindow parent, float x, float y, int w, int h, string texFile)
			: this(false, parent, x, y, w, h, texFile)
		{ }
		
		/// <summary>
		/// A child's x and y are added to its parent's fractions, so a child at 0.1, 0.1 in a
		/// parent at 0.5, 0.2 sits at 0.6, 0.3 of the target.
		/// </summary>
		public UIWindow(bool solo, UIWindow parent, float x, float y, int w, int h, string texFile)
		{
			if(solo)
			{
				vertices = new CustomVertex.TransformedTextured[4];
			}

			if (parent == null)
			{
				this.x = x;
				this.y = y;
			}
			else
			{
				this.x = parent.X+x;
				this.y = parent.Y+y;
			}

			// recalc runs before width and height are set, which is fine because it reads only x,
			// y and the offsets.
			recalc();

			width = w;
			height = h;

			this.parent = parent;
			children = new ArrayList();

			texture = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", texFile));
		}

		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		public enTexture Texture
		{
			get { return texture; }
		}
		public int RX
		{
			get { return rx; }
			set { rx = value; }
		}
		public int RY
		{
			get { return ry; }
			set { ry = value; }
		}

		public float X
		{
			get { return x; }
			// Setting X, Y, OffX or OffY recomputes rx and ry from the fractions, which replaces
			// any position a snap set.
			set { x = value; recalc(); }
		}

		public float Y
		{
			get { return y; }
			set { y = value; recalc(); }
		}
		public int OffX
		{
			get { return offX; }
			set { offX = value; recalc(); }
		}
		public int OffY
		{
			get { return offY; }
			set { offY = value; recalc(); }
		}
		public void recalc()
		{
			// Example: x 0.5 and offX -100 on an 800-wide target give rx 300.
			rx = (int)(x * enGameForm.Device.CurrentRenderTarget.Width)+offX;
			ry = (int)(y * enGameForm.Device.CurrentRenderTarget.Height)+offY;

		}

		public int Width
		{
			get { return width; }
			set { width = value; }
		}

		public int Height
		{
			get { return height; }
			set { height = value; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public CustomVertex.TransformedTextured[] Vertices
		{
			get { return vertices; }
			set { vertices = value; }
		}

		public void AddChild(bool solo, float x, float y, int w, int h, string file, UIWindow.Snap s)
		{
			children.Add(new UIWindow(solo, this, x, y, w, h, file, s));
		}

		public void AddChild(bool solo, float x, float y, int w, int h, string file)
		{
			children.Add(new UIWindow(solo, this, x, y, w, h, file));
		}

		public void AddChild(float x, float y, int w, int h, string file, UIWindow.Snap s)
		{
			children.Add(new UIWindow(this, x, y, w, h, file, s));
		}

		public void AddChild(float x, float y, int w, int h, string file)
		{
			children.Add(new UIWindow(this, x, y, w, h, file));
		}

		public ArrayList GetChildren()
		{
			return children;
		}

		public UIWindow GetChild(int i)
		{
			// Returns null when i is past the last child; a negative i reaches the ArrayList
			// indexer, which throws.
			return i < children.Count ? (UIWindow)children[i] : null;
		}
    
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The texture is released and the children disposed only when disposing is true.
				enHelpers.SafeRelease(texture);
				foreach (UIWindow child in children)
					child.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
