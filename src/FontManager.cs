using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CatLock
{
	/// <summary>
	/// Loads the fonts of the resources into one collection, and keeps for each font type the
	/// family that its own resource loaded.
	/// </summary>
	public class FontManager
	{
		public enum FontType {Light, Book, Regular, Bold, Black};

		public PrivateFontCollection fonts = new PrivateFontCollection();

		private Dictionary<FontType, FontFamily> families = new Dictionary<FontType, FontFamily>();

		// Each resource's own collection, kept for as long as the family it loaded may be used.
		private List<PrivateFontCollection> ownFonts = new List<PrivateFontCollection>();

		private FontFamily[] installedFamilies = FontFamily.Families;

		public FontManager()
		{
			Console.WriteLine("FontManager(): init");

			loadFont(FontType.Light, Properties.Resources.VAG_Rounded_Light);
			loadFont(FontType.Book, Properties.Resources.VAG_Round_Book);
			loadFont(FontType.Regular, Properties.Resources.VAG_Round_Regular);
			loadFont(FontType.Bold, Properties.Resources.VAG_Rounded_Bold);
			loadFont(FontType.Black, Properties.Resources.VAG_Rounded_Black);
		}

		private void loadFont(FontType type, byte[] font)
		{
			// The collections point at this memory rather than copying it, so it is never freed.
			IntPtr memory = Marshal.AllocCoTaskMem(font.Length);
			Marshal.Copy(font, 0, memory, font.Length);
			fonts.AddMemoryFont(memory, font.Length);

			PrivateFontCollection own = new PrivateFontCollection();
			own.AddMemoryFont(memory, font.Length);
			ownFonts.Add(own);
			families[type] = own.Families[0];

			// libgdiplus (Mono) draws no text in a family of a private collection, so the same family
			// installed on the system is used where there is one.
			foreach (FontFamily installed in installedFamilies)
			{
				if (installed.Name == families[type].Name)
				{
					families[type] = installed;
				}
			}
		}

		public Font makeFont(FontType type, float size)
		{
			return new Font(families[type], size);
		}

		public void setFont(Control control, FontType type)
		{
			control.Font = makeFont(type, control.Font.Size);
		}
	}
}
