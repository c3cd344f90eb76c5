namespace Microsoft.Samples.DirectX.UtilityToolkit
{
	using System;
	//-----------------------------------------------------------------------------
	// Name: class ColorCheckbox
	// Desc: Simple extended version of the base checkbox object that handles
	// rendering colored check boxes, very much like the standard windows checkbox.
	//-----------------------------------------------------------------------------
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using System.Drawing;

	/// <summary>
	/// Draws a skinned box sprite, a check sprite over it, then the caption; boxElem and checkElem
	/// must both be assigned before the first render.
	/// </summary>
	public class ColorCheckbox : Checkbox
	{
		// These are both public because we will have to expose them anyway
		// for setting them in their own direct3D skins
		public Element boxElem = null;
		public Element checkElem = null;


		//-------------------------------------
		// Creates the checkbox
		//-------------------------------------
		public ColorCheckbox( Dialog parent ) : base( parent )
		{
			this.controlType = ControlType.ColorCheckbox;
			this.isBoxChecked = false;
			parentDialog = parent;
		}


		//--------------------------------------
		// Renders the control
		//--------------------------------------
		public override void Render( Device device, float elapsedTime )
		{
			ControlState state = ControlState.Normal;

			// Hidden is checked first so an invisible control fades out instead of returning early
			// like StaticText.
			if( !IsVisible )
				state = ControlState.Hidden;
			else if( !IsEnabled )
				state = ControlState.Disabled;
			else if( isPressed )
				state = ControlState.Pressed;
			else if( isMouseOver )
				state = ControlState.MouseOver;
			else if( hasFocus )
				state = ControlState.Focus; 

			// Interpolate 
			// If we are pressed to the quick interpolation period so
			// the control updates look crisp
			float blendRate = (state == ControlState.Pressed) ? 0.0f : 0.8f;

			// Grab our textured element from the skin 
			// NOTE: User must have this element available, it is not stock
			if( boxElem ==  null) {
				// null means the user did not set the extended toolkit
				throw new Exception( "Color check box texture never set" );
			}	

			// rather than setting a color we set the texture so host resize does not screw up 
			boxElem.TextureColor.Blend( state, elapsedTime, blendRate );
			// blending isn't needed but does not hurt, this will run the same as the standard code
			boxElem.FontColor.Blend( state, elapsedTime, blendRate );
			// draw the back of the checkbox
			parentDialog.DrawSprite( boxElem, buttonRect );
		
			///////////////////////////
			// Then the actual check //
			///////////////////////////

			// determine if we are drawing the check...
			if( !isBoxChecked )
				state = ControlState.Hidden;
			
			// blend the element
			checkElem.TextureColor.Blend( state, elapsedTime, blendRate );
			// The check is drawn after the box so it appears on top.
			parentDialog.DrawSprite( checkElem, buttonRect );

			// OK now draw the text elements like normal
			parentDialog.DrawText( textData, boxElem, buttonRect );
		}
	}
}
