/*
 * Carries one block of text with its font, text and background colours, and its position and size
 * as integer pixel values.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace BrightAuthorZoneConverter.Entities
{
	public class TextData
	{
		public string Text { get; set; }

		public Font Font { get; set; }

		public Color Color { get; set; }

		public Color BackgroundColor { get; set; }

		public int X { get; set; }

		public int Y { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }
	}
}
