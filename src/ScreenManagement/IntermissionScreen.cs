/*
 * Two timed screens. The nested camera screen moves a camera from a start point and look target to
 * end ones, calls a supplied callback on every update so the caller can apply the current pose,
 * and then replaces itself with the next screen. It can also open a shared pause screen.
 * CutInScreen shows a message or an image over a curtain for a fixed time. It plays its sounds
 * once each, and it grows the content in, then drops it down the screen as it leaves.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using Microsoft.Xna.Framework.Input;

namespace ScreenManagement
{
    class CameraScreens
    {
        /// <summary>
        /// Progress runs from 0 to 1 and drives both interpolations. The constructor rejects only a
        /// null next screen; the callback is invoked unchecked every update.
        /// </summary>
        private class CameraTransitionScreen : GameScreen
        {

            /// <summary>
            /// Shared by every instance, and opened only when this is non-null and the instance
            /// allows pausing.
            /// </summary>
            public static GameScreen PauseScreen;

            public readonly bool AllowPause;

            public readonly GameScreen NextScreen;
            public readonly TimeSpan CamTransitionTime;

            public readonly Vector3 CamStart, CamEnd, LookStart, LookEnd;

            private readonly Action<CameraTransitionScreen> camUpdate;

            /// <summary>
            /// Progress added per unshielded update, on the assumption of 60 updates per second.
            /// For example, a 2-second transition gives 1/120 per update, so the real duration
            /// follows the update rate, not elapsed time. A zero time span divides to infinity, and
            /// Math.Min then clamps progress to 1 on the first update.
            /// </summary>
            private readonly float CamFrame60th;

            float camTransition;

            public CameraTransitionScreen(Action<CameraTransitionScreen> camUpdateAction, GameScreen nextScreen, Vector3 camStart,
                Vector3 camEnd, Vector3 lookStart, Vector3 lookEnd, TimeSpan transitionTime, bool pauseAllowed)
            {

                if (nextScreen == null)
                    throw new ArgumentNullException();

                NextScreen = nextScreen;
                camUpdate = camUpdateAction;
                CamTransitionTime = transitionTime;

                CamStart = camStart;
                CamEnd = camEnd;
                LookStart = lookStart;
                LookEnd = lookEnd;

                CamFrame60th = (float)(1.0 / (CamTransitionTime.TotalSeconds * 60.0));

                AllowPause = pauseAllowed;

            }

            public virtual Vector3 CamPosition
            {
                get
                {
                    return Vector3.Lerp(CamStart, CamEnd, CamTransition);
                }
            }

            public virtual Vector3 LookPosition
            {
                get
                {
                    return Vector3.Lerp(LookStart, LookEnd, CamTransition);
                }
            }

            protected virtual float CamTransition
            {
                get
                {
                    return camTransition;
                }
            }

            /// <summary>
            /// Progress only advances while this screen has focus and is uncovered, so an open
            /// pause screen freezes the camera.
            /// </summary>
            public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
            {
                if(!otherScreenHasFocus && !coveredByOtherScreen)
                    camTransition = Math.Min(camTransition + CamFrame60th, 1f);

                // IsExiting stops the next screen being added again on the updates that run while
                // this screen transitions off.
                if (camTransition >= 1f && !IsExiting)
                {
                    Owner.AddScreen(NextScreen, ControllingPlayer);
                    ExitScreen();
                }

                // Runs even while paused or exiting, so the callback always sees the current
                // CamPosition and LookPosition.
                camUpdate(this);

                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }

            public override void HandleInput(InputState input)
            {
                if (AllowPause && PauseScreen != null)
                {
                    PlayerIndex index;

                    // The out index is the pad that actually pressed, so the pause screen is owned
                    // by that player.
                    if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out index)
                        || input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out index))
                        Owner.AddScreen(PauseScreen, index);
                }

                base.HandleInput(input);
            }

        }
    }
}

namespace ShadowShapes
{
	class CutInScreen : GameScreen
	{

		/// <summary>
		/// Counted down only while Active. Total time on screen is the 1-second transition on, plus
		/// this, plus the 0.75-second transition off.
		/// </summary>
		public TimeSpan OnTime = TimeSpan.FromSeconds(1.7);

		readonly bool IsMsg;
		readonly string Str;
		readonly float CStart, CEnd;



		Texture2D img;
		bool curtainSound = false, magicSound = false;
		SoundEffect sfx;

		public CutInScreen(bool isMessage, string str, float curtainStart = 0, float curtainEnd = 0)
		{

			TransitionOnTime = Utils.OneSecond;
			TransitionOffTime = Utils.HalfSecond + Utils.QuarterSecond;

			IsMsg = isMessage;
			Str = str;
			CStart = curtainStart;
			CEnd = curtainEnd;

		}


		/// <summary>
		/// Curtain value to draw. When start and end differ, it interpolates during TransitionOn,
		/// for example start 0, end 1 and alpha 0.5 give 0.5, and it holds the end value otherwise.
		/// Equal values give a fixed curtain.
		/// </summary>
		float Curtain
		{
			get
			{
				if (CStart != CEnd)
					return ScreenState != ScreenState.TransitionOn ? CEnd : MathHelper.Lerp(CStart, CEnd, TransitionAlpha);
				return CStart;
			}
		}



		public override void LoadContent()
		{
			if (!IsMsg) img = Owner.Game.Content.Load<Texture2D>(Str);
			sfx = Owner.Game.Content.Load<SoundEffect>("sfx/magical");


			base.LoadContent();
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{

			// The curtain sound is considered once, on the first update, and plays only if the
			// curtain actually moves.
			if (!curtainSound)
			{
				curtainSound = true;
				if (CStart != CEnd)
					TitleScreen.PlayCurtainSound(false);
			}

			if (ScreenState == ScreenState.Active)
			{
				// The assignment inside the condition sets the flag and yields true, so the sound
				// plays on the first Active update only.
				if (!magicSound)
					if (magicSound = true)
						sfx.Play(0.72f * TitleScreen.UserSoundSetting, 0, 0);

				if ((OnTime -= gameTime.ElapsedGameTime) <= TimeSpan.Zero)
					ExitScreen();
			}

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}


		public override void Draw(GameTime gameTime)
		{
			SpriteFont font = DrawHelper.Fonts[8];
			// Text scale stays 0 for the first half of the transition on, then grows to 1. For
			// example, alpha 0.75 gives 0.5.
			float txtMult = ScreenState == ScreenState.TransitionOn ? Math.Max(0f, (TransitionAlpha - 0.5f) * 2f) : 1f;
			// Vertical drop while leaving, which grows with the square of the transition position.
			// For example, position 0.5 moves content down 165 pixels.
			Vector2 txPos = ((ScreenState == ScreenState.TransitionOff ? TransitionPosition * TransitionPosition : 0f) * Vector2.UnitY) * 660;

			Owner.SpriteBatch.Begin();

			DrawHelper.DrawCurtain(Owner.SpriteBatch, Curtain);

			if (IsMsg)
			{
				// Two faint white copies offset by plus and minus 5 pixels frame the dark copy
				// drawn last on top.
				Owner.SpriteBatch.DrawString(font, Str, Owner.GraphicsDevice.Viewport.GetCenter() + txPos + Vector2.One * 5f, Color.White * 0.8f,
					0f, font.GetCenter(Str), txtMult, SpriteEffects.None, 0f);

				Owner.SpriteBatch.DrawString(font, Str, Owner.GraphicsDevice.Viewport.GetCenter() + txPos - Vector2.One * 5f, Color.White * 0.8f,
					0f, font.GetCenter(Str), txtMult, SpriteEffects.None, 0f);

				Owner.SpriteBatch.DrawString(font, Str, Owner.GraphicsDevice.Viewport.GetCenter() + txPos, new Color(0.1f, 0.1f, 0.1f),
					0f, font.GetCenter(Str), txtMult, SpriteEffects.None, 0f);
			}
			else
			{
				Owner.SpriteBatch.Draw(img, Owner.GraphicsDevice.Viewport.GetCenter() + txPos, null,
					Color.White, 0f, img.GetCenter(), txtMult, SpriteEffects.None, 0f);
			}

			Owner.SpriteBatch.End();

			base.Draw(gameTime);
		}
	}
}
