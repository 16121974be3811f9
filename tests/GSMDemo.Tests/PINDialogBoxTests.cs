/*
 * Tests the PIN pad alone: only digits enter the box, from clicks or typing, and Submit is enabled
 * only at four digits.
 */
using System.Windows.Forms;
using Xunit;

namespace GSMDemo.Tests
{
	public class PINDialogBoxTests
	{
		[Fact]
		public void PadTakesDigitsOnlyAndSubmitsFromFour()
		{
			PINDialogBox pad = new PINDialogBox("SIM Blocked - Enter PIN", "PIN");
			pad.Show();
			TextBox box = Person.Get<TextBox>(pad, "tbPIN");
			Button submit = Person.Get<Button>(pad, "bSubmit");
			Person.Click(pad, "1");
			Person.Type(box, "2a3");
			Assert.Equal("123", pad.PIN);
			Assert.False(submit.Enabled);
			Person.Click(pad, "4");
			Assert.True(submit.Enabled);
			// Back drops the fourth digit, so Submit turns off again.
			Person.Click(pad, "Back");
			Assert.Equal("123", pad.PIN);
			Assert.False(submit.Enabled);
			pad.Dispose();
		}
	}
}
