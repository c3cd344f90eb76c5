/*
 * A single on-screen console that draws two panels with Direct3D: a command window that takes
 * typed characters and runs registered commands, and a debug window that shows lines passed to
 * WriteLine. One private instance, created by Initialize, backs the static API, and most static
 * members use it without a null check, so Initialize must run first. InitializeDeviceObjects
 * creates managed-pool vertex and index buffers and fills them from the window rectangles.
 * RestoreDeviceObjects creates the sprite, font and text helper that Draw needs, and
 * InvalidateDeviceObjects disposes them. Setting a window rectangle rebuilds that window's
 * geometry and its visible line count, and text is kept in fixed-size ring histories whose newest
 * lines are drawn.
 */
using System;
using System.Collections;
using System.Threading;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

using Font = Microsoft.DirectX.Direct3D.Font;


namespace X3D
{
	/// <summary>
	/// On-screen command window and debug output window.
	/// </summary>
	public class enConsole : enDisposableObject
	{
		// Object data members/types
		public delegate string RegisterCommandHandler( enConsoleCommand cmdID, string[] cmdLine );

		/// <summary>
		/// Pairs a command ID with its handler; stored in commandTable under the upper-cased
		/// command name.
		/// </summary>
		private	class	TableEntry
		{
			public	enConsoleCommand			CmdID;
			public	RegisterCommandHandler		Handler;

			public TableEntry( enConsoleCommand cmdID, RegisterCommandHandler handler )
			{
				CmdID = cmdID;
				Handler = handler;
			}
		}

		/// <summary>
		/// Fixed-size ring of text lines: once every slot is filled, each new line overwrites the
		/// oldest one.
		/// </summary>
		private class	CircularOutput
		{
			/// <summary>
			/// Slots stay null until first written.
			/// </summary>
			string[]	lines;
			/// <summary>
			/// Where the next line goes, which is also the oldest line once the ring has wrapped.
			/// </summary>
			int			nextSlot = 0;

			public CircularOutput( int historySize )
			{
				lines = new string[historySize];
			}

			/// <summary>
			/// Writes, then advances with wrap-around; with 500 slots, after the 500th line
			/// nextSlot returns to 0 and the 501st line replaces the first.
			/// </summary>
			public void	AddLine( string text )
			{
				lines[nextSlot++] = text;
				if ( nextSlot >= lines.Length )
					nextSlot = 0;
			}

			/// <summary>
			/// Draws the last numLines entries oldest first, so the newest ends up lowest; zero or
			/// negative numLines draws nothing.
			/// </summary>
			public void	DrawText( enTextHelper textHelper, int numLines )
			{
				// Steps back numLines from nextSlot and wraps negatives by adding the length; e.g.
				// nextSlot 3, numLines 10, length 500 gives 493, then draws 493..499 and 0..2.
				int	Idx = nextSlot-numLines;
				while ( Idx < 0 )
					Idx += lines.Length;

				int	i = Idx;
				while ( numLines > 0 )
				{
					// Never-written slots are skipped rather than drawn.
					if ( lines[i] != null )
						textHelper.DrawTextLine( lines[i] );
					if ( ++i >= lines.Length )
						i = 0;

					numLines--;
				}
			}
		}

		// Constants
		private	const int	NUM_COMMAND_VERTS = 12;
		/// <summary>
		/// Two triangles form the panel quad; the eight lines are two four-sided rectangles, the
		/// output box (vertices 4-7) and the input box (vertices 8-11).
		/// </summary>
		private	const int	NUM_COMMAND_TRIANGLES = 2;
		private	const int	NUM_COMMAND_LINES = 8;

		/// <summary>
		/// Four panel corners plus the four corners of the single box under the title.
		/// </summary>
		private	const int	NUM_DEBUG_VERTS = 8;
		private	const int	NUM_DEBUG_TRIANGLES = 2;
		private	const int	NUM_DEBUG_LINES = 4;

