/*
 * A menu entry that draws its text five times. Four offset copies in a faded shadow colour come
 * first, and their distance and strength grow with selectionFade; the real text is drawn last, on
 * top. The entry temporarily swaps SelectedColor and Position so it can reuse the base drawing,
 * and it restores both at the end.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace ShadowShapes
{
    class MEntry : ScreenManagement.MenuEntry
    {
        protected Color ShadowColor = Color.White * 0.72f;

        public MEntry(string text) : base(text)
        {
            SelectedColor = new Color(0.1f, 0.1f, 0.1f);
            DeselectedColor = Color.Black;
            FadeOutFactor = 2f;
            FadeInFactor = 4.25f;
            // Scales from 1.15 for text of 4 characters or fewer down to 1.025 at 24 or more
            // characters. For example, 14 characters gives t = 0.5 and a scale of 1.0875.
            FadeScale = MathHelper.Lerp(.15f + 1f, .025f + 1f, MathHelper.Clamp((text.Length - 4) / 20f, 0f, 1f));
        }

        public override void Draw(ScreenManagement.MenuScreen screen, bool isSelected,
                                                               GameTime gameTime)
        {
            Color origColor = SelectedColor;
            // The offset is taken before the clamp on the next line, so at a fade of 0 all four
            // shadow copies sit exactly on the text.
            Vector2 shadowOffset = Vector2.One * 6f * selectionFade;
            Vector2 origPosition = Position;

            selectionFade = Math.Max(selectionFade, .01f);
            // Squaring the fade makes the shadow strengthen late; a fade of 0.5 gives ShadowColor
            // × 0.25.
            SelectedColor = ShadowColor * (selectionFade * selectionFade);
            Position += shadowOffset;
            base.Draw(screen, isSelected, gameTime);

            Position -= 2 * shadowOffset;
            base.Draw(screen, isSelected, gameTime);

            // The last two shadow copies use the offset scaled by Utils.InvertY2, placed on either
            // side of the original position.
            Position = origPosition + shadowOffset * Utils.InvertY2;
            base.Draw(screen, isSelected, gameTime);

            Position = origPosition - shadowOffset * Utils.InvertY2;
            base.Draw(screen, isSelected, gameTime);

            // Restored before the final draw so the real text uses the entry's own colour and
            // place.
            SelectedColor = origColor;
            Position = origPosition;
            base.Draw(screen, isSelected, gameTime);
        }
    }

}
