/*
 * Stand-in for the members of Microsoft.WindowsCE.Forms that GSMDemo calls, for running off the
 * device: InputPanel keeps only its Enabled flag, since there is no soft keyboard here, and a
 * MessageWindow owns a hidden window whose messages reach its WndProc.
 */
using System;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		public bool Enabled { get; set; }
	}

	public struct Message
	{
		public int Msg { get; set; }
		public IntPtr LParam { get; set; }
	}

	public class MessageWindow : IDisposable
	{
		private sealed class Window : System.Windows.Forms.Control
		{
			private MessageWindow owner;

			public Window(MessageWindow owner)
			{
				this.owner = owner;
				CreateHandle();
			}

			protected override void WndProc(ref System.Windows.Forms.Message m)
			{
				Message message = new Message { Msg = m.Msg, LParam = m.LParam };
				owner.WndProc(ref message);
				base.WndProc(ref m);
			}
		}

		private Window window;

		public MessageWindow()
		{
			window = new Window(this);
		}

		public IntPtr Hwnd
		{
			get { return window.Handle; }
		}

		public void Dispose()
		{
			window.Dispose();
		}

		protected virtual void WndProc(ref Message m)
		{
		}
	}
}