		/// <summary>
		/// Vertical advance per text line, and the divisor when counting how many history lines
		/// fit.
		/// </summary>
		private const float LINE_HEIGHT = 15.0f;
		/// <summary>
		/// The inner box starts this far below the window top; OUTPUT_INSERTION.Y uses the same 19.
		/// </summary>
		private const float TITLE_HEIGHT = 19.0f;
		private const float BORDER_WIDTH = 2.0f;
		/// <summary>
		/// Strip at the bottom of the command window that holds the line being typed.
		/// </summary>
		private const float	COMMAND_INPUT_HEIGHT = 21.0f;
		private const float	COMMAND_TITLE_WIDTH = 95.0f;

		/// <summary>
		/// Offsets from the window's top-left corner, except the input offset, which is measured
		/// from the top of the input strip.
		/// </summary>
		private readonly Point	TITLE_INSERTION = new Point( 10, 0 );
		private readonly Point	OUTPUT_INSERTION = new Point( 2, 19 );
		private readonly Point	COMMAND_INPUT_INSERTION = new Point( 5, 2 );

		private bool			showCommandWindow;
		private bool			showDebugWindow;
		private RectangleF		commandWindowRect;
		private RectangleF		debugWindowRect;

		/// <summary>
		/// Keys are upper-cased command names, which makes lookups case-insensitive.
		/// </summary>
		private	Hashtable		commandTable = new Hashtable();
		private	StringBuilder	commandInput = new StringBuilder();
		private	CircularOutput	commandOutput = new CircularOutput( 500 );
		private	CircularOutput	debugOutput = new CircularOutput( 500 );

		private	VertexBuffer	commandVB;
		private	VertexBuffer	debugVB;
		private	IndexBuffer		commandIB;
		private	IndexBuffer		debugIB;

		/// <summary>
		/// Filled by SetupCommandVB and SetupDebugVB; they stay 0 until the buffers exist.
		/// </summary>
		private	int				numCommandResultsLines;
		private	int				numDebugLines;

		private Sprite			sprite;
		private	enTextHelper	textHelper;
		private Font			font;

		// Object static data members/types/methods
		private	static enConsole	instance = null;

		/// <summary>
		/// Static accessors for the single instance; using them before Initialize throws
		/// NullReferenceException.
		/// </summary>
		public static bool ShowCommandWindow
		{
			get { return instance.showCommandWindow; }
			set { instance.showCommandWindow = value; }
		}

		/// <summary>
		/// The setter rebuilds geometry and the line count at once; before InitializeDeviceObjects
		/// the rectangle is only stored and is applied when the buffers are created.
		/// </summary>
		public static RectangleF CommandWindowRect
		{
			get { return instance.commandWindowRect; }
			set 
			{ 
				instance.commandWindowRect = value; 
				instance.SetupCommandVB();
			}
		}

		public static bool ShowDebugWindow
		{
			get { return instance.showDebugWindow; }
			set { instance.showDebugWindow = value; }
		}

		public static RectangleF DebugWindowRect
		{
			get { return instance.debugWindowRect; }
			set 
			{ 
				instance.debugWindowRect = value; 
				instance.SetupDebugVB();
			}
		}


		/// <summary>
		/// Adds to the debug history even while the window is hidden; only the newest 500 lines are
		/// kept.
		/// </summary>
		public static void	WriteLine( string msg )
		{
			instance.debugOutput.AddLine( msg );
		}

		/// <summary>
		/// Stored upper-cased, so "showdebugwindow" collides with the built-in "ShowDebugWindow"
		/// and throws.
		/// </summary>
		public static void RegisterCommand( string command, enConsoleCommand cmdID, RegisterCommandHandler handler )
		{
			// Force format as all uppers (to make case insensitive)
			command = command.ToUpper();

			// Ensure no command already exists with this name
			if ( instance.commandTable.Contains( command ) )
				throw new Exception( "A enConsole command named " + command + " already exists." );

			instance.commandTable[command] = new TableEntry( cmdID, handler );
		}

