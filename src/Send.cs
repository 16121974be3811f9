/*
 * Compose window for one SMS: the phone box is filled from ReplyTo at load, and the toolbar button
 * passes the phone and message text to DLGSM.SendSMS. A successful send closes the form; a
 * GsmException is shown in a message box and the form stays open for another try.
 */
using System;
using System.Drawing;

using System.Windows.Forms;

namespace GSMDemo
{
	public class Send : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolBar tbSend;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button btnTo;
		private System.Windows.Forms.TextBox txtPhone;
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton toolBarButton1;

		DLGSM _Gsm;

		string _ReplyMessage;
		string _ReplyTo;

		#region Public properties
	
		public DLGSM Gsm { set { _Gsm = value; } }
		public string ReplyMessage { set { _ReplyMessage = value; } }
		public string ReplyTo { set { _ReplyTo = value; } }
		
		#endregion

		public Send()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Send));
			this.tbSend = new System.Windows.Forms.ToolBar();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.btnTo = new System.Windows.Forms.Button();
			this.txtPhone = new System.Windows.Forms.TextBox();
			this.txtMessage = new System.Windows.Forms.TextBox();
			// 
			// tbSend
			// 
			this.tbSend.Buttons.Add(this.toolBarButton2);
			this.tbSend.Buttons.Add(this.toolBarButton1);
			this.tbSend.ImageList = this.imageList1;
			this.tbSend.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbSend_ButtonClick);
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.ImageIndex = 0;
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			// 
			// imageList1
			// 
			this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource")));
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			// 
			// btnTo
			// 
			this.btnTo.Location = new System.Drawing.Point(9, 28);
			this.btnTo.Size = new System.Drawing.Size(56, 20);
			this.btnTo.Text = "To..";
			this.btnTo.Click += new System.EventHandler(this.btnTo_Click);
			// 
			// txtPhone
			// 
			this.txtPhone.Location = new System.Drawing.Point(73, 28);
			this.txtPhone.Size = new System.Drawing.Size(143, 20);
			this.txtPhone.Text = "";
			// 
			// txtMessage
			// 
			this.txtMessage.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.txtMessage.Location = new System.Drawing.Point(8, 56);
			this.txtMessage.Multiline = true;
			this.txtMessage.ScrollBars = ScrollBars.Vertical;
			this.txtMessage.Size = new System.Drawing.Size(208, 148);
			this.txtMessage.Text = "";
			// 
			// Send
			// 
			this.ClientSize = new System.Drawing.Size(226, 208);
			this.Controls.Add(this.btnTo);
			this.Controls.Add(this.txtPhone);
			this.Controls.Add(this.txtMessage);
			this.Controls.Add(this.tbSend);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Text = "Untitled";
			this.Load += new System.EventHandler(this.Send_Load);

		}
		#endregion

		private void Send_Load(object sender, System.EventArgs e)
		{
			// ReplyTo is read only here, so it must be set before the form is shown.
			txtPhone.Text = _ReplyTo;
		}

		/// <summary>
		/// Runs on any toolbar button click; exceptions other than GsmException are not caught
		/// here.
		/// </summary>
		private void tbSend_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			try
			{
				DLGSM.SendSMS( txtPhone.Text, txtMessage.Text );
				
				Close();
			}
			catch( DLGSM.GsmException ee )
			{
				MessageBox.Show( ee.Message, "GSM Error" );
			}
		}

		private void btnTo_Click(object sender, System.EventArgs e)
		{
			
		}
	}
}
