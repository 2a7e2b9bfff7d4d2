/*
 * Draws a menu entry whose opacity depends on its vertical position: it fades out just below the
 * title area and across the screen's bottom margin. It also pulses in size while selected.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace ScreenManagement {
    public class ScrollingMenuEntry : MenuEntry {
        public ScrollingMenuEntry(string text):base(text) {}

        public float GetAlpha(MenuScreen screen) {
            float viewHeight, alpha;
            var scrollingScreen = screen as ScrollingMenuScreen;

            viewHeight = screen.Owner.GraphicsDevice.Viewport.Height;

            alpha = screen.TransitionAlpha * screen.TransitionAlpha; // Quadratic falloff for nicer animation

            if ((Position.Y < 0.75f * screen.TitleHeight) || (Position.Y >= viewHeight)) { // Off the top or below the screen
                alpha *= 0;
            } else if (Position.Y < screen.TitleHeight) {
                // Fade-in window from 3/4 to 1 of TitleHeight
                alpha *= (Position.Y - 0.75f * screen.TitleHeight) / (0.25f * screen.TitleHeight);
            } else if (scrollingScreen != null && (Position.Y > viewHeight - scrollingScreen.BottomMargin)) {
                // Linear fade across the bottom margin. With viewHeight 720, BottomMargin 100 and
                // Y 670, alpha is multiplied by 1 - (670 - 620) / 100 = 0.5.
                alpha *= 1 - (Position.Y - (viewHeight - scrollingScreen.BottomMargin)) / scrollingScreen.BottomMargin;
            }

            return alpha;
        }

        public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime) {
            Color col;
            float scale;
            Vector2 origin;

            col = isSelected ? Color.Yellow : Color.White;
            scale = 1;

            if (isSelected) {
                const int halfPeriod = 500;

                // Milliseconds is the 0–999 part of total time, so delta falls from 500 to 0 and
                // rises back to 499 each second. Scale therefore swings between 1.11 and 1, and is
                // smallest at the half-second mark.
                int delta = Math.Abs(gameTime.TotalGameTime.Milliseconds - halfPeriod);
                scale += 0.11f * (delta) / halfPeriod;
            }

            col *= GetAlpha(screen);
            // An origin at half the line spacing centres the text vertically on Position.Y.
            origin = new Vector2(0, screen.Owner.Font.LineSpacing / 2);
            screen.Owner.SpriteBatch.DrawString(screen.Owner.Font, Text, Position, col, 0, origin, scale, SpriteEffects.None, 0);
        }
    }
}