		/// <summary>
		/// Both windows start hidden at the top left, the debug window under the command window.
		/// </summary>
		private enConsole()
		{
			// Set before the RegisterCommand calls below, because RegisterCommand goes through
			// instance.
			instance = this;

			// The debug window's Y of 220 puts it 10 pixels below the command window's bottom edge
			// at 210.
			commandWindowRect = new RectangleF( 10.0f, 10.0f, 600.0f, 200.0f );
			debugWindowRect = new RectangleF( 10.0f, 220.0f, 600.0f, 200.0f );

			RegisterCommandHandler	handler = new RegisterCommandHandler( CommandHandler );
			RegisterCommand( "ShowDebugWindow", enConsoleCommand.ShowDebugWindow, handler );
			RegisterCommand( "CommandWindowRect", enConsoleCommand.CommandWindowRect, handler );
			RegisterCommand( "DebugWindowRect", enConsoleCommand.DebugWindowRect, handler );
		}

		/// <summary>
		/// Later calls do nothing; a second constructor run would throw on the duplicate built-in
		/// command names.
		/// </summary>
		internal static void	Initialize()
		{
			if ( instance == null )
				new enConsole();
		}

		/// <summary>
		/// The buffers are in the managed pool, so they survive a device reset and are freed only in
		/// DeleteDeviceObjects.
		/// </summary>
		internal static void	InitializeDeviceObjects()
		{
			Device	device = enGameForm.Device.D3DDevice;

			// Panel corners then line end points; 6 indices for the two panel triangles and 2 per line
			instance.commandVB = new VertexBuffer( typeof( CustomVertex.TransformedColored ), NUM_COMMAND_VERTS, device, 0, CustomVertex.TransformedColored.Format, Pool.Managed );
			// Index count: 6 + 2 * 8 = 22 shorts for the command window.
			instance.commandIB = new IndexBuffer( typeof( short ), 6 + 2 * NUM_COMMAND_LINES, device, 0, Pool.Managed );

			instance.debugVB = new VertexBuffer( typeof( CustomVertex.TransformedColored ), NUM_DEBUG_VERTS, device, 0, CustomVertex.TransformedColored.Format, Pool.Managed );
			// Index count: 6 + 2 * 4 = 14 shorts for the debug window.
			instance.debugIB = new IndexBuffer( typeof( short ), 6 + 2 * NUM_DEBUG_LINES, device, 0, Pool.Managed );

			// Filled here because earlier rectangle changes returned early while the buffers were
			// null.
			instance.SetupCommandVB();
			instance.SetupDebugVB();
		}

		/// <summary>
		/// Creates the sprite, font and text helper that both draw methods use; they are disposed
		/// again by InvalidateDeviceObjects.
		/// </summary>
		internal static void	RestoreDeviceObjects()
		{
			// Create resources
			instance.sprite = new Microsoft.DirectX.Direct3D.Sprite( enGameForm.Device.D3DDevice );


			// Create a new Font object
			FontDescription description = new FontDescription();
			description.Height = 15;
			description.Width = 0;
			description.Weight = FontWeight.Normal;
			description.MipLevels = 1;
			description.IsItalic = false;
			description.CharSet = CharacterSet.Default;
			description.OutputPrecision = Precision.Default;
			description.Quality = FontQuality.Default;
			description.PitchAndFamily = PitchAndFamily.DefaultPitch;
			description.FaceName = "Arial";

			instance.font = new Microsoft.DirectX.Direct3D.Font( enGameForm.Device.D3DDevice, description );
			// LINE_HEIGHT matches description.Height, so each text line advances by one font height.
			instance.textHelper = new enTextHelper( instance.font, instance.sprite, (int) LINE_HEIGHT );
		}

