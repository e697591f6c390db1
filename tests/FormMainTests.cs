/*
 * Drives FormMain only through its named controls and menu items. It runs PlayerServer.exe under
 * mono as a child process and reads the server's console log to check the state each command left.
 * Each test instance gets its own loopback port and temporary folder; the server's working
 * directory is that folder, so its like and dontlike files land there. Parallel runs are turned
 * off because every test writes the one settings file beside FormMain's assembly and uses the
 * static AppSettings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinampRemote.Tests
{
	/// <summary>
	/// Each job run from FormMain's own buttons and menu items, against the player stand-in.
	/// </summary>
	public class FormMainTests : IDisposable
	{
		/// <summary>
		/// Stays null until StartServer runs, so Dispose has nothing to kill in tests that never
		/// start a server.
		/// </summary>
		Process _server = null;
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets a fresh folder name; only
		/// StartServer creates the folder.
		/// </summary>
		string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		int _port = FreePort();

		public void Dispose()
		{
			if (_server != null && !_server.HasExited)
				_server.Kill();
		}

		static int FreePort()
		{
			// Port 0 lets the OS pick a free port. The listener is stopped at once so the server
			// can bind that port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Starts the stand-in on a playlist of three titles, the first holding an &amp;.
		/// </summary>
		void StartServer()
		{
			Directory.CreateDirectory(_folder);
			// The ampersand in the first title checks that the form's label escapes it, while
			// like.txt gets the raw title.
			File.WriteAllText(Path.Combine(_folder, "playlist.txt"), "Rock & Roll\nBallad\nFinale\n");
			// The playlist argument is relative and is resolved against WorkingDirectory. The
			// quotes keep a base directory with spaces as one argument.
			ProcessStartInfo info = new ProcessStartInfo("mono", String.Format("\"{0}\" {1} playlist.txt", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlayerServer.exe"), _port));
			info.WorkingDirectory = _folder;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			_server = Process.Start(info);
			// The server prints this only after its listener has started, so waiting for it keeps
			// a test from connecting too early.
			Assert.StartsWith("Listening", _server.StandardOutput.ReadLine());
		}

		/// <summary>
		/// The state line that the stand-in printed for the next command of this name.
		/// </summary>
		string ServerSaid(string command)
		{
			string line;
			// Skips log lines left by other commands, such as queries the form sends while
			// refreshing. If the server exits first, ReadLine gives null and StartsWith throws.
			do
				line = _server.StandardOutput.ReadLine();
			while (!line.StartsWith(command + ":"));
			return line;
		}

		/// <summary>
		/// A new FormMain that loads a settings file pointing at the stand-in, shown.
		/// </summary>
		FormMain NewFormMain()
		{
			// Lines are port, IP and ActiveSync flag. FormMain's constructor loads them, as the
			// settings test checks.
			File.WriteAllText(ConfigPath(), String.Format("{0}\n127.0.0.1\nfalse\n", _port));
			FormMain form = new FormMain();
			form.Show();
			return form;
		}

		static string ConfigPath()
		{
			// CodeBase is a URI; LocalPath turns it into a file path, and .cfg is appended to the
			// assembly's own file name.
			return new Uri(typeof(FormMain).Assembly.CodeBase).LocalPath + ".cfg";
		}

		static string Text(Form form, string name)
		{
			// The indexer matches a direct child's Name and does not search nested containers.
			return form.Controls[name].Text;
		}

		static void Click(Form form, string name)
		{
			((Button)form.Controls[name]).PerformClick();
		}

		static MenuItem Item(Menu menu, string text)
		{
			foreach (MenuItem item in menu.MenuItems)
			{
				// Depth-first search: each item is matched by text, then its own submenu is
				// searched. The result is null when nothing matches.
				MenuItem found = item.Text == text ? item : Item(item, text);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Clicks a menu item that opens a modal dialog, and hands that dialog to handle once it
		/// is idle; handle must close it. Returns the dialog.
		/// </summary>
		static Form WithDialog(Form form, string text, Action<Form> handle)
		{
			Form dialog = null;
			EventHandler idle = null;
			// PerformClick does not return until the modal dialog closes, so the dialog is reached
			// from Application.Idle, which its message loop raises while it waits for input.
			idle = delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					// Only a form shown with ShowDialog is Modal, which tells the dialog apart
					// from the main forms still open.
					if (open.Modal)
						dialog = open;
				}
				if (dialog != null)
				{
					// Unsubscribing before handle runs keeps the handler from acting on the dialog
					// a second time.
					Application.Idle -= idle;
					handle(dialog);
				}
			};
			Application.Idle += idle;
			Item(form.Menu, text).PerformClick();
			// Also covers a click that opened no modal form, so the handler doesn't stay on the
			// static event for later tests.
			Application.Idle -= idle;
			return dialog;
		}

		[Fact]
		public void ProgramStartsDisconnected()
		{
			FormMain form = NewFormMain();
			Assert.Equal("Track [0 / 0]", Text(form, "lblTrackPosition"));
			Assert.NotNull(Item(form.Menu, "Connect"));

			// Not connected, the call throws and the window stays as it is.
			Click(form, "btnPlay");
			Assert.Equal("Play", Text(form, "btnPlay"));
		}

		[Fact]
		public void AboutShowsTitleAndClosesWithOk()
		{
			FormMain form = NewFormMain();
			string title = null;
			Form about = WithDialog(form, "About", delegate(Form dialog)
			{
				title = Text(dialog, "lblTitle");
				Item(dialog.Menu, "OK").PerformClick();
			});
			Assert.IsType<FormAbout>(about);
			Assert.Equal(form.Text, title);
		}

		[Fact]
		public void SettingsOkStoresAndSavesWhatTheNextStartLoads()
		{
			NewFormMain();
			// Shows that FormMain's constructor loaded the file that NewFormMain wrote.
			Assert.Equal(_port.ToString(), ConfigurationSettings.AppSettings["port"]);
			Assert.Equal("127.0.0.1", ConfigurationSettings.AppSettings["ip"]);
			Assert.Equal("false", ConfigurationSettings.AppSettings["activesync"]);

			WithDialog(new FormMain(), "Settings", delegate(Form dialog)
			{
				dialog.Controls["txtPort"].Text = "9999";
				dialog.Controls["txtIp"].Text = "127.0.0.2";
				((CheckBox)dialog.Controls["chkActiveSync"]).Checked = true;
				Item(dialog.Menu, "OK").PerformClick();
			});
			Assert.Equal("9999", ConfigurationSettings.AppSettings["port"]);
			Assert.Equal("127.0.0.2", ConfigurationSettings.AppSettings["ip"]);
			Assert.Equal("true", ConfigurationSettings.AppSettings["activesync"]);

			// Clearing the in-memory values first proves that the new FormMain reads them back
			// from the saved file.
			ConfigurationSettings.AppSettings.Clear();
			new FormMain();
			Assert.Equal("9999", ConfigurationSettings.AppSettings["port"]);
			Assert.Equal("127.0.0.2", ConfigurationSettings.AppSettings["ip"]);
			Assert.Equal("true", ConfigurationSettings.AppSettings["activesync"]);
		}

		[Fact]
		public void SettingsCancelLeavesThem()
		{
			FormMain form = NewFormMain();
			// The file is compared before and after, to show that Cancel wrote nothing.
			string saved = File.ReadAllText(ConfigPath());
			WithDialog(form, "Settings", delegate(Form dialog)
			{
				dialog.Controls["txtPort"].Text = "9999";
				Item(dialog.Menu, "Cancel").PerformClick();
			});
			Assert.Equal(_port.ToString(), ConfigurationSettings.AppSettings["port"]);
			Assert.Equal(saved, File.ReadAllText(ConfigPath()));
		}

		/// <summary>
		/// A FormMain connected to a newly started stand-in through Menu > Connect.
		/// </summary>
		FormMain Connected()
		{
			StartServer();
			FormMain form = NewFormMain();
			Item(form.Menu, "Connect").PerformClick();
			return form;
		}

		[Fact]
		public void ConnectShowsTheTrackAndDisconnectResets()
		{
			FormMain form = Connected();
			// The label holds && so that it displays a single ampersand.
			Assert.Equal("Rock && Roll", Text(form, "lblSongTitle"));
			Assert.Equal("Track [1 / 3]", Text(form, "lblTrackPosition"));
			Assert.Equal("Play", Text(form, "btnPlay"));

			Item(form.Menu, "Disconnect").PerformClick();
			Assert.Equal("Track [0 / 0]", Text(form, "lblTrackPosition"));
			Assert.Equal("", Text(form, "lblSongTitle"));
			Assert.NotNull(Item(form.Menu, "Connect"));
		}

		[Fact]
		public void PlayAndPauseFollowTheServer()
		{
			FormMain form = Connected();
			Click(form, "btnPlay");
			Assert.Equal("Pause", Text(form, "btnPlay"));
			Assert.Contains("status 1", ServerSaid("PLAY"));

			// A new connection to a playing server offers Pause.
			FormMain other = NewFormMain();
			Item(other.Menu, "Connect").PerformClick();
			Assert.Equal("Pause", Text(other, "btnPlay"));

			Click(form, "btnPlay");
			Assert.Equal("Play", Text(form, "btnPlay"));
			// Status 3 is paused; status 1 above is playing.
			Assert.Contains("status 3", ServerSaid("PAUSE"));
		}

		[Fact]
		public void StopStopsPlaying()
		{
			FormMain form = Connected();
			Click(form, "btnPlay");
			Click(form, "btnStop");
			Assert.Equal("Play", Text(form, "btnPlay"));
			Assert.Contains("status 0", ServerSaid("STOP"));
		}

		[Fact]
		public void NextAndPreviousChangeTheTrack()
		{
			FormMain form = Connected();
			Click(form, "btnNext");
			Assert.Equal("Ballad", Text(form, "lblSongTitle"));
			Assert.Equal("Track [2 / 3]", Text(form, "lblTrackPosition"));

			Click(form, "btnPrev");
			Assert.Equal("Rock && Roll", Text(form, "lblSongTitle"));
			Assert.Equal("Track [1 / 3]", Text(form, "lblTrackPosition"));
		}

		[Fact]
		public void VolumeAndSeekButtonsReachTheServer()
		{
			FormMain form = Connected();
			Click(form, "btnVolUp");
			// The server starts at volume 128 and moves in steps of 8.
			Assert.Contains("volume 136", ServerSaid("VOLUMEUP"));
			Click(form, "btnVolDown");
			Assert.Contains("volume 128", ServerSaid("VOLUMEDOWN"));
			Click(form, "btnFF");
			// Fast forward adds 5 s from 0; rewind takes 5 off, not going below 0.
			Assert.Contains("5 s", ServerSaid("FASTFORWARD"));
			Click(form, "btnFR");
			Assert.Contains("0 s", ServerSaid("FASTREWIND"));
		}

		[Fact]
		public void RefreshTimerShowsATrackChangedByAnotherClient()
		{
			FormMain form = Connected();
			ClientWinampController other = new ClientWinampController();
			other.Connect(IPAddress.Loopback, _port);
			// A second client moves the server to track 2 without the form taking part.
			other.Next();

			Stopwatch watch = Stopwatch.StartNew();
			// Pumps messages so the form's timer can fire, for at most 10 s. The position check
			// then confirms that both labels were refreshed.
			while (Text(form, "lblSongTitle") != "Ballad" && watch.ElapsedMilliseconds < 10000)
				Application.DoEvents();
			Assert.Equal("Track [2 / 3]", Text(form, "lblTrackPosition"));
		}

		[Fact]
		public void LikeAndDontLikeAddTheShownTitle()
		{
			FormMain form = Connected();
			WithDialog(form, "Add to \"I like\" list", delegate(Form dialog)
			{
				// Setting DialogResult to Yes closes the modal confirmation; the test then expects
				// the title in like.txt.
				dialog.DialogResult = DialogResult.Yes;
			});
			Assert.Equal("Rock & Roll\n", File.ReadAllText(Path.Combine(_folder, "like.txt")));

			ClientWinampController winamp = new ClientWinampController();
			winamp.Connect(IPAddress.Loopback, _port);
			// dontlike.txt starts empty, so adding Ballad makes it hold 1 title. The empty title
			// matches no playlist line, so it gets -1.
			Assert.Equal(1, winamp.DontLike("Ballad"));
			Assert.Equal(-1, winamp.DontLike(""));
		}

		[Fact]
		public void ConnectWithNoServerShowsError()
		{
			FormMain form = NewFormMain();
			Item(form.Menu, "Connect").PerformClick();
			// No server was started, so connecting to the free port fails.
			Assert.Equal("Error connecting", Text(form, "lblSongTitle"));
			Assert.NotNull(Item(form.Menu, "Connect"));
		}

		[Fact]
		public void ButtonAfterTheServerHasGoneDisconnects()
		{
			FormMain form = Connected();
			_server.Kill();
			// With the server gone, the next command gets no answer, and the form goes back to its
			// disconnected state.
			_server.WaitForExit();
			Click(form, "btnNext");
			Assert.Equal("Track [0 / 0]", Text(form, "lblTrackPosition"));
			Assert.NotNull(Item(form.Menu, "Connect"));
		}
	}
}
