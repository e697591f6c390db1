using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WinampRemote
{
	/// <summary>
	/// Client end of the link to the player server on the PC: one TCP connection on which each
	/// call sends one UTF-8 line, a command word (for LIKE and DONTLIKE followed by a space and the
	/// title), and reads the server's one-line answer. A failed call throws.
	/// </summary>
	class ClientWinampController
	{
		TcpClient _client = null;
		StreamReader _reader = null;
		StreamWriter _writer = null;

		public void Connect(IPAddress address, int port)
		{
			TcpClient client = new TcpClient();
			client.Connect(address, port);
			_reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
			_writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
			_writer.NewLine = "\n";
			_writer.AutoFlush = true;
			_client = client;
		}

		public void Disconnect()
		{
			if (_client != null)
			{
				_client.Close();
				_client = null;
			}
		}

		public void Play()
		{
			Send("PLAY");
		}

		public void Pause()
		{
			Send("PAUSE");
		}

		public void Stop()
		{
			Send("STOP");
		}

		public void Next()
		{
			Send("NEXT");
		}

		public void Previous()
		{
			Send("PREVIOUS");
		}

		public void VolumeUp()
		{
			Send("VOLUMEUP");
		}

		public void VolumeDown()
		{
			Send("VOLUMEDOWN");
		}

		public void FastForward()
		{
			Send("FASTFORWARD");
		}

		public void FastRewind()
		{
			Send("FASTREWIND");
		}

		public string CurrentTrack()
		{
			return Send("TITLE");
		}

		public int PlaylistSize()
		{
			return Int32.Parse(Send("SIZE"));
		}

		/// <summary>
		/// The current track's 1-based place in the playlist, 0 when it is empty.
		/// </summary>
		public int PlaylistPosition()
		{
			return Int32.Parse(Send("POSITION"));
		}

		/// <summary>
		/// 1 playing, 3 paused, 0 stopped.
		/// </summary>
		public int Status()
		{
			return Int32.Parse(Send("STATUS"));
		}

		/// <summary>
		/// Returns the server's number, -1 when it refuses the title.
		/// </summary>
		public int Like(string title)
		{
			return Int32.Parse(Send(String.Format("LIKE {0}", title)));
		}

		public int DontLike(string title)
		{
			return Int32.Parse(Send(String.Format("DONTLIKE {0}", title)));
		}

		string Send(string command)
		{
			if (_client == null)
				throw new InvalidOperationException("Not connected");

			_writer.WriteLine(command);
			string answer = _reader.ReadLine();

			if (answer == null)
				throw new IOException("The server closed the connection");

			return answer;
		}
	}
}