		/// <summary>
		/// Frees only the sprite and font; the managed-pool buffers are kept until
		/// DeleteDeviceObjects. The text helper is dropped because it refers to both of them.
		/// </summary>
		internal static void	InvalidateDeviceObjects()
		{
			if ( instance != null )
			{
				instance.textHelper = null;
				enHelpers.SafeDispose( instance.sprite );
				enHelpers.SafeDispose( instance.font );
			}
		}

		/// <summary>
		/// Each buffer is set to null after disposal so the Setup methods return early if a
		/// rectangle is changed afterwards.
		/// </summary>
		internal static void	DeleteDeviceObjects()
		{
			if ( instance != null )
			{
				enHelpers.SafeDispose( instance.commandVB );
				instance.commandVB = null;
				enHelpers.SafeDispose( instance.commandIB );
				instance.commandIB = null;

				enHelpers.SafeDispose( instance.debugVB );
				instance.debugVB = null;
				enHelpers.SafeDispose( instance.debugIB );
				instance.debugIB = null;
			}
		}

		/// <summary>
		/// Needs a live instance; after this, static members fail until Initialize runs again.
		/// </summary>
		internal static void	Destroy()
		{
			instance.Dispose();
			instance = null;
		}


		/// <summary>
		/// Each draw method returns at once when its window is hidden.
		/// </summary>
		public	static void	Draw()
		{
			instance.DrawCommandWindow();
			instance.DrawDebugWindow();
		}

		/// <summary>
		/// When the command window is hidden, returns false and leaves the input untouched;
		/// otherwise every character is consumed and the method returns true.
		/// </summary>
		internal	static bool	HandleChar( char c )
		{
			if ( !ShowCommandWindow )
				return false;

			switch ( c )
			{
				// Enter runs the command, backtick or Escape hides the window, Backspace removes
				// the last character, and anything else, including other control characters, is
				// appended.
				case '\n':
				case '\r':
					instance.ExecuteCommand();
					break;

				case '`':
				case '\x1b':
					ShowCommandWindow = false;
					break;

				case '\b':
					// Eliminate last character
					if ( instance.commandInput.Length > 0 )
						instance.commandInput.Length--;
					break;

				default:
					instance.commandInput.Append( c );
					break;
			}

			return true;
		}

		/// <summary>
		/// Adds no cleanup of its own; buffers, sprite and font are released by DeleteDeviceObjects
		/// and InvalidateDeviceObjects.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		// Functional methods
		string	CommandHandler( enConsoleCommand cmdID, string[] cmdLine )
		{
			// cmdLine[0] is the command word itself, so argument counts include it. Parse failures
			// throw and are caught in ExecuteCommand. Setting a value returns "", and
			// ExecuteCommand then echoes the typed line.
			switch ( cmdID )
			{
				case enConsoleCommand.ShowDebugWindow:
					if ( cmdLine.Length < 2 )
						// Show current value
						return string.Format( "ShowDebugWindow = {0}", ShowDebugWindow );

					// Set new value
					ShowDebugWindow = bool.Parse( cmdLine[1] );
					break;

				case enConsoleCommand.CommandWindowRect:
					// 3 items means name X Y and keeps the size, and 5 means name X Y W H; any
					// other count, including 4, reports the current value. With the defaults,
					// "CommandWindowRect 20 30" gives (20, 30, 600, 200).
					switch ( cmdLine.Length )
					{
						case 3:		// X Y
						{
							float	X = float.Parse( cmdLine[1] );
							float	Y = float.Parse( cmdLine[2] );
							CommandWindowRect = new RectangleF( X, Y, commandWindowRect.Width, commandWindowRect.Height );	// Re-use old width/height
							break;
						}
						case 5:		// X Y W H
						{
							float	X = float.Parse( cmdLine[1] );
							float	Y = float.Parse( cmdLine[2] );
							float	W = float.Parse( cmdLine[3] );
							float	H = float.Parse( cmdLine[4] );
							CommandWindowRect = new RectangleF( X, Y, W, H );
							break;
						}
						default:	// Show current value
							return string.Format( "CommandWindow = ({0}, {1}, {2}, {3})",
													(int) commandWindowRect.X, (int) commandWindowRect.Y,
													(int) commandWindowRect.Width, (int) commandWindowRect.Height 
													);
					}
					break;

				case enConsoleCommand.DebugWindowRect:
					// Same argument rules as CommandWindowRect, applied to the debug window.
					switch ( cmdLine.Length )
					{
						case 3:		// X Y
						{
							float	X = float.Parse( cmdLine[1] );
							float	Y = float.Parse( cmdLine[2] );
							DebugWindowRect = new RectangleF( X, Y, debugWindowRect.Width, debugWindowRect.Height );	// Re-use old width/height
							break;
						}
						case 5:		// X Y W H
						{
							float	X = float.Parse( cmdLine[1] );
							float	Y = float.Parse( cmdLine[2] );
							float	W = float.Parse( cmdLine[3] );
							float	H = float.Parse( cmdLine[4] );
							DebugWindowRect = new RectangleF( X, Y, W, H );
							break;
						}
						default:	// Show current value
							return string.Format( "DebugWindow = ({0}, {1}, {2}, {3})",
													(int) debugWindowRect.X, (int) debugWindowRect.Y,
													(int) debugWindowRect.Width, (int) debugWindowRect.Height 
													);
					}
					break;
			}

			// An empty result tells ExecuteCommand to echo the command line instead.
			return "";
		}

