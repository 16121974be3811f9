using System;
using System.Drawing;
using System.Windows.Forms;

namespace GSMDemo
{
	/// <summary>
	/// Summary description for AnswerDialogBox.
	/// </summary>
	public class AnswerDialogBox : Form
	{
		private System.Windows.Forms.Button bAnswer;
		private System.Windows.Forms.Button bHangUp;
		private System.Windows.Forms.Timer tNoCarrier;
		private System.Windows.Forms.Label lCallerID;

		public AnswerDialogBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.bAnswer = new System.Windows.Forms.Button();
			this.bHangUp = new System.Windows.Forms.Button();
			this.lCallerID = new System.Windows.Forms.Label();
			this.tNoCarrier = new System.Windows.Forms.Timer();
			// 
			// bAnswer
			// 
			this.bAnswer.Location = new System.Drawing.Point(8, 40);
			this.bAnswer.Text = "Answer";
			this.bAnswer.Click += new System.EventHandler(this.bAnswer_Click);
			// 
			// bHangUp
			// 
			this.bHangUp.Location = new System.Drawing.Point(144, 40);
			this.bHangUp.Text = "Hangup";
			// 
			// lCallerID
			// 
			this.lCallerID.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.lCallerID.Location = new System.Drawing.Point(8, 8);
			this.lCallerID.Size = new System.Drawing.Size(208, 20);
			this.lCallerID.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// tNoCarrier
			// 
			this.tNoCarrier.Interval = 500;
			this.tNoCarrier.Tick += new System.EventHandler(this.tNoCarrier_Tick);
			// 
			// AnswerDialogBox
			// 
			this.ClientSize = new System.Drawing.Size(224, 63);
			this.ControlBox = false;
			this.Controls.Add(this.lCallerID);
			this.Controls.Add(this.bHangUp);
			this.Controls.Add(this.bAnswer);
			this.Text = "Incoming Call";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AnswerDialogBox_Closing);
			this.Load += new System.EventHandler(this.AnswerDialogBox_Load);

		}
		#endregion

		private void AnswerDialogBox_Load(object sender, System.EventArgs e)
		{
			bHangUp.DialogResult = DialogResult.Abort;
		}

		private void bAnswer_Click(object sender, System.EventArgs e)
		{
			try
			{
				DLGSM.Answer();
				Sound.Stop();
				DLGSM.RingState = RingStateMachine.Connected;
				bAnswer.Enabled = false;
				tNoCarrier.Enabled = true;
			}
			catch (DLGSM.GsmException ex)
			{
				MessageBox.Show(ex.Message, "GSM Error");
			}
		}

		private void tNoCarrier_Tick(object sender, System.EventArgs e)
		{
			if (DLGSM.NoCarrier())
				Close();
		}

		private void AnswerDialogBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DLGSM.RingState = RingStateMachine.Ready;
			tNoCarrier.Enabled = false;
		}

		public string CallerID
		{
			set	{ lCallerID.Text = value; }
		}
	}
}
