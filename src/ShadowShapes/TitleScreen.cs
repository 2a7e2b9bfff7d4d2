/*
 * The title screen plays a 3.5-second logo intro, opens the curtain, and shows a pulsing title
 * until a select press opens the main menu. It also holds the static user settings and sounds that
 * other screens read. LoadContent must run first: it loads the settings before starting the theme,
 * so the music volume uses the saved value, and it fills the static sound effects that
 * PlayCurtainSound and other screens depend on. The settings persist to isolated storage as two
 * floats and a byte.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ScreenManagement;
using ShadowShapes.Menus;
using Microsoft.Xna.Framework.GamerServices;

namespace ShadowShapes
{
	class TitleScreen : GameScreen
	{

		#region Properties



		/// <summary>
		/// Kept in 0 to 1 by LoadSettings and scaled by TitleMusicMult when applied.
		/// </summary>
		public static float UserMusicSetting = 1f;

		public static float UserSoundSetting = 1f;

		/// <summary>
		/// Saved as a byte, so only values 0 to 255 survive a round trip.
		/// </summary>
		public static int DifficultySetting = 0;
		public static readonly string Title = "Flippin' Shadows";
		private static string SettingsFile = "set.dat";

		#endregion

					
		#region Constants

		const float TitleMusicMult = 0.6f;

		internal const float IntroSecs = 3.5f;
		internal const float CurtainSecs = 0.9f;

		#endregion


		#region Fields


		TimeSpan introTime = TimeSpan.FromSeconds(IntroSecs);

		bool playedTitleCurtain = false;
		bool loadedRecords = false;

		static Song themeSong;
		static SoundEffect curtainSound1, curtainSound2;



		#endregion


		#region Initialization

		public TitleScreen()
		{
			TransitionOnTime = Utils.OneSecond;
			TransitionOffTime = Utils.OneSecond;
		}

		public override void LoadContent()
		{
			LoadSettings();

			themeSong = Owner.Game.Content.Load<Song>("sfx/spooky funky");
			curtainSound1 = Owner.Game.Content.Load<SoundEffect>("sfx/curtain-single");
			curtainSound2 = Owner.Game.Content.Load<SoundEffect>("sfx/curtain-mirrored");

			PlayThemeSong();

			base.LoadContent();
		}

		#endregion


		#region Update


		public override void HandleInput(InputState input)
		{
			// Input is ignored until the intro has finished.
			if (introTime > TimeSpan.Zero)
				return;

			PlayerIndex myPlayerIndex;
			if (input.IsMenuSelect(null, out myPlayerIndex))
			{// Goto main menu from this screen...
				// The assignment in the condition sets the flag and is true, so records load only
				// on the first select. Each press still adds a main menu.
				if (!loadedRecords)
					if (loadedRecords = true)
						Records.Load(Guide.IsTrialMode);

				Owner.AddScreen(new MainMenuScreen(), null);
			}

			base.HandleInput(input);
		}


		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{

			if (introTime > TimeSpan.Zero)
			{

				Game1.BackgroundIntensity = 0f;

				// The curtain sound fires once, when remaining intro time first drops below
				// CurtainSecs (0.9 s).
				if ((introTime -= gameTime.ElapsedGameTime).TotalSeconds < CurtainSecs && !playedTitleCurtain)
				{
					playedTitleCurtain = true;
					PlayCurtainSound(false);
				}

			}

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

		}


		#endregion


		#region Draw


		public override void Draw(GameTime gameTime)
		{
			//Normal
			float txtPercent = Math.Abs(gameTime.TotalGameTime.Milliseconds - 500) / 500f,
				revPercent = 1 - txtPercent;

			Owner.SpriteBatch.Begin();

			// During the intro this stays 0 until the last 0.9 s, then rises. For example, 0.45 s
			// left gives 0.5. After the intro it follows TransitionAlpha.
			float drawingTheCurtain = introTime > TimeSpan.Zero ? 
				1f - Math.Min(1f, (float)(introTime.TotalSeconds / CurtainSecs))
				: TransitionAlpha;

			if(introTime > TimeSpan.Zero)
				drawIntro();


			// Draw curtain (shrinking)
			DrawHelper.DrawCurtain(Owner.SpriteBatch, 1f - drawingTheCurtain, introTime > TimeSpan.Zero);



			if (introTime <= TimeSpan.Zero)
			{// Main title...

				// Title opacity is 0 until the curtain value passes 0.5, then it reaches 1.
				float txtMult = Math.Max(0f, (drawingTheCurtain - 0.5f) * 2f);

				// fancy shadow drawing
				Owner.SpriteBatch.DrawString(DrawHelper.Fonts[5], Title, Owner.GraphicsDevice.Viewport.GetCenter() - Vector2.One * 4f,
					Color.White * ((txtPercent * txtPercent) * (txtMult * txtMult)),
					0f, DrawHelper.Fonts[5].GetCenter(Title), 1f, SpriteEffects.None, 0f);
				Owner.SpriteBatch.DrawString(DrawHelper.Fonts[5], Title, Owner.GraphicsDevice.Viewport.GetCenter() + Vector2.One * 6f,
					Color.White * ((revPercent * revPercent) * (txtMult * txtMult)),
					0f, DrawHelper.Fonts[5].GetCenter(Title), 1f, SpriteEffects.None, 0f);

				Owner.SpriteBatch.DrawString(DrawHelper.Fonts[5], Title, Owner.GraphicsDevice.Viewport.GetCenter(), Color.Black * txtMult, 0f, 
					DrawHelper.Fonts[5].GetCenter(Title), 1f, 
					SpriteEffects.None, 0f);

				// Draw the little "Free Trial"?
				if (Guide.IsTrialMode)
					Owner.SpriteBatch.DrawString(DrawHelper.Fonts[5], "Free Trial",
						new Vector2(640, 530), Color.White * (0.5f * txtMult), -0.14f,
						DrawHelper.Fonts[5].GetCenter("Free Trial"), 1f + 0.1f * Math.Abs(MathHelper.Clamp((gameTime.TotalGameTime.Milliseconds - 200) * 5/1000f, -1f, 1f)), SpriteEffects.None, 0f);
			}



			Owner.SpriteBatch.End();

			base.Draw(gameTime);
		}



		private void drawIntro()
		{
			Texture2D t = Game1.UnalliedDotCom;

			// Grows linearly from 1.1 to 1.5 over the intro. For example, 1.75 s left gives 1.3.
			float scale = 1.1f + 0.4f * (1f - (float)introTime.TotalSeconds / IntroSecs);

			Owner.SpriteBatch.Draw(t, Owner.GraphicsDevice.Viewport.GetCenter(), null,
				Color.White, 0f, t.GetCenter(), scale, SpriteEffects.None, 0f);
		}

		#endregion


		#region Sound stuff



		public static void PlayThemeSong()
		{
			MediaPlayer.Play(themeSong);
			MediaPlayer.Volume = TitleMusicMult * UserMusicSetting;
			MediaPlayer.IsRepeating = true;
		}


		/// <summary>
		/// The sound objects are static and set in LoadContent, so this works only after a
		/// TitleScreen has loaded.
		/// </summary>
		public static void PlayCurtainSound(bool doubleWoosh = false)
		{
			if (doubleWoosh)
				curtainSound2.Play(1f * UserSoundSetting, 0f, 0f);
			else
				curtainSound1.Play(1f * UserSoundSetting, 0f, 0f);
		}


		#endregion


		/// <summary>
		/// The write order must match the read order in LoadSettings. Failures are swallowed, so
		/// settings may silently stay unsaved.
		/// </summary>
		public static void SaveSettings()
		{
			try
			{
				using (IsolatedStorageFile iso = Utils.GetIso())
				using (IsolatedStorageFileStream fileStream = iso.OpenFile(SettingsFile, FileMode.Create))
				using (BinaryWriter writer = new BinaryWriter(fileStream))
				{
					writer.Write(UserMusicSetting);
					writer.Write(UserSoundSetting);
					writer.Write((byte)DifficultySetting);
				}
			}
			catch { }
		}

		private static void LoadSettings()
		{
			// Defaults are set first, so a missing or unreadable file leaves them in place. Values
			// read before a failure are kept.
			UserMusicSetting = 0.4f;
			UserSoundSetting = 0.8f;
			DifficultySetting = 0;

			try
			{
				using (IsolatedStorageFile iso = Utils.GetIso())
					if (iso.FileExists(SettingsFile))
						using (IsolatedStorageFileStream fileStream = iso.OpenFile(SettingsFile, FileMode.Open))
						using (BinaryReader reader = new BinaryReader(fileStream))
						{
							UserMusicSetting = MathHelper.Clamp(reader.ReadSingle(), 0f, 1f);
							UserSoundSetting = MathHelper.Clamp(reader.ReadSingle(), 0f, 1f);
							DifficultySetting = reader.ReadByte();
						}
			}
			catch { }
		}
	}
}
