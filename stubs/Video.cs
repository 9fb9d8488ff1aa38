// Stands in for Microsoft.Xna.Framework.Media.Video (shadows MonoGame's, whose playback throws
// NotImplementedException on DesktopGL). It keeps only the video's duration and size; its frames are blank.
// A module initializer registers the reader for the type string that MGCB writes into a video's .xnb,
// so that Content.Load<Video> gives this type.

using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
	public sealed class Video
	{
		/// <summary>The reader type string that MGCB's VideoWriter writes into the .xnb.</summary>
		internal const string ReaderTypeString = "Microsoft.Xna.Framework.Content.VideoReader";

		internal Video(GraphicsDevice graphicsDevice, TimeSpan duration, int width, int height)
		{
			GraphicsDevice = graphicsDevice;
			Duration = duration;
			Width = width;
			Height = height;
		}

		public TimeSpan Duration { get; }

		public int Width { get; }

		public int Height { get; }

		/// <summary>The device that the player makes the blank frame on.</summary>
		internal GraphicsDevice GraphicsDevice { get; }

		[ModuleInitializer]
		internal static void RegisterReader()
		{
			ContentTypeReaderManager.AddTypeCreator(ReaderTypeString, () => new Reader());
		}

		/// <summary>
		/// Reads what MGCB's VideoWriter writes, in its order: file name (string), duration in ms (int),
		/// width (int), height (int), frames per second (float), soundtrack type (int), each as an object.
		/// </summary>
		private sealed class Reader : ContentTypeReader<Video>
		{
			protected override Video Read(ContentReader input, Video existingInstance)
			{
				input.ReadObject<string>();
				int durationMs = input.ReadObject<int>();
				int width = input.ReadObject<int>();
				int height = input.ReadObject<int>();
				input.ReadObject<float>();
				input.ReadObject<int>();

				var service = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
				return new Video(service.GraphicsDevice, TimeSpan.FromMilliseconds(durationMs), Math.Max(width, 1), Math.Max(height, 1));
			}
		}
	}
}
