namespace Microsoft.Samples.DirectX.UtilityToolkit
{
    //-----------------------------------------------------------------------------
    // Name: class StaticText
    // Desc: Library wrapper around a static text control
    //-----------------------------------------------------------------------------
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;


	/// <summary>
	/// Renders one element with a settable font index, colour and format; the text is drawn only
	/// while the control is visible.
	/// </summary>
	public class StaticText : Control
	{
		public const int TextElement = 0;

		protected string textData;

		// State
		private int fontNum;
		private DrawTextFormat format;
		private ColorValue textColor;
		private bool changed;


		public void SetFont(int i)
		{
			changed = true;					// This is a change so set to true
			this.fontNum = i;
		}

		public void SetColor(ColorValue col)
		{
			this.textColor = col;
			changed = true;					// This is a change so set to true
		}
 
		public void SetFormat(DrawTextFormat form)
		{ 
			this.format = form;    
			changed = true;					// This is a change so set to true
		}  


		public override void Render( Device device, float elapsedTime )
		{
			if( !IsVisible )
				return;
		
			ControlState state = ControlState.Normal;

			if( !IsEnabled )
				state = ControlState.Disabled;
			
			// Alias the static control element
			Element element = (Element)elementList[TextElement];

			// Font settings are pushed to the element only after a setter has run; changed is
			// never cleared, so once set they are reapplied every frame.
			if (changed)
			{
				element.SetFont((uint)this.fontNum, this.textColor, this.format);
			}

			// Blend current color
			element.FontColor.Blend( state, elapsedTime );

			// Text is clipped to the control's bounding box and uses the element's blended font
			// colour, which fades it when disabled.
			parentDialog.DrawText(textData, element, this.boundingBox, true);
		}

		//--------------------------------------
		// Gets the text for this control
		//--------------------------------------
		public string GetTextCopy()
		{
			// Returns a separate string instance so the caller holds its own copy of the text.
			return string.Copy( textData );      
		} 

		//--------------------------------------
		// Changes the text for this control
		//--------------------------------------
		public void SetText( string newText )
		{
			textData = newText;
		}


	}
}
