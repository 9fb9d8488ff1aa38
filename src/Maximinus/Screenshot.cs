using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
	/// <summary>
	/// Saves the back buffer as a PNG in the working folder, named after the game and the time.
	/// </summary>
	public class Screenshot
	{
		public Screenshot(GraphicsDevice device, string name)
		{
			int width = device.PresentationParameters.BackBufferWidth;
			int height = device.PresentationParameters.BackBufferHeight;
			Color[] pixels = new Color[width * height];
			device.GetBackBufferData(pixels);
			using (Texture2D texture = new Texture2D(device, width, height))
			using (FileStream file = File.Create(name + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".png"))
			{
				texture.SetData(pixels);
				texture.SaveAsPng(file, width, height);
			}
		}
	}
}
