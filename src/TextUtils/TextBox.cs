using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TextUtils
{
	/// <summary>
	/// Static helpers for drawing and measuring text wrapped at word boundaries inside a fixed
	/// width.
	/// </summary>
	public static class TextBox
	{
		#region DrawTextBox
		public static void DrawTextBox(this SpriteBatch spb, SpriteFont font, string text, Rectangle bounds)
		{
			DrawTextBox(spb,font,text,bounds,TextBoxOptions.DefaultOptions);
		}

		/// <summary>
		/// Lines are wrapped by procNextLine; each line's height is at least font.LineSpacing, so
		/// an empty line still advances the pen.
		/// </summary>
		public static void DrawTextBox(this SpriteBatch spb,
			SpriteFont font, string text, Rectangle bounds, TextBoxOptions options)
		{
			Vector2 pos = new Vector2(bounds.X, bounds.Y);
			Vector2 dims = new Vector2(bounds.Width, bounds.Height);

			// A zero width or height is accepted; only negative sizes are rejected.
			if (dims.X < 0 || dims.Y < 0) throw new ArgumentException("Invalid rectangle - negative width or height");

			StringBuilder sb = new StringBuilder();
			Vector2 lastMeasure = Vector2.Zero;


			// procNextLine leaves ix on the break character, and the loop's ix++ then steps past
			// it so that character is never drawn.
			for (int ix = 0; ix < text.Length; ix++)
			{
				procNextLine(text, ref ix, font, dims.X, sb);

				lastMeasure = font.MeasureString(sb);
				lastMeasure.Y = Math.Max(font.LineSpacing, lastMeasure.Y);

				Vector2 currentPos = pos;
				if (options.Alignment == TextAlignments.Right)
					currentPos.X = bounds.Right - lastMeasure.X;
				else if (options.Alignment == TextAlignments.Center)
					currentPos.X += (bounds.Right - bounds.X) / 2 - lastMeasure.X / 2;

				spb.DrawString(font, sb, currentPos, options.Color);
				// The builder is reused for the next line, so it must be emptied after drawing.
				sb.Remove(0, sb.Length);
				pos.Y += lastMeasure.Y + options.AddedLineSpacing;

				// This check runs after the line is drawn and tests whether the next line would
				// fit, so the last drawn line always lies within the bounds.
				if (options.CutOffOverflow)
					if (pos.Y + lastMeasure.Y > dims.Y + bounds.Y) return;
			}
		}
		#endregion // DrawTextBox

		#region MeasureTextBox
		/// <summary>
		/// Wraps text to the given width and replaces it with the wrapped lines, each ending in a
		/// newline. Returns the widest line and the total height, including addedLineSpacing after
		/// every line.
		/// </summary>
		public static Vector2 MeasureTextBox(this SpriteFont font, ref string text, float width, int addedLineSpacing)
		{
			Vector2 size = Vector2.Zero;
			Vector2 dims = new Vector2(width, 0);
			StringBuilder sb = new StringBuilder(), sb2 = new StringBuilder();
			Vector2 lastMeasure = Vector2.Zero;

			for (int ix = 0; ix < text.Length; ix++)
			{
				procNextLine(text, ref ix, font, dims.X, sb);

				lastMeasure = font.MeasureString(sb);
				lastMeasure.Y = Math.Max(font.LineSpacing, lastMeasure.Y);

				sb2.AppendLine(sb.ToString());

				sb.Remove(0, sb.Length);
				size.Y += lastMeasure.Y + addedLineSpacing;
				size.X = Math.Max(size.X, lastMeasure.X);
			}

			text = sb2.ToString();
			return size;
		}
		#endregion // MeasureTextBox

		#region TextBoxOptions [class]

		/// <summary>
		/// Drawing settings for DrawTextBox. Scale is never set by either constructor, and nothing
		/// reads it.
		/// </summary>
		public class TextBoxOptions
		{
			public TextBoxOptions(bool cutOffOverflow, TextAlignments alignment, Color color, int addedLineSpacing)
			{
				CutOffOverflow = cutOffOverflow;
				Alignment = alignment;
				Color = color;
				AddedLineSpacing = addedLineSpacing;
			}

			public TextBoxOptions()
			{
				CutOffOverflow = false;
				Alignment = TextAlignments.Left;
				Color = Color.Black;
				AddedLineSpacing = 0;
			}


			/// <summary>
			/// This is one shared mutable instance, so changing its properties changes the defaults
			/// for every caller.
			/// </summary>
			public static readonly TextBoxOptions DefaultOptions
				= new TextBoxOptions();

			public bool CutOffOverflow { get; set; }
			public TextAlignments Alignment { get; set; }
			public Color Color { get; set; }
			public int AddedLineSpacing { get; set; }
			public float Scale { get; set; }
		}

		#endregion // TextBoxOptions [class]

		/// <summary>
		/// Fills line with the next wrapped line starting at ix and leaves ix on the break
		/// position, or on the last character kept when no break character ends the line. Breaks
		/// go at a newline, at the last whitespace before the width is exceeded, or mid-word when
		/// no whitespace came first.
		/// </summary>
		static void procNextLine(string src, ref int ix, SpriteFont f, float width, StringBuilder line)
		{
			line.Remove(0,line.Length);
			int lastSpaceIx = -1;
			int oldIx = ix;
			while (ix < src.Length)
			{
				line.Append(src[ix]);
				if (src[ix] == '\n')
				{
					lastSpaceIx = ix;
					break;
				}

				if (Char.IsWhiteSpace(src[ix]))
				{
					lastSpaceIx = ix;
				}
				else if (f.MeasureString(line).X > width)
				{
					// A word wider than the whole line is cut one character at a time until it
					// fits. The break is then placed just after the kept characters.
					if (lastSpaceIx < 0)
					{
						do
						{
							line.Remove(line.Length - 1, 1);
							lastSpaceIx = line.Length + oldIx;
						}
						while (f.MeasureString(line).X > width);
					}
					break;
				}

				++ix;
			}
			// At the end of the text, or when no break was found, the whole collected line is
			// kept.
			if (lastSpaceIx < 0 || ix >= src.Length) lastSpaceIx = line.Length + oldIx;

			int newIx = ix = lastSpaceIx;

			int newLen = newIx - oldIx;
			int removeLen = line.Length - newLen;
			// Trims the line back to the break position so the characters after it are read again
			// for the next line.
			line.Remove(newLen, removeLen);
			// A mid-word cut or the end of the text keeps the whole line: ix steps back onto its
			// last character, so the caller's ix++ goes on with the first one not kept.
			if (removeLen == 0 && newLen > 0) ix--;
		}


		/// <summary>
		/// Earlier line-wrapping routine that nothing calls.
		/// </summary>
		static void oldDrawTextBox(this SpriteBatch spb,
			SpriteFont font, string text, Rectangle bounds,
			TextBoxOptions options)
		{
			Vector2 pos = new Vector2(bounds.X, bounds.Y);
			Vector2 dims = new Vector2(bounds.Width, bounds.Height);

			if (dims.X < 0 || dims.Y < 0) throw new ArgumentException("Invalid rectangle - negative width or height");

			Vector2 lastMeasure = Vector2.Zero;
			StringBuilder sb = new StringBuilder();

			int lastSpaceIx = -1;
			for (int ix = 0; ix < text.Length; ix++)
			{
				if (text[ix] == ' ' || text[ix] == '\n') lastSpaceIx = ix;
				sb.Append(text[ix]);
				lastMeasure = font.MeasureString(sb);

				if (lastMeasure.X > dims.X || text[ix] == '\n')
				{
					// get last complete word/line
					if (lastSpaceIx == -1) { lastSpaceIx = ix - 1; }
					sb.Remove(sb.Length - (ix - lastSpaceIx), ix - lastSpaceIx);

					// cut off after previous word/line
					if (sb[sb.Length - 1] == ' ' || sb[sb.Length - 1] == '\n')
					{ sb.Remove(sb.Length - 1, 1); }

					// measure what we have
					lastMeasure = font.MeasureString(sb);

					// move tracker to last wordbreak
					ix = lastSpaceIx;
					lastSpaceIx = -1;

					Vector2 currentPos = pos;
					if (options.Alignment == TextAlignments.Right)
						currentPos.X = bounds.Right - lastMeasure.X;
					else if (options.Alignment == TextAlignments.Center)
						currentPos.X += (bounds.Right - bounds.X) / 2 - lastMeasure.X / 2;

					spb.DrawString(font, sb, currentPos, options.Color);
					sb.Remove(0, sb.Length);
					pos.Y += lastMeasure.Y + options.AddedLineSpacing;

					if (options.CutOffOverflow)
						if (pos.Y + lastMeasure.Y > dims.Y + bounds.Y) break;
				}
			}

			if (!options.CutOffOverflow || (pos.Y + lastMeasure.Y <= dims.Y + bounds.Y))
			{
				Vector2 currentPos = pos;
				if (options.Alignment == TextAlignments.Right)
					currentPos.X = bounds.Right - lastMeasure.X;
				else if (options.Alignment == TextAlignments.Center)
					currentPos.X += (bounds.Right - bounds.X) / 2 - lastMeasure.X / 2;

				spb.DrawString(font, sb, currentPos, options.Color);
			}
		}
	}
}
