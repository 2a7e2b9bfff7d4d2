/*
 * Lets up to four controllers join: A joins a controller, and A again from a controller that has
 * joined finishes selection. Cancel from a joined controller unjoins it, and cancel from an
 * unjoined controller backs out of the screen. Finishing with all four joined goes straight to
 * ComSelectMenuScreen.StartRoundSelect; otherwise a ComSelectMenuScreen is pushed with the same
 * selection array, and in both cases this screen exits. Update refreshes the controller labels and
 * plays the curtain sound once. Draw slides and fades the four panels in while the curtain opens.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace ShadowShapes.Menus
{
    /// <summary>
    /// An intermediary screen between OptionsMenu and 
    /// SelectRoundScreen. The user can decide how many
    /// players this game will be played with, and what
    /// computer player objects (if any) will be included
    /// in the list of players
    /// </summary>
    class PlayerSelectScreen : ScreenManagement.GameScreen
    {
        // confirm title on top, instructions below it
        private static readonly string Title = "Select Players";
        private static readonly string Message = "Press A to Join or Start Playing";
        private static readonly Vector2 TitlePos = new Vector2(640, 170);

        // display info for players
        private static Rectangle PlayerSlotRect = new Rectangle(150, 520, 144, 134);
        /// <summary>
        /// Both offsets are measured from a slot's centre: the "Controller" label sits 130 px above
        /// it and the name 90 px above it.
        /// </summary>
        private static Vector2 NameOffset = new Vector2(0, -90);
        private static Vector2 ControllerOffset = new Vector2(0, -130);

        /// <summary>
        /// Places the A button icon 262 px left of the screen centre, beside the message.
        /// </summary>
        private static Vector2 ABtnOffset = new Vector2(-262, 0);

        // values that use PlayerSlot Rect
        private readonly bool[] Selected = new bool[4];
        private readonly Rectangle[] PlayerRects = new Rectangle[4];
        private readonly string[] ControllerNames = new string[4];

        private Texture2D check; // gets drawn if selected
        private bool playedCurtain = false;

        public PlayerSelectScreen()
        {
            // PlayerSlotRect's centre X is 150 + 72 = 222, so gap = (1280 − 444) / 3 = 278. That
            // puts the slots at X = 150, 428, 706 and 984, with centres from 222 to 1056, roughly
            // symmetric across the 1280 px width.
            int gap = (1280 - 2 * PlayerSlotRect.Center.X) / 3;
            var slot = PlayerSlotRect;

            for(int i = 0; i < 4; i++)
            {
                this.PlayerRects[i] = slot;
                // This is only an initial label; Update replaces all four every frame.
                this.ControllerNames[i] = "Controller " + (PlayerIndex) i;

                slot.X += gap;
            }

            this.TransitionOnTime = Utils.OneSecond;
            this.TransitionOffTime = Utils.QuarterSecond;
        }

        public override void HandleInput(ScreenManagement.InputState input)
        {
            PlayerIndex p;

            bool done = false, back = false;

            // Controllers are checked in index order. A finishing A press breaks the loop, so
            // later controllers' input that frame is not processed.
            for(int i = 0; i < 4; i++)
            {
                if(input.IsMenuSelect((PlayerIndex) i, out p))
                {
                    if(this.Selected[i])
                    {
                        done = true;
                        break;
                    }
                    else
                        this.Selected[i] = true;
                }
                else if(input.IsMenuCancel((PlayerIndex) i, out p))
                {
                    if(!this.Selected[i])
                        back = true;
                    else
                        this.Selected[i] = false;
                }
            }

            // Finishing takes precedence over backing out when both happened in the same frame.
            if(done)
                this.doneSelectingPlayers();
            else if(back)
                base.ExitScreen();

            base.HandleInput(input);
        }

        private void doneSelectingPlayers()
        {
            int count = 0;

            for(int i = 0; i < 4; i++)
                if(this.Selected[i])
                    count++;

            // Finishing requires a joined controller, so count is at least 1 here; only a full
            // table of four skips ComSelectMenuScreen.
            if(count == 4)
                ComSelectMenuScreen.StartRoundSelect(this, this.Selected);
            else
                this.Owner.AddScreen(new ComSelectMenuScreen(this.Selected), null);

            // Exits in both branches, after the next screen has been added or started.
            base.ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if(!playedCurtain)
                TitleScreen.PlayCurtainSound(playedCurtain = true);

            for(int i = 0; i < 4; i++)
                ControllerNames[i] = this.getControllerName((PlayerIndex) i);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        private string getControllerName(PlayerIndex i)
        {
            // A disconnected pad is reported first. Otherwise the signed-in gamer's gamertag is
            // used, or, with no gamer, the PlayerIndex name such as "One".
            if(!GamePad.GetState(i).IsConnected)
                return "Disconnected";

            SignedInGamer g = Gamer.SignedInGamers[i];

            if(g == null)
                return "" + i;

            return g.Gamertag;
        }

        public override void LoadContent()
        {
            check = Owner.Game.Content.Load<Texture2D>("checkmark");

            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            Vector2 center = Utils.GetCenter(Owner.GraphicsDevice.Viewport);
            Color col = new Color(Vector3.One * 0.02f);
            Color invCol = new Color(Vector3.One * 0.94f);

            Owner.SpriteBatch.Begin();

            if(this.TransitionAlpha > 0.5f)
            {
                // fade maps TransitionAlpha 0.5–1 to 0–1. The message uses fade squared, so it
                // appears later: alpha 0.75 gives fade 0.5 and a message factor of 0.25.
                var fade = 2 * (this.TransitionAlpha - 0.5f);
                
                // A light copy 4 px lower is drawn first as a shadow, then the dark title on top.
                Owner.SpriteBatch.DrawString(DrawHelper.Fonts[5], Title, TitlePos + Vector2.UnitY * 4, invCol * 0.8f * fade, 0, Utils.GetCenter(DrawHelper.Fonts[5], Title), 1, SpriteEffects.None, 0);
                Owner.SpriteBatch.DrawString(DrawHelper.Fonts[5], Title, TitlePos, col * fade, 0, Utils.GetCenter(DrawHelper.Fonts[5], Title), 1, SpriteEffects.None, 0);
                Owner.SpriteBatch.DrawString(DrawHelper.Fonts[3], Message, center + Vector2.One * 2.4f, invCol * 0.6f * (fade * fade), 0, Utils.GetCenter(DrawHelper.Fonts[3], Message), 1, SpriteEffects.None, 0);
                Owner.SpriteBatch.DrawString(DrawHelper.Fonts[3], Message, center - Vector2.One * 2.4f, invCol * 0.6f * (fade * fade), 0, Utils.GetCenter(DrawHelper.Fonts[3], Message), 1, SpriteEffects.None, 0);
                Owner.SpriteBatch.DrawString(DrawHelper.Fonts[3], Message, center, col * (fade * fade), 0, Utils.GetCenter(DrawHelper.Fonts[3], Message), 1, SpriteEffects.None, 0);

                DrawHelper.DrawButton(Owner.SpriteBatch, Buttons.A, center + ABtnOffset, 1, Color.White * fade);

                for(int i = 0; i < 4; i++)
                    this.drawOne(i, fade, ref col, ref invCol);
            }

            // The curtain amount 2·|0.5 − alpha| is 1 at alpha 0 or 1 and 0 at alpha 0.5; no
            // curtain is drawn while transitioning off.
            if(ScreenState != ScreenManagement.ScreenState.TransitionOff)
                DrawHelper.DrawCurtain(Owner.SpriteBatch, 2 * Math.Abs(0.5f - TransitionAlpha));

            Owner.SpriteBatch.End();

            base.Draw(gameTime);
        }

        private void drawOne(int i, float alph, ref Color col, ref Color invCol)
        {
            // Panels slide up from 360 px below their slots as alph goes from 0 to 1: for example,
            // alph 0.5 leaves them 180 px low.
            Vector2 upDown = new Vector2(0, (1 - alph) * 360);
            Vector2 shadowDrop = Vector2.UnitY * 3;

            // The 6 px border pieces come from Utils' shared scratch array RectangleBorderTmp.
            // Each piece is shifted by the same slide offset before drawing.
            foreach(Rectangle rect in Utils.GetRectangleBorders(PlayerRects[i], 6, Utils.RectangleBorderTmp))
            {
                var shifted = rect;
                shifted.Y += (int) upDown.Y;

                Owner.SpriteBatch.Draw(Utils.Pixel(Owner.GraphicsDevice),
                        shifted, col * alph);
            }
            
            // draw text
            Vector2 pos = upDown + new Vector2(PlayerRects[i].Center.X, PlayerRects[i].Center.Y);
            
            var font = DrawHelper.Fonts[2];
            Owner.SpriteBatch.DrawString(font, "Controller", pos + ControllerOffset + shadowDrop, invCol * (alph * alph), 0, Utils.GetCenter(font, "Controller"), 1, SpriteEffects.None, 0);
            Owner.SpriteBatch.DrawString(font, "Controller", pos + ControllerOffset, col * alph, 0, Utils.GetCenter(font, "Controller"), 1, SpriteEffects.None, 0);

            // Names of 8 or more characters switch to Fonts[1]: "Disconnected" (12) uses it, while
            // "One" stays on Fonts[2].
            if(ControllerNames[i].Length >= 8)
                font = DrawHelper.Fonts[1];

            Owner.SpriteBatch.DrawString(font, ControllerNames[i], pos + NameOffset + shadowDrop, invCol * (alph * alph), 0, Utils.GetCenter(font, ControllerNames[i]), 1, SpriteEffects.None, 0);
            Owner.SpriteBatch.DrawString(font, ControllerNames[i], pos + NameOffset, col * alph, 0, Utils.GetCenter(font, ControllerNames[i]), 1, SpriteEffects.None, 0);

            // The checkmark is centred on the slot centre and slides with the panel.
            if(this.Selected[i])
                Owner.SpriteBatch.Draw(this.check, pos, null, Color.White * alph, 0, Utils.GetCenter(this.check), 1, SpriteEffects.None, 0);
        }
    }
}
