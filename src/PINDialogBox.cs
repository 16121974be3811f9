/*
 * Numeric PIN entry dialog: digit buttons or the keypad fill a masked box of up to eight digits,
 * and Back deletes the last one. Submit is enabled from four digits on and closes the dialog with
 * OK, so the caller can then read PIN.
 */
using System;
using System.Drawing;

using System.Windows.Forms;


namespace GSMDemo
{
	public class PINDialogBox : Form
	{
		private Label lbPIN;
		private TextBox tbPIN;
		private Button b0;
		private Button b3;
		private Button b9;
		private Button b8;
		private Button b7;
		private Button b6;
		private Button b5;
		private Button b4;
		private Button b2;
		private Button b1;
		private Button bCancel;
		private Button bSubmit;

		#region Construction/Destruction

		public PINDialogBox()
		{
			InitializeComponent();

			// Make "submit" look usefull
			bSubmit.ForeColor = Color.Blue;
		}
		
		public PINDialogBox( string title, string entryDescription ) : this()
		{
			Text = title;
			lbPIN.Text = entryDescription;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#endregion

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.lbPIN = new System.Windows.Forms.Label();
			this.tbPIN = new System.Windows.Forms.TextBox();
			this.bSubmit = new System.Windows.Forms.Button();
			this.b0 = new System.Windows.Forms.Button();
			this.b3 = new System.Windows.Forms.Button();
			this.b9 = new System.Windows.Forms.Button();
			this.b8 = new System.Windows.Forms.Button();
			this.b7 = new System.Windows.Forms.Button();
			this.b6 = new System.Windows.Forms.Button();
			this.b5 = new System.Windows.Forms.Button();
			this.b4 = new System.Windows.Forms.Button();
			this.b2 = new System.Windows.Forms.Button();
			this.b1 = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			// 
			// lbPIN
			// 
			this.lbPIN.Location = new System.Drawing.Point(4, 6);
			this.lbPIN.Size = new System.Drawing.Size(52, 20);
			this.lbPIN.Text = "PinPuk:";
			this.lbPIN.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbPIN
			// 
			this.tbPIN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular);
			this.tbPIN.Location = new System.Drawing.Point(61, 3);
			this.tbPIN.MaxLength = 8;
			this.tbPIN.PasswordChar = '*';
			this.tbPIN.Size = new System.Drawing.Size(131, 21);
			this.tbPIN.Text = "";
			this.tbPIN.KeyPress += new KeyPressEventHandler(tbPIN_KeyPress);
			this.tbPIN.TextChanged += new EventHandler(tbPIN_TextChanged);
			// 
			// bSubmit
			// 
			this.bSubmit.Enabled = false;
			this.bSubmit.Location = new System.Drawing.Point(133, 121);
			this.bSubmit.Size = new System.Drawing.Size(59, 23);
			this.bSubmit.Text = "Submit";
			// 
			// b0
			// 
			this.b0.Location = new System.Drawing.Point(69, 121);
			this.b0.Size = new System.Drawing.Size(59, 23);
			this.b0.Text = "0";
			this.b0.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// b3
			// 
			this.b3.Location = new System.Drawing.Point(133, 34);
			this.b3.Size = new System.Drawing.Size(59, 23);
			this.b3.Text = "3";
			this.b3.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// b9
			// 
			this.b9.Location = new System.Drawing.Point(133, 92);
			this.b9.Size = new System.Drawing.Size(59, 23);
			this.b9.Text = "9";
			this.b9.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// b8
			// 
			this.b8.Location = new System.Drawing.Point(69, 92);
			this.b8.Size = new System.Drawing.Size(59, 23);
			this.b8.Text = "8";
			this.b8.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// b7
			// 
			this.b7.Location = new System.Drawing.Point(5, 92);
			this.b7.Size = new System.Drawing.Size(59, 23);
			this.b7.Text = "7";
			this.b7.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// b6
			// 
			this.b6.Location = new System.Drawing.Point(133, 63);
			this.b6.Size = new System.Drawing.Size(59, 23);
			this.b6.Text = "6";
			this.b6.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// b5
			// 
			this.b5.Location = new System.Drawing.Point(69, 63);
			this.b5.Size = new System.Drawing.Size(59, 23);
			this.b5.Text = "5";
			this.b5.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// b4
			// 
			this.b4.Location = new System.Drawing.Point(5, 63);
			this.b4.Size = new System.Drawing.Size(59, 23);
			this.b4.Text = "4";
			this.b4.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// b2
			// 
			this.b2.Location = new System.Drawing.Point(69, 34);
			this.b2.Size = new System.Drawing.Size(59, 23);
			this.b2.Text = "2";
			this.b2.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// b1
			// 
			this.b1.Location = new System.Drawing.Point(5, 34);
			this.b1.Size = new System.Drawing.Size(59, 23);
			this.b1.Text = "1";
			this.b1.Click += new System.EventHandler(this.NumericButton_Click);
			// 
			// bCancel
			// 
			this.bCancel.Location = new System.Drawing.Point(5, 121);
			this.bCancel.Size = new System.Drawing.Size(59, 23);
			this.bCancel.Text = "Back";
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// PINDialogBox
			// 
			this.ClientSize = new System.Drawing.Size(198, 149);
			this.ControlBox = false;
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.b0);
			this.Controls.Add(this.b3);
			this.Controls.Add(this.b9);
			this.Controls.Add(this.b8);
			this.Controls.Add(this.b7);
			this.Controls.Add(this.b6);
			this.Controls.Add(this.b5);
			this.Controls.Add(this.b4);
			this.Controls.Add(this.b2);
			this.Controls.Add(this.b1);
			this.Controls.Add(this.bSubmit);
			this.Controls.Add(this.tbPIN);
			this.Controls.Add(this.lbPIN);
			this.Location = new System.Drawing.Point(0, 100);
			this.Text = "PinPuk Title";
			this.Load += new System.EventHandler(this.PINDialogBox_Load);
		}

		#endregion

		#region Event handlers


		private void NumericButton_Click(object sender, System.EventArgs e)
		{
			// Appends the pressed button's caption, a single digit, unless eight digits are
			// already there.
			if (tbPIN.Text.Length < tbPIN.MaxLength) tbPIN.Text = tbPIN.Text + ((Button)sender).Text;
		}

		private void bCancel_Click(object sender, System.EventArgs e)
		{
			if (tbPIN.Text.Length > 0) tbPIN.Text = tbPIN.Text.Substring(0, tbPIN.Text.Length - 1);
		}

		private void PINDialogBox_Load(object sender, System.EventArgs e)
		{
			// Setting this at load makes a click on Submit close a modal dialog with DialogResult
			// OK.
			bSubmit.DialogResult = DialogResult.OK;
		}

		private void tbPIN_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// only allow numbers and control chars (such as backspace)
			if( !Char.IsDigit( e.KeyChar ) && !Char.IsControl( e.KeyChar ) )
			{
				// Marking the key handled keeps letters and symbols out of the box; backspace
				// still gets through.
				e.Handled = true;
			}
		}

		private void tbPIN_TextChanged(object sender, System.EventArgs e)
		{
			// only allow submit when pin length > 3
			if( tbPIN.TextLength > 3 )
			{
				bSubmit.Enabled = true;
			}
			else
			{
				bSubmit.Enabled = false;
			}
		}



		#endregion

		public string PIN
		{
			get
			{
				return this.tbPIN.Text;
			}
		}



	}
}
