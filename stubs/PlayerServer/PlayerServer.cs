// Stand-in for the server that runs on the PC beside the media player, and for the player it
// drives; neither is part of this project. It keeps the player's state (playlist, current track,
// status, volume, place in the track) and answers ClientWinampController's one-line commands.
// Usage: mono PlayerServer.exe PORT PLAYLIST (a text file, one title a line); listens on
// 127.0.0.1 only.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PlayerServer
{
	static class Program
	{
		const int VolumeStep = 8;

		static readonly object _lock = new object();
		static string[] _playlist;
		static int _track = 0;
		static int _status = 0;
		static int _volume = 128;
		static int _seconds = 0;

		static void Main(string[] args)
		{
			_playlist = File.ReadAllLines(args[1], Encoding.UTF8);

			TcpListener listener = new TcpListener(IPAddress.Loopback, Int32.Parse(args[0]));
			listener.Start();
			Console.WriteLine(String.Format("Listening on 127.0.0.1:{0}", args[0]));

			while (true)
			{
				Thread thread = new Thread(Serve);
				thread.IsBackground = true;
				thread.Start(listener.AcceptTcpClient());
			}
		}

		/// <summary>
		/// One thread a client; all clients share the one player state.
		/// </summary>
		static void Serve(object state)
		{
			TcpClient client = (TcpClient)state;

			try
			{
				StreamReader reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
				StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
				writer.NewLine = "\n";
				writer.AutoFlush = true;
				string line;

				while ((line = reader.ReadLine()) != null)
				{
					lock (_lock)
					{
						writer.WriteLine(Execute(line));
						Console.WriteLine(String.Format("{0}: track {1} of {2}, \"{3}\", status {4}, volume {5}, {6} s",
							line, Position(), _playlist.Length, Title(), _status, _volume, _seconds));
					}
				}
			}
			catch (IOException)
			{
				// The client went away.
			}
			client.Close();
		}

		static string Execute(string line)
		{
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string title = space < 0 ? String.Empty : line.Substring(space + 1);

			switch (command)
			{
				case "PLAY":
					// A stopped track starts from the beginning; a paused one goes on.
					if (_status == 0)
						_seconds = 0;
					_status = 1;
					break;
				case "PAUSE":
					// 1 (playing) and 3 (paused) swap; stopped stays stopped.
					if (_status != 0)
						_status = 4 - _status;
					break;
				case "STOP":
					_status = 0;
					_seconds = 0;
					break;
				case "NEXT":
					Move(1);
					break;
				case "PREVIOUS":
					Move(-1);
					break;
				case "VOLUMEUP":
					_volume = Math.Min(255, _volume + VolumeStep);
					break;
				case "VOLUMEDOWN":
					_volume = Math.Max(0, _volume - VolumeStep);
					break;
				case "FASTFORWARD":
					_seconds += 5;
					break;
				case "FASTREWIND":
					_seconds = Math.Max(0, _seconds - 5);
					break;
				case "TITLE":
					return Title();
				case "SIZE":
					return _playlist.Length.ToString();
				case "POSITION":
					return Position().ToString();
				case "STATUS":
					return _status.ToString();
				case "LIKE":
					return AddToList("like.txt", title);
				case "DONTLIKE":
					return AddToList("dontlike.txt", title);
				default:
					return "ERROR";
			}
			return "OK";
		}

		/// <summary>
		/// Moves to the next (1) or previous (-1) track, wrapping at the ends, and starts it at 0 s.
		/// </summary>
		static void Move(int step)
		{
			if (_playlist.Length > 0)
				_track = (_track + step + _playlist.Length) % _playlist.Length;
			_seconds = 0;
		}

		static string Title()
		{
			return _playlist.Length == 0 ? String.Empty : _playlist[_track];
		}

		static int Position()
		{
			return _playlist.Length == 0 ? 0 : _track + 1;
		}

		/// <summary>
		/// Appends a title of the playlist to the file and answers how many titles it now holds;
		/// any other title is refused with -1.
		/// </summary>
		static string AddToList(string path, string title)
		{
			if (Array.IndexOf(_playlist, title) < 0)
				return "-1";

			File.AppendAllText(path, title + "\n", new UTF8Encoding(false));
			return File.ReadAllLines(path).Length.ToString();
		}
	}
}
