/*
 * Shows the tutorial image behind a fading curtain until select or cancel is pressed, or another
 * screen covers it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

namespace ShadowShapes.Menus
{
	class TutorialScreen : GameScreen
	{
		public TutorialScreen()
		{
			TransitionOnTime = Utils.OneSecond+Utils.TenthSecond;
		}
		
		Texture2D TutorialImg;
		public override void HandleInput(InputState input)
		{
			PlayerIndex index;
			if (input.IsMenuSelect(ControllingPlayer, out index) || input.IsMenuCancel(ControllingPlayer, out index)) ExitScreen();
			// Otherwise someone pressed keys, so ignore it.
			base.HandleInput(input);
		}
		public override void LoadContent()
		{
			TutorialImg = Owner.Game.Content.Load<Texture2D>("tutorial");
			TitleScreen.PlayCurtainSound(true);
			base.LoadContent();
		}
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			if (coveredByOtherScreen) ExitScreen();
			// Eases the background intensity a quarter of the remaining way toward zero each
			// update.
			Game1.BackgroundIntensity += (0 - Game1.BackgroundIntensity) / 4;
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}
		public override void Draw(GameTime gameTime)
		{
			// posneg runs -1 to 1 as TransitionAlpha runs 0 to 1; at 0.75 it is 0.5, giving image
			// alpha 0.5 and curtain 0.5, so the curtain is full at both ends and clear at the
			// midpoint.
			float posneg = 2*(TransitionAlpha-0.5f),
			      imageAlpha = Math.Max(0, posneg),
			      curtain = Math.Abs(posneg);
			Owner.SpriteBatch.Begin();
			Owner.SpriteBatch.Draw(TutorialImg, Owner.GraphicsDevice.Viewport.GetCenter(), null, Color.White * imageAlpha, 0, TutorialImg.GetCenter(), 1, SpriteEffects.None, 0);
			DrawHelper.DrawCurtain(Owner.SpriteBatch, curtain);
			Owner.SpriteBatch.End();
			base.Draw(gameTime);
		}
	}
}
