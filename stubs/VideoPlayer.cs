// Stands in for Microsoft.Xna.Framework.Media.VideoPlayer (shadows MonoGame's, whose playback throws
// NotImplementedException on DesktopGL). It "plays" a video for the video's Duration in real time,
// and its frame is blank (black) at the video's size.

using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
	public sealed class VideoPlayer
	{
		private Video video;
		private readonly Stopwatch clock = new Stopwatch();
		private Texture2D frame;

		/// <summary>Playing from Play until the video's Duration has passed, or until Stop.</summary>
		public MediaState State
		{
			get
			{
				if (video != null && clock.IsRunning && clock.Elapsed >= video.Duration)
					clock.Stop();
				return clock.IsRunning ? MediaState.Playing : MediaState.Stopped;
			}
		}

		public void Play(Video video)
		{
			if (frame != null && video != this.video)
			{
				frame.Dispose();
				frame = null;
			}
			this.video = video;
			clock.Restart();
		}

		public void Stop()
		{
			clock.Stop();
		}

		/// <summary>The current frame: a black texture of the video's size, made once and reused.</summary>
		public Texture2D GetTexture()
		{
			if (video == null)
				return null;
			if (frame == null)
			{
				frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
				var black = new Color[video.Width * video.Height];
				for (int i = 0; i < black.Length; i++)
					black[i] = Color.Black;
				frame.SetData(black);
			}
			return frame;
		}
	}
}
