using Microsoft.DirectX.Direct3D;

namespace X3D
{
	/// <summary>
	/// Draws lines of text with a font and a sprite, moving the insertion point down by one line
	/// height after each line. The caller begins and ends the sprite around the calls.
	/// </summary>
	public class enTextHelper
	{
		private Font	font;
		private Sprite	sprite;
		private int		lineHeight;
		private int		color = unchecked((int)0xffffffff);
		private int		x;
		private int		y;

		public enTextHelper(Font font, Sprite sprite, int lineHeight)
		{
			this.font = font;
			this.sprite = sprite;
			this.lineHeight = lineHeight;
		}

		public void SetForegroundColor(int color)
		{
			this.color = color;
		}

		public void SetInsertionPoint(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public void DrawTextLine(string text)
		{
			font.DrawText(sprite, text, x, y, color);
			y += lineHeight;
		}

		public void DrawTextLine(string format, params object[] args)
		{
			DrawTextLine(string.Format(format, args));
		}
	}
}
