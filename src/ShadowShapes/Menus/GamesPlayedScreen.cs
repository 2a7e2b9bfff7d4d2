/*
 * Shows a table of games played for each unlocked round length, with separate easy and hard
 * counts, closing on menu select or cancel. Each input pass pulls the global background intensity
 * toward -0.1. Draw turns the transition alpha into a curtain value and a text alpha, then draws
 * the heading, the column headers and one row per unlocked length. The curtain goes on last so it
 * covers everything else. Rows are placed by their round-length index, so a locked length leaves
 * an empty row.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ShadowShapes.Menus {
    internal class GamesPlayedScreen : ScreenManagement.GameScreen {
        /// <summary>
        /// Scales a string's center offset: zeroing X anchors the text's left end at the column X,
        /// while Y stays centered.
        /// </summary>
        private static readonly Vector2 AlignLeft = new Vector2(0, 1);
        /// <summary>
        /// Doubles the X of the center offset, which puts the right end on the column X when that
        /// offset is half the width; the numbers then line up on the right.
        /// </summary>
        private static readonly Vector2 AlignRight = new Vector2(2, 1);

        /// <summary>
        /// Header anchors for the three columns; data rows are offset downward from these.
        /// </summary>
        private static Vector2 LeftColPos = new Vector2(200, 265), EasyColPos = new Vector2(840, 265), HardColPos = new Vector2(1080, 265);

        public GamesPlayedScreen() {
            TransitionOnTime = Utils.OneSecond;
        }

        public override void HandleInput(ScreenManagement.InputState input) {
            PlayerIndex pIndex;
            if (input.IsMenuSelect(ControllingPlayer, out pIndex) || input.IsMenuCancel(ControllingPlayer, out pIndex))
                ExitScreen();

            // Moves intensity a tenth of the way toward -0.1 on each call, for example 0 to -0.01
            // to -0.019.
            Game1.BackgroundIntensity += -(0.1f + Game1.BackgroundIntensity) / 10.0f;

            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime) {

            // a maps TransitionAlpha 0..1 onto -1..1. The text shows only in the second half, and
            // the curtain is 1 at both ends and 0 at the midpoint.
            float a = (2 * (TransitionAlpha - 0.5f)), curtain = Math.Abs(a), textAlpha = Math.Max(0, a);

            Owner.SpriteBatch.Begin();
            string head = "Games Played";
            Owner.SpriteBatch.DrawString(DrawHelper.Fonts[5], head,
                                         new Vector2(640, 140),
                                         Color.White * textAlpha,
                                         0f,
                                         Utils.GetCenter(DrawHelper.Fonts[5], head),
                                         1f,
                                         SpriteEffects.None,
                                         0f);

            drawHeaders(textAlpha);

            // Row index i also sets the vertical position, so skipped locked lengths leave gaps.
            for (int i = 0; i < RoundsMenuScreen.MaxRoundLengths; i++) {
                if (Records.UnlockedRoundIndex(i)) {
                    drawInfo(i, textAlpha);
                }
            }

            // Drawn last so it covers the text while the value is high.
            DrawHelper.DrawCurtain(Owner.SpriteBatch, curtain);
            Owner.SpriteBatch.End();

            base.Draw(gameTime);
        }


        private void drawHeaders(float a) {
            string left = "Length", easy = "Easy", hard = "Hard";
            SpriteFont font = DrawHelper.Fonts[4];

            Owner.SpriteBatch.DrawString(font, left, LeftColPos, Color.White * a, 0f, Utils.GetCenter(font, left) * AlignLeft, 1f, SpriteEffects.None, 0f);
            Owner.SpriteBatch.DrawString(font, easy, EasyColPos, Color.White * a, 0f, Utils.GetCenter(font, easy) * AlignRight, 1f, SpriteEffects.None, 0f);
            Owner.SpriteBatch.DrawString(font, hard, HardColPos, Color.White * a, 0f, Utils.GetCenter(font, hard) * AlignRight, 1f, SpriteEffects.None, 0f);
        }

        private void drawInfo(int row, float a) {
            // The true flag feeds the easy column and false feeds the hard column.
            string rlength = RoundsMenuScreen.RoundLengths[row] + " Rounds", easyCount = "" + Records.GetGamesPlayed(row, true), hardCount = "" + Records.GetGamesPlayed(row, false);
            SpriteFont font = DrawHelper.Fonts[3];

            // Starts below the header by its line spacing minus 12, then steps by the row font's
            // spacing minus 8; with spacings of 40 and 30, row 2 sits 28 + 2*22 = 72 below.
            var rowPos = Vector2.UnitY * (DrawHelper.Fonts[4].LineSpacing - 12 + row * (font.LineSpacing - 8));

            Owner.SpriteBatch.DrawString(font, rlength, LeftColPos + rowPos, Color.White * a, 0f, Utils.GetCenter(font, rlength) * AlignLeft, 1f, SpriteEffects.None, 0f);
            Owner.SpriteBatch.DrawString(font, easyCount, EasyColPos + rowPos, Color.White * a, 0f, Utils.GetCenter(font, easyCount) * AlignRight, 1f, SpriteEffects.None, 0f);
            Owner.SpriteBatch.DrawString(font, hardCount, HardColPos + rowPos, Color.White * a, 0f, Utils.GetCenter(font, hardCount) * AlignRight, 1f, SpriteEffects.None, 0f);
        }
    }
}
