/*
 * Tests the SMS tab against an sms file whose status field sorts each line into inbox, outbox or
 * sent, pressing toolbar buttons by index and calling the SMS timer tick directly instead of
 * waiting for it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GSMDemo.Tests
{
	/// <summary>The SMS tab of MainForm, and the compose window Send that it opens.</summary>
	public class SmsTests
	{
		/// <summary>
		/// Indexes into the toolbar's Buttons for Press; the gaps are buttons these tests never
		/// press.
		/// </summary>
		const int Menu = 0, New = 2, Inbox = 3, Outbox = 4, Sent = 5, Refresh = 7;
		/// <summary>
		/// Two READ lines for the inbox, one UNSENT for the outbox and one SENT for the sent page.
		/// </summary>
		const string Messages = "1\tREAD\t01.12.2026\t10:15\t+4915111111\tHello\n2\tREAD\t02.12.2026\t11:30\t+4915122222\tSecond\n"
			+ "3\tUNSENT\t03.12.2026\t12:00\t+4915133333\tDraft\n4\tSENT\t04.12.2026\t13:00\t+4915144444\tGone\n";

		static void Check(MainForm form) { Person.Call(form, "tSMSCheck_Tick", null, EventArgs.Empty); }

		static MainForm Open()
		{
			MainForm form = Person.Start();
			Person.Get<TabControl>(form, "tcGSMDemo").SelectedIndex = 1;
			return form;
		}

		[Fact]
		public void NewMessageIsShownUntilRead()
		{
			using (Modem modem = new Modem("sms", Messages))
			{
				MainForm form = Open();
				ListView inbox = Person.Get<ListView>(form, "lslInBox");
				// An UNREAD line added to the file shows with image 5, raises the count, adds the
				// tray icon and beeps; selecting it shows its text, switches to image 7 and
				// removes the icon.
				modem.Write("sms", Messages + "5\tUNREAD\t05.12.2026\t14:00\t+4915155555\tNew one\n");
				Check(form);
				Assert.Equal(5, inbox.Items[2].ImageIndex);
				Assert.Equal("SMS(3)", Person.Get<TabControl>(form, "tcGSMDemo").TabPages[1].Text);
				Assert.Contains("Shell_NotifyIcon Add", modem.Log);
				Assert.Contains("PlaySound start \\windows\\beep.wav", modem.Log);
				inbox.Items[2].Selected = true;
				Assert.StartsWith("New one", Person.Get<TextBox>(form, "txtMsgIn").Text);
				Assert.Equal(7, inbox.Items[2].ImageIndex);
				Assert.Contains("Shell_NotifyIcon Delete", modem.Log);
				// Pressing Refresh picks up the READ line appended here, giving four inbox items.
				modem.Write("sms", modem.Read("sms") + "6\tREAD\t06.12.2026\t15:00\t+4915166666\tOld one\n");
				Person.Press(Person.Get<ToolBar>(form, "tbSMS"), Refresh);
				Assert.Equal(4, inbox.Items.Count);
			}
		}

		[Fact]
		public void OutboxAndSentPagesShowTheirMessages()
		{
			using (Modem modem = new Modem("sms", Messages))
			{
				MainForm form = Open();
				ToolBar bar = Person.Get<ToolBar>(form, "tbSMS");
				Person.Press(bar, Outbox);
				// A page is shown by moving its panel to Left 0, while the inbox panel moves to a
				// negative Left.
				Assert.Equal(0, Person.Get<Panel>(form, "pnlOutBox").Left);
				Person.Get<ListView>(form, "lslOutBox").Items[0].Selected = true;
				Assert.StartsWith("Draft", Person.Get<TextBox>(form, "txtMsgOut").Text);
				Person.Press(bar, Sent);
				Assert.Equal(0, Person.Get<Panel>(form, "pnlSent").Left);
				Person.Get<ListView>(form, "lslSent").Items[0].Selected = true;
				Assert.StartsWith("Gone", Person.Get<TextBox>(form, "txtMsgSent").Text);
				Assert.True(Person.Get<Panel>(form, "pnlInbox").Left < 0);
			}
		}

		[Fact]
		public void NewSmsIsSentAndListed()
		{
			using (Modem modem = new Modem("sms", Messages))
			{
				MainForm form = Open();
				Person.Press(Person.Get<ToolBar>(form, "tbSMS"), New);
				Send send = Application.OpenForms.OfType<Send>().Single();
				Person.Get<TextBox>(send, "txtPhone").Text = "+4917099";
				Person.Get<TextBox>(send, "txtMessage").Text = "Hi there";
				// Button 1 of the compose toolbar sends; the window is then disposed and the next
				// check lists the message second on the Sent page, after Gone.
				Person.Press(Person.Get<ToolBar>(send, "tbSend"), 1);
				Assert.Contains("gsmsdk: send SMS to +4917099: Hi there", modem.Log);
				Assert.True(send.IsDisposed);
				Check(form);
				Assert.StartsWith("+4917099", Person.Get<ListView>(form, "lslSent").Items[1].Text);
			}
		}

		[Fact]
		public void FailedSendShowsTheErrorAndKeepsTheWindow()
		{
			using (Modem modem = new Modem())
			{
				MainForm form = Open();
				Person.Press(Person.Get<ToolBar>(form, "tbSMS"), New);
				Send send = Application.OpenForms.OfType<Send>().Single();
				string error = null;
				// No number is entered, so sending opens an error box and the compose window stays
				// open.
				Person.Does(() => Person.Press(Person.Get<ToolBar>(send, "tbSend"), 1),
					box => { error = box.Text + ": " + Person.Get<string>(box, "msgbox_text"); Person.Click(box, "OK"); });
				Assert.Equal("GSM Error: Invalid phone number", error);
				Assert.True(send.Visible);
			}
		}

		[Fact]
		public void ReplyFillsInTheSendersNumber()
		{
			using (Modem modem = new Modem("sms", Messages))
			{
				MainForm form = Open();
				Person.Get<ListView>(form, "lslInBox").Items[1].Selected = true;
				// menuItem2 acts as Reply: it opens Send with the selected message's sender filled
				// in.
				Person.Get<MenuItem>(form, "menuItem2").PerformClick();
				Send send = Application.OpenForms.OfType<Send>().Single();
				Assert.StartsWith("+4915122222", Person.Get<TextBox>(send, "txtPhone").Text);
			}
		}

		[Fact]
		public void DeleteRemovesTheSelectedMessageOfThePageShown()
		{
			using (Modem modem = new Modem("sms", Messages))
			{
				MainForm form = Open();
				ListView inbox = Person.Get<ListView>(form, "lslInBox");
				inbox.Items[0].Selected = true;
				// menuItem1 deletes the selected inbox message from the sms file itself, leaving
				// other pages' lines such as Gone in place.
				Person.Get<MenuItem>(form, "menuItem1").PerformClick();
				Assert.DoesNotContain("\tHello", modem.Read("sms"));
				Assert.Contains("\tGone", modem.Read("sms"));
				Assert.Single(inbox.Items.Cast<ListViewItem>());
				Assert.StartsWith("02.12.2026", inbox.Items[0].Text);
			}
		}
	}
}