		/// <summary>
		/// Collapses spaces, splits the line into words, looks up the first word and appends the
		/// result to the command history.
		/// </summary>
		void	ExecuteCommand()
		{
			// Check command
			if ( commandInput.Length == 0 )
				return;
	
			// Remove double spaces
			string	cmdLine = commandInput.ToString();
			// Repeats until no double space remains, e.g. "a    b" becomes "a b". A leading space
			// still leaves an empty first word, which is reported as not recognized.
			while ( cmdLine.IndexOf( "  " ) >= 0 )
				cmdLine = cmdLine.Replace( "  ", " " );

			// Split into command + arguments
			string[]	args = cmdLine.Split( ' ' );

			// Lookup
			TableEntry	entry = (TableEntry) commandTable[args[0].ToUpper()];

			// Default text, kept when the Hashtable lookup returns null for an unknown name.
			string		text = string.Format( "Command \"{0}\" is not recognized", args[0] );
			if ( entry != null )
			{	// Execute
				// Handler exceptions, such as a failed bool.Parse or float.Parse, are logged and
				// shown as two output lines instead of propagating.
				try
				{
					text = entry.Handler( entry.CmdID, args );
				}
				catch ( Exception ex )
				{	// Something didn't go right!
					text = "Error processing command: " + cmdLine;
					enMessageLog.WriteError( text, ex );
					text += "\nException: " + ex.Message;
				}
			}

			// Output text
			if ( text.Length > 0 )
			{
				// Each history slot is drawn as one line, so multi-line results are split first.
				string[]	lines = text.Split( '\n' );
				foreach ( string l in lines )
					commandOutput.AddLine( l );
			}
			else
				commandOutput.AddLine( cmdLine );

			// Reset command
			commandInput.Length = 0;
		}

