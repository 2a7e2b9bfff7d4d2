/*
 * Shows the result of one round. The constructor applies every player's score change to GD.Scores
 * and updates Records.ItemsEncountered. Update waits through InitDelay, then starts the music and
 * saves Records, then plays each player's score pop-up with its sounds and vibration. onContinue
 * queues the next screens (a countdown, or game over after the last round). Draw renders the
 * rotating item, its name, the curtain, the choices and the player panels; each panel's score
 * counts up from Scores minus the remaining delta.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using ScreenManagement;

namespace ShadowShapes
{
	class RevealScreen : GameScreen
	{
		readonly GameData GD;

		readonly TimeSpan ScoreTime = TimeSpan.FromSeconds(1.35);
		readonly int startRoundIndex;
		readonly Item[] Choices;
		readonly int CorrectIndex;
		readonly int[] ScoreDelta;
		readonly TimeSpan[] ScoreTimers;
		readonly float ScoreTimeF;
		readonly Boolean[] SfxPlayed;

		TimeSpan InitDelay = TimeSpan.FromSeconds(1.1);
		TimeSpan LightningAutoContinue = TimeSpan.FromSeconds(2.4);

		/// <summary>
		/// Uses the round index captured at construction, so the item stays the same whatever
		/// GD.RoundIndex later becomes.
		/// </summary>
		Item CurItem { get { return GD.RoundResults[startRoundIndex].Item; } }
		
		Matrix itemW;
		Boolean contentLoaded = false;
		Boolean playedCurtain = false;
		SoundEffect crash, cash, wrong;
		Song song;

		public RevealScreen(GameData gd)
		{
			GD = gd;

			TransitionOnTime = TransitionOffTime = Utils.OneSecond;

			startRoundIndex = GD.RoundIndex;
			itemW = Matrix.Identity;

			Choices = new Item[GD.CurrentRound.Choices.Length];
			for (int ix = 0; ix < Choices.Length; ++ix)
			{
				// Encounter counts below 2 become 1 and higher counts are left alone; the correct
				// item's count is raised again below when a human guesses right.
				Choices[ix] = gd.CurrentRound.Choices[ix];

				// mark as encountered if not yet known
				if (Records.ItemsEncountered[GD.CurrentRound.Choices[ix].Name] < 2)
					Records.ItemsEncountered[GD.CurrentRound.Choices[ix].Name]= 1;
			}


			ScoreDelta = new int[GD.PlayerCount];
			Boolean humanGotIt = false;
			for (int ix = 0; ix < GD.PlayerCount; ++ix)
			{
				if (GD.CurrentRound.IsCorrect(ix))
				{
					GD.Scores[ix] += ScoreDelta[ix] = GD.CurrentRound.PlayerScores[ix];

					// score for knowing the item.
					if (ix < GD.Humans.Length && !humanGotIt)
					{
						// Humans are the first GD.Humans.Length player indices, so the item's
						// count rises at most once per round, however many humans guess right.
						humanGotIt = true;
						++Records.ItemsEncountered[GD.CurrentRound.Item.Name];
					}

				}
				else
				{
					// Integer division truncates toward zero: a round worth 7 costs a wrong player
					// 3.
					GD.Scores[ix] += ScoreDelta[ix] = -GD.CurrentRound.PlayerScores[ix] / 2;
				}
			}

			CorrectIndex = GD.CurrentRound.CorrectIndex;

			ScoreTimers = new TimeSpan[GD.PlayerCount];
			SfxPlayed = new Boolean[GD.PlayerCount];
			// In a lightning round, a player with zero delta keeps a zero timer and gets no pop-up
			// or sound.
			for (int ix = 0; ix < ScoreTimers.Length; ++ix)
				if (ScoreDelta[ix] != 0 || !GD.IsLightningRound)
					ScoreTimers[ix] = this.ScoreTime;
			ScoreTimeF = (float)ScoreTime.TotalSeconds;

			// Replaces the field's 2.4 s. This countdown also runs during InitDelay.
			LightningAutoContinue = TimeSpan.FromSeconds(3.8);
		}


		public void ExitGame()
		{
			// A zero off-transition removes the screen at once.
			TransitionOffTime = TimeSpan.Zero;
			TitleScreen.PlayThemeSong();
			ExitScreen();
		}

		public override void HandleInput(InputState input)
		{
            PlayerIndex player;
            if (input.IsMenuPause(null, out player))
            {
                Owner.AddScreen(new PauseMenu(this), player);
 				Vibrator.Pulse(player);

           }
            else if (input.IsMenuSelect(null, out player))
            {
                // Once exiting, further presses are ignored, so the next screens are queued only
                // once.
                if (!IsExiting)
                    onContinue();
            }

			base.HandleInput(input);
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// While paused or covered, rotation and timers freeze. Otherwise the curtain sound
			// plays once, and the finally marks it played even if the call throws.
			if (otherScreenHasFocus || coveredByOtherScreen)
			{ base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen); return; }

			// curtains
			if (!playedCurtain) try
			{ TitleScreen.PlayCurtainSound(); } finally { playedCurtain = true; }

			// rotate item
			itemW *= Matrix.CreateRotationY(0.5f * MathHelper.TwoPi / 80f);

			// The music starts and Records is saved once, on the frame InitDelay crosses zero.
			if (InitDelay > TimeSpan.Zero)
			{
				if ((InitDelay -= gameTime.ElapsedGameTime) <= TimeSpan.Zero)
				{
					MediaPlayer.Play(song);
					MediaPlayer.IsRepeating = false;
					MediaPlayer.Volume = TitleScreen.UserMusicSetting * 0.52f;
					Records.Save();
				}
			}
			else
			{
				// break stops the loop after one player's sound fires, so later players' timers
				// skip that frame.
				for (int ix = 0; ix < ScoreTimers.Length; ++ix)
				{
					if(ScoreTimers[ix]<=TimeSpan.Zero)
					{
						// After a timer expires, the delta shrinks toward zero by ceil(|d|/8) each
						// frame: 20 becomes 17, then 14, then 12; -5 becomes -4.
						ScoreDelta[ix] -= Math.Sign(ScoreDelta[ix]) *
							(int)Math.Ceiling(Math.Abs(ScoreDelta[ix] * .125f));
						continue;
					}

					// The crash plays on a timer's first frame, while it still equals ScoreTime
					// exactly.
					if (ScoreTimers[ix] == ScoreTime)
						crash.Play(0.64f * TitleScreen.UserSoundSetting, 1f, 0f);

					// At half of ScoreTime (0.675 s left), cash or wrong plays once for a player
					// with a nonzero delta.
					if ((ScoreTimers[ix] -= gameTime.ElapsedGameTime).TotalSeconds <= ScoreTimeF / 2 && 
						!SfxPlayed[ix] && ScoreDelta[ix] != 0 )
					{
						SfxPlayed[ix] = true;

						Boolean isCorrect = GD.CurrentRound.IsCorrect(ix);
						Boolean human = ix < GD.Humans.Length;
						
						if (isCorrect)
							cash.Play(1f * TitleScreen.UserSoundSetting, 0f, 0f);
						else
							wrong.Play(1f * TitleScreen.UserSoundSetting, 0f, 0f);
						
						if (!isCorrect && human)
							Vibrator.Pulse(GD.Humans[ix], Utils.HalfSecond, .8f, .4f);
						else if (isCorrect && human)
							Vibrator.Pulse(GD.Humans[ix], Utils.HalfSecond + Utils.QuarterSecond, .6f, .9f);
						break;
					}
				}
			}

			// Because of short-circuiting, the countdown only decrements while not exiting. It
			// acts only in lightning rounds.
			if(!IsExiting &&
				(LightningAutoContinue -= gameTime.ElapsedGameTime) <= TimeSpan.Zero && GD.IsLightningRound)
					onContinue();

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		void onContinue()
		{
			TitleScreen.PlayCurtainSound();
			
			// continue or transition
			if (GD.RoundIndex >= GD.RoundCount - 1)
			{
				Owner.AddScreen(new WaitForTransitionScreen(this, new GameoverScreen(GD)), null);
				// The new top screen gets one update immediately.
				Owner.TopScreen.Update(DrawHelper.GTime, false, false);
				ExitScreen();
			}
			else
			{
				// The cut-ins are added after the countdown, so they sit above it.
				var cs = new CountdownScreen(GD);
				Owner.AddScreen(cs, null);

				if (GD.RoundIndex == GD.DoublePtRoundIx)
					Owner.AddScreen(new CutInScreen(false, "point2x"), null);
				else
				if (GD.IsLightningRound &&
					GD.RoundIndex == GD.RoundCount - (1 + GD.ExtraLightningRounds))
					Owner.AddScreen(new CutInScreen(false, "lightning"), null);

				// Re-adding moves this screen to the top, so it draws last while it leaves. The
				// contentLoaded guard makes the reload a no-op. AddScreen resets IsExiting and the
				// state, which is why ExitScreen comes after.
				Owner.RemoveScreen(this);
				Owner.AddScreen(this, null);
				ExitScreen();
				Update(Utils.GTZero, false, false);
				cs.Update(Utils.GTZero, true, true);
			}

			for (int ix = 0; ix < GD.Humans.Length; ++ix)
				Vibrator.Pulse(GD.Humans[ix], Utils.HalfSecond);

		}

		public override void LoadContent()
		{
			// This guard covers the remove-and-add in onContinue.
			if (contentLoaded) return;
			else contentLoaded = true;

			crash = Owner.Game.Content.Load<SoundEffect>("sfx/crash");
			cash = Owner.Game.Content.Load<SoundEffect>("sfx/cash");
			wrong = Owner.Game.Content.Load<SoundEffect>("sfx/wrong");
			song = Owner.Game.Content.Load<Song>("sfx/dramatic");

			base.LoadContent();
		}

		public override void Draw(GameTime gameTime)
		{
			Owner.GraphicsDevice.BlendState = BlendState.AlphaBlend;
			Owner.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

			drawCenterItem();
			// Only depth is cleared, which keeps the model's pixels but lets later drawing start
			// from a fresh depth buffer.
			Owner.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Transparent, 1f, 0);

			Owner.SpriteBatch.Begin();
			drawScene();
			Owner.SpriteBatch.End();

			// The choice panel moves only while exiting.
			float effectivePosition = ScreenState == ScreenState.TransitionOff ? TransitionPosition : 0f;
			DrawHelper.DrawItemChoices(Owner.SpriteBatch, Choices, CorrectIndex, effectivePosition, Vector2.Zero);

			Owner.SpriteBatch.Begin();
			drawGameInfo();
			Owner.SpriteBatch.End();

			base.Draw(gameTime);
		}

		private void drawScene()
		{
			SpriteFont lg = DrawHelper.Fonts[(int)DrawHelper.FONT_LABEL.XL];
			Vector2 nameLocation = new Vector2(640, 100);
			// The scale is alpha squared. A white copy sits 5.3 × scale pixels below the black
			// name as a shadow.
			float nameScale = TransitionAlpha * TransitionAlpha;

			Owner.SpriteBatch.DrawString(lg, CurItem.Name,
				nameLocation + Vector2.UnitY * nameScale * 5.3f,
				Color.White, 0f, Utils.GetCenter(lg, CurItem.Name),
				nameScale, SpriteEffects.None, 0f);
			Owner.SpriteBatch.DrawString(lg, CurItem.Name, nameLocation, Color.Black,
				0f, Utils.GetCenter(lg, CurItem.Name), nameScale, SpriteEffects.None, 0f);
			DrawHelper.DrawCurtain(Owner.SpriteBatch, 1-TransitionPosition);
		}

		private void drawGameInfo()
		{
			for(int ix = 0; ix < GD.PlayerCount; ++ix)
			{
				if (ScoreTimers[ix] < ScoreTime && ScoreTimers[ix] > TimeSpan.Zero)
				{
					// Opacity reaches 1 after a third of a second. moveDist stays 1 until 0.45 s
					// remain, so the text sits 124 px above the player spot and then drops onto
					// it.
					float timeLeft = (float)ScoreTimers[ix].TotalSeconds,
					opacity = Math.Min(1f, 3f * (ScoreTimeF - timeLeft)),
					moveDist = Math.Min(1f, timeLeft * 3f / ScoreTimeF);
					string text = "" + ScoreDelta[ix];
					Vector2 location = DrawHelper.PlayerLocations[GD.PlayerCount - 1][ix]
						- Vector2.UnitY * 124f * moveDist;
					SpriteFont font = DrawHelper.Fonts[(int)DrawHelper.FONT_LABEL.L];

					Owner.SpriteBatch.DrawString(font, text, location + Vector2.One * 3f,
						Color.Black * .84f, 0f, Utils.GetCenter(font, text), opacity,
						SpriteEffects.None, 0f);
					Owner.SpriteBatch.DrawString(font, text, location,
						DrawHelper.PlayerColors[ix], 0f, Utils.GetCenter(font, text), opacity,
						SpriteEffects.None, 0f);
				}

				// Shows the old score plus the part of the delta already counted in; it reaches
				// the final score as the delta decays to zero.
				int endScore = GD.Scores[ix] - ScoreDelta[ix];

				// default(Buttons) means no guess was made. Otherwise the status is offset from
				// BtnA by the button's index.
				PlayerStatus status = GD.CurrentRound.PlayerGuesses[ix] != default(Buttons)
					? PlayerStatus.BtnA+GameData.GetIndexOfButton(GD.CurrentRound.PlayerGuesses[ix])
					: PlayerStatus.Watching;

				DrawHelper.DrawPlayerData(Owner.SpriteBatch, ix, GD.PlayerCount,
					GD.GetPlayerName(ix), endScore, status);
			}
			DrawHelper.DrawRound(Owner.SpriteBatch, GD);
		}

		private void drawCenterItem()
		{
			Utils.EnableLighting(CurItem.Model);
			Utils.EnableAmbience(CurItem.Model, Vector3.One * .3f);
			Owner.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
			// itemW accumulates a small Y rotation every unblocked frame.
			CurItem.Model.Draw(CurItem.CreateWorld()*itemW, DrawHelper.LookAtZ, DrawHelper.Proj45);
		}

	}
}
