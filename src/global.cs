/*
 * Static fields hold the shared services that Main creates at startup and both forms read.
 */
using System;

using keys = System.Windows.Forms.Keys;

namespace CatLock
{
	
	public class @global
	{
		public static SystemTray sysTray;
		public static FontManager fontManager;
		public static InterceptKeys interceptKeys;
		public static Random rnd;
		public static System.Windows.Forms.Timer fpsTimer;

	}

}
