using System;
using System.Drawing;
using System.IO;

namespace CatLock
{
	/// <summary>
	/// The frames of the cat animation, the PNG files of the cat folder beside the program, in name
	/// order. The frames are loaded once and handed out in turn, so callers must not dispose them.
	/// </summary>
	public class ImageManager
	{
		private Bitmap[] frames;
		private int nextFrame = 0;

		public ImageManager()
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cat");
			string[] files = Directory.GetFiles(folder, "*.png");
			Array.Sort(files, StringComparer.Ordinal);
			frames = Array.ConvertAll(files, file => new Bitmap(file));
		}

		public Bitmap getNextImage()
		{
			Bitmap image = frames[nextFrame];
			nextFrame = (nextFrame + 1) % frames.Length;
			return image;
		}
	}
}
