using System;
using System.Drawing;
using System.Windows.Forms;

namespace GSMDemo
{
	/// <summary>
	/// Summary description for ConnectingForm.
	/// </summary>
	public class ConnectingForm : Form
	{
		private System.Windows.Forms.Timer tCheckConnection;
		private System.Windows.Forms.Button bConnection;
		private System.Windows.Forms.Label lbConnecting;
		private bool AutoClose;
		private int AutoCloseTimeOut;

		public ConnectingForm()
		{
			InitializeComponent();
			AutoClose = false;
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
			this.lbConnecting = new System.Windows.Forms.Label();
			this.bConnection = new System.Windows.Forms.Button();
			this.tCheckConnection = new System.Windows.Forms.Timer();
			// 
			// lbConnecting
			// 
			this.lbConnecting.Location = new System.Drawing.Point(8, 8);
			this.lbConnecting.Size = new System.Drawing.Size(153, 20);
			this.lbConnecting.Text = "Estabilishing connection...";
			// 
			// bConnection
			// 
			this.bConnection.Location = new System.Drawing.Point(170, 7);
			this.bConnection.Size = new System.Drawing.Size(48, 22);
			this.bConnection.Text = "Cancel";
			this.bConnection.Click += new System.EventHandler(this.bConnection_Click);
			// 
			// tCheckConnection
			// 
			this.tCheckConnection.Interval = 500;
			this.tCheckConnection.Tick += new System.EventHandler(this.tCheckConnection_Tick);
			// 
			// ConnectingForm
			// 
			this.ClientSize = new System.Drawing.Size(224, 39);
			this.ControlBox = false;
			this.Controls.Add(this.bConnection);
			this.Controls.Add(this.lbConnecting);
			this.Location = new System.Drawing.Point(0, 100);
			this.Text = "Information";
			this.Load += new System.EventHandler(this.ConnectingForm_Load);

		}
		#endregion

		private void tCheckConnection_Tick(object sender, System.EventArgs e)
		{
			if (AutoClose)
			{
				if (AutoCloseTimeOut == 0)
				{
					tCheckConnection.Enabled = false;
					this.Close();
				}
				AutoCloseTimeOut--;
				return;
			}

			ConnectionStates cs;
			try
			{
				DLGSM.CheckForConnection(out cs);
			}
			catch (DLGSM.GsmException ex)
			{
				lbConnecting.Text = ex.Message;
				bConnection.Text = "OK";
				tCheckConnection.Enabled = false;
				return;
			}
			switch (cs)
			{
				case ConnectionStates.Ok:
					lbConnecting.Text = "Connection Established";
					bConnection.Text = "OK";
					AutoClose = true;
					AutoCloseTimeOut = 5;
					break;
				case ConnectionStates.NoCarrier:
					lbConnecting.Text = "No Carrier";
					bConnection.Text = "OK";
					tCheckConnection.Enabled = false;
					break;
				case ConnectionStates.Busy:
					lbConnecting.Text = "Busy";
					bConnection.Text = "OK";
					tCheckConnection.Enabled = false;
					break;
				case ConnectionStates.NoDialtone:
					lbConnecting.Text = "No Dialtone";
					bConnection.Text = "OK";
					tCheckConnection.Enabled = false;
					break;
			}
		}

		private void ConnectingForm_Load(object sender, System.EventArgs e)
		{
			tCheckConnection.Enabled = true;
		}

		private void bConnection_Click(object sender, System.EventArgs e)
		{
			if (bConnection.Text == "Cancel")
			{
				try
				{
					DLGSM.CancelDialling();
				}
				catch (DLGSM.GsmException) {}
			}
			tCheckConnection.Enabled = false;
			this.Close();
		}
	}
}
