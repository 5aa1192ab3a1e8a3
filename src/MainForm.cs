using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sproeval
{
	/// <summary>
	/// The main window: opens EnumServer, GetKeyInfoEx and Passwords, and holds what they share.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The key library that EnumServer and KeyInfo call.
		/// </summary>
		public static Superpro oSuperPro = new Superpro();

		//Passwords for the key's memory calls, set by the Passwords window
		public static ushort WritePW = 0;
		public static ushort OverWritePW1 = 0;
		public static ushort OverWritePW2 = 0;
		public static bool Key_WritePW = false;
		public static bool Key_OWritePW = false;

		private System.Windows.Forms.Button EnumServerBtn;
		private System.Windows.Forms.Button KeyInfoBtn;
		private System.Windows.Forms.Button PasswordBtn;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.EnumServerBtn = new System.Windows.Forms.Button();
            this.KeyInfoBtn = new System.Windows.Forms.Button();
            this.PasswordBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // EnumServerBtn
            // 
            this.EnumServerBtn.Location = new System.Drawing.Point(16, 16);
            this.EnumServerBtn.Name = "EnumServerBtn";
            this.EnumServerBtn.Size = new System.Drawing.Size(100, 25);
            this.EnumServerBtn.TabIndex = 0;
            this.EnumServerBtn.Text = "EnumServer";
            this.EnumServerBtn.Click += new System.EventHandler(this.EnumServerBtn_Click);
            // 
            // KeyInfoBtn
            // 
            this.KeyInfoBtn.Location = new System.Drawing.Point(124, 16);
            this.KeyInfoBtn.Name = "KeyInfoBtn";
            this.KeyInfoBtn.Size = new System.Drawing.Size(100, 25);
            this.KeyInfoBtn.TabIndex = 1;
            this.KeyInfoBtn.Text = "GetKeyInfoEx";
            this.KeyInfoBtn.Click += new System.EventHandler(this.KeyInfoBtn_Click);
            // 
            // PasswordBtn
            // 
            this.PasswordBtn.Location = new System.Drawing.Point(232, 16);
            this.PasswordBtn.Name = "PasswordBtn";
            this.PasswordBtn.Size = new System.Drawing.Size(100, 25);
            this.PasswordBtn.TabIndex = 2;
            this.PasswordBtn.Text = "Passwords";
            this.PasswordBtn.Click += new System.EventHandler(this.PasswordBtn_Click);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(348, 57);
            this.Controls.Add(this.PasswordBtn);
            this.Controls.Add(this.KeyInfoBtn);
            this.Controls.Add(this.EnumServerBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sproeval";
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Checks that data holds 1 to length hex digits and stores its value.
		/// Returns 0 on success, 1 when data is empty, 2 when it is too long and 3 when it is not hex;
		/// on 1, 2 or 3 value keeps what it had.
		/// </summary>
		public static int isValidData(string data, int length, ref ushort value)
		{
			if(data.Length == 0)
			{
				return 1;
			}
			if(data.Length > length)
			{
				return 2;
			}
			foreach(char c in data)
			{
				if(!Uri.IsHexDigit(c))
				{
					return 3;
				}
			}
			value = Convert.ToUInt16(data, 16);
			return 0;
		}

		private void EnumServerBtn_Click(object sender, System.EventArgs e)
		{
			new EnumServer().ShowDialog(this);
		}

		private void KeyInfoBtn_Click(object sender, System.EventArgs e)
		{
			new KeyInfo().ShowDialog(this);
		}

		private void PasswordBtn_Click(object sender, System.EventArgs e)
		{
			new Password().ShowDialog(this);
		}
	}
}
