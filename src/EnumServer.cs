/*
 * Collects an enumeration flag, a hex developer ID and a server count, checks each one, then asks
 * MainForm.oSuperPro.RNBOsproEnumServer to fill a fixed byte buffer with server records. On
 * success, the count the call hands back is written into the count box. Each 34-byte record is
 * then decoded through NSPRO_SERVER_INFO.GetServerInfo and listed in the Server Info combo box.
 * The Load handler restores the default inputs every time the form is loaded.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace Sproeval
{
	/// <summary>
	/// Summary description for EnumServer.
	/// </summary>
	public class EnumServer : System.Windows.Forms.Form
	{
		/// <summary>
		/// Sized for ten records of NSPRO_STRUCT_SIZE bytes (10 * 34 = 340), which matches the
		/// upper limit of 10 enforced on the server count below.
		/// </summary>
		public const int NSPRO_MAX_BUFFER_SIZE = 340;			//Maximum buffer size
		public const int NSPRO_STRUCT_SIZE      = 34;			//Buffer size of the structure NSPRO_SERVER_INFO

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox E_iDevID;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox E_i_NumServers;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox C_oServers;
		private System.Windows.Forms.Button EXECUTEBtn;
		private System.Windows.Forms.Button CANCELBtn;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EnumServer()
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EnumServer));
            this.CANCELBtn = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.C_oServers = new System.Windows.Forms.ComboBox();
            this.E_i_NumServers = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.EXECUTEBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.E_iDevID = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // CANCELBtn
            // 
            this.CANCELBtn.Location = new System.Drawing.Point(320, 160);
            this.CANCELBtn.Name = "CANCELBtn";
            this.CANCELBtn.Size = new System.Drawing.Size(75, 25);
            this.CANCELBtn.TabIndex = 5;
            this.CANCELBtn.Text = "Cancel";
            this.CANCELBtn.Click += new System.EventHandler(this.CANCELBtn_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownWidth = 208;
            this.comboBox1.Items.AddRange(new object[] {
            "NSPRO_RET_ON_FIRST",
            "NSPRO_GET_ALL_SERVERS",
            "NSPRO_RET_ON_FIRST_AVAILABLE"});
            this.comboBox1.Location = new System.Drawing.Point(128, 32);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(272, 21);
            this.comboBox1.TabIndex = 0;
            // 
            // C_oServers
            // 
            this.C_oServers.AllowDrop = true;
            this.C_oServers.DropDownWidth = 208;
            this.C_oServers.Location = new System.Drawing.Point(128, 128);
            this.C_oServers.Name = "C_oServers";
            this.C_oServers.Size = new System.Drawing.Size(271, 21);
            this.C_oServers.TabIndex = 3;
            // 
            // E_i_NumServers
            // 
            this.E_i_NumServers.Location = new System.Drawing.Point(128, 94);
            this.E_i_NumServers.MaxLength = 2;
            this.E_i_NumServers.Name = "E_i_NumServers";
            this.E_i_NumServers.Size = new System.Drawing.Size(269, 20);
            this.E_i_NumServers.TabIndex = 2;
            this.E_i_NumServers.Text = "10";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 98);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 15);
            this.label3.TabIndex = 4;
            this.label3.Text = "Num of Servers";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 132);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(70, 15);
            this.label4.TabIndex = 6;
            this.label4.Text = "Server Info";
            // 
            // EXECUTEBtn
            // 
            this.EXECUTEBtn.Location = new System.Drawing.Point(224, 160);
            this.EXECUTEBtn.Name = "EXECUTEBtn";
            this.EXECUTEBtn.Size = new System.Drawing.Size(75, 25);
            this.EXECUTEBtn.TabIndex = 4;
            this.EXECUTEBtn.Text = "Execute";
            this.EXECUTEBtn.Click += new System.EventHandler(this.EXECUTEBtn_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Enum Server Flags";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 15);
            this.label2.TabIndex = 2;
            this.label2.Text = "Dev ID(Hex) ";
            // 
            // E_iDevID
            // 
            this.E_iDevID.Location = new System.Drawing.Point(128, 64);
            this.E_iDevID.MaxLength = 4;
            this.E_iDevID.Name = "E_iDevID";
            this.E_iDevID.Size = new System.Drawing.Size(269, 20);
            this.E_iDevID.TabIndex = 1;
            this.E_iDevID.Text = "FFFF";
            // 
            // EnumServer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(402, 191);
            this.Controls.Add(this.CANCELBtn);
            this.Controls.Add(this.EXECUTEBtn);
            this.Controls.Add(this.C_oServers);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.E_i_NumServers);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.E_iDevID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnumServer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "EnumServer";
            this.Load += new System.EventHandler(this.EnumServer_Load);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closes the dialog without calling the enumeration, so the server list keeps whatever it
		/// held before.
		/// </summary>
		private void CANCELBtn_Click(object sender, System.EventArgs e)
		{
			Close();		
		}

		private void EXECUTEBtn_Click(object sender, System.EventArgs e)
		{
			ushort	retCode = 0;
			int		flag;		
			ushort	DevID = 0;
			ushort	MaxServers 	  = 0;
			Superpro.NSPRO_SERVER_INFO SInfo = new Superpro.NSPRO_SERVER_INFO();
			byte[]  ServerInfo = new byte[NSPRO_MAX_BUFFER_SIZE];
			int		ret 		= -1;
			string  tempServers = "";
			ASCIIEncoding encode = new ASCIIEncoding();

			// SelectedIndex is -1 when nothing is chosen; otherwise indexes 0, 1 and 2 follow the
			// item order in comboBox1, and the switch below replaces the index with the matching
			// Superpro constant.
			flag = comboBox1.SelectedIndex;
			// Only the edit text is blanked here; the item list is cleared only after a successful
			// call, so a failed run leaves the previous results in the drop-down.
			C_oServers.Text = ""; 
			//Assign Flags accordingly to selection
			if(flag == -1)
			{
				MessageBox.Show("Select one of the EnumFlag.", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Error);		
				return;
			}
			else
			{
				switch (flag)
				{
					case 0:		flag = Superpro.NSPRO_RET_ON_FIRST;
						break;
					case 1: 	flag = Superpro.NSPRO_GET_ALL_SERVERS;
						break;
					case 2: 	flag = Superpro.NSPRO_RET_ON_FIRST_AVAILABLE;
						break;
				}
			}

			//Validations of DevID
			// Code 1 means empty, and codes 2 and 3 mean bad hex or length.
			ret = MainForm.isValidData(E_iDevID.Text.Trim(), 4, ref DevID);
			if(ret == 1)		
			{
				MessageBox.Show("Specify DeveloperID in input box to proceed.", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Error);				
				return;
			}
			if(ret == 2)		
			{
				MessageBox.Show("DeveloperID must be in hex with length not exceeding 4 digits.", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if(ret == 3)		
			{
				MessageBox.Show("DeveloperID must be in hex with length not exceeding 4 digits.", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			//Validations of NumServers
			tempServers = E_i_NumServers.Text;
			
			// Unlike the developer ID, this text is not trimmed, so surrounding spaces reach
			// Convert.ToUInt16.
			if(tempServers.Length == 0)
			{
				MessageBox.Show("Specify number of server to proceed.", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;	
			}
			else
			{
				try
				{
					// Non-numeric text raises FormatException and values beyond the ushort range
					// raise OverflowException; both get the same message as an out-of-range count.
					MaxServers = Convert.ToUInt16(tempServers, 10);
				}
				catch(OverflowException)
				{
					MessageBox.Show("Number of server must be between 1 to 10.", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Error);	
					return;
				}
				catch(FormatException)
				{
					MessageBox.Show("Number of server must be between 1 to 10.", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Error);	
					return;
				}
			
				//Number of server range 1 to 10
				if(MaxServers < 1 || MaxServers > 10)
				{
					MessageBox.Show("Number of server must be between 1 to 10.", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Error);	
					return;
				}
			}

			//Enumerate all the server in subnet
			retCode = MainForm.oSuperPro.RNBOsproEnumServer(flag, DevID, ServerInfo, ref MaxServers);
			
			// MaxServers goes in by ref as the maximum to return and comes back as the number of
			// records actually placed in ServerInfo, which bounds the loop below.
			if(retCode == 0)
			{
				//Success then Enumerate all servers received
				MessageBox.Show("EnumServer successful! Click Server Info box to see details.", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Information);
				E_i_NumServers.Text = MaxServers.ToString();
				int i;
				int j;
				C_oServers.Items.Clear();
				for(i = 0; i < MaxServers; i++)
				{ 
					// Record i starts at byte i * 34, so for example the fourth record (i = 3)
					// begins at offset 102 and the tenth (i = 9) at 306, ending at 339.
					j = i * NSPRO_STRUCT_SIZE;
					// The same SInfo instance is refilled on each pass, so its fields are read
					// right away before the next record overwrites them.
					SInfo.GetServerInfo(ServerInfo, j);
					// The whole serverAddress array is decoded as ASCII, so every byte it holds
					// ends up in the item text.
					C_oServers.Items.Add("License: " + SInfo.numLicAvail + " , Server : " + encode.GetString(SInfo.serverAddress));
				}
			}
			else 	//Just alert the user and don't do anything. 
			{
				MessageBox.Show("EnumServer failed!\n Return code is " + retCode + ".", "EnumServer", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}											
		}

		/// <summary>
		/// Index 1 selects NSPRO_GET_ALL_SERVERS, matching the second entry added in
		/// InitializeComponent.
		/// </summary>
		private void EnumServer_Load(object sender, System.EventArgs e)
		{
			//Set default values
			E_iDevID.Text = "FFFF";
			E_i_NumServers.Text = "10";
			comboBox1.SelectedIndex = 1;
		}
	}
}
