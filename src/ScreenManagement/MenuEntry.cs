using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ScreenManagement
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    public class MenuEntry
    {
        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Gets or sets the position at which to draw this menu entry.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// Kept in the range 0..1, where 1 means fully selected.
        /// </summary>
        protected float selectionFade;

        public Color SelectedColor = Color.Yellow;
        public Color DeselectedColor = Color.White;
        /// <summary>
        /// At a factor of 4, a full fade in or out takes 0.25 s.
        /// </summary>
        protected float FadeInFactor = 4;
        protected float FadeOutFactor = 4;
        protected float FadeScale = 1.12f;

        public bool CenterScaleOrigin = true;

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // With no subscribers, selecting the entry does nothing.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.Text = text;
        }

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The fade advances by elapsed time, so its speed does not depend on frame rate.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed * FadeInFactor, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed * FadeOutFactor, 0);
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in yellow, otherwise white.
            Color color = isSelected ? SelectedColor : Color.Lerp(SelectedColor, DeselectedColor, 1 - this.selectionFade);


            // Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;

            // Ranges from 0 to 2.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            // The pulse term is weighted by the fade squared. At FadeScale 1.12 and a fade of 1,
            // the scale is 1.06 plus 0.06 times pulsate, so it varies between 1.06 and 1.18.
            float scale = 1 + (FadeScale - 1) * 0.5f * selectionFade + pulsate * (FadeScale - 1) * 0.5f * selectionFade * selectionFade;

            // Alpha is applied twice, so at 0.5 the color is scaled by 0.25.
            color = color * screen.TransitionAlpha * screen.TransitionAlpha;

            // Draw text, centered on the middle of each line.
            ScreenManager Owner = screen.Owner;
            SpriteBatch spriteBatch = Owner.SpriteBatch;
            SpriteFont font = (screen.MenuFont == null) ? Owner.Font : screen.MenuFont;
            // With this default origin, Position marks the left edge at the vertical middle of the
            // line.
            Vector2 origin = new Vector2(0f, font.LineSpacing / 2);

            // A centered origin makes the scale pulse grow around the middle of the text.
            if (CenterScaleOrigin)
                origin = new Vector2(GetWidth(screen), GetHeight(screen)) * .5f;

            spriteBatch.DrawString(font, this.Text, Position, color, 0,
                origin, scale, SpriteEffects.None, 0);
        }


        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            SpriteFont font = (screen.MenuFont == null) ? screen.Owner.Font : screen.MenuFont;
            return font.LineSpacing;
        }


        /// <summary>
        /// Queries how wide the entry is, used for centering on the screen.
        /// </summary>
        public virtual int GetWidth(MenuScreen screen)
        {
            SpriteFont font = (screen.MenuFont == null) ? screen.Owner.Font : screen.MenuFont;
            // The measured width is truncated to a whole pixel.
            return (int)font.MeasureString(Text).X;
        }
    }
}
