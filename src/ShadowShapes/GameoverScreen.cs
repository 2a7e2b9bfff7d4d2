/*
 * Shows the result of a finished game. The constructor finds every player tied for the top score,
 * copies the names and records the game, noting whether that record just unlocked Hard. Update
 * starts a looping end tune once the transition passes halfway and re-reads the names every frame.
 * Draw shows a shimmering win or tie message, the winners' names in a grid, the curtain and every
 * player's panel with the winners highlighted. Pressing select exits, stops the tune, restarts the
 * theme and, only when Hard was just unlocked, pushes a message box.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace ShadowShapes
{
    /// <summary>
    /// This screen shows the winner of the game.
    /// </summary>
    class GameoverScreen : ScreenManagement.GameScreen
    {
        /// <summary>
        /// Both offsets are measured from the viewport centre: the names sit 180 px above it and
        /// the message 50 px above it.
        /// </summary>
        private static Vector2 WinNameOffset = new Vector2(0, -180);
        private static Vector2 WinMsgOffset = new Vector2(0f, -50f);

        private static readonly string WinMsg = "is the Winner!";
        private static readonly string TieMsg = "are the Winners!";
        private static readonly string HardMsg = "You unlocked Hard difficulty! If winning seems too easy, head to the Options menu and change it up!";

        private readonly GameData GD;
        private readonly string[] Names;
        private readonly int[] WinSet;
        private readonly bool ShowHardMsg;

        private SoundEffect endSong, drum;
        private SoundEffectInstance sfi, sfid;

        public GameoverScreen(GameData gd)
        {
            this.GD = gd;
            this.TransitionOnTime = Utils.TwoSeconds;
            this.Names = new string[GD.PlayerCount];
            this.WinSet = this.getWinner();

            for(int i = 0; i < GD.PlayerCount; i++)
                this.Names[i] = GD.GetPlayerName(i);

            // HardUnlocked is read before AddGamePlayed and again after it, so ShowHardMsg is true
            // only when this game's record changed the flag from false to true.
            bool hardUnlocked = Records.HardUnlocked;
            // Extra lightning rounds are not counted: for example, 10 rounds with 2 extra
            // lightning rounds records 8.
            Records.AddGamePlayed(gd.RoundCount - gd.ExtraLightningRounds);

            this.ShowHardMsg = !hardUnlocked && Records.HardUnlocked;
        }

        /// <summary>
        /// Returns the index of every player whose score equals the maximum, in ascending order.
        /// For example, scores {3, 7, 7, 1} give {1, 2}.
        /// </summary>
        private int[] getWinner()
        {
            int max = GD.Scores.Max();
            List<int> winners = new List<int>(1);

            for(int i = 0; i < GD.PlayerCount; i++)
            {
                if(GD.Scores[i] == max)
                    winners.Add(i);
            }

            return winners.ToArray();
        }

        public override void HandleInput(ScreenManagement.InputState input)
        {
            PlayerIndex p;

            // A null player index accepts select from any controller.
            if(input.IsMenuSelect(null, out p))
            {
                ExitScreen();
                
                // sfi stays null when the game did not have media control at the halfway point, so
                // there may be no tune to stop.
                if(this.sfi != null)
                    this.sfi.Stop();

                TitleScreen.PlayThemeSong();

                if(this.ShowHardMsg)
                    this.Owner.AddScreen(new MBoxScreen(HardMsg), null);
            }

            base.HandleInput(input);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // endSong also serves as a once-only flag. It is set on the first Update past
            // TransitionAlpha 0.5, which is halfway through the two-second transition in. It is
            // set even when the tune is not played, so the load never repeats.
            if(this.endSong == null && this.TransitionAlpha > 0.5f)
            {
                TitleScreen.PlayCurtainSound(false);
                this.endSong = this.Owner.Game.Content.Load<SoundEffect>("sfx/happy woodwinds");

                if(MediaPlayer.GameHasControl)
                {
                    sfi = endSong.CreateInstance();
                    sfi.IsLooped = true;
                    // The tune plays at 30% of the user's music setting: for example, a setting of
                    // 0.8 gives a volume of 0.24.
                    sfi.Volume = TitleScreen.UserMusicSetting * 0.3f;
                    sfi.Play();

                    // The media player is stopped only inside this branch, so when the game lacks
                    // control, the user's own music is left alone.
                    MediaPlayer.Stop();
                }
            }

            // Names are re-read every frame, so any later change GD reports shows up without
            // rebuilding the screen.
            for(int i = 0; i < GD.PlayerCount; i++)
                this.Names[i] = GD.GetPlayerName(i);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            this.Owner.SpriteBatch.Begin();

            if(TransitionAlpha > 0.5f)
            {
                // the title message is drawn here
                var msg = WinSet.Length < 2 ? WinMsg : TieMsg;
                var center = Utils.GetCenter(this.Owner.GraphicsDevice.Viewport);
                // With a tie the message drops 80 px, leaving room for the names stacked above it.
                var offsetY = Vector2.UnitY * (WinSet.Length < 2 ? 0 : 80);
                var loc = center + WinMsgOffset + offsetY;
                // Four white copies surround the black text and shimmer. Each pair sits on
                // opposite sides, using intensity and 1 − intensity, so one side brightens as the
                // other dims. sin(4t) repeats about every 1.57 seconds, and the second pair runs
                // 1.99 radians ahead of the first.
                var offset1 = Vector2.One * 5.4f;
                var offset2 = Utils.InvertY2 * 6.2f;

                var intensity1 = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4);
                var intensity2 = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4 + 1.99f);

                var font = DrawHelper.Fonts[5];

                Owner.SpriteBatch.DrawString(font, msg, loc + offset1, Color.White * intensity1, 0, Utils.GetCenter(font, msg), 1, SpriteEffects.None, 0);
                Owner.SpriteBatch.DrawString(font, msg, loc - offset1, Color.White * (1 - intensity1), 0, Utils.GetCenter(font, msg), 1, SpriteEffects.None, 0);
                Owner.SpriteBatch.DrawString(font, msg, loc + offset2, Color.White * intensity2, 0, Utils.GetCenter(font, msg), 1, SpriteEffects.None, 0);
                Owner.SpriteBatch.DrawString(font, msg, loc - offset2, Color.White * (1 - intensity2), 0, Utils.GetCenter(font, msg), 1, SpriteEffects.None, 0);
                // The black copy is drawn last so it stays on top of the shimmering outline.
                Owner.SpriteBatch.DrawString(font, msg, loc, Color.Black, 0, Utils.GetCenter(font, msg), 1, SpriteEffects.None, 0);

                this.drawNames();
            }

            // The curtain amount is 0 until TransitionAlpha reaches 0.5, then rises linearly to 1:
            // for example, alpha 0.75 gives 0.5.
            DrawHelper.DrawCurtain(Owner.SpriteBatch, 2f * Math.Max(0, TransitionAlpha - 0.5f));

            for(int i = 0; i < GD.PlayerCount; i++)
            {
                DrawHelper.DrawPlayerData(
                    Owner.SpriteBatch,
                    i,
                    GD.PlayerCount,
                    this.Names[i],
                    GD.Scores[i],
                    WinSet.Contains(i) ? PlayerStatus.Selected : PlayerStatus.Watching
                );
            }

            Owner.SpriteBatch.End();

            base.Draw(gameTime);
        }

        private void drawNames()
        {
            // An empty WinSet draws no names.
            if(WinSet.Length < 1)
                return;

            // Three or four winners use Fonts[4]; one or two winners use Fonts[5].
            int fontInd = WinSet.Length > 2 ? 4 : 5;
            var font = DrawHelper.Fonts[fontInd];
            var center = WinNameOffset + Utils.GetCenter(Owner.GraphicsDevice.Viewport);
            var offsetY = Vector2.UnitY * 6;

            // BoxSize is one grid cell: 650 px wide and 1.2 line spacings tall.
            Vector2 BoxSize = new Vector2(650, font.LineSpacing * 1.2f);
            // A single winner sits at the name anchor. Two winners start 50 px higher so they can
            // stack downward. Three or more start half a cell up and left, so the names form a 2x2
            // grid around the anchor.
            Vector2 startLoc = center + (WinSet.Length <= 1 ? Vector2.Zero :
                 (WinSet.Length == 2 ? Vector2.UnitY * -50f : -BoxSize / 2));

            // Twice GetCenter's X is used as the text width, and names wider than 600 px are
            // scaled down to fit: for example, 800 px gives 0.75.
            float scale = Math.Min(1f, 600f / (Utils.GetCenter(font, Names[WinSet[0]]).X * 2));

            // A white copy 6 px lower is drawn first as a shadow, then the name in that player's
            // own colour.
            Owner.SpriteBatch.DrawString(font, Names[WinSet[0]], startLoc + offsetY, Color.White, 0, Utils.GetCenter(font, Names[WinSet[0]]), scale, SpriteEffects.None, 0);
            Owner.SpriteBatch.DrawString(font, Names[WinSet[0]], startLoc, DrawHelper.PlayerColors[WinSet[0]], 0, Utils.GetCenter(font, Names[WinSet[0]]), scale, SpriteEffects.None, 0);

            if(WinSet.Length < 2)
                return;

            var loc = startLoc;

            for(int i = 1; i < WinSet.Length; i++)
            {
                scale = Math.Min(1f, 600f / (Utils.GetCenter(font, Names[WinSet[i]]).X * 2));

                // Each position is measured from startLoc, because loc is reset after every name.
                // With two winners, i = 1 moves one cell down. With three or more, i = 1 moves one
                // cell right, and i = 2 moves one cell down; with exactly three, i = 2 is then
                // recentred horizontally. i = 3 moves one cell down and then 650 px right, giving
                // the bottom-right cell.
                loc += BoxSize * ((WinSet.Length > 2 && i == 1) ? Vector2.UnitX : Vector2.UnitY);

                if(i == 2 && WinSet.Length == 3)
                    loc.X = center.X;
                else if(i == 3)
                    loc.X += 650;

                Owner.SpriteBatch.DrawString(font, Names[WinSet[i]], loc + offsetY, Color.White, 0, Utils.GetCenter(font, Names[WinSet[i]]), scale, SpriteEffects.None, 0);
                Owner.SpriteBatch.DrawString(font, Names[WinSet[i]], loc, DrawHelper.PlayerColors[WinSet[i]], 0, Utils.GetCenter(font, Names[WinSet[i]]), scale, SpriteEffects.None, 0);

                loc = startLoc;
            }
        }
    }
}
