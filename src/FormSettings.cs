/*
 * Copies the port, IP address and ActiveSync flag from the shared AppSettings collection into the
 * controls when constructed. OK copies the controls' values back under the same keys before
 * setting DialogResult. Cancel only sets DialogResult, so AppSettings keeps the values it had.
 */
using System;
using System.Windows.Forms;

namespace WinampRemote
{
	/// <summary>
	/// Menu > Settings: edits the three connection settings in ConfigurationSettings.AppSettings.
	/// OK writes them back and returns DialogResult.OK; Cancel changes nothing.
	/// </summary>
	public class FormSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Label lblIp;
		private System.Windows.Forms.TextBox txtIp;
		private System.Windows.Forms.CheckBox chkActiveSync;
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.MenuItem miOk;
		private System.Windows.Forms.MenuItem miCancel;

		public FormSettings()
		{
			InitializeComponent();
			txtPort.Text = ConfigurationSettings.AppSettings["port"];
			txtIp.Text = ConfigurationSettings.AppSettings["ip"];
			// A missing key or any text other than true, in any letter case, leaves the box
			// unchecked.
			chkActiveSync.Checked = String.Equals(ConfigurationSettings.AppSettings["activesync"], "true", StringComparison.OrdinalIgnoreCase);
		}

		private void miOk_Click(object sender, System.EventArgs e)
		{
			ConfigurationSettings.AppSettings["port"] = txtPort.Text;
			ConfigurationSettings.AppSettings["ip"] = txtIp.Text;
			// Stored as lowercase true or false, which the constructor's case-insensitive
			// comparison reads back.
			ConfigurationSettings.AppSettings["activesync"] = chkActiveSync.Checked ? "true" : "false";
			DialogResult = DialogResult.OK;
		}

		private void miCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblPort = new System.Windows.Forms.Label();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.lblIp = new System.Windows.Forms.Label();
			this.txtIp = new System.Windows.Forms.TextBox();
			this.chkActiveSync = new System.Windows.Forms.CheckBox();
			this.menu = new System.Windows.Forms.MainMenu();
			this.miOk = new System.Windows.Forms.MenuItem();
			this.miCancel = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(8, 8);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(224, 20);
			this.lblPort.Text = "Port";
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(8, 28);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(224, 21);
			this.txtPort.TabIndex = 0;
			// 
			// lblIp
			// 
			this.lblIp.Location = new System.Drawing.Point(8, 56);
			this.lblIp.Name = "lblIp";
			this.lblIp.Size = new System.Drawing.Size(224, 20);
			this.lblIp.Text = "IP address";
			// 
			// txtIp
			// 
			this.txtIp.Location = new System.Drawing.Point(8, 76);
			this.txtIp.Name = "txtIp";
			this.txtIp.Size = new System.Drawing.Size(224, 21);
			this.txtIp.TabIndex = 1;
			// 
			// chkActiveSync
			// 
			this.chkActiveSync.Location = new System.Drawing.Point(8, 106);
			this.chkActiveSync.Name = "chkActiveSync";
			this.chkActiveSync.Size = new System.Drawing.Size(224, 20);
			this.chkActiveSync.TabIndex = 2;
			this.chkActiveSync.Text = "ActiveSync";
			// 
			// menu
			// 
			this.menu.MenuItems.Add(this.miOk);
			this.menu.MenuItems.Add(this.miCancel);
			// 
			// miOk
			// 
			this.miOk.Text = "OK";
			this.miOk.Click += new System.EventHandler(this.miOk_Click);
			// 
			// miCancel
			// 
			this.miCancel.Text = "Cancel";
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
			// 
			// FormSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.chkActiveSync);
			this.Controls.Add(this.txtIp);
			this.Controls.Add(this.lblIp);
			this.Controls.Add(this.txtPort);
			this.Controls.Add(this.lblPort);
			this.Menu = this.menu;
			this.Name = "FormSettings";
			this.Text = "Settings";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
