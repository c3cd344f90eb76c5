// A small replacement of the UI toolkit's missing classes (namespace
// Microsoft.Samples.DirectX.UtilityToolkit), written for this project from the game's calls:
// the dialog that places, draws and feeds its controls, the shared fonts, the frame timer and
// the skin element with its blended colours. Drawing goes to the DirectX stand-in.
namespace Microsoft.Samples.DirectX.UtilityToolkit
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using X3D;
	using Font = Microsoft.DirectX.Direct3D.Font;

	/// <summary>
	/// Holds controls in the order they were added, which is also the order they are hit-tested
	/// in. A control's anchor is a fraction of the dialog's size, or of the screen while the size
	/// is zero, and SetOffset moves it by pixels from there.
	/// </summary>
	public class Dialog
	{
		private ArrayList controls = new ArrayList();
		private int x, y, width, height;
		// The control the left button went down on, and the one that gets the keyboard.
		private Control pressed, focus;
		private bool usingKeyboardInput;

		public void SetLocation(int x, int y) { this.x = x; this.y = y; }
		public void SetSize(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Typed characters go to the focused edit box only while this is set.</summary>
		public bool IsUsingKeyboardInput
		{
			get { return usingKeyboardInput; }
			set { usingKeyboardInput = value; }
		}

		/// <summary>The pixel position of an anchor given as fractions of the dialog or screen.</summary>
		internal Point Anchor(float ax, float ay)
		{
			int w = width, h = height;
			if (w == 0 && h == 0)
			{
				w = enGameForm.Device.CurrentRenderTarget.Width;
				h = enGameForm.Device.CurrentRenderTarget.Height;
			}
			return new Point(x + (int)(ax * w), y + (int)(ay * h));
		}

		private T Add<T>(T control, int id, string text, float ax, float ay, int w, int h) where T : Control
		{
			control.Place(this, id, ax, ay, w, h);
			StaticText caption = control as StaticText;
			if (caption != null) caption.SetText(text);
			controls.Add(control);
			return control;
		}

		public StaticText AddStatic(int id, string text, float x, float y, int w, int h)
		{
			return Add(new StaticText(), id, text, x, y, w, h);
		}

		public Button AddButton(int id, string text, float x, float y, int w, int h)
		{
			return AddButton(id, text, x, y, w, h, Keys.None, false);
		}

		public Button AddButton(int id, string text, float x, float y, int w, int h, Keys hotkey, bool isDefault)
		{
			return Hotkeyed(Add(new Button(this), id, text, x, y, w, h), hotkey, isDefault);
		}

		public ColorCheckbox AddColorCheckBox(int id, string text, float x, float y, int w, int h, bool isChecked, Keys hotkey, bool isDefault)
		{
			ColorCheckbox box = Hotkeyed(Add(new ColorCheckbox(this), id, text, x, y, w, h), hotkey, isDefault);
			box.boxElem = box.GetElement(Checkbox.BoxLayer);
			box.checkElem = box.GetElement(Checkbox.CheckLayer);
			box.IsChecked = isChecked;
			return box;
		}

		public RadioButton AddRadioButton(int id, uint groupId, string text, float x, float y, int w, int h, bool isChecked)
		{
			RadioButton radio = Add(new RadioButton(this), id, text, x, y, w, h);
			radio.ButtonGroup = groupId;
			radio.IsChecked = isChecked;
			return radio;
		}

		public ComboBox AddComboBox(int id, float x, float y, int w, int h)
		{
			return Add(new ComboBox(this), id, null, x, y, w, h);
		}

		public ListBox AddListBox(int id, float x, float y, int w, int h, ListBoxStyle style)
		{
			// Only single selection is used.
			return Add(new ListBox(this), id, null, x, y, w, h);
		}

		public EditBox AddEditBox(int id, string text, float x, float y, int w, int h)
		{
			EditBox edit = Add(new EditBox(this), id, null, x, y, w, h);
			edit.Text = text;
			return edit;
		}

		private T Hotkeyed<T>(T button, Keys hotkey, bool isDefault) where T : Button
		{
			button.Hotkey = hotkey;
			// The default control starts with the keyboard focus.
			if (isDefault) SetFocus(button);
			return button;
		}

		/// <summary>Unchecks every radio button of the group without raising events.</summary>
		internal void ClearRadioButtonGroup(uint group)
		{
			foreach (Control control in controls)
			{
				RadioButton radio = control as RadioButton;
				if (radio != null && radio.ButtonGroup == group) radio.IsChecked = false;
			}
		}

		private void SetFocus(Control control)
		{
			if (focus == control) return;
			if (focus != null) focus.OnFocus(false);
			focus = control;
			if (focus != null) focus.OnFocus(true);
		}

		/// <summary>The focused control first (an open drop-down lies over others), then the rest in order.</summary>
		private Control ControlAt(Point pt)
		{
			if (focus != null && focus.Hit(pt)) return focus;
			foreach (Control control in controls)
			{
				if (control.Hit(pt)) return control;
			}
			return null;
		}

		/// <summary>Returns whether a control took the press; only the left button is used.</summary>
		public bool OnMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return false;
			Point pt = new Point(e.X, e.Y);
			Control control = ControlAt(pt);
			SetFocus(control);
			pressed = control;
			if (control == null) return false;
			control.OnMouseDown(pt);
			return true;
		}

		public bool OnMouseMove(MouseEventArgs e)
		{
			Control over = ControlAt(new Point(e.X, e.Y));
			foreach (Control control in controls)
			{
				control.IsMouseOver = control == over;
			}
			return over != null;
		}

		/// <summary>The release goes to the pressed control only; a release nothing was pressed for does nothing.</summary>
		public bool OnMouseUp(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || pressed == null) return false;
			Control control = pressed;
			pressed = null;
			control.OnMouseUp(new Point(e.X, e.Y));
			return true;
		}

		private bool Typing
		{
			get { return usingKeyboardInput && focus is EditBox; }
		}

		/// <summary>Keys go to the edit box being typed in, otherwise to the control with that hotkey.</summary>
		public bool OnKeyDown(KeyEventArgs e)
		{
			if (Typing) return true;
			foreach (Control control in controls)
			{
				Button button = control as Button;
				if (button != null && button.Hotkey != Keys.None && button.Hotkey == e.KeyCode && button.IsVisible)
				{
					button.OnClick();
					return true;
				}
			}
			return false;
		}

		public bool OnKeyUp(KeyEventArgs e)
		{
			return Typing;
		}

		public bool OnKeyPressed(KeyPressEventArgs e)
		{
			if (!Typing) return false;
			((EditBox)focus).OnChar(e.KeyChar);
			return true;
		}

		public void OnRender(float elapsedTime)
		{
			Device device = DialogResourceManager.GetGlobalInstance().Device;
			device.SetTexture(0, null);
			device.VertexFormat = VertexFormats.Transformed | VertexFormats.Diffuse;
			for (int i = 0; i < controls.Count; i++)
			{
				((Control)controls[i]).Render(device, elapsedTime);
			}
		}

		/// <summary>No skin texture exists, so a sprite is a quad in the element's blended colour.</summary>
		public void DrawSprite(Element element, Rectangle screenRect)
		{
			int color = ToArgb(element.TextureColor.Current);
			CustomVertex.TransformedColored[] quad = new CustomVertex.TransformedColored[4];
			quad[0].Position = new Vector4(screenRect.Left, screenRect.Top, 0.5f, 1f);
			quad[1].Position = new Vector4(screenRect.Right, screenRect.Top, 0.5f, 1f);
			quad[2].Position = new Vector4(screenRect.Right, screenRect.Bottom, 0.5f, 1f);
			quad[3].Position = new Vector4(screenRect.Left, screenRect.Bottom, 0.5f, 1f);
			for (int i = 0; i < 4; i++) quad[i].Color = color;
			DialogResourceManager.GetGlobalInstance().Device.DrawUserPrimitives(PrimitiveType.TriangleFan, 2, quad);
		}

		public void DrawText(string text, Element element, Rectangle rect)
		{
			DrawText(text, element, rect, false);
		}

		/// <summary>The text starts at the rectangle's left edge, at its top or centred in its height.</summary>
		public void DrawText(string text, Element element, Rectangle rect, bool shadow)
		{
			if (text == null || text.Length == 0) return;
			Font font = DialogResourceManager.GetGlobalInstance().GetFont(element.FontIndex);
			ColorValue color = element.FontColor.Current;
			int top = rect.Y;
			if ((element.textFormat & DrawTextFormat.VerticalCenter) != 0) top += (rect.Height - Control.RowHeight) / 2;
			if (shadow) font.DrawText(null, text, rect.X + 1, top + 1, ToArgb(new ColorValue(0f, 0f, 0f, color.Alpha)));
			font.DrawText(null, text, rect.X, top, ToArgb(color));
		}

		private static int ToArgb(ColorValue c)
		{
			return (Byte(c.Alpha) << 24) | (Byte(c.Red) << 16) | (Byte(c.Green) << 8) | Byte(c.Blue);
		}

		private static int Byte(float f)
		{
			return Math.Max(0, Math.Min(255, (int)(f * 255f)));
		}
	}

	/// <summary>
	/// The device and fonts every dialog draws with: font 0 for controls, font 1 for the larger
	/// text of the error box and the statistics. Called again with the same device for every new
	/// screen, which keeps what it has.
	/// </summary>
	public class DialogResourceManager
	{
		private static DialogResourceManager instance = new DialogResourceManager();
		private Device device;
		private Font[] fonts;

		public static DialogResourceManager GetGlobalInstance() { return instance; }

		public Device Device { get { return device; } }

		public void OnCreateDevice(Device device)
		{
			if (this.device == device) return;
			this.device = device;
			fonts = null;
		}

		public void OnResetDevice(Device device)
		{
			OnCreateDevice(device);
			if (fonts == null) fonts = new Font[] { CreateFont(14), CreateFont(20) };
		}

		private Font CreateFont(int height)
		{
			FontDescription description = new FontDescription();
			description.FaceName = "Arial";
			description.Height = height;
			description.Weight = FontWeight.Normal;
			return new Font(device, description);
		}

		internal Font GetFont(uint index) { return fonts[index]; }
	}

	/// <summary>Seconds between calls, for the colour fades.</summary>
	public static class FrameworkTimer
	{
		private static Stopwatch watch = Stopwatch.StartNew();
		private static double last;

		public static double GetElapsedTime()
		{
			double now = watch.Elapsed.TotalSeconds;
			double elapsed = now - last;
			last = now;
			return elapsed;
		}
	}

	/// <summary>
	/// One layer of a control's skin: its font, text format and the colours it fades between.
	/// </summary>
	public class Element
	{
		public uint FontIndex;
		public DrawTextFormat textFormat;
		public BlendColor TextureColor;
		public BlendColor FontColor;

		public Element()
		{
			TextureColor.Initialize(new ColorValue(1f, 1f, 1f, 1f));
			FontColor.Initialize(new ColorValue(1f, 1f, 1f, 1f));
		}

		public void SetFont(uint font, ColorValue defaultFontColor, DrawTextFormat format)
		{
			FontIndex = font;
			textFormat = format;
			FontColor.Initialize(defaultFontColor);
		}
	}

	/// <summary>A colour per control state; Current fades toward the colour of the state drawn.</summary>
	public struct BlendColor
	{
		public ColorValue[] States;
		public ColorValue Current;

		public void Initialize(ColorValue defaultColor)
		{
			States = new ColorValue[(int)ControlState.LastState];
			for (int i = 0; i < States.Length; i++) States[i] = defaultColor;
			States[(int)ControlState.Hidden] = new ColorValue(0f, 0f, 0f, 0f);
			Current = States[(int)ControlState.Hidden];
		}

		public void Blend(ControlState state, float elapsedTime)
		{
			Blend(state, elapsedTime, 0.7f);
		}

		/// <summary>rate is the share of the old colour left after 1/30 s; 0 jumps at once.</summary>
		public void Blend(ControlState state, float elapsedTime, float rate)
		{
			ColorValue to = States[(int)state];
			float t = 1f - (float)Math.Pow(rate, 30f * elapsedTime);
			Current = new ColorValue(Current.Red + (to.Red - Current.Red) * t, Current.Green + (to.Green - Current.Green) * t,
				Current.Blue + (to.Blue - Current.Blue) * t, Current.Alpha + (to.Alpha - Current.Alpha) * t);
		}
	}
}
