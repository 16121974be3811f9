/*
 * Shows a taskbar notification icon through Shell_NotifyIcon and turns the mouse messages it gets
 * back into .NET events. The constructor fills a byte buffer laid out as the shell's icon data
 * block and creates a hidden message window whose handle goes into that buffer. Setting Visible
 * hands the buffer to the shell with Add or Delete. The message window's WndProc picks out
 * WM_NOTIFY, reads the mouse message from LParam and calls the parent's raise methods, which share
 * the m_doubleclick flag so a double tap does not also fire a second Click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;


namespace GSMDemo
{
	public sealed class NotifyIcon : System.ComponentModel.Component, IDisposable
	{
		
		private const int WM_NOTIFY = 0x4e;
		
		#region Members
		
		/** M E M B E R S **/
		byte[] m_data;
		NotifyIconMessageWindow m_msgwnd;
		NotifyIconFlags m_flags;
		bool m_visible;
		/// <summary>
		/// Set by a double-click message and cleared by the next button-up, so that this button-up
		/// raises MouseUp but not Click.
		/// </summary>
		bool m_doubleclick = false;
		
		#endregion
		
		#region Events

		// PPC supports only left mouse button
		
		public event EventHandler Click;
		private void OnClick( EventArgs e )
		{
			if( Click != null )
				Click( this, e );
		}
		
		public event EventHandler DoubleClick;
		private void OnDoubleClick( EventArgs e )
		{
			if( DoubleClick != null )
				DoubleClick( this, e );
		}
		
		public event System.Windows.Forms.MouseEventHandler MouseUp;
		private void OnMouseUp( System.Windows.Forms.MouseEventArgs e )
		{
		   if( MouseUp != null )
				MouseUp( this, e );
			if( !m_doubleclick )
				OnClick( new EventArgs() );
			m_doubleclick = false;
		}
			
		public event System.Windows.Forms.MouseEventHandler MouseDown;
		private void OnMouseDown( System.Windows.Forms.MouseEventArgs e )
		{
			if( MouseDown != null )
				MouseDown( this, e );
		}
		
		public event System.Windows.Forms.MouseEventHandler MouseMove;
		private void OnMouseMove( System.Windows.Forms.MouseEventArgs e )
		{
			if( MouseMove != null )
				MouseMove( this, e );
		}
		
		#endregion

		#region P/Invokes

		[DllImport( "coredll", SetLastError=true ) ]
		private static extern bool Shell_NotifyIcon( NotifyIconMessage dwMessage, byte[] lpData );
		
		// We load the icon from our resource here (hIconIndex == 0 allways in our case)
		[DllImport( "coredll", SetLastError=true ) ]
		private static extern IntPtr ExtractIconEx( string lpszFile, int hIconIndex, int hiconLarge, ref IntPtr hIcon, uint nIcons );

		[DllImport( "coredll", SetLastError=true ) ]
		private static extern bool DestroyIcon( IntPtr hIcon );

		#endregion

		#region Nested classes
		
		// We use an inner class to encapsulate the MessageWindow. This also ensures proper cleanup when the NotifyIcon is dereferenced.
		
		private sealed class NotifyIconMessageWindow : MessageWindow
		{
			
			private const int WM_MOUSEMOVE = 0x200;
			private const int WM_LBUTTONDOWN = 0x201;
			private const int WM_LBUTTONUP = 0x202;
			private const int WM_LBUTTONDBLCLK = 0x203;
			
			private NotifyIcon m_parent;
			
			public NotifyIconMessageWindow( NotifyIcon parent )
			{   
				m_parent = parent;
			}
			
			protected override void WndProc( ref Microsoft.WindowsCE.Forms.Message m )
			{
				if( m.Msg == WM_NOTIFY )
				{
					// LParam carries the mouse message; any other value is ignored here, and every
					// message still reaches base.WndProc.
					switch( (int)m.LParam )
					{
						case WM_MOUSEMOVE:
							// Raises the parent's event directly, with the current button state
							// and zero clicks and coordinates.
							if( m_parent.MouseMove != null )
								m_parent.MouseMove( m_parent, new System.Windows.Forms.MouseEventArgs( Control.MouseButtons, 0, 0, 0, 0 ) );
							break;
							
						case WM_LBUTTONDOWN:
							m_parent.OnMouseDown( new System.Windows.Forms.MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
							break;
							
						case WM_LBUTTONUP:
							m_parent.OnMouseUp( new System.Windows.Forms.MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
							break;
							
						// For down, up, double-click, up: the first up raises Click, the
						// double-click raises MouseDown with two clicks and then DoubleClick, and
						// the last up raises only MouseUp.
						case WM_LBUTTONDBLCLK:
							m_parent.OnMouseDown( new System.Windows.Forms.MouseEventArgs( MouseButtons.Left, 2, 0, 0, 0 ) );
							m_parent.m_doubleclick = true;
							m_parent.OnDoubleClick( new EventArgs() );
							break;
					}
				}
				base.WndProc( ref m );
			}
			
		}        
		#endregion
		
		#region Construction
		
		/// <summary>
		/// Buffer layout: cbSize at 0, hWnd at 4, uID at 8, uFlags at 12, callback message at 16,
		/// hIcon at 20, and 128 bytes of UTF-16 tip text from 24 to the end at 152.
		/// </summary>
		public NotifyIcon()
		{
			// MessageWindow for callbacks
			m_msgwnd = new NotifyIconMessageWindow( this );
			// Baiscs
			m_data = new byte[152];
			// cbSize ( data length )
			BitConverter.GetBytes( m_data.Length ).CopyTo( m_data, 0 );
			// hWnd
			BitConverter.GetBytes( (int)m_msgwnd.Hwnd ).CopyTo( m_data, 4 );
			// uID (uniqueness)
			BitConverter.GetBytes( id ).CopyTo( m_data, 8 );
			// Each instance takes the next uID from the shared static counter, so the first gets
			// 10 and the second 11, and their icons stay apart.
			id++;
			// hIcon (here we extract the apps icon from our resource)
			IntPtr hIcon = IntPtr.Zero;
			// Takes the first icon, index 0, from the file of the assembly that called this
			// constructor.
			hIcon = ExtractIconEx( Assembly.GetCallingAssembly().GetName().CodeBase, 0, 0, ref hIcon, 1 );
			BitConverter.GetBytes( (int)hIcon ).CopyTo( m_data, 20 );
			// uFlags
			m_flags = NotifyIconFlags.Icon | NotifyIconFlags.Message;
			// The Icon and Message flags are set here; setting Text adds ToolTip later.
			BitConverter.GetBytes( (uint)m_flags ).CopyTo( m_data, 12 );
			// uCallbackMessage (system message to look for in the mwindow)
			BitConverter.GetBytes( WM_NOTIFY ).CopyTo( m_data, 16 );
		}
		
		#endregion
		
		#region Icon Update Methods

		public void Dispose()
		{
			Dispose( true );
		}
		
		protected override void Dispose( bool disposing )
		{
			// Hiding first removes the icon from the shell; this throws if the Delete call fails.
			Visible = false;
			if( disposing )
			{
				m_msgwnd.Dispose();
				DestroyIcon( IconHandle );
			}
			base.Dispose( disposing );
		}
		
		#endregion
		
		#region Properties
		
		// 'id' is used for uniqueness, no matter how many instances of this component is alloced.
		
		private static uint id = 10;

		[Flags]
		private enum NotifyIconFlags : uint
		{
			Message = 0x1,	  
			Icon = 0x2,	  
			ToolTip = 0x4   
		};
		
		private enum NotifyIconMessage : uint
		{
			Add = 0,
			Modify = 1,
			Delete = 2
		};
		
		// Property IconHandle
		public IntPtr IconHandle
		{
			set
			{
				// Only the buffer changes; the shell receives the buffer only through the Add and
				// Delete calls in Visible.
				BitConverter.GetBytes( (int)value ).CopyTo( m_data, 20 );
			}
			get
			{
				return (IntPtr)BitConverter.ToInt32( m_data, 20 );
			}
		}

		// Property Text
		
		public string Text
		{
			set
			{
				// Text longer than 64 characters encodes past 128 bytes, and CopyTo then throws
				// because the buffer ends at 152.
				Array.Clear( m_data, 24, 128 );
				Encoding.Unicode.GetBytes( value ).CopyTo( m_data, 24 );
				m_flags |= NotifyIconFlags.ToolTip;
				BitConverter.GetBytes( (uint)m_flags ).CopyTo( m_data, 12 );
			}
			get
			{
				// Reads the whole 128-byte tip field and trims the null padding.
				return Encoding.Unicode.GetString( m_data, 24, 128 ).Trim( new char[] { '\0' } );
			}
		}
		
		// Property Visible
		
		[DefaultValue( false )]
		public bool Visible
		{
			get
			{
				return m_visible;
			}
			set
			{
				// Only a change of state calls the shell: false to true sends Add, true to false
				// sends Delete, and setting the same value does nothing. On failure m_visible
				// keeps its old value and ExternalException is thrown.
				if( !m_visible && value )
				{
					if( Shell_NotifyIcon( NotifyIconMessage.Add, m_data ) == true )
						m_visible = true;
					else
						throw new ExternalException( "Error adding NotifyIcon" );
				}
				else if( m_visible && !value )
				{
					if( Shell_NotifyIcon( NotifyIconMessage.Delete, m_data ) == true )
						m_visible = false;
					else
						throw new ExternalException( "Error deleting NotifyIcon" );
				}
			}
		}
		
		#endregion
	}
}
