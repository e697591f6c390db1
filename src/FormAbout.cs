/*
 * Shows the program's bold title and, set in the constructor, the executing assembly's version
 * number. The single OK menu item sets DialogResult, which closes the form when it was opened with
 * ShowDialog, as the About test does.
 */
using System;
using System.Windows.Forms;

namespace WinampRemote
{
	/// <summary>
	/// Menu > About: the program's title and the assembly's version, closed with OK.
	/// </summary>
	public class FormAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.MenuItem miOk;

		public FormAbout()
		{
			InitializeComponent();
			// Read from the assembly's metadata, so it follows the build.
			lblVersion.Text = String.Format("Version {0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
		}

		private void miOk_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.menu = new System.Windows.Forms.MainMenu();
			this.miOk = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(8, 21);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(224, 20);
			this.lblTitle.Text = "Winamp Remote";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(8, 47);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(224, 20);
			// 
			// menu
			// 
			this.menu.MenuItems.Add(this.miOk);
			// 
			// miOk
			// 
			this.miOk.Text = "OK";
			this.miOk.Click += new System.EventHandler(this.miOk_Click);
			// 
			// FormAbout
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblTitle);
			this.Menu = this.menu;
			this.Name = "FormAbout";
			this.Text = "About";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