		private void	DrawCommandWindow()
		{
			if ( !showCommandWindow )
				return;

			// Render window
			Device	device = enGameForm.Device.D3DDevice;
			// With blending off, the black panel is drawn opaque.
			device.RenderState.AlphaBlendEnable = false;
			device.VertexFormat = commandVB.Description.VertexFormat;

			device.Indices = commandIB;
			device.SetStreamSource( 0, commandVB, 0 );
			device.SetTexture( 0, null );

			// Draw blackish panel
			device.DrawIndexedPrimitives( PrimitiveType.TriangleList, 0, 0, 4, 0, NUM_COMMAND_TRIANGLES );	// All 4 vertices (0-3), and 2 trinagles starting from index 0 (=> uses vertex indices [0-5])

			// Draw top lines
			device.DrawIndexedPrimitives( PrimitiveType.LineList, 0, 4, NUM_COMMAND_LINES, 6, NUM_COMMAND_LINES );	// All 8 vertices (4-11), and 8 lines starting from index 6 (=> uses vertex indices [6-21])

			// Draw textual Output
			sprite.Begin( SpriteFlags.AlphaBlend | SpriteFlags.SortTexture );

			// "Command Window" title
			textHelper.SetForegroundColor( Color.White.ToArgb() );
			// The title sits at the top-left offset.
			textHelper.SetInsertionPoint( (int) (commandWindowRect.X + TITLE_INSERTION.X),
											(int) (commandWindowRect.Y + TITLE_INSERTION.Y) );
			textHelper.DrawTextLine( "Command Window" );

			// Command results
			textHelper.SetForegroundColor( Color.LimeGreen.ToArgb() );
			// The history starts below the title; with height 200, (200 - 19 - 21) / 15 = 10 lines
			// are shown.
			textHelper.SetInsertionPoint( (int) (commandWindowRect.X + OUTPUT_INSERTION.X),
											(int) (commandWindowRect.Y + OUTPUT_INSERTION.Y) );
			commandOutput.DrawText( textHelper, numCommandResultsLines );

			// Command input
			textHelper.SetInsertionPoint( (int) (commandWindowRect.X + COMMAND_INPUT_INSERTION.X),
											(int) (commandWindowRect.Bottom - COMMAND_INPUT_HEIGHT - COMMAND_INPUT_INSERTION.Y) );
			textHelper.DrawTextLine( commandInput.ToString() );

			sprite.End();
		}

		private	void	DrawDebugWindow()
		{
			if ( !showDebugWindow )
				return;

			// Render window
			Device	device = enGameForm.Device.D3DDevice;
			device.RenderState.AlphaBlendEnable = false;
			device.VertexFormat = debugVB.Description.VertexFormat;

			device.Indices = debugIB;
			device.SetStreamSource( 0, debugVB, 0 );
			device.SetTexture( 0, null );

			// Draw blackish panel
			device.DrawIndexedPrimitives( PrimitiveType.TriangleList, 0, 0, 4, 0, NUM_DEBUG_TRIANGLES );	// All 4 vertices (0-3), and 2 trinagles starting from index 0 (=> uses vertex indices [0-5])

			// Draw white lines
			device.DrawIndexedPrimitives( PrimitiveType.LineList, 0, 4, NUM_DEBUG_VERTS/2, 6, NUM_DEBUG_LINES );	// All 4 vertices (4-7), and 4 lines starting from index 6 (=> uses vertex indices [6-13])

			// Draw textual Output
			sprite.Begin( SpriteFlags.AlphaBlend | SpriteFlags.SortTexture );

			// "Debug Window" title
			textHelper.SetForegroundColor( Color.White.ToArgb() );
			textHelper.SetInsertionPoint(	(int) (debugWindowRect.X + TITLE_INSERTION.X),
											(int) (debugWindowRect.Y + TITLE_INSERTION.Y) );
			textHelper.DrawTextLine( "Debug Window" );

			// Debug output
			textHelper.SetForegroundColor( Color.LimeGreen.ToArgb() );
			// With height 200, (200 - 19 - 2 - 2) / 15 = 11 lines fit.
			textHelper.SetInsertionPoint(	(int) (debugWindowRect.X + OUTPUT_INSERTION.X),
											(int) (debugWindowRect.Y + OUTPUT_INSERTION.Y) );
			debugOutput.DrawText( textHelper, numDebugLines );

			sprite.End();
		}

