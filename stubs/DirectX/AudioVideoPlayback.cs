// Stand-in for Managed DirectX 1.1's Microsoft.DirectX.AudioVideoPlayback, written from this project's callers: nothing is
// heard. Opening a missing file, or one that is not MP3 or WAVE data, throws as the real player does.
using System;
using System.IO;

namespace Microsoft.DirectX.AudioVideoPlayback
{
	public class Audio : IDisposable
	{
		public Audio(string fileName, bool autoRun)
		{
			byte[] head = new byte[4];
			using (FileStream file = File.OpenRead(fileName))
				file.Read(head, 0, head.Length);
			bool id3 = head[0] == 'I' && head[1] == 'D' && head[2] == '3', mpegFrame = head[0] == 0xff && (head[1] & 0xe0) == 0xe0;
			bool riff = head[0] == 'R' && head[1] == 'I' && head[2] == 'F' && head[3] == 'F';
			if (!id3 && !mpegFrame && !riff)
				throw new InvalidDataException("Not an audio file: " + fileName);
		}
		public event EventHandler Ending { add { } remove { } }
		public int Volume { get; set; }
		public double CurrentPosition { get; set; }
		public void Play() { }
		public void Stop() { }
		public void Dispose() { }
	}
}
