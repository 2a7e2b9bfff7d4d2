/*
 * Shows a credits screen that closes on either menu select or cancel, and eases the global
 * background intensity toward zero on every input pass. Drawing follows the transition: the
 * curtain value dips to zero halfway through the transition and rises back to one at its end, and
 * the credits are drawn only in the second half. The credit text goes through one shared options
 * object, so its color is changed before each of three passes: two offset shadow passes and a
 * white pass on top.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TextUtils;

namespace ShadowShapes.Menus {
    internal class CreditScreen : ScreenManagement.GameScreen {
        /// <summary>
        /// Reused for every pass in drawCredits, which overwrites Color each time, so the value set
        /// here is replaced on the first draw.
        /// </summary>
        private TextBox.TextBoxOptions TBO = new TextBox.TextBoxOptions(false, TextAlignments.Center, Color.White, -7);

        public CreditScreen() {
            // Fades in over one second but closes at once, because the off-transition is zero.
            TransitionOnTime = Utils.OneSecond;
            TransitionOffTime = TimeSpan.Zero;
        }

        public override void HandleInput(ScreenManagement.InputState input) {
            PlayerIndex pIndex;
            if (input.IsMenuCancel(ControllingPlayer, out pIndex) || input.IsMenuSelect(ControllingPlayer, out pIndex)) {
                ExitScreen();
            }

            // Moves intensity 5% of the way to zero on each call, for example 1.0 to 0.95 to
            // 0.9025; this runs even on the call that exits.
            Game1.BackgroundIntensity += (-Game1.BackgroundIntensity) * 0.05f;

            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime) {

            // Maps TransitionAlpha onto the distance from the midpoint: 0 and 1 give 1, 0.5 gives
            // 0, and 0.75 gives 0.5.
            float localAlpha = Math.Abs(TransitionAlpha - 0.5f) * 2;
            Owner.SpriteBatch.Begin();
            // Credits appear only once the curtain value is rising again, so text never shows
            // during the first half.
            if (TransitionAlpha > 0.5f)
                drawCredits();

            // Drawn after the credits in the same batch, so the curtain lies over the text.
            DrawHelper.DrawCurtain(Owner.SpriteBatch, localAlpha);
            Owner.SpriteBatch.End();

            base.Draw(gameTime);
        }

        private void drawCredits() {
            Rectangle area = Owner.GraphicsDevice.Viewport.Bounds;
            // Shrinks the viewport by 128 on each side and 72 on top and bottom, so a 1280x720
            // viewport gives a 1024x576 box at (128, 72).
            area.Inflate(-128, -72);

            // The two shadow boxes sit 2 pixels up-left and 2 pixels down-right of the text box.
            Rectangle shadowArea1 = area, shadowArea2 = area;
            shadowArea1.X -= 2;
            shadowArea1.Y -= 2;

            shadowArea2.X += 2;
            shadowArea2.Y += 2;

            // Both shadow passes use 60% black and are drawn first, so the white pass covers their
            // centers.
            TBO.Color = Color.Black * 0.6f;
            TextBox.DrawTextBox(Owner.SpriteBatch, DrawHelper.Fonts[1], Creds, shadowArea1, TBO);
            TextBox.DrawTextBox(Owner.SpriteBatch, DrawHelper.Fonts[1], Creds, shadowArea2, TBO);

            // Reset after the shadow passes, since TBO keeps whatever color was set last.
            TBO.Color = Color.White;
            TextBox.DrawTextBox(Owner.SpriteBatch, DrawHelper.Fonts[1], Creds, area, TBO);
        }

        /// <summary>
        /// Built once from the title screen's title, a blank line and the credit lines; the lines
        /// end in a mix of "\n" and "\r\n".
        /// </summary>
        public static string Creds =
            TitleScreen.Title + "\n\n" +
            "Game Designed by Bluefield Studio (C) 2013\r\n" +
            "@bluefieldstudio        bluefieldstudio.example\r\n" +
            "\r\n" +
            "- Visual Design -\r\n" +
            "Alex Carter, Sam Rivera, Jordan Blake\r\n" +
            "\r\n" +
            "- Programming -\r\n" +
            "Alex Carter\r\n" +
            "\r\n" +
            "- Sound Design -\r\n" +
            "Alex Carter\r\n" +
            "\r\n" +
            "- Testing & Quality Assurance -\r\n" +
            "Alex Carter, Sam Rivera\r\n" +
            "\r\n" +
            "Please keep in touch - we need your feedback!\r\n";
    }
}
