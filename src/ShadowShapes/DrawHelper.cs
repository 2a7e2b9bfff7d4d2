/*
 * Draws the game's screens: stage curtains, a vertical countdown bar with player score markers, a
 * round-progress track, per-player info boxes, and four item choices shown as 2D panels with 3D
 * models over them. Shared state lives in static fields: layout constants and camera matrices set
 * in the static constructor, and fonts, textures and the reference cube filled by LoadContent,
 * which must run before any Draw method. The pulsing effects read GTime's total game time, so they
 * animate only when GTime holds a current value. Screen positions assume a 1280-wide layout with
 * its centre at (640, 360).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace ShadowShapes {
	static class DrawHelper {
		/// <summary>
		/// Indices into Fonts: L the menu size, XL the title size.
		/// </summary>
		public enum FONT_LABEL { L = 4, XL = 5 }

		/// <summary>
		/// One-shot flag: the next DrawCurtain call uses a fixed offset and X scale instead of
		/// openPos, then clears it.
		/// </summary>
		public static bool CurtainBoxHack = false;

		/// <summary>
		/// Only these buttons get textures in LoadContent; DrawButton throws for any other.
		/// </summary>
		public static readonly Buttons[] DrawableButtons = new Buttons[] {
			Buttons.A, Buttons.B, Buttons.X, Buttons.Y
		};
		private static readonly Dictionary<Buttons, Texture2D> buttons = new Dictionary<Buttons,Texture2D>();
		private static Texture2D curtainTex, roundTex, playerBg, checkmark, lightning, playerbox;

		public static readonly Matrix LookAtZ;
		public static readonly Matrix Proj45;
		public static readonly Color[] PlayerColors;

		public static Model RefCube;
		public static GameTime GTime;
		public static SpriteFont[] Fonts;
		public static Vector2[][] PlayerLocations;

		private static Vector2 NameOffset, ScoreOffset, IconOffset;
		private static float LineLength, LineWidth, SquareSize, InnerOffset;
		private static Vector2 LineStart, NormOne;
		private static Vector2 TimerStart, TimeScoreOffset, PlayerScoreOffset;
		private static float TimerSize, TimerLineWidth, TimerLineInset;

		private static Rectangle ChoiceRect;
		private static Color ItemBaseColor;

		static DrawHelper() {
			float dist = 8;
			// The camera sits 8 units along +Z looking toward -Z with Y up; the projection uses a
			// 22.5-degree field of view (PiOver4 / 2) at 16:9 with clip planes 0.5 to 150.
			Vector3 eyePos = dist * Matrix.Identity.Backward;
			LookAtZ = Matrix.CreateLookAt(eyePos, Matrix.Identity.Forward, Vector3.UnitY);
			Proj45 = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4 / 2, 16f / 9, 0.5f, 150f);

			PlayerColors = new[] { Color.Red, Color.Yellow, Color.Green, Color.Blue };

			RefCube = null;
			GTime = new GameTime();
			Fonts = null;

			// Indexed [playerCount - 1][playerIndex]: each row spreads that many boxes across y
			// 594, e.g. two players sit at x 384 and 896.
			PlayerLocations = new[] {
				new[] { new Vector2(640, 594) },
				new[] { new Vector2(384, 594), new Vector2(896, 594) },
				new[] { new Vector2(256, 594), new Vector2(640, 594), new Vector2(1024, 594) },
				new[] { new Vector2(252, 594), new Vector2(511, 594), new Vector2(769, 594), new Vector2(1028, 594) }
			};

			curtainTex = null;

			NameOffset = -30 * Vector2.UnitY;
			ScoreOffset = new Vector2(-34, 35);
			IconOffset = new Vector2(88, 35);

			LineLength = 340;
			LineWidth = 6;
			SquareSize = 18;
			InnerOffset = 2.5f;
			LineStart = new Vector2(1152, 130);
			// DrawRound draws its markers as short thick lines along this diagonal.
			NormOne = Vector2.Normalize(Vector2.One);

			TimerStart = new Vector2(130, 130);
			TimeScoreOffset = new Vector2(0, -20);
			PlayerScoreOffset = new Vector2(52, -17);
			TimerSize = 380;
			TimerLineWidth = 32;
			TimerLineInset = 8;

			// Base panel for choice 3 (upper left); DrawChoice2D mirrors it to the other corners
			// and DrawChoice3D scales model positions from its centre (304, 176).
			ChoiceRect = new Rectangle(234, 106, 140, 140);
			ItemBaseColor = new Color(Vector3.One * 0.66f);
		}

		internal static void LoadContent(Game g) {
			List<SpriteFont> spfs = new List<SpriteFont>();
			int ix = 0, i;
			// Probes mainfont0, mainfont1, ... and stops after 100 consecutive failed loads past
			// the last success; failures keep a null slot so Fonts[n] matches mainfont n.
			for (i = 0; i < ix + 100; i++) {
				try {
					SpriteFont spf = g.Content.Load<SpriteFont>("mainfont" + i);
					spfs.Add(spf);
					ix = i + 1;
				} catch {
					spfs.Add(null);
				}
			}
			// Drops the nulls after the last font found, e.g. if only mainfont0 to mainfont3 load,
			// Fonts has length 4.
			if (spfs.Count > ix) spfs.RemoveRange(ix, spfs.Count - ix);
			Fonts = spfs.ToArray();

			curtainTex = g.Content.Load<Texture2D>("curtain");
			checkmark = g.Content.Load<Texture2D>("checkmark");

			// Dictionary.Add throws on a duplicate key, so LoadContent can only run once.
			for (i = 0; i < DrawableButtons.Length; i++)
				buttons.Add(DrawableButtons[i],
						g.Content.Load<Texture2D>("button-" + DrawableButtons[i]));

			RefCube = g.Content.Load<Model>("items/ref-cube");
			lightning = g.Content.Load<Texture2D>("lightning-icon");
			playerbox = g.Content.Load<Texture2D>("playerbox");
		}

		public static void DrawButton(SpriteBatch spb, Buttons btn, Vector2 loc, float scale, Color color) {
			Texture2D tex;
			if (!buttons.TryGetValue(btn, out tex))
				throw new ArgumentException("Undefined Button: " + btn);
			spb.Draw(tex, loc, null, color, 0, tex.GetCenter(), scale, SpriteEffects.None, 0f);
		}

		public static void DrawCurtain(SpriteBatch sb, float openPos) { DrawCurtain(sb, openPos, false); }
		public static void DrawCurtain(SpriteBatch sb, float openPos, bool startOffscreen) {
			openPos = MathHelper.Clamp(openPos, 0f, 1f);
			// At openPos 0 both halves are unshifted at full width; at 1 each moves 70 px outward
			// (210 when startOffscreen) and shrinks to 22% width, e.g. openPos 0.5 gives offset
			// -35 and X scale 0.61.
			var offset = Vector2.UnitX * -openPos * 70 * (startOffscreen ? 3 : 1);
			var scale = Vector2.Lerp(Vector2.One, new Vector2(.22f, 1), openPos);
			var rightEdge = curtainTex.GetCenter() * new Vector2(2, 0);
			if (CurtainBoxHack) {
				offset.X = 348;
				scale.X = .44923076f;
				CurtainBoxHack = false;
			}
			sb.Draw(curtainTex, offset, null, Color.White, 0,
					Vector2.Zero, scale, SpriteEffects.None, 0f);
			// The right half is the same texture flipped, placed at x 1280 minus offset with the
			// rightEdge origin, so it mirrors the left half.
			sb.Draw(curtainTex, 1280 * Vector2.UnitX - offset, null, Color.White, 0,
					rightEdge, scale, SpriteEffects.FlipHorizontally, 0f);
		}

		public static void DrawTimer(SpriteBatch sb, CountdownTimer cdt, int[] playerScores) {
			Vector2 end = TimerStart + Vector2.UnitY * TimerSize;
			// The bar runs 380 px down from TimerStart; the marker sits higher the larger Score is
			// against BaseScore, e.g. 750 of 1000 places it a quarter of the way down.
			Vector2 tprogress = Vector2.Lerp(TimerStart, end, 1 - (float) cdt.Score / cdt.BaseScore);
			Utils.DrawLine(sb, TimerStart, end, TimerLineWidth, Color.White);
			TimeSpan cur = cdt.Duration - cdt.Elapsed;
			// Under ThreeSeconds the remaining-time fill goes from gray toward red within each
			// second by the fractional seconds, e.g. 2.3 s left gives 0.3 of the way to red.
			Utils.DrawLine(sb, tprogress, end, TimerLineWidth - TimerLineInset,
					cur > Utils.ThreeSeconds ? Color.Gray :
					Color.Lerp(Color.Gray, Color.Red, (float) (cur.TotalSeconds - (int) cur.TotalSeconds))
				);
			// Black caps mark both ends of the bar.
			Utils.DrawLine(sb, TimerStart - 30 * Vector2.UnitX, TimerStart + 30 * Vector2.UnitX, 2, Color.Black);
			Utils.DrawLine(sb, end - 30 * Vector2.UnitX, end + 30 * Vector2.UnitX, 2, Color.Black);

			Vector2 playerOffsetScaled = Vector2.Zero;
			// Players are walked last to first and the nudge grows by half a pixel per player even
			// when one is skipped, so each keeps a fixed nudge, e.g. with four players player 0 is
			// shifted (1.5, 1.5).
			for (int i = playerScores.Length - 1; i >= 0; i--, playerOffsetScaled += Vector2.One * .5f)
				if (playerScores[i] > 0) {
					Vector2 pprogress = Vector2.Lerp(TimerStart, end, 1 - (float) playerScores[i] / cdt.BaseScore);
					Utils.DrawLine(sb, pprogress - 30 * Vector2.UnitX + playerOffsetScaled,
							pprogress + 50 * Vector2.UnitX + playerOffsetScaled, 1, PlayerColors[i]);
					// A player at full BaseScore has its label pushed by three times its nudge.
					sb.DrawString(Fonts[1], "" + playerScores[i], pprogress + PlayerScoreOffset +
								playerOffsetScaled * (playerScores[i] == cdt.BaseScore ? 3 : 0),
							PlayerColors[i], 0,
							Fonts[1].GetCenter("" + playerScores[i]), 1, SpriteEffects.None, 0f);
				}

			// The current-score marker and label come last so they draw over the player lines.
			Utils.DrawLine(sb, tprogress - 30 * Vector2.UnitX, tprogress + 50 * Vector2.UnitX, 2, Color.Black);
			var scoreBoard = "" + cdt.Score;
			var font = Fonts[2];
			sb.DrawString(font, scoreBoard, tprogress + TimeScoreOffset, Color.Black, 0,
					font.GetCenter(scoreBoard), 1, SpriteEffects.None, 0f);
		}

		public static void DrawRound(SpriteBatch sb, GameData gd) {
			// Extra lightning rounds get no markers: the track has normalCt markers and the
			// progress index is capped at the last one.
			int normalCt = gd.RoundCount - gd.ExtraLightningRounds;
			int ix = Math.Min(gd.RoundIndex, gd.RoundCount - (1 + gd.ExtraLightningRounds));
			// Spreads the markers over LineLength, e.g. 10 rounds gives 340 / 9, about 37.8 px
			// apart.
			Vector2 diff = LineLength / (normalCt - 1) * Vector2.UnitY;
			Vector2 start = LineStart;
			Vector2 end = start + diff;
			// Markers shrink as the round count grows, e.g. 12 rounds gives 18 * 0.84 = 15.12.
			float bigSz = SquareSize *
				(normalCt > 15 ? .6f : normalCt > 10 ? .84f : normalCt > 5 ? .94f : 1);
			float sz = bigSz;
			// During a lightning round the icon scale pulses between 1 and 1.2, largest at each
			// whole game-time second.
			float sc = 1 + (gd.IsLightningRound ? .2f * Math.Abs(GTime.TotalGameTime.Milliseconds - 500) / 500 : 0);

			for (int i = 0; i < normalCt; i++) {
				// First and last markers are 1.5 times larger; sz keeps the last marker's size
				// after the loop and positions the labels below.
				sz = bigSz * ((i == 0 || i == normalCt - 1) ? 1.5f : 1f);
				// The final marker is a lightning icon except when there are exactly three rounds,
				// which get a plain marker.
				if (i < normalCt - 1 || normalCt == 3) {
					Utils.DrawLine(sb, start - NormOne*sz/2, start + NormOne*sz/2, sz, Color.White);
					if (i < normalCt - 1)
						Utils.DrawLine(sb, start, end, LineWidth, Color.White);
				} else {
					sb.Draw(lightning, start, null, Color.White, 0, lightning.GetCenter(),
							.8f * sc * bigSz / SquareSize, SpriteEffects.None, 0);
				}
				// Rounds up to ix are filled black, inset by InnerOffset, with the segment leading
				// into them; a reached final lightning icon gets a smaller black icon on top.
				if (i <= ix && i > 0)
					Utils.DrawLine(sb, start - diff, start, LineWidth - InnerOffset, Color.Black);
				if (i <= ix) {
					if (i < normalCt - 1 || normalCt == 3)
						Utils.DrawLine(sb, start - NormOne*.5f*(sz-InnerOffset),
							start + (sz - InnerOffset) * NormOne * .5f,
							sz - InnerOffset, Color.Black);
					else {
						sb.Draw(lightning, start, null, Color.Black, 0, lightning.GetCenter(),
							.4f * bigSz / SquareSize, SpriteEffects.None, 0);
					}
				}
				start = end;
				end = start + diff;
			}

			Vector2 off = new Vector2(2, 1);
			SpriteFont font = Fonts[1];
			string twomsg = "2x";
			// The 2x label sits left of the track at the row of DoublePtRoundIx.
			Vector2 dest = new Vector2(-1.1f * sz, diff.Y * gd.DoublePtRoundIx);
			// Black copies at (-1,-1) and (+1,+1) are drawn before the gold one to outline it.
			sb.DrawString(font, twomsg, LineStart + dest - Vector2.One, Color.Black, 0,
					font.GetCenter(twomsg) * off, 1, SpriteEffects.None, 0f);
			sb.DrawString(font, twomsg, LineStart + dest + Vector2.One, Color.Black, 0,
					font.GetCenter(twomsg) * off, 1, SpriteEffects.None, 0f);
			sb.DrawString(font, twomsg, LineStart + dest, Color.Gold, 0,
					font.GetCenter(twomsg) * off, 1, SpriteEffects.None, 0f);

			string roundLabel = "1";
			sb.DrawString(font, "Round", LineStart - (sz + font.LineSpacing * .4f) * Vector2.UnitY + Vector2.One * 2, Color.Black, 0,
					font.GetCenter("Round"), 1, SpriteEffects.None, 0f);
			sb.DrawString(font, "Round", LineStart - (sz + font.LineSpacing * .4f) * Vector2.UnitY - Vector2.One * 2, Color.Black, 0,
					font.GetCenter("Round"), 1, SpriteEffects.None, 0f);
			sb.DrawString(font, "Round", LineStart - (sz + font.LineSpacing * .4f) * Vector2.UnitY, Color.White, 0,
					font.GetCenter("Round"), 1, SpriteEffects.None, 0f);
			start = LineStart;
			string lastRoundLabel = "" + normalCt;
			// Labels round 1 and then every fifth round while below normalCt, at marker index i -
			// 1; e.g. 12 rounds labels 1, 5 and 10, with the final count drawn separately at the
			// track end; an origin with only a vertical component starts the text just right of
			// the marker.
			for (int i = 0; i < normalCt; ) {
				sb.DrawString(font, roundLabel, start + Vector2.UnitX * sz * 1.15f + Vector2.One, Color.Black, 0,
						font.GetCenter(roundLabel) * Vector2.UnitY, i == 0 ? 1.1f : .7f, SpriteEffects.None, 0f);
				sb.DrawString(font, roundLabel, start + Vector2.UnitX * sz * 1.15f - Vector2.One, Color.Black, 0,
						font.GetCenter(roundLabel) * Vector2.UnitY, i == 0 ? 1.1f : .7f, SpriteEffects.None, 0f);
				sb.DrawString(font, roundLabel, start + Vector2.UnitX * sz * 1.15f, Color.White, 0,
						font.GetCenter(roundLabel) * Vector2.UnitY, i == 0 ? 1.1f : .7f, SpriteEffects.None, 0f);
				i += 5;
				roundLabel = "" + i;
				start = LineStart + diff * (i-1);
			}
			sb.DrawString(font, lastRoundLabel, LineStart + new Vector2(sz * 1.15f, LineLength) + Vector2.One, Color.Black, 0,
					font.GetCenter(lastRoundLabel) * Vector2.UnitY, 1.1f, SpriteEffects.None, 0f);
			sb.DrawString(font, lastRoundLabel, LineStart + new Vector2(sz * 1.15f, LineLength) - Vector2.One, Color.Black, 0,
					font.GetCenter(lastRoundLabel) * Vector2.UnitY, 1.1f, SpriteEffects.None, 0f);
			sb.DrawString(font, lastRoundLabel, LineStart + new Vector2(sz * 1.15f, LineLength), Color.White, 0,
					font.GetCenter(lastRoundLabel) * Vector2.UnitY, 1.1f, SpriteEffects.None, 0f);
		}

		public static void DrawPlayerData(SpriteBatch sb, int plIx, int plCount,
				string name, int score, PlayerStatus status) {
			// plCount must be 1 to 4 and plIx below it to match the PlayerLocations rows.
			var pos = PlayerLocations[plCount-1][plIx];
			var bg = Color.Lerp(Color.White, PlayerColors[plIx], .42f);
			sb.Draw(playerbox, new Rectangle((int)pos.X - 126, (int)pos.Y - 64, 252, 138), bg);
			Utils.DrawLine(sb, pos - Vector2.UnitX * 125, pos + Vector2.UnitX * 125, 1.5f, bg * .85f);
			// Scale is capped at 1 and shrinks long names so twice GetCenter's X fits 236 px, e.g.
			// 295 gives 0.8; the score uses 170 px the same way.
			float nameScale = Math.Min(1, 236 / (Fonts[3].GetCenter(name).X * 2));
			sb.DrawString(Fonts[3], name, pos + NameOffset, Color.Black, 0, Fonts[3].GetCenter(name),
					nameScale, SpriteEffects.None, 0f);
			string scoreBoard = "" + score;
			float scoreScale = Math.Min(1, 170 / (Fonts[3].GetCenter(scoreBoard).X * 2));
			// Negative scores are tinted 42% toward red.
			sb.DrawString(Fonts[3], scoreBoard, pos + ScoreOffset,
					Color.Lerp(Color.Black, Color.Red, score >= 0 ? 0 : .42f), 0, Fonts[3].GetCenter(scoreBoard),
					scoreScale, SpriteEffects.None, 0f);
			// Watching draws no icon; statuses not listed below draw none either.
			if (status == PlayerStatus.Watching) return;
			if (status == PlayerStatus.Selected)
				sb.Draw(checkmark, pos + IconOffset, null, Color.White, 0,
						checkmark.GetCenter(), .5f, SpriteEffects.None, 0f);
			else if (status == PlayerStatus.BtnA)
				DrawHelper.DrawButton(sb, Buttons.A, pos + IconOffset, 1, Color.White);
			else if (status == PlayerStatus.BtnB)
				DrawHelper.DrawButton(sb, Buttons.B, pos + IconOffset, 1, Color.White);
			else if (status == PlayerStatus.BtnX)
				DrawHelper.DrawButton(sb, Buttons.X, pos + IconOffset, 1, Color.White);
			else if (status == PlayerStatus.BtnY)
				DrawHelper.DrawButton(sb, Buttons.Y, pos + IconOffset, 1, Color.White);
		}

		public static void DrawItemChoices(SpriteBatch sb, Item[] choices,
				int answer, float hideAmount, Vector2 tilt) {
			// The answer's panel pulses between ItemBaseColor and white once per game-time second.
			Color hColor = Color.Lerp(ItemBaseColor, Color.White,
					Math.Abs(GTime.TotalGameTime.Milliseconds - 500) / 500f);
			
			// Opens and closes its own batch, so the caller must not be between Begin and End.
			sb.Begin();
			int i;
			for (i = 0; i < choices.Length; i++)
				DrawChoice2D(sb, i, hideAmount, (i == answer ? hColor : ItemBaseColor) * .67f);
			sb.End();

			// SpriteBatch turns depth testing off and changes blend and sampler states, so these
			// are reset for the 3D models drawn over the panels.
			sb.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			sb.GraphicsDevice.BlendState = BlendState.AlphaBlend;
			sb.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
			for (i = 0; i < choices.Length; i++)
				DrawChoice3D(choices, i, hideAmount, tilt, i == answer);
		}

		private static void DrawChoice2D(SpriteBatch sb, int i, float hide, Color color) {
			Rectangle rect = ChoiceRect;
			// Even indexes take the lower row (bottom at y 594, so y 348) and indexes 0 and 1 the
			// right column (x 906); choice 0 is lower right and 3 stays at ChoiceRect.
			if (i % 2 == 0) rect.Y = (int) PlayerLocations[0][0].Y - rect.Bottom;
			if (i < 2) rect.X = 1280 - rect.Right;
			// hide pushes the panel away from (640, 360) by 2.4 times its centre's distance per
			// unit, e.g. choice 1 centred at (976, 176) moves by (806, -441) at hide 1.
			if (hide > 0) rect.Offset((int) ((2.4f * (rect.Center.X - 640)) * hide), (int) ((2.4f * (rect.Center.Y - 360)) * hide));
			sb.Draw(Utils.Pixel(sb.GraphicsDevice), rect, color);
			foreach (var border in Utils.GetRectangleBorders(rect, 3, Utils.RectangleBorderTmp))
				sb.Draw(Utils.Pixel(sb.GraphicsDevice), border, Color.Black * .72f);
			// GetButtonByIndex must return a button in DrawableButtons or DrawButton throws.
			DrawHelper.DrawButton(sb, GameData.GetButtonByIndex(i), new Vector2(rect.Center.X, rect.Bottom), 1, Color.White);
		}

		private static void DrawChoice3D(Item[] choices, int i, float hide, Vector2 tilt, bool highlight) {
			Quaternion tiltRotation = new Quaternion(new Vector3(0, tilt.Y, tilt.X), 1);
			// Same corner signs as DrawChoice2D: x +1 for indexes 0 and 1, y +1 for even indexes
			// before the Y flip below.
			Vector3 pos = new Vector3(i < 2 ? 1 : -1, i % 2 == 1 ? -1 : 1, 0);
			// hide scales the position outward by 1 + 2.75 * hide.
			if (hide > 0) pos += pos * 2.75f * hide;
			// The highlighted answer pulses from 0.25 to 0.325 scale.
			float scale = .25f * (1 + (!highlight ? 0 : .3f * Math.Abs(GTime.TotalGameTime.Milliseconds - 500) / 500f));
			Item choice = choices[i];
			choice.Model.EnableLighting();
			choice.Model.EnableAmbience(Vector3.One * .42f);
			// Maps corners from ChoiceRect's centre (304, 176): x times about 1.483, y times about
			// -0.535, so choice 0 lands lower right like its panel.
			pos *= new Vector3((float) ChoiceRect.Center.X / 205, -(float) ChoiceRect.Center.Y / 329, 1);
			// Applied after LookAtZ, this shifts the scene up 0.3 units in view space.
			var viewLift = Matrix.CreateTranslation(Vector3.UnitY * .3f);
			var tiltMatrix = Matrix.CreateFromQuaternion(tiltRotation);
			// Scale, then tilt, a fixed 0.22 rad turn about X, then translation to the corner, so
			// tilting turns the item in place.
			var placement = Matrix.CreateScale(scale) * tiltMatrix * Matrix.CreateRotationX(.22f) * Matrix.CreateTranslation(pos);
			choice.Model.Draw(choice.CreateWorld() * placement, LookAtZ * viewLift, Proj45);
		}
	}
}
