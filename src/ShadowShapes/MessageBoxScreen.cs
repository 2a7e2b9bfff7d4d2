/*
 * A popup that shows a message in a bordered box, centred over a faded backdrop, and closes on any
 * select or cancel input. LoadContent measures the message and derives the text position and box
 * rectangles, so Draw relies on LoadContent having run first. MBoxScreen is a variant that is not
 * a popup: it draws a curtain behind the box and, as it starts to exit, queues a
 * WaitForTransitionScreen for itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

namespace ShadowShapes
{
    class MessageBoxScreen : GameScreen
    {
        public Color BackgroundFadeColor = Color.White * .62f;
        /// <summary>
        /// Each box gets a random tint between 20% and 80% of the way from LemonChiffon to Thistle.
        /// </summary>
        public Color BoxBackground = Color.Lerp(Color.LemonChiffon, Color.Thistle, .2f + .6f * Utils.RandomFloat());
        public Color TextColor = new Color(Vector3.One * .15f);   

        protected readonly string OriginalString;
        protected Rectangle InnerRect, OuterRect;

        public MessageBoxScreen(string message)
        {
            // ModMessage is passed by ref to the measuring call, which may replace it;
            // OriginalString keeps the text as it was given.
            ModMessage = OriginalString = message;
            IsPopup = true;
            TransitionOnTime = TransitionOffTime = Utils.QuarterSecond;

            MaxWidth = 742;
        }

        public float MaxWidth { get; protected set; }

        #region Private data
        private string ModMessage;
        private SpriteFont Font;
        private Vector2 MessageLoc;
        private Vector2 MessageSize;
        private Texture2D background;
        #endregion

        #region TMethods
        public override void LoadContent()
        {
            background = Utils.Pixel(Owner.GraphicsDevice);
            LoadTextData(Owner.Game.Content.Load<SpriteFont>("mainfont1"));
            base.LoadContent();
        }

        protected void LoadTextData(SpriteFont fontAsset)
        {
            Font = fontAsset;
            MessageSize = TextUtils.TextBox.MeasureTextBox(Font, ref ModMessage, MaxWidth, 0);
            

            // Centres the text. For example, a 1280×720 viewport and a 400×100 message give a
            // position of (440,310). Inflating by 30 and 16 on each side then makes OuterRect
            // (410,294,460,132), while InnerRect keeps the text bounds.
            InnerRect = OuterRect = new Rectangle(
                    (int)((Owner.GraphicsDevice.Viewport.Width - MessageSize.X) / 2),
                    (int)((Owner.GraphicsDevice.Viewport.Height - MessageSize.Y) / 2),
                    (int)MessageSize.X, (int)MessageSize.Y);
            MessageLoc = new Vector2(OuterRect.X, OuterRect.Y);
            OuterRect.Inflate(30, 16);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex index;
            if (input.IsMenuSelect(ControllingPlayer, out index) || input.IsMenuCancel(ControllingPlayer, out index))
            {
                ExitScreen();
            }
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            Owner.SpriteBatch.Begin();

            // Squaring the alpha makes the backdrop lag behind the box while it fades in.
            float alpha = TransitionAlpha * TransitionAlpha;
            Utils.FillViewport(Owner.SpriteBatch, BackgroundFadeColor * alpha);
            Owner.SpriteBatch.Draw(Utils.Pixel(Owner.GraphicsDevice),
                    OuterRect, BoxBackground * TransitionAlpha);

            // Draws a 3-pixel border around OuterRect, filling the shared static borderTmp array
            // instead of allocating a new one each frame.
            foreach (Rectangle r in Utils.GetRectangleBorders(OuterRect, 3, borderTmp))
            {
                Owner.SpriteBatch.Draw(Utils.Pixel(Owner.GraphicsDevice),
                    r, TextColor * .7f);
            }

            DrawText(ModMessage, Font);

            Owner.SpriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the measured message at MessageLoc, fading with the transition. Subclasses can
        /// override this to change how the text is drawn.
        /// </summary>
        protected virtual void DrawText(string measuredTextMsg, SpriteFont font)
        {
            Owner.SpriteBatch.DrawString(font, ModMessage, MessageLoc, TextColor * TransitionAlpha);
        }
        #endregion

        //hold off allocations:
        private static readonly Rectangle[] borderTmp = new Rectangle[4];
    }

    class MBoxScreen : MessageBoxScreen
    {
        public MBoxScreen(string msg)
            : base(msg)
        {
            IsPopup = false;
            TransitionOnTime = Utils.HalfSecond;
            TransitionOffTime = Utils.ThirdSecond;
        }

        public MBoxScreen(string msg, Color textColor)
            : this(msg)
        {
            TextColor = textColor;
        }

        public override void HandleInput(InputState input)
        {
            // Captured before the base handler runs, so the wait screen is added only on the frame
            // the exit begins.
            bool wasExiting = IsExiting;

            base.HandleInput(input);

            //we want to use the transition off time, but want it to to be the preferred screen:
            if (IsExiting && !wasExiting && TransitionOffTime > TimeSpan.Zero)
                Owner.AddScreen(new WaitForTransitionScreen(this, null), null);
        }

        public override void Draw(GameTime gameTime)
        {
            Owner.SpriteBatch.Begin();
            // The curtain's amount is the inverse of the transition alpha.
            DrawHelper.DrawCurtain(Owner.SpriteBatch, 1f - TransitionAlpha);
            Owner.SpriteBatch.End();

            base.Draw(gameTime);
        }
    }

}
