using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GSMDemo.Tests
{
	public class MainFormTests
	{
		const string TwoMessages = "1\tREAD\t01.12.2026\t10:15\t+4915111111\tHello\n2\tREAD\t02.12.2026\t11:30\t+4915122222\tSecond\n";

		[Fact]
		public void StartLoadsTheMessagesAndTheLostCalls()
		{
			using (Modem modem = new Modem("sms", TwoMessages, "rssi", "20"))
			{
				MainForm form = Person.Start("<CALLS><CALL Date=\"1.12.2026\" Time=\"09:00\" Number=\"+491\" /></CALLS>");
				TabControl tabs = Person.Get<TabControl>(form, "tcGSMDemo");
				ListView inbox = Person.Get<ListView>(form, "lslInBox");
				Assert.Equal("SMS(2)", tabs.TabPages[1].Text);
				Assert.Equal(2, inbox.Items.Count);
				Assert.StartsWith("01.12.2026", inbox.Items[0].Text);
				Assert.Equal("Lost Calls(1)", tabs.TabPages[2].Text);
			}
		}
	}
}
