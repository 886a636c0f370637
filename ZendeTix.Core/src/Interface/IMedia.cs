/*
 * Extension methods work out the physical screen size from an IDisplayService's pixel sizes and
 * DPI: width over Xdpi, height over Ydpi, and the diagonal by Pythagoras. MediaPickerFile holds
 * one picked image as a source, as Base64 text and as a stream.
 */
using System;
using System.IO;

using Xamarin.Forms;

namespace ZendeTix.Core.Interface
{
	public static class DisplayExtensions
	{
		public static double ScreenSizeInches(this IDisplayService screen)
		{
			return Math.Sqrt(Math.Pow(screen.ScreenWidthInches(), 2) + Math.Pow(screen.ScreenHeightInches(), 2));
		}

		public static double ScreenWidthInches(this IDisplayService screen)
		{
			return screen.Width / screen.Xdpi;
		}

		public static double ScreenHeightInches(this IDisplayService screen)
		{
			return screen.Height / screen.Ydpi;
		}

	}

	public class MediaPickerFile
	{
		public ImageSource Source { get; set; }

		public String Base64Image { get; set; }

        public Stream FileStream { get; set; }
	}
}