		/// <summary>
		/// Recomputes the visible line count, then rewrites all 12 vertices and 22 indices. A
		/// height below 40 gives zero or a negative count after integer truncation, and DrawText
		/// then draws nothing.
		/// </summary>
		private	void	SetupCommandVB()
		{
			if ( commandVB == null )
				// VBs haven't been created yet
				return;

			// Update number of lines
			numCommandResultsLines = (int) (commandWindowRect.Height - TITLE_HEIGHT - COMMAND_INPUT_HEIGHT) / (int) LINE_HEIGHT;


			// Fill in VB
			CustomVertex.TransformedColored[]	verts = (CustomVertex.TransformedColored[]) commandVB.Lock( 0, 0 );

			// Unlock runs in finally so the buffer is released even if a write throws.
			try
			{
				int	i = 0;
				// Vertices 0-3 are the black panel corners in top-left, top-right, bottom-left,
				// bottom-right order, matching the triangles 0-1-2 and 1-3-2.
				verts[i].Position = new Vector4( commandWindowRect.X, commandWindowRect.Y, 0.0f, 1.0f );
				verts[i++].Color = Color.Black.ToArgb();
				verts[i].Position = new Vector4( commandWindowRect.Right, commandWindowRect.Y, 0.0f, 1.0f );
				verts[i++].Color = Color.Black.ToArgb();
				verts[i].Position = new Vector4( commandWindowRect.X, commandWindowRect.Bottom, 0.0f, 1.0f );
				verts[i++].Color = Color.Black.ToArgb();
				verts[i].Position = new Vector4( commandWindowRect.Right, commandWindowRect.Bottom, 0.0f, 1.0f );
				verts[i++].Color = Color.Black.ToArgb();

				// Vertices 4-7 bound the output box from the title's bottom edge to two border
				// widths above the input strip. The right edge is inset by two border widths and
				// the left edge by one.
				verts[i].Position = new Vector4( commandWindowRect.X + BORDER_WIDTH, commandWindowRect.Y + TITLE_HEIGHT, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();
				verts[i].Position = new Vector4( commandWindowRect.Right - BORDER_WIDTH - BORDER_WIDTH, commandWindowRect.Y + TITLE_HEIGHT, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();

				verts[i].Position = new Vector4( commandWindowRect.X + BORDER_WIDTH, commandWindowRect.Bottom - COMMAND_INPUT_HEIGHT - BORDER_WIDTH - BORDER_WIDTH, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();
				verts[i].Position = new Vector4( commandWindowRect.Right - BORDER_WIDTH - BORDER_WIDTH, commandWindowRect.Bottom - COMMAND_INPUT_HEIGHT - BORDER_WIDTH - BORDER_WIDTH, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();

				// Vertices 8-11 bound the input box from the top of the input strip to two border
				// widths above the window bottom.
				verts[i].Position = new Vector4( commandWindowRect.X + BORDER_WIDTH, commandWindowRect.Bottom - COMMAND_INPUT_HEIGHT, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();
				verts[i].Position = new Vector4( commandWindowRect.Right - BORDER_WIDTH - BORDER_WIDTH, commandWindowRect.Bottom - COMMAND_INPUT_HEIGHT, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();

				verts[i].Position = new Vector4( commandWindowRect.X + BORDER_WIDTH, commandWindowRect.Bottom - BORDER_WIDTH - BORDER_WIDTH, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();
				verts[i].Position = new Vector4( commandWindowRect.Right - BORDER_WIDTH - BORDER_WIDTH, commandWindowRect.Bottom - BORDER_WIDTH - BORDER_WIDTH, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();
			}
			finally
			{
				commandVB.Unlock();
			}

			// Fill in IB
			short[]	indices = (short[]) commandIB.Lock( 0, 0 );
			try
			{
				int	i = 0;
				// The first six indices cover the quad. Each following pair is one segment in the
				// order 4-5-7-6, so with 4 and 5 on top and 6 and 7 below, the segments trace the
				// edges and never a diagonal.
				indices[i++] = 0;
				indices[i++] = 1;
				indices[i++] = 2;
				indices[i++] = 1;
				indices[i++] = 3;
				indices[i++] = 2;

				indices[i++] = 4;
				indices[i++] = 5;

				indices[i++] = 5;
				indices[i++] = 7;

				indices[i++] = 7;
				indices[i++] = 6;

				indices[i++] = 6;
				indices[i++] = 4;

				indices[i++] = 8;
				indices[i++] = 9;

				indices[i++] = 9;
				indices[i++] = 11;

				indices[i++] = 11;
				indices[i++] = 10;

				indices[i++] = 10;
				indices[i++] = 8;
			}
			finally
			{
				commandIB.Unlock();
			}
		}

		/// <summary>
		/// The debug window has no input strip: (height - 19 - 2 - 2) / 15 lines fit.
		/// </summary>
		private	void	SetupDebugVB()
		{
			if ( debugVB == null )
				// VBs haven't been created yet
				return;

			// Update number of lines
			numDebugLines = (int) (debugWindowRect.Height - TITLE_HEIGHT - BORDER_WIDTH - BORDER_WIDTH) / (int) LINE_HEIGHT;

			// Fill in VB
			CustomVertex.TransformedColored[]	verts = (CustomVertex.TransformedColored[]) debugVB.Lock( 0, 0 );

			try
			{
				int	i = 0;
				verts[i].Position = new Vector4( debugWindowRect.X, debugWindowRect.Y, 0.0f, 1.0f );
				verts[i++].Color = Color.Black.ToArgb();
				verts[i].Position = new Vector4( debugWindowRect.Right, debugWindowRect.Y, 0.0f, 1.0f );
				verts[i++].Color = Color.Black.ToArgb();
				verts[i].Position = new Vector4( debugWindowRect.X, debugWindowRect.Bottom, 0.0f, 1.0f );
				verts[i++].Color = Color.Black.ToArgb();
				verts[i].Position = new Vector4( debugWindowRect.Right, debugWindowRect.Bottom, 0.0f, 1.0f );
				verts[i++].Color = Color.Black.ToArgb();

				verts[i].Position = new Vector4( debugWindowRect.X + BORDER_WIDTH, debugWindowRect.Y + TITLE_HEIGHT, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();
				verts[i].Position = new Vector4( debugWindowRect.Right - BORDER_WIDTH - BORDER_WIDTH, debugWindowRect.Y + TITLE_HEIGHT, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();

				// Vertices 6-7 sit two border widths above the bottom, so the single box runs from
				// the title strip to there.
				verts[i].Position = new Vector4( debugWindowRect.X + BORDER_WIDTH, debugWindowRect.Bottom - BORDER_WIDTH - BORDER_WIDTH, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();
				verts[i].Position = new Vector4( debugWindowRect.Right - BORDER_WIDTH - BORDER_WIDTH, debugWindowRect.Bottom - BORDER_WIDTH - BORDER_WIDTH, 0.0f, 1.0f );
				verts[i++].Color = Color.White.ToArgb();
			}
			finally
			{
				debugVB.Unlock();
			}

			// Fill in IB
			short[]	indices = (short[]) debugIB.Lock( 0, 0 );
			try
			{
				int	i = 0;
				// Same pattern as the first 14 command-window indices: the panel quad, then one
				// rectangle from vertices 4-7.
				indices[i++] = 0;
				indices[i++] = 1;
				indices[i++] = 2;
				indices[i++] = 1;
				indices[i++] = 3;
				indices[i++] = 2;

				indices[i++] = 4;
				indices[i++] = 5;

				indices[i++] = 5;
				indices[i++] = 7;

				indices[i++] = 7;
				indices[i++] = 6;

				indices[i++] = 6;
				indices[i++] = 4;
			}
			finally
			{
				debugIB.Unlock();
			}
		}
	}
}
