using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ScreenManagement
{
    /// <summary>
    /// A menu entry which allows the user to select values from a list.
    /// Values might be separated sets of options (each with its own label),
    /// or might be a range of numbers, month names, etc.
    /// </summary>
    public class MenuOptionEntry : MenuEntry
    {
        /// <summary>
        /// A copy of the caller's array, so changes to the passed array afterwards do not affect
        /// the menu.
        /// </summary>
        public readonly string[] Options;
		public readonly string TextHeader;

	    public MenuOptionEntry(string textHeader, string[] options)
            : this(textHeader,options,null)
        { }

        /// <summary>
        /// Constructs an option menu entry, which allows the user to
        /// pick between several different values, and calls your event
        /// handler when the selection changes.
        /// </summary>
		public MenuOptionEntry(string textHeader, string[] options, string selectedOption)
			: base("")
        {
			this.TextHeader = textHeader;

			Options = new string[options.Length];
			for (int ix = 0; ix < Options.Length; ++ix)
			{
				if (options[ix] == null)
					throw new ArgumentNullException("The options array must not contain null string values");

				// Where selectedOption appears more than once, the last match wins. With no match,
				// or null, SelectedIndex stays 0.
				if ((Options[ix] = options[ix]) == selectedOption)
					SelectedIndex = ix;
			}

			Text = BuildTextString();
        }

        /// <summary>
        /// Throughout the class, an empty options array means BuildTextString indexes past the end
        /// of Options.
        /// </summary>
        public int SelectedIndex { get; private set; }

        /// <summary>
        /// Advances to the next option.
        /// </summary>
        protected internal override void OnSelectEntry(PlayerIndex playerIndex)
        {
	        // Wraps around to the first option after the last one.
	        if (++SelectedIndex >= Options.Length)
                SelectedIndex = 0;

			// Text is rebuilt before the base handler runs, so any listener already sees the new
			// label.
			Text = BuildTextString();
 	        base.OnSelectEntry(playerIndex);
        }

		protected virtual string BuildTextString()
		{
			return TextHeader + ": " + Options[SelectedIndex];
		}
    }
}
