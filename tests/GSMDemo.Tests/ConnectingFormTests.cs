/*
 * Tests the box that Call opens while dialling, with the line file setting what the module answers
 * to the dial.
 */
using System.Windows.Forms;
using Xunit;

namespace GSMDemo.Tests
{
	public class ConnectingFormTests
	{
		[Fact]
		public void BusyLineIsShownUntilOk()
		{
			using (Modem modem = new Modem("line", "BUSY"))
			{
				MainForm form = Person.Start();
				Person.Click(form, "5");
				string shown = null;
				Person.Does(() => Person.Click(form, "Call"), box =>
				{
					Label label = Person.Get<Label>(box, "lbConnecting");
					// The label first shows the connecting text, and waiting for it to change
					// yields the dial's result before OK closes the box.
					Person.Wait(() => label.Text != "Estabilishing connection...");
					shown = label.Text;
					Person.Click(box, "OK");
				});
				Assert.Equal("Busy", shown);
			}
		}

		[Fact]
		public void CancelStopsTheDialling()
		{
			using (Modem modem = new Modem())
			{
				MainForm form = Person.Start();
				Person.Click(form, "5");
				Person.Does(() => Person.Click(form, "Call"), box => Person.Click(box, "Cancel"));
				Assert.Contains("gsmsdk: dial 5\ngsmsdk: cancel dialling", modem.Log);
			}
		}
	}
}
