using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GSMDemo.Tests
{
	public class MainFormTests
	{
		/// <summary>
		/// Tab-separated lines of a number, status, date, time, sender and text, one line per
		/// message.
		/// </summary>
		const string TwoMessages = "1\tREAD\t01.12.2026\t10:15\t+4915111111\tHello\n2\tREAD\t02.12.2026\t11:30\t+4915122222\tSecond\n";

		[Fact]
		public void StartLoadsTheMessagesAndTheLostCalls()
		{
			using (Modem modem = new Modem("sms", TwoMessages, "rssi", "20"))
			{
				MainForm form = Person.Start("<CALLS><CALL Date=\"1.12.2026\" Time=\"09:00\" Number=\"+491\" /></CALLS>");
				TabControl tabs = Person.Get<TabControl>(form, "tcGSMDemo");
				ListView inbox = Person.Get<ListView>(form, "lslInBox");
				// The tab captions carry the counts: two messages give SMS(2), and one CALL
				// element in LostCalls.xml gives Lost Calls(1).
				Assert.Equal("SMS(2)", tabs.TabPages[1].Text);
				Assert.Equal(2, inbox.Items.Count);
				Assert.StartsWith("01.12.2026", inbox.Items[0].Text);
				Assert.StartsWith("10:15", inbox.Items[0].SubItems[1].Text);
				Assert.StartsWith("+4915122222", inbox.Items[1].SubItems[2].Text);
				Assert.Equal("Lost Calls(1)", tabs.TabPages[2].Text);
			}
		}
	
		[Fact]
		public void DialPadEditsTheNumberAndEnablesCall()
		{
			using (Modem modem = new Modem())
			{
				MainForm form = Person.Start();
				TextBox number = Person.Get<TextBox>(form, "tbDialPhoneNumber");
				Button call = Person.Get<Button>(form, "bCall");
				// A + is kept only as the first character, so the second click and the typed +
				// leave the number alone, as does x; a lone + keeps Call disabled.
				Person.Click(form, "+");
				Person.Click(form, "+");
				Assert.Equal("+", number.Text);
				Assert.False(call.Enabled);
				Person.Click(form, "4");
				Person.Type(number, "9x+1");
				Assert.Equal("+491", number.Text);
				Assert.True(call.Enabled);
				Person.Click(form, "Back");
				Assert.Equal("+49", number.Text);
				Person.Click(form, "Clear");
				Assert.Equal("", number.Text);
				Assert.False(call.Enabled);
			}
		}

		[Fact]
		public void WrongPinShowsTheErrorAndAsksAgain()
		{
			using (Modem modem = new Modem("pin", "1234", "sms", TwoMessages))
			{
				string title = null, error = null;
				// Answers go in order to the PIN pad, the error box after the wrong 1111, and the
				// pad asked again; msgbox_text is the box's private text field.
				MainForm form = Person.Start("<CALLS />",
					pad => { title = pad.Text; Person.Enter(pad, "1111", "Submit"); },
					box => { error = box.Text + ": " + Person.Get<string>(box, "msgbox_text"); Person.Click(box, "OK"); },
					pad => Person.Enter(pad, "1234", "Submit"));
				Assert.Equal("SIM Blocked - Enter PIN", title);
				Assert.Equal("GSM Error: Incorrect PIN", error);
				Assert.Equal("SMS(2)", Person.Get<TabControl>(form, "tcGSMDemo").TabPages[1].Text);
			}
		}

		[Fact]
		public void ThreeWrongPinsAskForThePukAndANewPin()
		{
			using (Modem modem = new Modem("pin", "1234", "puk", "87654321"))
			{
				Action<Form> wrong = pad => Person.Enter(pad, "0000", "Submit"), ok = box => Person.Click(box, "OK");
				string puk = null, newPin = null;
				Person.Start("<CALLS />", wrong, ok, wrong, ok, wrong, ok,
					pad => { puk = pad.Text; Person.Enter(pad, "87654321", "Submit"); },
					pad => { newPin = pad.Text; Person.Enter(pad, "4321", "Submit"); });
				Assert.Equal("PIN Disabled - Enter PUK", puk);
				Assert.Equal("Enter New PIN", newPin);
				Assert.Equal("4321", modem.Read("pin").Trim());
				Assert.Contains("gsmsdk: open port", modem.Log);
			}
		}

		[Fact]
		public void CallDialsAndHangupEndsIt()
		{
			using (Modem modem = new Modem("line", "OK"))
			{
				MainForm form = Person.Start();
				Person.Click(form, "1");
				string shown = null;
				// The answer clicks nothing, so this passes only if the box closes itself once
				// connected, since Does waits until no modal box is open.
				Person.Does(() => Person.Click(form, "Call"), box =>
				{
					Label label = Person.Get<Label>(box, "lbConnecting");
					Person.Wait(() => label.Text != "Estabilishing connection...");
					shown = label.Text;
				});
				Assert.Equal("Connection Established", shown);
				Assert.Contains("gsmsdk: dial 1", modem.Log);
				Assert.False(DLGSM.NoCarrier());
				Person.Click(form, "Hangup");
				Assert.Contains("gsmsdk: hang up", modem.Log);
				Assert.True(DLGSM.NoCarrier());
			}
		}

		[Fact]
		public void MissedCallGoesIntoLostCallsWithTheIcon()
		{
			using (Modem modem = new Modem())
			{
				MainForm form = Person.Start();
				// Deleting the ring file without answering makes the caller hang up, so the call
				// counts as lost.
				Person.Does(() => modem.Write("ring", "+4915112345"), box => modem.Delete("ring"));
				TabControl tabs = Person.Get<TabControl>(form, "tcGSMDemo");
				Assert.Equal("Lost Calls(1)", tabs.TabPages[2].Text);
				Assert.Contains("Shell_NotifyIcon Add", modem.Log);
				tabs.SelectedIndex = 2;
				ListView lost = Person.Get<ListView>(form, "lsllost");
				Assert.Equal("+4915112345", lost.Items[0].SubItems[2].Text);
				Assert.Contains("Shell_NotifyIcon Delete", modem.Log);
			}
		}

		[Fact]
		public void SignalBarsFollowTheRssi()
		{
			using (Modem modem = new Modem("rssi", "20"))
			{
				MainForm form = Person.Start();
				// Wait lets the timers tick: rssi 20 is expected to give 5 bars and rssi 9 to give
				// 2.
				Person.Wait(() => Person.Get<int>(form, "RSSI_Bars") == 5);
				using (Bitmap screen = new Bitmap(240, 320))
				using (Graphics g = Graphics.FromImage(screen))
				{
					Person.Call(form, "OnPaint", new PaintEventArgs(g, form.ClientRectangle));
					g.FillRectangle(Brushes.White, 0, 0, 1, 1);	// the Graphics a repaint hands in stays usable
				}
				modem.Write("rssi", "9");
				Person.Wait(() => Person.Get<int>(form, "RSSI_Bars") == 2);
				modem.Write("rssi", "99");
				// After rssi 99, more than eight further ring-check ticks must pass with the bars
				// still at 2, so that reading leaves the last count in place.
				int checks = Person.Get<int>(form, "tRingCheck_TickCounter") + 8;
				Person.Wait(() => Person.Get<int>(form, "tRingCheck_TickCounter") > checks);
				Assert.Equal(2, Person.Get<int>(form, "RSSI_Bars"));
			}
		}

		[Fact]
		public void HungModuleIsPowerCycledAndInitializedAgain()
		{
			using (Modem modem = new Modem("pin", "1234"))
			{
				MainForm form = Person.Start("<CALLS />", pad => Person.Enter(pad, "1234", "Submit"));
				TabControl tabs = Person.Get<TabControl>(form, "tcGSMDemo");
				// The hang file stops the module; the disabled tabs show the program noticed, and
				// the power cycle that follows asks for the PIN again.
				Person.Does(() =>
				{
					modem.Write("hang", "");
					Person.Wait(() => !tabs.Enabled);
				}, pad => Person.Enter(pad, "1234", "Submit"));
				Person.Wait(() => tabs.Enabled);
				string log = modem.Log;
				// Order in the log: the port closes before power off, and power on and the
				// reopened port both come after it.
				int closed = log.LastIndexOf("gsmsdk: close port"), off = log.LastIndexOf("gsmsdk: power off");
				Assert.True(0 <= closed && closed < off && off < log.LastIndexOf("gsmsdk: power on") && off < log.LastIndexOf("gsmsdk: open port"), log);
			}
		}
	
		[Fact]
		public void LostCallsKeepTheNewestTen()
		{
			using (Modem modem = new Modem())
			{
				// Nine stored calls and two missed ones make eleven; the list keeps ten, newest
				// first, so Number 9 drops out.
				string calls = string.Concat(Enumerable.Range(1, 9).Select(n => "<CALL Date=\"1.12.2026\" Time=\"09:00\" Number=\"" + n + "\" />"));
				MainForm form = Person.Start("<CALLS>" + calls + "</CALLS>");
				Person.Does(() => modem.Write("ring", "+491"), box => modem.Delete("ring"));
				Person.Does(() => modem.Write("ring", "+492"), box => modem.Delete("ring"));
				ListView lost = Person.Get<ListView>(form, "lsllost");
				Assert.Equal(new[] { "+492", "+491", "1", "2", "3", "4", "5", "6", "7", "8" },
					lost.Items.Cast<ListViewItem>().Select(item => item.SubItems[2].Text));
			}
		}

		[Fact]
		public void ExitClosesTheModuleSavesTheLostCallsAndRemovesTheIcon()
		{
			using (Modem modem = new Modem())
			{
				MainForm form = Person.Start();
				Person.Does(() => modem.Write("ring", "+4915112345"), box => modem.Delete("ring"));
				// Closing the window is expected to close the port, remove the tray icon and save
				// the missed call into LostCalls.xml.
				Person.Exit(form);
				Assert.Contains("gsmsdk: close port", modem.Log);
				Assert.Contains("Shell_NotifyIcon Delete", modem.Log);
				Assert.Contains("Number=\"+4915112345\"", File.ReadAllText(Path.Combine(Person.ExeDir, "LostCalls.xml")));
			}
		}
	}
}
