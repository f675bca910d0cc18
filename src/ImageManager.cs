using System;
using System.Drawing;
using System.IO;

namespace CatLock
{
	/// <summary>
	/// The frames of the cat animation, the PNG files of the cat folder beside the program, in name
	/// order. Each frame is loaded when asked for and not kept.
	/// </summary>
	public class ImageManager
	{
		private string[] frames;
		private int nextFrame = 0;

		public ImageManager()
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cat");
			frames = Directory.GetFiles(folder, "*.png");
			Array.Sort(frames, StringComparer.Ordinal);
		}

		public Bitmap getNextImage()
		{
			Bitmap image = new Bitmap(frames[nextFrame]);
			nextFrame = (nextFrame + 1) % frames.Length;
			return image;
		}
	}
}
