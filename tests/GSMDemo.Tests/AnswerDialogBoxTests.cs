using System.Windows.Forms;
using Xunit;

namespace GSMDemo.Tests
{
	public class AnswerDialogBoxTests
	{
		[Fact]
		public void AnsweredCallEndsWhenTheCallerHangsUp()
		{
			using (Modem modem = new Modem())
			{
				MainForm form = Person.Start();
				string caller = null;
				Person.Does(() => modem.Write("ring", "+4915112345"), box =>
				{
					caller = Person.Get<Label>(box, "lCallerID").Text;
					Person.Click(box, "Answer");
					// Removing the ring file is the caller hanging up; an answered call that ends
					// this way must not count as lost.
					modem.Delete("ring");
				});
				Assert.Equal("+4915112345", caller);
				Assert.Contains("GSMDemo_Ring.wav", modem.Log);
				Assert.Contains("gsmsdk: answer\ncoredll: PlaySound stop", modem.Log);
				Assert.Equal("Lost Calls(0)", Person.Get<TabControl>(form, "tcGSMDemo").TabPages[2].Text);
			}
		}

		[Fact]
		public void HangupRejectsTheCall()
		{
			using (Modem modem = new Modem())
			{
				MainForm form = Person.Start();
				Person.Does(() => modem.Write("ring", "+4915112345"), box => Person.Click(box, "Hangup"));
				Assert.Contains("gsmsdk: hang up", modem.Log);
				Assert.Null(modem.Read("ring"));
				Assert.Equal(RingStateMachine.Ready, DLGSM.RingState);
			}
		}
	}
}
