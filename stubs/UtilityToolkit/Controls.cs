// A small replacement of the UI toolkit's missing classes (namespace
// Microsoft.Samples.DirectX.UtilityToolkit), written for this project from the game's calls:
// the control base and the buttons, check boxes, radio buttons, combo box, list box and edit box
// the menus use. Only user input raises events; changes made by code stay silent.
namespace Microsoft.Samples.DirectX.UtilityToolkit
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.DirectX.Direct3D;

	/// <summary>
	/// Base of every control: a rectangle placed by its dialog's anchor plus a pixel offset, and a
	/// list of skin elements (element 0 is the box and text). Static text is never hit.
	/// </summary>
	public class Control
	{
		internal const int RowHeight = 14;

		protected Dialog parentDialog;
		protected ArrayList elementList = new ArrayList();
		protected Rectangle boundingBox;
		protected ControlType controlType;
		protected bool isMouseOver;
		protected bool hasFocus;

		private int id;
		private bool isVisible = true;
		private float anchorX, anchorY;

		protected Control()
		{
			elementList.Add(new Element());
		}

		protected Control(Dialog parent) : this()
		{
			parentDialog = parent;
		}

		public int ID { get { return id; } }

		public bool IsVisible
		{
			get { return isVisible; }
			set { isVisible = value; }
		}

		/// <summary>Nothing disables a control.</summary>
		public bool IsEnabled { get { return true; } }

		internal bool IsMouseOver { set { isMouseOver = value; } }

		internal Element GetElement(int index) { return (Element)elementList[index]; }

		internal void Place(Dialog dialog, int id, float x, float y, int width, int height)
		{
			parentDialog = dialog;
			this.id = id;
			anchorX = x;
			anchorY = y;
			boundingBox.Size = new Size(width, height);
			SetOffset(0, 0);
		}

		/// <summary>Moves the control by pixels from its anchor.</summary>
		public void SetOffset(int x, int y)
		{
			Point anchor = parentDialog.Anchor(anchorX, anchorY);
			boundingBox.Location = new Point(anchor.X + x, anchor.Y + y);
			UpdateRectangles();
		}

		/// <summary>No skin texture exists, so there is nothing to cut from it.</summary>
		public void SetTexture(uint elementIndex, Rectangle sourceRect, Rectangle destRect, uint textureIndex) { }

		/// <summary>Recomputes the rectangles that follow the bounding box.</summary>
		protected virtual void UpdateRectangles() { }

		protected virtual bool ContainsPoint(Point pt) { return boundingBox.Contains(pt); }

		internal bool Hit(Point pt)
		{
			return isVisible && controlType != ControlType.StaticText && ContainsPoint(pt);
		}

		internal virtual void OnMouseDown(Point pt) { }
		internal virtual void OnMouseUp(Point pt) { }

		internal virtual void OnFocus(bool focused)
		{
			hasFocus = focused;
		}

		protected ControlState State
		{
			get
			{
				if (!isVisible) return ControlState.Hidden;
				if (isMouseOver) return ControlState.MouseOver;
				if (hasFocus) return ControlState.Focus;
				return ControlState.Normal;
			}
		}

		/// <summary>Draws the control's box with element 0.</summary>
		public virtual void Render(Device device, float elapsedTime)
		{
			Element element = GetElement(0);
			element.TextureColor.Blend(State, elapsedTime);
			element.FontColor.Blend(State, elapsedTime);
			parentDialog.DrawSprite(element, boundingBox);
		}

		/// <summary>Draws one row of text of a list that starts at the top of area.</summary>
		protected void DrawRow(string text, Rectangle area, int row)
		{
			if ((row + 1) * RowHeight <= area.Height)
				parentDialog.DrawText(text, GetElement(0), new Rectangle(area.X, area.Y + row * RowHeight, area.Width, RowHeight));
		}
	}

	/// <summary>Raises Click when released inside after a press, or on its hotkey.</summary>
	public class Button : StaticText
	{
		protected bool isPressed;
		internal Keys Hotkey;

		public event EventHandler Click;

		public Button(Dialog parent)
		{
			parentDialog = parent;
			controlType = ControlType.Button;
		}

		internal override void OnMouseDown(Point pt)
		{
			isPressed = true;
		}

		internal override void OnMouseUp(Point pt)
		{
			if (!isPressed) return;
			isPressed = false;
			if (ContainsPoint(pt)) OnClick();
		}

		internal virtual void OnClick()
		{
			if (Click != null) Click(this, EventArgs.Empty);
		}

		public override void Render(Device device, float elapsedTime)
		{
			Element element = GetElement(0);
			element.TextureColor.Blend(State, elapsedTime);
			parentDialog.DrawSprite(element, boundingBox);
			base.Render(device, elapsedTime);
		}
	}

	/// <summary>
	/// A button that toggles. The square box (buttonRect, as high as the control) also takes
	/// clicks; IsChecked set by code raises nothing.
	/// </summary>
	public class Checkbox : Button
	{
		public const int BoxLayer = 0, CheckLayer = 1;

		protected bool isBoxChecked;
		protected Rectangle buttonRect, textRect;

		public event EventHandler Changed;

		public Checkbox(Dialog parent) : base(parent)
		{
			controlType = ControlType.CheckBox;
			elementList.Add(new Element());
		}

		public bool IsChecked
		{
			get { return isBoxChecked; }
			set { isBoxChecked = value; }
		}

		protected override void UpdateRectangles()
		{
			buttonRect = new Rectangle(boundingBox.X, boundingBox.Y, boundingBox.Height, boundingBox.Height);
			textRect = new Rectangle(buttonRect.Right, boundingBox.Y, boundingBox.Width - buttonRect.Width, boundingBox.Height);
		}

		protected override bool ContainsPoint(Point pt)
		{
			return boundingBox.Contains(pt) || buttonRect.Contains(pt);
		}

		/// <summary>The state changes before Changed, so handlers read the new one.</summary>
		internal override void OnClick()
		{
			isBoxChecked = !isBoxChecked;
			RaiseChanged();
		}

		protected void RaiseChanged()
		{
			if (Changed != null) Changed(this, EventArgs.Empty);
		}

		public override void Render(Device device, float elapsedTime)
		{
			Element box = GetElement(BoxLayer), check = GetElement(CheckLayer);
			box.TextureColor.Blend(State, elapsedTime);
			box.FontColor.Blend(State, elapsedTime);
			parentDialog.DrawSprite(box, buttonRect);
			check.TextureColor.Blend(isBoxChecked ? State : ControlState.Hidden, elapsedTime);
			parentDialog.DrawSprite(check, buttonRect);
			parentDialog.DrawText(textData, box, textRect, true);
		}
	}

	/// <summary>A click checks it and unchecks the rest of its group.</summary>
	public class RadioButton : Checkbox
	{
		internal uint ButtonGroup;

		public RadioButton(Dialog parent) : base(parent)
		{
			controlType = ControlType.RadioButton;
		}

		public void SetChecked(bool isChecked, bool clearGroup)
		{
			if (clearGroup) parentDialog.ClearRadioButtonGroup(ButtonGroup);
			isBoxChecked = isChecked;
		}

		internal override void OnClick()
		{
			SetChecked(true, true);
			RaiseChanged();
		}
	}

	/// <summary>
	/// A press opens the drop-down list below the box; a press on one of its rows selects that
	/// item and raises Changed if it differs. The first item added is selected.
	/// </summary>
	public class ComboBox : Button
	{
		private ArrayList items = new ArrayList();
		private int selected = -1;
		private int dropHeight = 100;
		private bool isOpen;

		public event EventHandler Changed;

		public ComboBox(Dialog parent) : base(parent)
		{
			controlType = ControlType.ComboBox;
		}

		public void SetDropHeight(uint height)
		{
			dropHeight = (int)height;
		}

		private Rectangle DropRect
		{
			get { return new Rectangle(boundingBox.X, boundingBox.Bottom, boundingBox.Width, dropHeight); }
		}

		private ComboBoxItem Item(int index) { return (ComboBoxItem)items[index]; }

		public void AddItem(string text, object data)
		{
			ComboBoxItem item = new ComboBoxItem();
			item.ItemText = text;
			item.ItemData = data;
			items.Add(item);
			if (selected < 0) Select(0);
		}

		public bool ContainsItem(string text)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (Item(i).ItemText == text) return true;
			}
			return false;
		}

		/// <summary>Data are compared by value, as the callers box them anew.</summary>
		public void SetSelectedByData(object data)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (Item(i).ItemData.Equals(data))
				{
					Select(i);
					return;
				}
			}
		}

		public object GetSelectedData()
		{
			return selected < 0 ? null : Item(selected).ItemData;
		}

		public void Clear()
		{
			items.Clear();
			Select(-1);
		}

		private void Select(int index)
		{
			selected = index;
			SetText(index < 0 ? null : Item(index).ItemText);
		}

		protected override bool ContainsPoint(Point pt)
		{
			return boundingBox.Contains(pt) || (isOpen && DropRect.Contains(pt));
		}

		internal override void OnMouseDown(Point pt)
		{
			if (isOpen && DropRect.Contains(pt))
			{
				int index = (pt.Y - DropRect.Y) / RowHeight;
				if (index < items.Count && index != selected)
				{
					Select(index);
					if (Changed != null) Changed(this, EventArgs.Empty);
				}
			}
			isOpen = !isOpen;
		}

		internal override void OnFocus(bool focused)
		{
			base.OnFocus(focused);
			if (!focused) isOpen = false;
		}

		public override void Render(Device device, float elapsedTime)
		{
			base.Render(device, elapsedTime);
			if (!isOpen) return;
			parentDialog.DrawSprite(GetElement(0), DropRect);
			for (int i = 0; i < items.Count; i++) DrawRow(Item(i).ItemText, DropRect, i);
		}
	}

	/// <summary>A single-selection list; a press on a row selects it.</summary>
	public class ListBox : Control
	{
		private ArrayList items = new ArrayList();
		private int selected = -1;

		public ListBox(Dialog parent) : base(parent)
		{
			controlType = ControlType.ListBox;
		}

		public int NumberItems { get { return items.Count; } }

		public ListBoxItem this[int index] { get { return (ListBoxItem)items[index]; } }

		public void AddItem(string text, object data)
		{
			ListBoxItem item = new ListBoxItem();
			item.ItemText = text;
			item.ItemData = data;
			items.Add(item);
		}

		/// <summary>The selection stays on the same item, or on the next one if it was removed.</summary>
		public void RemoveAt(int index)
		{
			items.RemoveAt(index);
			if (index < selected || selected >= items.Count) selected--;
		}

		public void Clear()
		{
			items.Clear();
			selected = -1;
		}

		/// <summary>With -1 the selected index (or -1); with one list selection there is no next.</summary>
		public int GetSelectedIndex(int previousSelected)
		{
			return previousSelected < 0 ? selected : -1;
		}

		public void SelectItem(int newIndex)
		{
			selected = newIndex;
		}

		public ListBoxItem GetSelectedItem()
		{
			return this[selected];
		}

		internal override void OnMouseDown(Point pt)
		{
			int row = (pt.Y - boundingBox.Y) / RowHeight;
			if (row < items.Count) selected = row;
		}

		public override void Render(Device device, float elapsedTime)
		{
			base.Render(device, elapsedTime);
			for (int i = 0; i < items.Count; i++) DrawRow((i == selected ? "> " : "") + this[i].ItemText, boundingBox, i);
		}
	}

	/// <summary>One line of text typed while it has the focus; Enter raises Enter.</summary>
	public class EditBox : Control
	{
		private string text = "";

		public event EventHandler Enter;

		public EditBox(Dialog parent) : base(parent)
		{
			controlType = ControlType.EditBox;
		}

		public string Text
		{
			get { return text; }
			internal set { text = value; }
		}

		internal void OnChar(char c)
		{
			if (c == '\r')
			{
				if (Enter != null) Enter(this, EventArgs.Empty);
			}
			else if (c == '\b')
			{
				if (text.Length > 0) text = text.Substring(0, text.Length - 1);
			}
			else if (!char.IsControl(c))
			{
				text += c;
			}
		}

		public override void Render(Device device, float elapsedTime)
		{
			base.Render(device, elapsedTime);
			parentDialog.DrawText(text, GetElement(0), boundingBox);
		}
	}
}
