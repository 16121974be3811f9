/*
 * Tests the tray icon: showing it twice and hiding it once should log one Add and one Delete, and
 * shell messages sent to its hidden window become mouse and click events.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GSMDemo.Tests
{
	public class NotifyIconTests
	{
		[Fact]
		public void IconIsShownWithItsTipAndHidden()
		{
			using (Modem modem = new Modem())
			{
				NotifyIcon icon = new NotifyIcon();
				icon.Text = "New SMS";
				icon.Visible = true;
				icon.Visible = true;
				icon.Visible = false;
				Assert.Matches("coredll: Shell_NotifyIcon Add uID \\d+ flags 0x7 tip \"New SMS\"\ncoredll: Shell_NotifyIcon Delete uID", modem.Log);
			}
		}

		[Fact]
		public void ShellTapsBecomeEvents()
		{
			NotifyIcon icon = new NotifyIcon();
			List<string> events = new List<string>();
			icon.MouseDown += (s, e) => events.Add("down" + e.Clicks);
			icon.MouseUp += (s, e) => events.Add("up");
			icon.Click += (s, e) => events.Add("click");
			icon.DoubleClick += (s, e) => events.Add("double");
			// m_msgwnd is the icon's private message window; its WndProc is called directly with
			// each tap as LParam.
			object window = Person.Get<object>(icon, "m_msgwnd");
			MethodInfo wndProc = window.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (int tap in new[] { 0x201, 0x202, 0x203, 0x202 })	// down, up, double-click, up
				wndProc.Invoke(window, new object[] { new Microsoft.WindowsCE.Forms.Message { Msg = 0x4e, LParam = (IntPtr)tap } });
			// A double tap brings a second MouseDown with Clicks 2 and then DoubleClick, not
			// Click.
			Assert.Equal(new[] { "down1", "up", "click", "down2", "double", "up" }, events);
		}
	}
}
