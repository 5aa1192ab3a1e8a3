/*
 * Edits the write password and the two overwrite passwords kept as static fields on MainForm. Load
 * shows the current values in hex, and OK parses each box back through MainForm.isValidData
 * straight into those fields by ref. It then sets either MainForm.Key_OWritePW or
 * MainForm.Key_WritePW, depending on whether the overwrite boxes were left blank.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sproeval
{
	/// <summary>
	/// Summary description for Password.
	/// </summary>
	public class Password : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CANCELBtn;
		private System.Windows.Forms.TextBox WP;
		private System.Windows.Forms.TextBox OW1;
		private System.Windows.Forms.TextBox OW2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Password()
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Password));
            this.OKBtn = new System.Windows.Forms.Button();
            this.WP = new System.Windows.Forms.TextBox();
            this.OW2 = new System.Windows.Forms.TextBox();
            this.OW1 = new System.Windows.Forms.TextBox();
            this.CANCELBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // OKBtn
            // 
            this.OKBtn.Location = new System.Drawing.Point(64, 128);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new System.Drawing.Size(75, 25);
            this.OKBtn.TabIndex = 3;
            this.OKBtn.Text = "OK";
            this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
            // 
            // WP
            // 
            this.WP.Location = new System.Drawing.Point(160, 24);
            this.WP.MaxLength = 4;
            this.WP.Name = "WP";
            this.WP.Size = new System.Drawing.Size(64, 20);
            this.WP.TabIndex = 0;
            this.WP.Text = "";
            // 
            // OW2
            // 
            this.OW2.Location = new System.Drawing.Point(160, 94);
            this.OW2.MaxLength = 4;
            this.OW2.Name = "OW2";
            this.OW2.Size = new System.Drawing.Size(64, 20);
            this.OW2.TabIndex = 2;
            this.OW2.Text = "";
            // 
            // OW1
            // 
            this.OW1.Location = new System.Drawing.Point(160, 60);
            this.OW1.MaxLength = 4;
            this.OW1.Name = "OW1";
            this.OW1.Size = new System.Drawing.Size(64, 20);
            this.OW1.TabIndex = 1;
            this.OW1.Text = "";
            // 
            // CANCELBtn
            // 
            this.CANCELBtn.Location = new System.Drawing.Point(149, 128);
            this.CANCELBtn.Name = "CANCELBtn";
            this.CANCELBtn.Size = new System.Drawing.Size(75, 25);
            this.CANCELBtn.TabIndex = 4;
            this.CANCELBtn.Text = "Cancel";
            this.CANCELBtn.Click += new System.EventHandler(this.CANCELBtn_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Write Password";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "Overwrite Password 1";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 98);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(120, 15);
            this.label3.TabIndex = 2;
            this.label3.Text = "Overwrite Password 2";
            // 
            // Password
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(234, 167);
            this.Controls.Add(this.OW2);
            this.Controls.Add(this.OW1);
            this.Controls.Add(this.WP);
            this.Controls.Add(this.CANCELBtn);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Password";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Passwords";
            this.Load += new System.EventHandler(this.Password_Load);
            this.ResumeLayout(false);

		}
		#endregion

		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			string tempOW1 = "";
			string tempOW2 = "";
			int ret = -1;
			int ret1 = -1;
			int ret2 = -1;

			tempOW1 = OW1.Text;
			tempOW2 = OW2.Text;

			// Because the field is passed by ref, a value stored into MainForm.WritePW is kept
			// even if the overwrite checks below reject the dialog.
			ret = MainForm.isValidData(WP.Text.Trim(), 4, ref MainForm.WritePW);
			if(ret == 1)
			{
				MessageBox.Show("Specify Write Password to proceed.", "Passwords", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if(ret == 2)
			{
				MessageBox.Show("Write Passwords must be in hex with length not exceeding 4 digits.", "Passwords", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if(ret == 3)
			{
				MessageBox.Show("Write Passwords must be in hex with length not exceeding 4 digits.", "Passwords", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			// The overwrite pair is validated only when at least one box has text; the length test
			// runs on untrimmed text, so a box of spaces counts as filled and then fails as empty
			// after Trim.
			if(!(tempOW1.Length == 0 && tempOW2.Length == 0))
			{
				ret1 = MainForm.isValidData(tempOW1.Trim(), 4, ref MainForm.OverWritePW1);
				// Both overwrite values are parsed before either result is checked, so
				// OverWritePW2 is handed to isValidData even when OverWritePW1 is rejected.
				ret2 = MainForm.isValidData(tempOW2.Trim(), 4, ref MainForm.OverWritePW2);
				if(ret1 == 1 || ret2 == 1)
				{
					MessageBox.Show("Specify OverWrite Passwords to proceed.", "Passwords", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				if(ret1 == 2 || ret2 == 2)
				{
					MessageBox.Show("Overwrite Passwords must be in hex with length not exceeding 4 digits.", "Passwords", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				if(ret1 == 3 || ret2 == 3)
				{
					MessageBox.Show("Overwrite Passwords must be in hex with length not exceeding 4 digits.", "Passwords", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				// This branch sets only the overwrite flag and leaves Key_WritePW unchanged.
				MainForm.Key_OWritePW = true;
				Close();
			}
			else
			{
				MainForm.Key_WritePW = true;
				Close();
			}
		}

		/// <summary>
		/// Closes without setting either MainForm flag.
		/// </summary>
		private void CANCELBtn_Click(object sender, System.EventArgs e)
		{
			Close();		
		}

		private void Password_Load(object sender, System.EventArgs e)
		{
			//Set Default Password
			WP.Text = Convert.ToString(MainForm.WritePW, 16);
			// The int overload of Convert.ToString prints lower-case hex without leading zeros, so
			// a stored value of 0x0A1F appears as "a1f".
			OW1.Text = Convert.ToString(MainForm.OverWritePW1, 16);
			OW2.Text = Convert.ToString(MainForm.OverWritePW2, 16);
		}

	}
}
