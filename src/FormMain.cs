/*
 * Provides a remote-control window that sends playback, volume, seek and list commands through a
 * ClientWinampController and shows the current track. At startup, settings are read from a
 * three-line text file beside the executable into the shared ConfigurationSettings map. They are
 * written back when the settings dialog returns OK. Connect takes the server address and port from
 * that map, then a three-second timer polls the track title and playlist position. Any exception
 * from a controller call in the handlers ends in Disconnect, which stops the timer and resets the
 * labels.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Text;

namespace WinampRemote
{
	public class FormMain : System.Windows.Forms.Form
	{

		/// <summary>
		/// Created once in the constructor and reused across every connect and disconnect.
		/// </summary>
		ClientWinampController _winamp = null;
		private System.Windows.Forms.Button btnPrev;
		private System.Windows.Forms.Button btnPlay;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Button btnVolUp;
		private System.Windows.Forms.Button btnVolDown;
		private System.Windows.Forms.Label lblSongTitle;
		private System.Windows.Forms.Button btnFR;
		private System.Windows.Forms.Button btnFF;
		private System.Windows.Forms.Timer timerCheckCurrentTrack;
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.MenuItem miConnect;
		private System.Windows.Forms.Label lblTrackPosition;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem miLike;
		private System.Windows.Forms.MenuItem miAbout;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem miDontLike;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem miSettings;
		private System.Windows.Forms.MenuItem menuItem2;

		public FormMain()
		{
			// Controls must exist before Reset writes their text.
			InitializeComponent();
			Reset();
			// Settings load before any Connect reads them.
			LoadSettings();
			_winamp = new ClientWinampController();
		}
     
		void LoadSettings()
		{
			// Defaults come first so each key has a value even when no config file exists.
			ConfigurationSettings.AppSettings["port"] = "9050";
			ConfigurationSettings.AppSettings["ip"] = "192.168.0.1";
			ConfigurationSettings.AppSettings["activesync"] = "true";
          
			string path = GetConfigPath();

			try
			{ 
				if (File.Exists(path))
				{
					FileStream fs  = File.OpenRead(path);
					StreamReader sr = new StreamReader(fs);

					// Read in the fixed order port, ip, activesync, matching SaveSettings; a
					// missing line makes ReadLine return null, which is stored as the value.
					ConfigurationSettings.AppSettings["port"] = sr.ReadLine();
					ConfigurationSettings.AppSettings["ip"] = sr.ReadLine();
					ConfigurationSettings.AppSettings["activesync"] = sr.ReadLine();
					sr.Close();
					fs.Close();
				}
			}
			catch
			{
                // Values already read before the failure stay in the map, and the rest keep their
                // defaults.
                MessageBox.Show("Unable to load settings", "Error");
			}
		}

		void SaveSettings()
		{
			string path = GetConfigPath();

			try
			{ 
				StringBuilder sb = new StringBuilder();

				// One value per line, in the same order LoadSettings reads them back.
				sb.Append(String.Format("{0}\n", ConfigurationSettings.AppSettings["port"]));
				sb.Append(String.Format("{0}\n", ConfigurationSettings.AppSettings["ip"]));
				sb.Append(String.Format("{0}\n", ConfigurationSettings.AppSettings["activesync"]));

				FileStream fs = File.OpenWrite(path);
				StreamWriter sw = new StreamWriter(fs);

				sw.Write(sb.ToString());
				sw.Close();
				fs.Close();
			}
			catch
			{
                MessageBox.Show("Unable to save settings", "Error");
			}
		}

		static string GetConfigPath()
		{
			// CodeBase is a URI, so LocalPath turns it into a file path; the config sits beside
			// the executable with .cfg appended, e.g. app.exe gives app.exe.cfg.
			string appPath = new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;

			return appPath + ".cfg";
		}

		void Reset()
		{
			lblTrackPosition.Text = "Track [0 / 0]";
			lblSongTitle.Text = null;
			btnPlay.Text = "Play";

			miConnect.Text = "Connect";
		}

		IPAddress GetServerAddress()
		{
			try
			{
				// Only the text true, in any letter case, selects the host-name lookup; any other
				// value parses the stored ip.
				if (ConfigurationSettings.AppSettings["activesync"].ToLower() == "true")
				{
                    // Takes the first address that the lookup of PPP_Peer returns.
                    return Dns.GetHostEntry("PPP_Peer").AddressList[0];
				}
				else
				{
					return IPAddress.Parse(ConfigurationSettings.AppSettings["ip"]);
				}
			}
			catch
			{
				// A failed lookup, a failed parse or a null setting all yield null instead of an
				// exception.
				return null;
			}
		}

        int GetServerPort()
		{
			try
			{
                return Int32.Parse(ConfigurationSettings.AppSettings["port"]);
			}
			catch
			{
				// A missing or non-numeric port becomes 0, e.g. "90x" gives 0.
				return 0;
			}
		}

		void UpdateTrackTitle()
		{
			// These three calls go to the controller; an exception from any of them propagates to
			// the caller, which disconnects.
			string trackTitle = _winamp.CurrentTrack();
			int playlistSize = _winamp.PlaylistSize();
			int currentPosition = _winamp.PlaylistPosition();
			
			// Labels treat a single & as a mnemonic marker; miLike_Click and miDontLike_Click turn
			// && back into & before sending the title.
			if (trackTitle == null)
				lblSongTitle.Text = String.Empty;
			else
				// escape the & character
				lblSongTitle.Text = trackTitle.Replace("&", "&&");

			// E.g. position 3 in a playlist of 12 shows Track [3 / 12].
			lblTrackPosition.Text = String.Format("Track [{0} / {1}]", currentPosition, playlistSize);
		}

		private void btnPlay_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The button text is the only record of play or pause state, so Stop, Connect and
				// Reset also set it.
				if (btnPlay.Text == "Play") 
				{
					_winamp.Play();

					btnPlay.Text="Pause";
				}
				else
				{
					_winamp.Pause();
					btnPlay.Text="Play";
				}
			}
			catch
			{
				Disconnect();
			}
		}

		private void btnPrev_Click(object sender, System.EventArgs e)
		{
			try
			{
				_winamp.Previous();
				UpdateTrackTitle();
			}
			catch
			{
				Disconnect();
			}
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			try
			{
				_winamp.Stop();
				btnPlay.Text = "Play";
			}
			catch
			{
				Disconnect();
			}
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			try
			{
				_winamp.Next();
				UpdateTrackTitle();
			}
			catch
			{
				Disconnect();
			}
		}

		private void btnVolUp_Click(object sender, System.EventArgs e)
		{
			try
			{
				_winamp.VolumeUp();
			}
			catch
			{
				Disconnect();
			}
		}

		private void btnVolDown_Click(object sender, System.EventArgs e)
		{
			try
			{
				_winamp.VolumeDown();
			}
			catch
			{
				Disconnect();
			}
		}

		private void timerCheckCurrentTrack_Tick(object sender, System.EventArgs e)
		{
			try
			{
				// The timer is off during the update so ticks don't queue behind a slow call; it
				// is turned back on only if the update succeeds.
				timerCheckCurrentTrack.Enabled = false;
				UpdateTrackTitle();
				timerCheckCurrentTrack.Enabled = true;
			}
			catch
			{
				Disconnect();
			}
		}

		private void miExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void miConnect_Click(object sender, System.EventArgs e)
		{
			// The menu text stands for the connection state; Connect and Reset set it.
			if (miConnect.Text == "Connect")
				Connect();
			else
				Disconnect();
		}

		private void Connect()
		{
			try
			{
				// A null address or a port of 0 from the helpers is passed on as is; any exception
				// from the controller lands in the catch.
				_winamp.Connect(GetServerAddress(), GetServerPort());
				miConnect.Text = "Disconnect";
				UpdateTrackTitle();
					
				// Status 1 is shown as Pause, any other value as Play.
				if (_winamp.Status() == 1)
					btnPlay.Text="Pause";
				else 
					btnPlay.Text="Play";

				// Polling starts only after the connect and the first title update succeed.
				timerCheckCurrentTrack.Enabled = true;
			}
			catch
			{
				// The timer stays off here, since it is turned on only at the end of the try.
				lblSongTitle.Text="Error connecting";
			}
		}

		private void Disconnect()
		{
			try
			{
				// Stopped first so no tick runs while the connection is closing.
				timerCheckCurrentTrack.Enabled = false;
				_winamp.Disconnect();
				miConnect.Text="Connect";

				// Restores the title, position and Play text and the Connect menu text.
				Reset();
			}
			catch
			{
				lblSongTitle.Text = "Error disconnecting";
			}
		}

		private void btnFF_Click(object sender, System.EventArgs e)
		{
			try
			{
				_winamp.FastForward();
			}
			catch
			{
				Disconnect();
			}
		}

		private void btnFR_Click(object sender, System.EventArgs e)
		{
			try
			{
				_winamp.FastRewind();
			}
			catch
			{
				Disconnect();
			}
		}

		private void miAbout_Click(object sender, System.EventArgs e)
		{
			FormAbout frmMsg = new FormAbout();
			frmMsg.ShowDialog();	
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
			frmMsg.Dispose();
		}

		private void miLike_Click(object sender, System.EventArgs e)
		{
			DialogResult dlg = MessageBox.Show("Add song to \"I like\" list?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
			
			if (dlg == DialogResult.Yes)
			{
				try
				{
					// Sends the label text with && turned back into &; a return of -1 is reported
					// as a failure, and other values are ignored.
					if (_winamp.Like(lblSongTitle.Text.Replace("&&", "&")) == -1)
						MessageBox.Show("Could not add song to list", "Error");
				}
				catch
				{
					Disconnect();
				}
			}
		}

		private void miDontLike_Click(object sender, System.EventArgs e)
		{
			DialogResult dlg = MessageBox.Show("Add song to \"I don't like\" list?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
			
			if (dlg == DialogResult.Yes)
			{
				try
				{
					// Same title unescaping and -1 check as miLike_Click.
					if (_winamp.DontLike(lblSongTitle.Text.Replace("&&", "&")) == -1)
						MessageBox.Show("Could not add song to list", "Error");
				}
				catch
				{
					Disconnect();
				}
			}
		}

		private void miSettings_Click(object sender, System.EventArgs e)
		{
			FormSettings frmSettings = new FormSettings();
			DialogResult res = frmSettings.ShowDialog();
			// The result is kept before disposing; only OK writes the current AppSettings to the
			// file.
			frmSettings.Dispose();
			
			if (res == DialogResult.OK )
			{
				SaveSettings();
			}
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.btnPrev = new System.Windows.Forms.Button();
            this.btnPlay = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnVolUp = new System.Windows.Forms.Button();
            this.btnVolDown = new System.Windows.Forms.Button();
            this.lblSongTitle = new System.Windows.Forms.Label();
            this.btnFR = new System.Windows.Forms.Button();
            this.btnFF = new System.Windows.Forms.Button();
            this.timerCheckCurrentTrack = new System.Windows.Forms.Timer();
            this.menu = new System.Windows.Forms.MainMenu();
            this.miConnect = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.miAbout = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.miLike = new System.Windows.Forms.MenuItem();
            this.miDontLike = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.miSettings = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.miExit = new System.Windows.Forms.MenuItem();
            this.lblTrackPosition = new System.Windows.Forms.Label();
            this.btnNext = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnPrev
            // 
            this.btnPrev.Location = new System.Drawing.Point(11, 113);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(50, 35);
            this.btnPrev.TabIndex = 4;
            this.btnPrev.Text = "<";
            this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.Location = new System.Drawing.Point(11, 72);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(50, 35);
            this.btnPlay.TabIndex = 0;
            this.btnPlay.Text = "Play";
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(67, 72);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(50, 35);
            this.btnStop.TabIndex = 1;
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnVolUp
            // 
            this.btnVolUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVolUp.Location = new System.Drawing.Point(179, 72);
            this.btnVolUp.Name = "btnVolUp";
            this.btnVolUp.Size = new System.Drawing.Size(50, 35);
            this.btnVolUp.TabIndex = 3;
            this.btnVolUp.Text = "Vol +";
            this.btnVolUp.Click += new System.EventHandler(this.btnVolUp_Click);
            // 
            // btnVolDown
            // 
            this.btnVolDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVolDown.Location = new System.Drawing.Point(123, 72);
            this.btnVolDown.Name = "btnVolDown";
            this.btnVolDown.Size = new System.Drawing.Size(50, 35);
            this.btnVolDown.TabIndex = 2;
            this.btnVolDown.Text = "Vol -";
            this.btnVolDown.Click += new System.EventHandler(this.btnVolDown_Click);
            // 
            // lblSongTitle
            // 
            this.lblSongTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSongTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblSongTitle.Location = new System.Drawing.Point(8, 21);
            this.lblSongTitle.Name = "lblSongTitle";
            this.lblSongTitle.Size = new System.Drawing.Size(224, 43);
            this.lblSongTitle.Text = "[song title]";
            // 
            // btnFR
            // 
            this.btnFR.Location = new System.Drawing.Point(67, 113);
            this.btnFR.Name = "btnFR";
            this.btnFR.Size = new System.Drawing.Size(50, 35);
            this.btnFR.TabIndex = 5;
            this.btnFR.Text = "<<";
            this.btnFR.Click += new System.EventHandler(this.btnFR_Click);
            // 
            // btnFF
            // 
            this.btnFF.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFF.Location = new System.Drawing.Point(123, 113);
            this.btnFF.Name = "btnFF";
            this.btnFF.Size = new System.Drawing.Size(50, 35);
            this.btnFF.TabIndex = 6;
            this.btnFF.Text = ">>";
            this.btnFF.Click += new System.EventHandler(this.btnFF_Click);
            // 
            // timerCheckCurrentTrack
            // 
            this.timerCheckCurrentTrack.Interval = 3000;
            this.timerCheckCurrentTrack.Tick += new System.EventHandler(this.timerCheckCurrentTrack_Tick);
            // 
            // menu
            // 
            this.menu.MenuItems.Add(this.miConnect);
            this.menu.MenuItems.Add(this.menuItem1);
            // 
            // miConnect
            // 
            this.miConnect.Text = "Connect";
            this.miConnect.Click += new System.EventHandler(this.miConnect_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.miAbout);
            this.menuItem1.MenuItems.Add(this.menuItem6);
            this.menuItem1.MenuItems.Add(this.miLike);
            this.menuItem1.MenuItems.Add(this.miDontLike);
            this.menuItem1.MenuItems.Add(this.menuItem4);
            this.menuItem1.MenuItems.Add(this.miSettings);
            this.menuItem1.MenuItems.Add(this.menuItem2);
            this.menuItem1.MenuItems.Add(this.miExit);
            this.menuItem1.Text = "Menu";
            // 
            // miAbout
            // 
            this.miAbout.Text = "About";
            this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "-";
            // 
            // miLike
            // 
            this.miLike.Text = "Add to \"I like\" list";
            this.miLike.Click += new System.EventHandler(this.miLike_Click);
            // 
            // miDontLike
            // 
            this.miDontLike.Text = "Add to \"I don\'t like\" list";
            this.miDontLike.Click += new System.EventHandler(this.miDontLike_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "-";
            // 
            // miSettings
            // 
            this.miSettings.Text = "Settings";
            this.miSettings.Click += new System.EventHandler(this.miSettings_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "-";
            // 
            // miExit
            // 
            this.miExit.Text = "Exit";
            this.miExit.Click += new System.EventHandler(this.miExit_Click);
            // 
            // lblTrackPosition
            // 
            this.lblTrackPosition.Location = new System.Drawing.Point(8, 5);
            this.lblTrackPosition.Name = "lblTrackPosition";
            this.lblTrackPosition.Size = new System.Drawing.Size(221, 15);
            this.lblTrackPosition.Text = "[0 / 0]";
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNext.Location = new System.Drawing.Point(179, 113);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(50, 35);
            this.btnNext.TabIndex = 7;
            this.btnNext.Text = ">";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.lblTrackPosition);
            this.Controls.Add(this.btnFF);
            this.Controls.Add(this.btnFR);
            this.Controls.Add(this.lblSongTitle);
            this.Controls.Add(this.btnVolDown);
            this.Controls.Add(this.btnVolUp);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnPlay);
            this.Controls.Add(this.btnPrev);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.menu;
            this.Name = "FormMain";
            this.Text = "Winamp Remote";
            this.ResumeLayout(false);

        }
		#endregion
	}
}
