/*
 * Runs a phone screen on Windows CE with a dial pad, SMS inbox, outbox and sent views, and a
 * missed-call list, all driven through the static DLGSM class. A 500 ms timer opens and
 * authenticates the module on its first tick. After that it reads signal strength every fourth
 * tick and watches for rings through a Ready/Incoming state kept in DLGSM.RingState. A 10 s timer
 * pulls new messages, but only once initialization has finished. Any GsmException in the ring tick
 * disables the tabs, closes the module and sets RequireInitialization, so the next tick starts
 * over; missed calls are loaded from and saved to LostCalls.xml beside the executable.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.IO;

namespace GSMDemo
{
	public class MainForm : System.Windows.Forms.Form
	{
		private const int RssiBarsX = 0;
		/// <summary>
		/// Top edge of the strip just below the 240-pixel-high tab control, where the banner and
		/// the signal bars are painted.
		/// </summary>
		private const int RssiBarsY = 240;
		private const int RssiBarsWidth = 40;
		private const int RssiBarsHeight = 30;

		private const int BannerX = 0;
		private const int BannerY = 240;
		private const int BannerWidth = 240;
		private const int BannerHeight = 30;

		private const int ConversionToMilliSeconds = 1000;
		private int PollingSeconds = 2;
		private int PollingMilliSeconds = ConversionToMilliSeconds/2;	// Two times a second
		private System.Windows.Forms.Timer tRingCheck;

		private AnswerDialogBox answerdb;
		
		bool RequireInitialization;
		/// <summary>
		/// Counts ticks that reach the end of the try block; a tick that throws or returns early
		/// leaves it unchanged, which shifts the four-tick signal poll.
		/// </summary>
		int tRingCheck_TickCounter;
		/// <summary>
		/// Number of signal bars to paint, 0 to 5, set from the RSSI reading.
		/// </summary>
		int	RSSI_Bars;
		/// <summary>
		/// Last number the user entered, put back into the dial box after initialization has used
		/// that box for status text.
		/// </summary>
		string NumberToRestore;

		/// <summary>
		/// SMS inputPanel.
		/// </summary>
		private Microsoft.WindowsCE.Forms.InputPanel SMS_inputPanel;
		private PINDialogBox enterpin;
		private Image bannerImage;
		private string RingWavFileName;

		private System.Windows.Forms.ImageList imgSms;
		[DllImport("coredll.dll", SetLastError = true)]
		private static extern IntPtr ExtractIconEx(string lpszFile, int hIconIndex, int hiconLarge, 
				ref IntPtr hIcon,  uint nIcons);
		private System.Windows.Forms.TabControl tcGSMDemo;
		private System.Windows.Forms.TabPage tpDial;
		private System.Windows.Forms.Button b0;
		private System.Windows.Forms.Button bBack;
		private System.Windows.Forms.Button bPlus;
		private System.Windows.Forms.Button bHangup;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bCall;
		private System.Windows.Forms.TextBox tbDialPhoneNumber;
		private System.Windows.Forms.Button b3;
		private System.Windows.Forms.Button b9;
		private System.Windows.Forms.Button b8;
		private System.Windows.Forms.Button b7;
		private System.Windows.Forms.Button b6;
		private System.Windows.Forms.Button b5;
		private System.Windows.Forms.Button b4;
		private System.Windows.Forms.Button b2;
		private System.Windows.Forms.Button b1;
		private System.Windows.Forms.ColumnHeader cDate;
		private System.Windows.Forms.ColumnHeader cTime;
		private System.Windows.Forms.ColumnHeader cFrom;
		private System.Windows.Forms.TabPage tSMS;
		private System.Windows.Forms.Panel pnlInbox;
		private System.Windows.Forms.ListView lslInBox;
		private System.Windows.Forms.TextBox txtMsgIn;
		private System.Windows.Forms.ToolBar tbSMS;
		private System.Windows.Forms.ToolBarButton tbbNew;
		private System.Windows.Forms.ToolBarButton tbbInBox;
		private System.Windows.Forms.ToolBarButton tbbOutBox;
		private System.Windows.Forms.ToolBarButton tbbSent;
		private System.Windows.Forms.Panel pnlOutBox;
		private System.Windows.Forms.TextBox txtMsgOut;
		private System.Windows.Forms.ListView lslOutBox;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Panel pnlToolBar;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.Panel pnlSent;
		private System.Windows.Forms.TextBox txtMsgSent;
		private System.Windows.Forms.ListView lslSent;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton tbbRefresh;
		private System.Windows.Forms.ContextMenu ctxSMS;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.ToolBarButton tbbMnuActions;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.MenuItem menuItem2;
		private NotifyIcon notifyIcon;

		private bool _started = false;
		/// <summary>
		/// Which SMS box is on screen; Delete and Reply act on the selection in that box's list.
		/// </summary>
		private MessageType _mtyp;
		/// <summary>
		/// Each list is kept in the same order as its ListView, so a selected row index is also the
		/// index of its Message here.
		/// </summary>
		private ArrayList _InboxMessages;
		private ArrayList _OutboxMessages;
		private ArrayList _SentMessages;
		/// <summary>
		/// Missed calls, newest first, shared by the XML load and save, InsertCall and
		/// FillLostCalls.
		/// </summary>
		private ArrayList _LostCalls;
		private string SMSWavFileName;
		private System.Windows.Forms.Timer tSMSCheck;
		private System.Windows.Forms.TabPage tCalls;
		private System.Windows.Forms.ListView lsllost;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader4;

		/// <summary>
		/// True until the first InboxAdd, which then loads the whole inbox before it looks for
		/// unread messages.
		/// </summary>
		private bool _FirstTime;
		/// <summary>
		/// Caller ID of the current ring, kept so it can be logged once ringing stops.
		/// </summary>
		private string m_LastCall;

		public MainForm()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// Starting in Ready with RequireInitialization set makes the first tick of tRingCheck,
			// enabled in MainForm_Load, open and authenticate the module.
			DLGSM.RingState = RingStateMachine.Ready;
			RequireInitialization = true;
			tRingCheck_TickCounter = 0;
			RSSI_Bars = 0;
			bCall.ForeColor = Color.Blue;
			bHangup.ForeColor = Color.Red;
			RingWavFileName = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\GSMDemo_Ring.wav";
			System.Resources.ResourceManager res = new ResourceManager("GSMDemo.Velrara",Assembly.GetExecutingAssembly());
			bannerImage = (System.Drawing.Image)res.GetObject("DLBanner");
			notifyIcon = new NotifyIcon();
			// Adding tbSMS to the panel takes it off the form, so the SMS toolbar only shows on
			// the SMS tab.
			pnlToolBar.Controls.Add(tbSMS);
			_InboxMessages = new ArrayList();
			_OutboxMessages = new ArrayList();
			_SentMessages = new ArrayList();
			_LostCalls = new ArrayList();
			SMSWavFileName = "\\windows\\beep.wav";
			_FirstTime = true;

			// Must follow InitializeComponent and the creation of _LostCalls, because it fills
			// that list and writes the count into the third tab's title.
			Fill_LostCallsFromFile ();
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.tRingCheck = new System.Windows.Forms.Timer();
            this.SMS_inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
            this.imgSms = new System.Windows.Forms.ImageList();
            this.tcGSMDemo = new System.Windows.Forms.TabControl();
            this.tpDial = new System.Windows.Forms.TabPage();
            this.b0 = new System.Windows.Forms.Button();
            this.bBack = new System.Windows.Forms.Button();
            this.bPlus = new System.Windows.Forms.Button();
            this.bHangup = new System.Windows.Forms.Button();
            this.bClear = new System.Windows.Forms.Button();
            this.bCall = new System.Windows.Forms.Button();
            this.tbDialPhoneNumber = new System.Windows.Forms.TextBox();
            this.b3 = new System.Windows.Forms.Button();
            this.b9 = new System.Windows.Forms.Button();
            this.b8 = new System.Windows.Forms.Button();
            this.b7 = new System.Windows.Forms.Button();
            this.b6 = new System.Windows.Forms.Button();
            this.b5 = new System.Windows.Forms.Button();
            this.b4 = new System.Windows.Forms.Button();
            this.b2 = new System.Windows.Forms.Button();
            this.b1 = new System.Windows.Forms.Button();
            this.tSMS = new System.Windows.Forms.TabPage();
            this.pnlSent = new System.Windows.Forms.Panel();
            this.txtMsgSent = new System.Windows.Forms.TextBox();
            this.lslSent = new System.Windows.Forms.ListView();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.pnlToolBar = new System.Windows.Forms.Panel();
            this.pnlOutBox = new System.Windows.Forms.Panel();
            this.txtMsgOut = new System.Windows.Forms.TextBox();
            this.lslOutBox = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.pnlInbox = new System.Windows.Forms.Panel();
            this.txtMsgIn = new System.Windows.Forms.TextBox();
            this.lslInBox = new System.Windows.Forms.ListView();
            this.cDate = new System.Windows.Forms.ColumnHeader();
            this.cTime = new System.Windows.Forms.ColumnHeader();
            this.cFrom = new System.Windows.Forms.ColumnHeader();
            this.tCalls = new System.Windows.Forms.TabPage();
            this.lsllost = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.tbSMS = new System.Windows.Forms.ToolBar();
            this.tbbMnuActions = new System.Windows.Forms.ToolBarButton();
            this.ctxSMS = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.tbbNew = new System.Windows.Forms.ToolBarButton();
            this.tbbInBox = new System.Windows.Forms.ToolBarButton();
            this.tbbOutBox = new System.Windows.Forms.ToolBarButton();
            this.tbbSent = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.tbbRefresh = new System.Windows.Forms.ToolBarButton();
            this.tSMSCheck = new System.Windows.Forms.Timer();

            // tRingCheck
            this.tRingCheck.Interval = 500;
            this.tRingCheck.Tick += new System.EventHandler(this.tRingCheck_Tick);
            this.imgSms.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imgSms.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imgSms.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imgSms.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imgSms.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.imgSms.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            this.imgSms.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
            this.imgSms.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
            this.imgSms.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
            this.imgSms.ImageSize = new System.Drawing.Size(16, 16);
            // tcGSMDemo
            this.tcGSMDemo.Controls.Add(this.tpDial);
            this.tcGSMDemo.Controls.Add(this.tSMS);
            this.tcGSMDemo.Controls.Add(this.tCalls);
            this.tcGSMDemo.SelectedIndex = 0;
            this.tcGSMDemo.Size = new System.Drawing.Size(264, 240);
            this.tcGSMDemo.SelectedIndexChanged += new System.EventHandler(this.tcGSMDemo_SelectedIndexChanged);
            // tpDial
            this.tpDial.Controls.Add(this.b0);
            this.tpDial.Controls.Add(this.bBack);
            this.tpDial.Controls.Add(this.bPlus);
            this.tpDial.Controls.Add(this.bHangup);
            this.tpDial.Controls.Add(this.bClear);
            this.tpDial.Controls.Add(this.bCall);
            this.tpDial.Controls.Add(this.tbDialPhoneNumber);
            this.tpDial.Controls.Add(this.b3);
            this.tpDial.Controls.Add(this.b9);
            this.tpDial.Controls.Add(this.b8);
            this.tpDial.Controls.Add(this.b7);
            this.tpDial.Controls.Add(this.b6);
            this.tpDial.Controls.Add(this.b5);
            this.tpDial.Controls.Add(this.b4);
            this.tpDial.Controls.Add(this.b2);
            this.tpDial.Controls.Add(this.b1);
            this.tpDial.Location = new System.Drawing.Point(4, 22);
            this.tpDial.Size = new System.Drawing.Size(256, 214);
            this.tpDial.Text = "Dial";
            this.tpDial.EnabledChanged += new System.EventHandler(this.tpDial_EnabledChanged);
            // b0
            this.b0.Location = new System.Drawing.Point(84, 154);
            this.b0.Size = new System.Drawing.Size(59, 20);
            this.b0.Text = "0";
            this.b0.Click += new System.EventHandler(this.ButtonNumbers_Click);
            // bBack
            this.bBack.Location = new System.Drawing.Point(20, 182);
            this.bBack.Size = new System.Drawing.Size(59, 20);
            this.bBack.Text = "Back";
            this.bBack.Click += new System.EventHandler(this.bBack_Click);
            // bPlus
            this.bPlus.Location = new System.Drawing.Point(84, 182);
            this.bPlus.Size = new System.Drawing.Size(59, 20);
            this.bPlus.Text = "+";
            this.bPlus.Click += new System.EventHandler(this.bPlus_Click);
            // bHangup
            this.bHangup.Location = new System.Drawing.Point(137, 47);
            this.bHangup.Size = new System.Drawing.Size(71, 23);
            this.bHangup.Text = "Hangup";
            this.bHangup.Click += new System.EventHandler(this.bHangup_Click);
            // bClear
            this.bClear.Location = new System.Drawing.Point(149, 182);
            this.bClear.Size = new System.Drawing.Size(59, 20);
            this.bClear.Text = "Clear";
            this.bClear.Click += new System.EventHandler(this.bClear_Click);
            // bCall
            this.bCall.Enabled = false;
            this.bCall.Location = new System.Drawing.Point(20, 47);
            this.bCall.Size = new System.Drawing.Size(71, 23);
            this.bCall.Text = "Call";
            this.bCall.Click += new System.EventHandler(this.bCall_Click);
            // tbDialPhoneNumber
            this.tbDialPhoneNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular);
            this.tbDialPhoneNumber.Location = new System.Drawing.Point(20, 15);
            this.tbDialPhoneNumber.MaxLength = 20;
            this.tbDialPhoneNumber.Size = new System.Drawing.Size(187, 22);
            this.tbDialPhoneNumber.Text = "";
            this.tbDialPhoneNumber.TextChanged += new System.EventHandler(this.tbDialPhoneNumber_TextChanged);
            this.tbDialPhoneNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbDialPhoneNumber_KeyPress);
            // b3
            this.b3.Location = new System.Drawing.Point(149, 82);
            this.b3.Size = new System.Drawing.Size(59, 20);
            this.b3.Text = "3";
            this.b3.Click += new System.EventHandler(this.ButtonNumbers_Click);
            // b9
            this.b9.Location = new System.Drawing.Point(149, 130);
            this.b9.Size = new System.Drawing.Size(59, 20);
            this.b9.Text = "9";
            this.b9.Click += new System.EventHandler(this.ButtonNumbers_Click);
            // b8
            this.b8.Location = new System.Drawing.Point(84, 130);
            this.b8.Size = new System.Drawing.Size(59, 20);
            this.b8.Text = "8";
            this.b8.Click += new System.EventHandler(this.ButtonNumbers_Click);
            // b7
            this.b7.Location = new System.Drawing.Point(20, 130);
            this.b7.Size = new System.Drawing.Size(59, 20);
            this.b7.Text = "7";
            this.b7.Click += new System.EventHandler(this.ButtonNumbers_Click);
            // b6
            this.b6.Location = new System.Drawing.Point(149, 106);
            this.b6.Size = new System.Drawing.Size(59, 20);
            this.b6.Text = "6";
            this.b6.Click += new System.EventHandler(this.ButtonNumbers_Click);
            // b5
            this.b5.Location = new System.Drawing.Point(84, 106);
            this.b5.Size = new System.Drawing.Size(59, 20);
            this.b5.Text = "5";
            this.b5.Click += new System.EventHandler(this.ButtonNumbers_Click);
            // b4
            this.b4.Location = new System.Drawing.Point(20, 106);
            this.b4.Size = new System.Drawing.Size(59, 20);
            this.b4.Text = "4";
            this.b4.Click += new System.EventHandler(this.ButtonNumbers_Click);
            // b2
            this.b2.Location = new System.Drawing.Point(84, 82);
            this.b2.Size = new System.Drawing.Size(59, 20);
            this.b2.Text = "2";
            this.b2.Click += new System.EventHandler(this.ButtonNumbers_Click);
            // b1
            this.b1.Location = new System.Drawing.Point(20, 82);
            this.b1.Size = new System.Drawing.Size(59, 20);
            this.b1.Text = "1";
            this.b1.Click += new System.EventHandler(this.ButtonNumbers_Click);

            // tSMS
            this.tSMS.Controls.Add(this.pnlSent);
            this.tSMS.Controls.Add(this.pnlToolBar);
            this.tSMS.Controls.Add(this.pnlOutBox);
            this.tSMS.Controls.Add(this.pnlInbox);
            this.tSMS.Location = new System.Drawing.Point(4, 22);
            this.tSMS.Size = new System.Drawing.Size(256, 214);
            this.tSMS.Text = "SMS";
            this.tSMS.EnabledChanged += new System.EventHandler(this.tSMS_EnabledChanged);
            // pnlSent
            this.pnlSent.Controls.Add(this.txtMsgSent);
            this.pnlSent.Controls.Add(this.lslSent);
            this.pnlSent.Location = new System.Drawing.Point(240, 24);
            this.pnlSent.Size = new System.Drawing.Size(232, 192);
            // txtMsgSent
            this.txtMsgSent.BackColor = System.Drawing.Color.Gold;
            this.txtMsgSent.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.txtMsgSent.Multiline = true;
            this.txtMsgSent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMsgSent.Size = new System.Drawing.Size(232, 80);
            this.txtMsgSent.Text = "";
            // lslSent
            this.lslSent.Columns.Add(this.columnHeader6);
            this.lslSent.FullRowSelect = true;
            this.lslSent.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lslSent.Location = new System.Drawing.Point(0, 80);
            this.lslSent.Size = new System.Drawing.Size(232, 112);
            this.lslSent.SmallImageList = this.imgSms;
            this.lslSent.View = System.Windows.Forms.View.Details;
            this.lslSent.SelectedIndexChanged += new System.EventHandler(this.lslSent_SelectedIndexChanged);
            // columnHeader6
            this.columnHeader6.Text = "To";
            this.columnHeader6.Width = 220;
            // pnlToolBar
            this.pnlToolBar.Size = new System.Drawing.Size(232, 24);
            // pnlOutBox
            this.pnlOutBox.Controls.Add(this.txtMsgOut);
            this.pnlOutBox.Controls.Add(this.lslOutBox);
            this.pnlOutBox.Location = new System.Drawing.Point(480, 24);
            this.pnlOutBox.Size = new System.Drawing.Size(232, 192);
            // txtMsgOut
            this.txtMsgOut.BackColor = System.Drawing.Color.Gold;
            this.txtMsgOut.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.txtMsgOut.Multiline = true;
            this.txtMsgOut.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMsgOut.Size = new System.Drawing.Size(232, 80);
            this.txtMsgOut.Text = "";
            // lslOutBox
            this.lslOutBox.Columns.Add(this.columnHeader3);
            this.lslOutBox.FullRowSelect = true;
            this.lslOutBox.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lslOutBox.Location = new System.Drawing.Point(0, 80);
            this.lslOutBox.Size = new System.Drawing.Size(232, 112);
            this.lslOutBox.SmallImageList = this.imgSms;
            this.lslOutBox.View = System.Windows.Forms.View.Details;
            this.lslOutBox.SelectedIndexChanged += new System.EventHandler(this.lslOutBox_SelectedIndexChanged);
            // columnHeader3
            this.columnHeader3.Text = "To";
            this.columnHeader3.Width = 220;
            // pnlInbox
            this.pnlInbox.Controls.Add(this.txtMsgIn);
            this.pnlInbox.Controls.Add(this.lslInBox);
            this.pnlInbox.Location = new System.Drawing.Point(0, 24);
            this.pnlInbox.Size = new System.Drawing.Size(232, 192);
            // txtMsgIn
            this.txtMsgIn.BackColor = System.Drawing.Color.Gold;
            this.txtMsgIn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.txtMsgIn.Multiline = true;
            this.txtMsgIn.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMsgIn.Size = new System.Drawing.Size(232, 72);
            this.txtMsgIn.Text = "";
            // lslInBox
            this.lslInBox.Columns.Add(this.cDate);
            this.lslInBox.Columns.Add(this.cTime);
            this.lslInBox.Columns.Add(this.cFrom);
            this.lslInBox.FullRowSelect = true;
            this.lslInBox.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lslInBox.Location = new System.Drawing.Point(0, 72);
            this.lslInBox.Size = new System.Drawing.Size(232, 120);
            this.lslInBox.SmallImageList = this.imgSms;
            this.lslInBox.View = System.Windows.Forms.View.Details;
            this.lslInBox.SelectedIndexChanged += new System.EventHandler(this.lslInBox_SelectedIndexChanged);
            // cDate
            this.cDate.Text = "Date";
            this.cDate.Width = 81;
            // cTime
            this.cTime.Text = "Time";
            this.cTime.Width = 70;
            // cFrom
            this.cFrom.Text = "From";
            this.cFrom.Width = 110;
            // tCalls
            this.tCalls.Controls.Add(this.lsllost);
            this.tCalls.Location = new System.Drawing.Point(4, 22);
            this.tCalls.Size = new System.Drawing.Size(256, 214);
            this.tCalls.Text = "Lost Calls";
            // lsllost
            this.lsllost.Columns.Add(this.columnHeader1);
            this.lsllost.Columns.Add(this.columnHeader2);
            this.lsllost.Columns.Add(this.columnHeader4);
            this.lsllost.FullRowSelect = true;
            this.lsllost.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lsllost.Size = new System.Drawing.Size(232, 248);
            this.lsllost.SmallImageList = this.imgSms;
            this.lsllost.View = System.Windows.Forms.View.Details;
            // columnHeader1
            this.columnHeader1.Text = "Date";
            this.columnHeader1.Width = 81;
            // columnHeader2
            this.columnHeader2.Text = "Time";
            this.columnHeader2.Width = 70;
            // columnHeader4
            this.columnHeader4.Text = "From";
            this.columnHeader4.Width = 110;
            // tbSMS
            this.tbSMS.Buttons.Add(this.tbbMnuActions);
            this.tbSMS.Buttons.Add(this.toolBarButton2);
            this.tbSMS.Buttons.Add(this.tbbNew);
            this.tbSMS.Buttons.Add(this.tbbInBox);
            this.tbSMS.Buttons.Add(this.tbbOutBox);
            this.tbSMS.Buttons.Add(this.tbbSent);
            this.tbSMS.Buttons.Add(this.toolBarButton1);
            this.tbSMS.Buttons.Add(this.tbbRefresh);
            this.tbSMS.ImageList = this.imgSms;
            this.tbSMS.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbSMS_ButtonClick);
            // tbbMnuActions
            this.tbbMnuActions.DropDownMenu = this.ctxSMS;
            this.tbbMnuActions.ImageIndex = 6;
            this.tbbMnuActions.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            // ctxSMS
            this.ctxSMS.MenuItems.Add(this.menuItem1);
            this.ctxSMS.MenuItems.Add(this.menuItem2);
            // menuItem1
            this.menuItem1.Text = "&Delete";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // menuItem2
            this.menuItem2.Text = "&Reply";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // toolBarButton2
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // tbbNew
            this.tbbNew.ImageIndex = 0;
            // tbbInBox
            this.tbbInBox.ImageIndex = 1;
            // tbbOutBox
            this.tbbOutBox.ImageIndex = 2;
            // tbbSent
            this.tbbSent.ImageIndex = 3;
            // toolBarButton1
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // tbbRefresh
            this.tbbRefresh.ImageIndex = 4;
            // tSMSCheck
            this.tSMSCheck.Interval = 10000;
            this.tSMSCheck.Tick += new System.EventHandler(this.tSMSCheck_Tick);
            // MainForm
            this.ClientSize = new System.Drawing.Size(238, 239);
            this.Controls.Add(this.tcGSMDemo);
            this.Controls.Add(this.tbSMS);
            this.MaximizeBox = false;
            this.Text = "GSM Demo";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Closed += new System.EventHandler(this.MainForm_Closed);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);

        }
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			Application.Run(new MainForm());
		}

		private void MainForm_Closed(object sender, System.EventArgs e)
		{
			// The module is closed before the missed calls are saved; the lists are then emptied
			// and dropped.
			DLGSM.Close();
			Fill_LostCallsToFile();
			notifyIcon.Dispose();
			_InboxMessages.Clear();
			_OutboxMessages.Clear();
			_SentMessages.Clear();
			_LostCalls.Clear();
			_InboxMessages = null;
			_OutboxMessages = null;
			_SentMessages = null;
			_LostCalls = null;
		}

		private void ButtonNumbers_Click(object sender, System.EventArgs e)
		{
			// MaxLength only limits typing, not text set from code, so the dial pad checks the
			// 20-character limit itself.
			if (tbDialPhoneNumber.TextLength < tbDialPhoneNumber.MaxLength)
			{
				tbDialPhoneNumber.Text += ((Button)sender).Text;
				NumberToRestore = tbDialPhoneNumber.Text;
			}
		}

		private void bBack_Click(object sender, System.EventArgs e)
		{
			if (tbDialPhoneNumber.Text.Length > 0)
			{
				// Drops the last character; an empty box is left as it is.
				tbDialPhoneNumber.Text = tbDialPhoneNumber.Text.Substring (0, tbDialPhoneNumber.Text.Length - 1);
				NumberToRestore = tbDialPhoneNumber.Text;
			}
		}

		private void bClear_Click(object sender, System.EventArgs e)
		{
			tbDialPhoneNumber.Text = "";
			NumberToRestore = "";
		}

		private void bPlus_Click(object sender, System.EventArgs e)
		{
			// '+' is only allowed as the first character, so it is ignored once anything has been
			// entered.
			if(tbDialPhoneNumber.Text.Length == 0)
			{
				tbDialPhoneNumber.Text = "+";
			}
		}

		private void bCall_Click(object sender, System.EventArgs e)
		{
			try
			{
				// If dialing throws, the connecting dialog is never shown and the error goes to a
				// message box.
				DLGSM.DialNumber(tbDialPhoneNumber.Text);

				ConnectingForm cForm = new ConnectingForm();

				// Centers the dialog on the form. Example: a 240-pixel-wide form and a
				// 200-pixel-wide dialog give x = 20.
				cForm.Location = new Point((Size.Width - cForm.Size.Width) /2, (Size.Height - cForm.Size.Height) / 2);
				// Both polling timers stop while the modal connecting dialog is up and restart
				// when it closes, so no ring or SMS poll reaches the module while it is shown.
				tRingCheck.Enabled = false;
				tSMSCheck.Enabled = false;
				cForm.ShowDialog();
				tRingCheck.Enabled = true;
				tSMSCheck.Enabled = true;
			}
			catch (DLGSM.GsmException ex)
			{
				MessageBox.Show(ex.Message, "GSM Error");
			}
		}

		private void bHangup_Click(object sender, System.EventArgs e)
		{
			try
			{
				DLGSM.HangUp();
				// Resetting to Ready means the ring check no longer sees an Incoming call, so
				// hanging up here does not log a missed call.
				DLGSM.RingState = RingStateMachine.Ready;
			}
			catch (DLGSM.GsmException ex)
			{
				MessageBox.Show(ex.Message, "GSM Error");
			}
		}

		/// <summary>
		/// Runs every 500 ms in three stages, in this order: initialization when
		/// RequireInitialization is set, a signal poll on every fourth tick, and one step of the
		/// ring state machine. Any GsmException from these stages lands in the catch at the end,
		/// which schedules a fresh initialization on the next tick.
		/// </summary>
		private void tRingCheck_Tick(object sender, System.EventArgs e)
		{
			try
			{
				if (RequireInitialization == true)
				{
					// A PIN dialog left open from an earlier pass is disabled while the port is
					// reopened.
					if (enterpin != null)
					{
						if (enterpin.Visible == true)
							enterpin.Enabled = false;
					}
					// Cleared before the work, so a tick that returns early below does not start
					// another initialization.
					RequireInitialization = false;
					tbDialPhoneNumber.Text = "Initializing GSM...";
					try
					{
						DLGSM.Open();
					}
					catch (DLGSM.GsmException ex)
					{
						// Only a failure to open the COM port gets one close-and-reopen retry; any
						// other error goes to the outer catch.
						if (ex.Error != ErrorCodes.OpeningComPort)
               	{throw ex;}
						DLGSM.Close();
						DLGSM.Open();
					}
					// If that PIN dialog is still up, it is re-enabled and the tick ends here,
					// skipping authentication and setup.
					if ((enterpin != null) && (enterpin.Visible == true))
					{
						enterpin.Enabled = true;
						return;
					}

					AuthenticationStates enumAuth;

					DLGSM.GetAuthStatus(out enumAuth);
					// Asks for codes until the SIM reports Ready; a rejected code is shown and the
					// loop asks again. States other than SimPin and SimPuk are just polled again.
					while (enumAuth != AuthenticationStates.Ready)
					{
						switch (enumAuth)
						{
							case AuthenticationStates.SimPin:
								enterpin = new PINDialogBox("SIM Blocked - Enter PIN", "PIN");
								enterpin.Location = new Point((Size.Width - enterpin.Size.Width) /2, (Size.Height - enterpin.Size.Height) / 2);
								enterpin.ShowDialog();
								this.Refresh();
								try
								{
									DLGSM.EnterPIN(enterpin.PIN);
								}
								catch (DLGSM.GsmException ex)
								{
									MessageBox.Show(ex.Message, "GSM Error");
								}
								break;

							// A PUK entry takes two dialogs, the PUK first and then the new PIN,
							// and both are passed together.
							case AuthenticationStates.SimPuk:
								enterpin = new PINDialogBox("PIN Disabled - Enter PUK", "PUK");
								enterpin.Location = new Point((Size.Width - enterpin.Size.Width) /2, (Size.Height - enterpin.Size.Height) / 2);
								enterpin.ShowDialog();
								String PUK = enterpin.PIN;
								enterpin = new PINDialogBox("Enter New PIN", "New PIN");
								enterpin.Location = new Point((Size.Width - enterpin.Size.Width) /2, (Size.Height - enterpin.Size.Height) / 2);
								enterpin.ShowDialog();
								this.Refresh();
								try
								{
									DLGSM.EnterPUK(PUK, enterpin.PIN);
								}
								catch (DLGSM.GsmException ex)
								{
									MessageBox.Show(ex.Message, "GSM Error");
								}
								break;
						}
						DLGSM.GetAuthStatus(out enumAuth);
					}
					// Initialize is retried for as long as it fails with the message "SIM busy";
					// any other failure is shown and rethrown to the outer catch.
					while (true)
					{
						try
						{
							DLGSM.Initialize();
							break;
						}
                  catch (DLGSM.GsmException ex)
                  {
                     if (!ex.Message.Equals("SIM busy"))
                     {
                        MessageBox.Show(ex.Message, "GSM Error");
                        throw ex;
                     }
                  }
					}
					// Puts back the number that the status text replaced.
					tbDialPhoneNumber.Text = NumberToRestore;

					RequireInitialization = false;
					tcGSMDemo.Enabled = true;
					// Loads all three message boxes once the module is ready.
					this.InboxAdd(null, null);
					this.OutboxAdd(null, null);
					this.SentAdd(null, null);
				}
				// (counter + 1) % 4 == 0 is true for counter values 3, 7, 11 and so on, one tick
				// in four, so at 500 ms per tick the signal is read every two seconds.
				if ((tRingCheck_TickCounter + 1) % 4 == 0)
				{
					// Losing initialization is treated as a timeout, which the catch handles by
					// restarting.
					if (DLGSM.IsInitialized() != true)
					{
						throw new DLGSM.GsmException(ErrorCodes.Timeout);
					}
					// Send the RSSI command once every two seconds
					int rssi;
					DLGSM.GetRSSI(out rssi);
					// A reading of 99 leaves the bars unchanged, and so does any value above 31.
					// Example: rssi 11 falls in 10–12 and gives 3 bars.
					if (rssi != 99)
					{
						if ((0 <= rssi) && (rssi <= 4)) { RSSI_Bars = 0; }
						else if ((5 <= rssi) && (rssi <= 7)) { RSSI_Bars = 1; }
						else if ((8 <= rssi) && (rssi <= 9)) { RSSI_Bars = 2; }
						else if ((10 <= rssi) && (rssi <= 12)) { RSSI_Bars = 3; }
						else if ((13 <= rssi) && (rssi <= 15)) { RSSI_Bars = 4; }
						else if ((16 <= rssi) && (rssi <= 31)) { RSSI_Bars = 5; }
						// Passing null makes the paint handler draw with its own Graphics, outside
						// a Paint event.
						MainForm_Paint(this, null);
					}
				}
				switch (DLGSM.RingState)
				{
					// Check ring status every 0.5 seconds.
					case RingStateMachine.Ready:
						string CallerID;

						// On a new ring the answer dialog is built and the state is set to
						// Incoming before the sound starts, so later ticks take the Incoming
						// branch.
						if (DLGSM.IsRinging(out CallerID) == true)
						{
							answerdb = new AnswerDialogBox();
							answerdb.Location = new Point((Size.Width - answerdb.Size.Width) /2, (Size.Height - answerdb.Size.Height) / 2);
							answerdb.CallerID = CallerID;
							m_LastCall = CallerID;

							DLGSM.RingState = RingStateMachine.Incoming;
							Sound.Play(RingWavFileName);
							// Shown once this tick has ended, so that the ticks that notice a missed call go on.
							BeginInvoke(new EventHandler(ShowAnswerDialogBox));
						}
						break;

					case RingStateMachine.Incoming:
						// Once ringing stops while the state is still Incoming, the call is
						// treated as missed. The dialog closes, the ring stops, the caller goes to
						// the front of the lost list and the notify icon shows.
						if (DLGSM.IsRinging(out CallerID) == false)
						{
							answerdb.Close();
							Sound.Stop();
							InsertCall(m_LastCall);
							FillLostCalls();
							notifyIcon.Visible = true;
							DLGSM.RingState = RingStateMachine.Ready;
						}
						break;
				}
				tRingCheck_TickCounter++;
			}
			catch (DLGSM.GsmException ex)
			{
				// The tabs stay disabled until a later initialization succeeds and enables them
				// again.
				tcGSMDemo.Enabled = false;
				DLGSM.Close();
				RequireInitialization = true;
				// For NotReady the module is also shut down and powered on before the next tick
				// reopens it.
				if (ex.Error == ErrorCodes.NotReady)
				{
					// Power cycle the GSM module.
					this.tbDialPhoneNumber.Text = "Shutdown GSM...";
					DLGSM.Shutdown();
					this.tbDialPhoneNumber.Text = "Power-on GSM...";
					DLGSM.PowerOn();
				}
			}
		}

		/// <summary>
		/// Runs after the tick that set Incoming has returned. Abort hangs up and silences the ring
		/// but leaves RingState at Incoming, so the next tick that finds ringing stopped logs the
		/// call as missed.
		/// </summary>
		private void ShowAnswerDialogBox(object sender, System.EventArgs e)
		{
			DialogResult choice = answerdb.ShowDialog();
			if(choice == DialogResult.Abort)
			{
				DLGSM.HangUp();
				Sound.Stop();
			}
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Starts both timers; the SMS timer does nothing until the ring timer has finished
			// initializing.
			tRingCheck.Enabled = true;
			this._mtyp = MessageType.Inbox;
			this.tSMSCheck.Enabled = true;
		}

		private void pRssiBars_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}

		private void tbMessageBox_GotFocus(object sender, System.EventArgs e)
		{
			// Enabling the InputPanel shows the on-screen keyboard while the message box has
			// focus.
			SMS_inputPanel.Enabled = true;
		}

		private void tbMessageBox_LostFocus(object sender, System.EventArgs e)
		{
			SMS_inputPanel.Enabled = false;
		}

		/// <summary>
		/// Accepts digits, control keys such as backspace, and '+' only while the box is empty;
		/// setting Handled drops any other key.
		/// </summary>
		private void tbDialPhoneNumber_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (Char.IsDigit(e.KeyChar) == true)
			{
				// all right, it's a decimal digit.
			}
			else if (Char.IsControl(e.KeyChar) == true)
			{
            // all right it is a control character.
			}
			else if (e.KeyChar == '+')
			{
            // all right it is the + character. It's only allowed at 
            // the beginning of the phone number though.
			}
			else
			{
				// Otherwise, reject the character.
				e.Handled = true;
				return;
			}

			// You also have to check for the intermediate state.
			// '+' is only allowed in position 0.
			if (e.KeyChar == '+' && tbDialPhoneNumber.Text.Length != 0)
			{
				e.Handled = true;
				return;
			}

			// KeyPress fires before the character is inserted, so this stores the text as it was
			// before the key.
			NumberToRestore = tbDialPhoneNumber.Text;
		}

		private void tbDialPhoneNumber_TextChanged(object sender, System.EventArgs e)
		{
			// Call is enabled only for more than a bare '+'. Example: "" and "+" disable it, while
			// "+4" enables it.
			if ((tbDialPhoneNumber.TextLength > 0) && (tbDialPhoneNumber.Text != "+"))
			{
				bCall.Enabled = true;
			}
			else
			{
				bCall.Enabled = false;
			}
		}

		private void tbSMSPhoneNumber_GotFocus(object sender, System.EventArgs e)
		{
			// Switches to the Dial tab and moves focus to the dial box.
			this.tcGSMDemo.SelectedIndex = 0;
			this.tbDialPhoneNumber.Focus();
		}

		private void MainForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g;
			// A null argument means a direct call from the ring timer, so a Graphics is created
			// here and disposed at the end; one from a Paint event belongs to the caller.
			if (e == null)
			{
				g = CreateGraphics();
			}
			else
			{
				g = e.Graphics;
			}
			g.DrawImage(bannerImage, BannerX, BannerY);
			int x, y, width;
			
			const int RssiBarWidth = 2;
			const int RssiBarHeight = 26;
			
			System.Drawing.Brush RssiBarBrushColor = new SolidBrush(Color.DarkBlue);
			
			// Bar i is 4 pixels wide at x = 2(1 + 3i), so bars start 6 pixels apart. Each is 5(i +
			// 1) pixels high, with y chosen so every bar ends at 268. Example: i = 0 gives x 2,
			// height 5, y 263; i = 4 gives x 26, height 25, y 243.
			for(int i=0; i<RSSI_Bars; i++)
			{
				x = RssiBarWidth * (1 + i * 3);
				width = (RssiBarHeight/5) * (i+1);
				y = (RssiBarHeight + 1) - (width - 1) + RssiBarsY;
				g.FillRectangle(RssiBarBrushColor, x, y, 2 * RssiBarWidth, width);
			}
			RssiBarBrushColor.Dispose();
			if (e == null)
			{
				g.Dispose();
			}
		}

		private void tbSMS_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Button indices follow the order the buttons were added: 0 is the actions menu, 1 and
			// 6 are separators, 2 is New, 3 Inbox, 4 Outbox, 5 Sent and 7 Refresh.
			switch (tbSMS.Buttons.IndexOf (e.Button))
			{
                case 2:
                    Send s = new Send();
                    s.Show();
                    break;
                case 3:
					// A box is shown by moving its panel to x = 0 and the other two to -20000, off
					// screen; _mtyp records the box for Delete and Reply.
					this.pnlInbox.Left = 0;
					this.pnlOutBox.Left = -20000;
					this.pnlSent.Left = -20000;
					this._mtyp = MessageType.Inbox;
					break;
				case 4:
					this.pnlOutBox.Left = 0;
					this.pnlInbox.Left = -20000;
					this.pnlSent.Left = -20000;
					this._mtyp = MessageType.Outbox;
					break;
				case 5:
					this.pnlOutBox.Left = -20000;
					this.pnlInbox.Left = -20000;
					this.pnlSent.Left = 0;
					this._mtyp = MessageType.Sent;
					break;
				case 7:
					// Refresh reads the whole inbox again, adding only IDs not yet listed.
					this.InboxReceive ();
					break;
			}
		}

		private void FillInbox()
		{
			// Control.Invoke runs the handler on the thread that owns the list view and waits for
			// it to finish, so these can be called from another thread.
			this.lslInBox.Invoke(new EventHandler(this.InboxAdd));
		}

		private void FillOutbox()
		{
			this.lslInBox.Invoke(new EventHandler(this.OutboxAdd));
		}

		private void FillSent()
		{
			this.lslInBox.Invoke(new EventHandler(this.SentAdd));
		}

		private void Fill_LostCallsFromFile()
		{
			// The file must exist beside the executable with a root element whose children each
			// have Number, Time and Date attributes. Entries are appended in file order, which is
			// the newest-first order the save writes.
			XmlDocument xmldoc = new XmlDocument();
			string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			xmldoc.Load (path + "\\LostCalls.xml");
			Message mes;
			foreach (XmlElement xnode in xmldoc.DocumentElement.ChildNodes)
			{
				mes = new Message();
				mes.Number = xnode.Attributes["Number"].Value;
				mes.Time = xnode.Attributes["Time"].Value;
				mes.Date = xnode.Attributes["Date"].Value;
				this._LostCalls.Add(mes);
			}
			tcGSMDemo.TabPages[2].Text = "Lost Calls(" + this._LostCalls.Count.ToString() + ")";
		}

		private void Fill_LostCallsToFile()
		{
			// The file is loaded only to reuse its root element. Its children are removed and one
			// CALL element per entry is written in list order, newest first.
			XmlDocument xmldoc = new XmlDocument();
			string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			xmldoc.Load(path + "\\LostCalls.xml");

			xmldoc.DocumentElement.RemoveAll();
			for (int i = 0; i < _LostCalls.Count; i++)
			{
				Message me = (Message)_LostCalls[i];
				XmlNode xnode = xmldoc.CreateNode(XmlNodeType.Element,"CALL","");
				XmlAttribute xatt = xmldoc.CreateAttribute("Date");
				xatt.Value = me.Date;
				XmlAttribute xatt1 = xmldoc.CreateAttribute("Time");
				xatt1.Value = me.Time;
				XmlAttribute xatt2 = xmldoc.CreateAttribute("Number");
				xatt2.Value = me.Number;

				xnode.Attributes.Append(xatt);
				xnode.Attributes.Append(xatt1);
				xnode.Attributes.Append(xatt2);
				

				xmldoc.DocumentElement.AppendChild(xnode);

				
			}
			xmldoc.Save(path + "\\LostCalls.xml");
		}

		private void FillLostCalls()
		{
			// Rebuilds the list from scratch so it matches _LostCalls; every row uses icon 8.
			lsllost.Items.Clear();
			tcGSMDemo.TabPages[2].Text = "Lost Calls(" + this._LostCalls.Count.ToString() + ")";
			string date,time,number;
			for (int i=0; i < this._LostCalls.Count; i++)
			{
				
				date = ((Message)this._LostCalls[i]).Date;
				time = ((Message)this._LostCalls[i]).Time;
				number = ((Message)this._LostCalls[i]).Number;
				ListViewItem item = new ListViewItem(date);
				item.ImageIndex = 8;
				item.SubItems.Add(time);
				item.SubItems.Add (number);
				lsllost.Items.Add(item);

			}
		}

		/// <summary>
		/// Reads every message in the module's inbox by position and adds those whose ID is not
		/// already in _InboxMessages, marked Read with icon 7. The tab title shows the module's
		/// inbox count, not the number added.
		/// </summary>
		private void InboxReceive()
		{
			string date,time,number,text;
			int count = 0;
			// Each buffer is a 255-character string of nulls passed to the DLGSM getters for every
			// index; String.Copy below gives each Message its own string instead of that shared
			// one.
			date = new string ('\0', 255);
			time = new string ('\0', 255);
			number = new string ('\0', 255);
			text = new string ('\0', 255);
			
			DLGSM.GetSMSCount(MessageType.Inbox, out count);
			tcGSMDemo.TabPages[1].Text = "SMS(" + count.ToString() + ")";
			if (count > 0)
			{
				int ID;
				for (int i = 0; i < count; i++)
				{
					DLGSM.GetSMSDate(i,  date);
					DLGSM.GetSMSTime(i, time);
					DLGSM.GetSMSNumber(i, number);
					DLGSM.ReadSMS (i, text);
					DLGSM.GetSMSID (i, out ID);
					// The ID check keeps a message listed on an earlier pass from being listed
					// twice.
					if (ExistMessage(MessageType.Inbox, ID) == false)
					{
						Message me = new Message();
						me.Date = String.Copy(date);
						me.Time = String.Copy(time);
						me.Number = String.Copy(number);
						me.Text = String.Copy(text);
						me.ID = ID;
						me.State = MessageState.Read;
						// The Message and its row are added together, keeping the list and the
						// ListView aligned by index.
						this._InboxMessages.Add (me);
						ListViewItem item = new ListViewItem(me.Date);
						item.ImageIndex = 7;
						item.SubItems.Add(me.Time);
						item.SubItems.Add (me.Number);
						lslInBox.Items.Add(item);
					}
				}
			}
			
			date = null;
			time = null;
			number = null;
			text = null;
			
		}

		/// <summary>
		/// Called at initialization and by the 10 s timer. On the first call it loads the whole
		/// inbox first; it then walks the unread messages, and each new ID is added as Unread with
		/// icon 5, shows the notify icon and beeps twice.
		/// </summary>
		private void InboxAdd(object sender, System.EventArgs args)
		{
			string date, time, number, text;
			int count = 0;

			if (_FirstTime == true)
			{
				InboxReceive();
				_FirstTime = false;
			}

			count = 0;
			DLGSM.GetSMSCount(MessageType.Unread, out count);
			date = new string ('\0', 255);
			time = new string ('\0', 255);
			number = new string ('\0', 255);
			text = new string ('\0', 255);
			if (count > 0)
			{
				notifyIcon.Visible = true;
				int ID;
				for (int i = 0; i < count; i++)
				{
					DLGSM.GetSMSDate(i,  date);
					DLGSM.GetSMSTime(i, time);
					DLGSM.GetSMSNumber(i, number);
					DLGSM.ReadSMS (i, text);
					DLGSM.GetSMSID (i, out ID);
					if (ExistMessage(MessageType.Inbox, ID) == false)
					{
						Message me = new Message();
						me.Date = String.Copy(date);
						me.Time = String.Copy(time);
						me.Number = String.Copy(number);
						me.Text = String.Copy(text);
						me.ID = ID;
						me.State = MessageState.Unread;
						this._InboxMessages.Add (me);
						ListViewItem item = new ListViewItem(me.Date);
						item.ImageIndex = 5;
						item.SubItems.Add(me.Time);
						item.SubItems.Add (me.Number);
						lslInBox.Items.Add(item);
                  Sound.Play(SMSWavFileName);
						// Two beeps half a second apart; the sleeps block the UI thread for about
						// a second per new message.
						Thread.Sleep(500);
						Sound.Play(SMSWavFileName);
						Thread.Sleep(500);
						Sound.Stop();
					}
				}
				// The tab title is refreshed from the full inbox count, and only when unread
				// messages were found.
				DLGSM.GetSMSCount(MessageType.Inbox, out count);
				tcGSMDemo.TabPages[1].Text = "SMS(" + count.ToString() + ")";
			}
			
			date = null;
			time = null;
			number = null;
			text = null;
		}

		/// <summary>
		/// Only the number and text are read for outbox entries, so their Date and Time stay unset
		/// and the row shows the number.
		/// </summary>
		private void OutboxAdd(object sender, System.EventArgs args)
		{
			string date, time, number, text;
			int count = 0;
			text = new string ('\0', 255);
			number = new string ('\0', 255);
			date = new string ('\0', 255);
			time = new string ('\0', 255);

			DLGSM.GetSMSCount(MessageType.Outbox, out count);
			if (count > 0)
			{
				int ID;
				for (int i = 0; i < count; i++)
				{
					DLGSM.GetSMSNumber(i, number);
					DLGSM.ReadSMS (i, text);
					DLGSM.GetSMSID (i, out ID);
					if (ExistMessage(MessageType.Outbox, ID) == false)
					{
						Message me = new Message();
						me.Number = String.Copy(number);
						me.Text = String.Copy(text);
						me.ID = ID;
						me.State = MessageState.Read;
						this._OutboxMessages.Add (me);
						ListViewItem item = new ListViewItem(me.Number);
						item.ImageIndex = 7;
						lslOutBox.Items.Add(item);
					}
				}
			}
			
			date = null;
			time = null;
			number = null;
			text = null;
		}
		
		/// <summary>
		/// Lists sent messages by number, adding only IDs not seen on earlier passes.
		/// </summary>
		private void SentAdd(object sender, System.EventArgs args)
		{
			string date, time, number, text;
			int count = 0;
			
			date = new string ('\0', 255);
			time = new string ('\0', 255);
			number = new string ('\0', 255);
			text = new string ('\0', 255);

			DLGSM.GetSMSCount(MessageType.Sent, out count);
			if (count > 0)
			{
				int ID;
				for (int i = 0; i < count; i++)
				{
					DLGSM.GetSMSNumber(i, number);
					DLGSM.ReadSMS (i, text);
					DLGSM.GetSMSID (i, out ID);
					if (ExistMessage(MessageType.Sent, ID) == false)
					{
						Message me = new Message();
						me.Date = String.Copy(date);
						me.Time = String.Copy(time);
						me.Number = String.Copy(number);
						me.Text = String.Copy(text);
						me.ID = ID;
						me.State = MessageState.Read;
						this._SentMessages.Add (me);
						ListViewItem item = new ListViewItem(me.Number);
						item.ImageIndex = 7;
						lslSent.Items.Add(item);
					}
				}
			}
			
			date = null;
			time = null;
			number = null;
			text = null;
		}

		private void lslInBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.lslInBox.SelectedIndices.Count > 0)
			{
				int selected = this.lslInBox.SelectedIndices[0];
				this.txtMsgIn.Text = ((Message)this._InboxMessages[selected]).Text;
				// Opening an unread message marks it Read, switches its icon to 7 and hides the
				// notify icon.
				if (((Message)this._InboxMessages[selected]).State == MessageState.Unread)
				{
					((Message)this._InboxMessages[selected]).State = MessageState.Read;
					this.lslInBox.Items[selected].ImageIndex = 7;
					notifyIcon.Visible = false;
				}
			}
		}

		private void lslOutBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.lslOutBox.SelectedIndices.Count > 0)
			{
				int selected = this.lslOutBox.SelectedIndices[0];
				this.txtMsgOut.Text = ((Message)this._OutboxMessages[selected]).Text;
			}
		}

		private void lslSent_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.lslSent.SelectedIndices.Count > 0)
			{
				int selected = this.lslSent.SelectedIndices[0];
				this.txtMsgSent.Text = ((Message)this._SentMessages[selected]).Text;
			}
		}

		/// <summary>
		/// Linear search by ID in the list for the given box; any type other than Inbox, Outbox or
		/// Sent returns false.
		/// </summary>
		private bool ExistMessage (MessageType m, int ID)
		{
			bool bRetur = false;
			switch (m)
			{
				case MessageType.Inbox:
					for (int i = 0; i < this._InboxMessages.Count; i++)
					{
						if (((Message)this._InboxMessages[i]).ID == ID)
						{
							bRetur = true;
							break;
						}
					}
					break;
				case MessageType.Outbox:
					for (int i = 0; i < this._OutboxMessages.Count; i++)
					{
						if (((Message)this._OutboxMessages[i]).ID == ID)
						{
							bRetur = true;
							break;
						}
					}
					break;
				case MessageType.Sent:
					for (int i = 0; i < this._SentMessages.Count; i++)
					{
						if (((Message)this._SentMessages[i]).ID == ID)
						{
							bRetur = true;
							break;
						}
					}
					break;
			}
			return bRetur;
		}

		/// <summary>
		/// Deletes the selected row of the box on screen. The row index is passed to DLGSM.Delete,
		/// and the matching Message and row are removed at that same index only when it returns
		/// true, which keeps both lists aligned. For the inbox, InboxReceive runs before the
		/// removal.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			int count;
			DLGSM.GetSMSCount(_mtyp, out count);
			switch (_mtyp)
			{
				case MessageType.Inbox:
					if (lslInBox.SelectedIndices.Count > 0)
					{
						int i = lslInBox.SelectedIndices[0];
						if (DLGSM.Delete(i))
						{
							InboxReceive();
							_InboxMessages.RemoveAt(i);
							lslInBox.Items.RemoveAt(i);
						}
					}
					break;
				case MessageType.Outbox:
					if (lslOutBox.SelectedIndices.Count > 0)
					{
						int i = lslOutBox.SelectedIndices[0];
						if (DLGSM.Delete(i))
						{
							_OutboxMessages.RemoveAt(i);
							lslOutBox.Items.RemoveAt(i);
						}
					}
					break;
				case MessageType.Sent:
					if (lslSent.SelectedIndices.Count > 0)
					{
						int i = lslSent.SelectedIndices[0];
						if (DLGSM.Delete(i))
						{
							_SentMessages.RemoveAt(i);
							lslSent.Items.RemoveAt(i);
						}
					}
					break;
			}
		}

		private void tpDial_EnabledChanged(object sender, System.EventArgs e)
		{
		
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		
		}

		private void tSMS_EnabledChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Opens a Send form with ReplyTo set to the number of the selected message in the box on
		/// screen; nothing happens without a selection.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			switch (_mtyp)
			{
				case MessageType.Inbox:
					if (lslInBox.SelectedIndices.Count > 0)
					{
						int i = lslInBox.SelectedIndices[0];
                  Send s = new Send();
                  s.ReplyTo = ((Message)this._InboxMessages[i]).Number;
                  s.Show();
					}
					break;
				case MessageType.Outbox:
					if (lslOutBox.SelectedIndices.Count > 0)
					{
						int i = lslOutBox.SelectedIndices[0];
                  Send s = new Send();
                  s.ReplyTo = ((Message)this._OutboxMessages[i]).Number;
                  s.Show();
					}
					break;
				case MessageType.Sent:
					if (lslSent.SelectedIndices.Count > 0)
					{
						int i = lslSent.SelectedIndices[0];
                  Send s = new Send();
                  s.ReplyTo = ((Message)this._SentMessages[i]).Number;
                  s.Show();
					}
					break;
			}
		}

		private void tSMSCheck_Tick(object sender, System.EventArgs e)
		{
			// Polling waits until initialization has finished, because the ring timer's first tick
			// opens the module.
			if (this.RequireInitialization == false)
			{
				this.InboxAdd(null, null);
				this.OutboxAdd(null, null);
				this.SentAdd(null, null);
			}
		}

		/// <summary>
		/// Puts the new call at the front with today's date and the current time. From 10 entries
		/// up, the last entry is dropped after the insert, so a list of 10 stays at 10. Always
		/// returns true.
		/// </summary>
		private bool InsertCall(string CallerId)
		{
			Message mes = new Message();
			mes.Number = CallerId;
			mes.Date = DateTime.Today.ToShortDateString();
			mes.Time = DateTime.Now.ToShortTimeString();

			if (this._LostCalls.Count >= 10)
			{
				this._LostCalls.Insert(0, mes);
				this._LostCalls.RemoveAt(this._LostCalls.Count - 1);
			}
			else
			{
				this._LostCalls.Insert(0, mes);
			}
			return true;
		}

		private void tcGSMDemo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (tcGSMDemo.SelectedIndex)
			{
				// Opening the Lost Calls tab rebuilds its list and hides the notify icon.
				case 2:
					this.FillLostCalls();
					this.notifyIcon.Visible = false;
					break;
			}
		}

	
	}
}
