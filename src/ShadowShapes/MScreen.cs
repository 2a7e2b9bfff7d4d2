/*
 * Restyles the shared MenuScreen for the game's menus with a dark title, a fixed title height, its
 * own font and a curtain drawn over the menu during transitions. Input adds a click sound when the
 * selection moves and a controller pulse on select or cancel. Update plays a curtain sound once as
 * the screen first appears. Entry layout drops the base class's sideways slide, so entries hold
 * still while the curtain covers and uncovers them.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace ShadowShapes
{
    class MScreen : MenuScreen
    {
        protected SoundEffect MenuClick;
        protected bool playSound = true;

        public MScreen(string title)
            : base(title)
        {
            TitleColor = new Color(Vector3.One * .05f);
            TitleHeight = 250;
            MenuFont = DrawHelper.Fonts[4];

            TransitionOnTime = Utils.OneSecond;
            TransitionOffTime = Utils.TenthSecond;
        }

        public override void LoadContent()
        {
            MenuClick = this.Owner.Game.Content.Load<SoundEffect>("sfx/click");
            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            // Comparing the index before and after base handling means the click sounds only when
            // up or down actually moved the selection; in a one-entry menu the index wraps back to
            // itself and stays silent.
            int oldIndex = SelectedIndex;
            base.HandleInput(input);
            if (oldIndex != SelectedIndex)
                MenuClick.Play(TitleScreen.UserSoundSetting * .8f, 0, 0);

            // Select is tested first; when it is true the cancel check is skipped and playerIndex
            // comes from the select.
            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex)
                || input.IsMenuCancel(ControllingPlayer, out playerIndex))
                Vibrator.Pulse(playerIndex, Utils.HalfSecond);

        }

        public override void Draw(GameTime gameTime)
        {
            // The menu is hidden for the first half of the fade in; at TransitionAlpha 0.3, for
            // example, only the curtain is drawn.
            if (TransitionAlpha > .5f || ScreenState == ScreenManagement.ScreenState.TransitionOff)
                base.Draw(gameTime);
            DrawScene();
        }

        protected virtual void DrawScene()
        {
            Owner.SpriteBatch.Begin();
            // The curtain value is 2*|0.5 - alpha|: 1 at alpha 0, 0 at alpha 0.5 and 1 again at
            // alpha 1, held at 1 while transitioning off. It uses its own batch after the menu's,
            // so it lies on top.
            if (ScreenState != ScreenManagement.ScreenState.TransitionOff)
                DrawHelper.DrawCurtain(Owner.SpriteBatch, 2 * Math.Abs(.5f - TransitionAlpha));
            else
                DrawHelper.DrawCurtain(Owner.SpriteBatch, 1);
            Owner.SpriteBatch.End();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Only the first qualifying update plays the sound; the Hidden branch runs only when
            // this test fails.
            if (playSound && TransitionPosition < 1 && !coveredByOtherScreen)
            {
                playSound = false;
                TitleScreen.PlayCurtainSound(true);
            }
            else if (this.ScreenState == ScreenManagement.ScreenState.Hidden)
                playSound = false;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        protected override void UpdateMenuEntryLocations()
        {
            Vector2 position = new Vector2(0f, TitleHeight);

            // update each menu entry's location in turn
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                position.X = this.Owner.GraphicsDevice.Viewport.Width / 2;
                {
                    //menu items are centered by default, but 
                    if (!MenuEntries[i].CenterScaleOrigin)
                        position.X -= MenuEntries[i].GetWidth(this) / 2;
                }

                // set the entry's position
                MenuEntries[i].Position = position;
                position.Y += MenuEntries[i].GetHeight(this);
            }
        }

        protected override void DrawMenuTitle(GameTime gt)
        {
            SpriteFont font = (MenuFont == null) ? Owner.Font : MenuFont;
            float alpha = TransitionAlpha;

            // Shadow layer: white, 4 pixels lower, faded by alpha cubed so it vanishes faster than
            // the title (alpha 0.5 gives 0.125). Neither layer slides vertically as the base title
            // does.
            Owner.SpriteBatch.DrawString(font, menuTitle,
                new Vector2(Owner.GraphicsDevice.Viewport.Width / 2f, TitleHeight / 2 + 4), Color.White * (alpha * alpha * alpha),
                0, font.GetCenter(menuTitle), 1.3f, SpriteEffects.None, 0);

            Owner.SpriteBatch.DrawString(font, menuTitle,
                new Vector2(Owner.GraphicsDevice.Viewport.Width / 2f, TitleHeight / 2), TitleColor * alpha,
                0, font.GetCenter(menuTitle), 1.3f, SpriteEffects.None, 0);
        }
    }
}
