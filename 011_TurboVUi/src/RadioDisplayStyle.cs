using System;
using System.Drawing;

namespace TurboVUi
{
	/// <summary>
	/// Specifies the styles used for displaying text on a radio display.
	/// </summary>
	public class RadioDisplayStyle
	{
		/// <summary>
		/// Gets the color used to display text.
		/// </summary>
		public Color Color { get; private set; }

		/// <summary>
		/// Gets the text size used for display.
		/// </summary>
		public TextSize Size { get; private set; }

		/// <summary>
		/// Gets the alignment used for text display.
		/// </summary>
		public TextAlign Align { get; private set; }

		/// <summary>
		/// Gets the additional display flags.
		/// </summary>
		public RadioDisplayStyleFlags Flags { get; private set; }

		/// <summary>
		/// Initializes a new instance of RadioDisplayStyle with specified parameters.
		/// </summary>
		/// <param name="color">Color of the text.</param>
		/// <param name="size">Size of the text.</param>
		/// <param name="align">Alignment of the text.</param>
		/// <param name="flags">Additional display options.</param>
		public RadioDisplayStyle (Color color, TextSize size, TextAlign align, RadioDisplayStyleFlags flags)
		{
			// All four values are fixed at construction and have private setters, so a style never
			// changes after it is created and can be shared between displays.
			Color = color;
			Size = size;
			// Flags is assigned before Align here. The order has no effect because each assignment
			// only sets its own property.
			Flags = flags;
			Align = align;
		}
	}
}
