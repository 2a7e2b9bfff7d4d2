/*
 * Shows a scrollable, full-screen list of UnAd entries as a game component, with a detail view for
 * the chosen entry and a fullscreen screenshot viewer. Update reads menu input for
 * ControllingPlayer and moves DisplayState through Main, Detail and Screenshots, or to Closed. It
 * also eases the list's scroll offset and each entry's height toward targets and advances the
 * screenshot on a timer. Draw renders whichever view DisplayState names, reading the
 * SelectedIndex, SsIx, Position and AdHeights that Update keeps. Once Close or cancel sets Closed,
 * the next Update removes the component from Game.Components and raises OnClose.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TextUtils;
using Input = ScreenManagement.InputState;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;

namespace JalraBex
{
	public class UnAdComp : DrawableGameComponent
	{
		#region Constants
		/// <summary>
		/// Caps the detail-view screenshot's height at 9/16 of its width.
		/// </summary>
		private const float ScreenshotAspect = 9f / 16f; //height/width
		#endregion
		
		private readonly Dictionary<string,string> CompletedHashes = new Dictionary<string,string>();
		
		#region Data
		public event EventHandler OnClose;
		
		#region Options
		public Point ScreenSize = new Point(1280, 720);
		public Color TitleText = Color.Black;
		public Color ShortText { get{ return ShortOptions.Color; } set{ ShortOptions.Color = value; }}
		public Color LongText { get{ return LongOptions.Color; } set{ LongOptions.Color = value; }}
		public Color Background = Color.Black;
		public Color ScreenshotBackground = Color.Black;
		public Color ButtonTop = Color.Gray;
		public Color ButtonBottom = Color.DarkGray;
		public Color ButtonBorder = Color.LightGray;
		public Color Selector = Color.Yellow;
		public Color SelectorBorder = Color.Orange;
		public Color ScreenshotTextHighlight = Color.Lerp(Color.White, Color.Black, 0.05f);
		public Color ScreenshotTextShadow = Color.Lerp(Color.White, Color.Black, 0.95f);

		public int BannerHeight = 160;
		public int ButtonHeight = 120;
		public int ButtonSelectHeight = 180;
		public int ButtonSpacing = 2;
		public int ButtonBorderWidth = 3;
		public int SelectorSize = 25;
		public int ScreenshotTextY = 640;
		
		public float FontScaleTitle = 1.9f;
		public float FontScaleKeywords = 1.4f;
		public float FontScaleScreenshot = .75f;
		public float DetailTextWidthPct = .55f;
		
		public TextBox.TextBoxOptions ShortOptions = new TextBox.TextBoxOptions();
		public TextBox.TextBoxOptions LongOptions = new TextBox.TextBoxOptions();
		#endregion
		
		public readonly UnAd[] Ads;
		public readonly SpriteFont Font;
		public readonly Texture2D Banner;
		public PlayerIndex? ControllingPlayer;
		
		#region State
		/// <summary>
		/// While set, the next Update only refreshes the input snapshot and returns, so input is
		/// acted on from the following frame.
		/// </summary>
		private bool blockFirstInput = true;
		
		/// <summary>
		/// Position is the list's drawn top-left; Update steps it toward TargPosition each frame
		/// instead of jumping.
		/// </summary>
		private Vector2 Position = Vector2.Zero;
		private Vector2 TargPosition = Vector2.Zero;
		private Input Input = new Input();
		public DisplayState DisplayState { get; private set; }
		public int SelectedIndex { get; private set; }
		/// <summary>
		/// Index of the shown screenshot of the selected ad, or -1 when it has none.
		/// </summary>
		private int SsIx = -1;
		/// <summary>
		/// Counts down to the next automatic screenshot advance; switchScreenshot resets it to
		/// ScreenshotTime.
		/// </summary>
		private TimeSpan ssNext = ScreenshotTime;
		#region Leftovers
		private Texture2D AButtonTex;
		/// <summary>
		/// Bounds height from the previous detail draw; DrawAdFull compares against it to tell when
		/// the grow animation has stopped.
		/// </summary>
		private int aBtnHack;
		
		private TimeSpan StartDelay = TimeSpan.FromMilliseconds(150);
		#endregion
		#endregion
		
		/// <summary>
		/// Current animated height of each ad's button, parallel to Ads.
		/// </summary>
		private readonly float[] AdHeights;
		#endregion
		
		#region Init
		public UnAdComp(Game game, PlayerIndex? controllingPlayer, UnAd[] ads, SpriteFont font, Texture2D banner)
		: base(game)
		{
			ControllingPlayer = controllingPlayer;
			Ads = ads;
			Font = font;
			Banner = banner;
			
			// LoadContent runs here so the sprite batch, textures and button gradient exist before
			// the first Draw.
			LoadContent();
			
			// Every button starts at ButtonHeight, so the selected one visibly grows toward
			// ButtonSelectHeight on the first frames.
			AdHeights = new float[Ads.Length];
			for (int i = 0; i < AdHeights.Length; i++)
				AdHeights[i] = ButtonHeight;
			
			ShortOptions.CutOffOverflow = true;
			LongOptions.CutOffOverflow = true;
			LongOptions.Scale = .9f;
			
			// Primes the input state so the first IsNew* check compares against a real previous
			// snapshot.
			Input.Update();
		}
		
		/// <summary>
		/// Rebuilds the 1x2 gradient texture only when it is missing or its two texels differ from
		/// ButtonTop and ButtonBottom; call it after changing those colours, since nothing else
		/// rereads them.
		/// </summary>
		public void ApplyColors()
		{
			bool changed = ButtonGradient == null;
			if (!changed)
			{
				Color[] current = new Color[2];
				ButtonGradient.GetData(current);
				changed = current[0] != ButtonTop || current[1] != ButtonBottom;
			}
			if (changed)
			{
				if (ButtonGradient == null)
					ButtonGradient = new Texture2D(Game.GraphicsDevice, 1, 2);
				ButtonGradient.SetData(new Color[] {ButtonTop, ButtonBottom});
			}
		}
		
		/// <summary>
		/// Ignored while Detail or Screenshots is open, so the ad under an open view can't change;
		/// an ad not found with == leaves the selection as it was.
		/// </summary>
		public void SelectAd(UnAd ad)
		{
			if (DisplayState == DisplayState.Detail || DisplayState == DisplayState.Screenshots)
				return;
			for (int i = 0; i < Ads.Length; i++)
				if (Ads[i] == ad)
				{
					SelectedIndex = i;
					return;
				}
		}
		
		/// <summary>
		/// Only marks the state; the actual removal and OnClose happen on the next Update.
		/// </summary>
		public void Close()
		{
			DisplayState = DisplayState.Closed;
		}
		#endregion
		
		#region Update
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			
			// Resets to Main with blockFirstInput set, so the component is ready to be added again
			// and will skip its first frame's input.
			if (DisplayState == DisplayState.Closed)
			{
				Game.Components.Remove(this);
				DisplayState = DisplayState.Main;
				Enabled = Visible = false;
				blockFirstInput = true;
				if (OnClose != null) OnClose(this, EventArgs.Empty);
				return;
			}
			
			Input.Update();
			
			if (blockFirstInput)
			{
				blockFirstInput = false;
				return;
			}
			
			#region Input Processing
			PlayerIndex playerIndex;
			bool inputSel = Input.IsMenuSelect(ControllingPlayer, out playerIndex),
			inputEsc = Input.IsMenuCancel(ControllingPlayer, out playerIndex),
			inputUp = Input.IsMenuUp(ControllingPlayer),
			inputDown = Input.IsMenuDown(ControllingPlayer),
			inputSsLeft = Input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex) ||
				Input.IsNewButtonPress(Buttons.DPadLeft, ControllingPlayer, out playerIndex) ||
				Input.IsNewKeyPress(Microsoft.Xna.Framework.Input.Keys.Left, ControllingPlayer, out playerIndex),
			inputSsRight = Input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex) ||
				Input.IsNewButtonPress(Buttons.DPadRight, ControllingPlayer, out playerIndex) ||
				Input.IsNewKeyPress(Microsoft.Xna.Framework.Input.Keys.Right, ControllingPlayer, out playerIndex);

			// One action per frame, in order cancel, select, up, down, screenshot step; cancel
			// backs out one level, up and down wrap around the list, and left with right together
			// do nothing.
			if (inputEsc)
			{
				if (DisplayState == DisplayState.Screenshots) DisplayState = DisplayState.Detail;
				else if (DisplayState == DisplayState.Detail) DisplayState = DisplayState.Main;
				else DisplayState = DisplayState.Closed;
			}
			else if (inputSel)
			{
				if (DisplayState == DisplayState.Main)
				{
					DisplayState = DisplayState.Detail;
					// Opening the detail view restarts at the first screenshot and a full timer
					// period.
					SsIx = Ads[SelectedIndex].GetScreenCount() > 0 ? 0 : -1;
					ssNext = ScreenshotTime;
				}
				// An ad with no screenshots (SsIx -1) has no fullscreen view to open.
				else if (DisplayState == DisplayState.Detail && SsIx >= 0) DisplayState = DisplayState.Screenshots;
			}
			else if (inputUp && DisplayState == DisplayState.Main)
				SelectedIndex = (SelectedIndex == 0) ? Ads.Length - 1 : SelectedIndex - 1;
			else if (inputDown && DisplayState == DisplayState.Main)
				SelectedIndex = (SelectedIndex == Ads.Length - 1) ? 0 : SelectedIndex + 1;
			else if (inputSsLeft != inputSsRight && DisplayState == DisplayState.Screenshots)
				switchScreenshot(inputSsRight);
			#endregion
			
			// Resting point of the list's top: inset by BorderWidth and placed below the banner
			// when there is one.
			TargPosition = new Vector2(BorderWidth, ButtonSpacing + (Banner != null ? BannerHeight : 0));
			
			// How many buttons fit under the top, leaving room for the selected one's extra
			// height; e.g. 720 high, top 162: (720-162-60)/122 = 4, minus one gives 3.
			int maxButtons = (int) ((ScreenSize.Y - TargPosition.Y - (ButtonSelectHeight-ButtonHeight)) / (ButtonHeight + ButtonSpacing)) - 1;
			if (maxButtons < Ads.Length)
			{
				// With 6 ads and index 3 selected: lerp 162..528 by 0.5 gives 345, minus 3*122
				// gives -21, so the list scrolls up and the selection drifts down the screen in
				// proportion to its index.
				TargPosition.Y = MathHelper.Lerp(TargPosition.Y,
				                                 TargPosition.Y + maxButtons * (ButtonHeight + ButtonSpacing),
				                                 SelectedIndex / (float) Ads.Length);
				TargPosition.Y -= (ButtonHeight + ButtonSpacing) * SelectedIndex;
			}
			Position.X = BorderWidth;
			// Moves a fixed ScreenSize.Y/90 per Update (8 pixels at 720 high), not scaled by
			// elapsed time, and clamps so it never overshoots.
			if (Position.Y < TargPosition.Y)
				Position.Y = Math.Min(TargPosition.Y, Position.Y + (1 / 60f) * ScreenSize.Y * (2 / 3f));
			else if (Position.Y > TargPosition.Y)
				Position.Y = Math.Max(TargPosition.Y, Position.Y - (1 / 60f) * ScreenSize.Y * (2 / 3f));

			#region Animation
			for (int i = 0; i < Ads.Length; i++)
			{
				float target = ButtonHeight;
				if (i == SelectedIndex)
				{
					target = ButtonSelectHeight;

					// In Detail and Screenshots the selected button grows to fill all the height
					// below the banner, e.g. 720-160-4 = 556.
					if (DisplayState == DisplayState.Detail || DisplayState == DisplayState.Screenshots) target = ScreenSize.Y - (Banner != null ? BannerHeight : 0) - (ButtonSpacing * 2);
				}
				
				// Heights change at ScreenSize.Y/1.4 pixels per second (about 514 at 720 high),
				// clamped to the target.
				if (AdHeights[i] < target)
					AdHeights[i] = (float) Math.Min(target, AdHeights[i] + gameTime.ElapsedGameTime.TotalSeconds * ScreenSize.Y * (1 / 1.4f));
				else if (AdHeights[i] > target)
					AdHeights[i] = (float) Math.Max(target, AdHeights[i] - gameTime.ElapsedGameTime.TotalSeconds * ScreenSize.Y * (1 / 1.4f));
			}
			#endregion
			
			#region Screenshot Update
			// The timer runs in every state; entering Detail resets it and SsIx, so advances
			// during Main don't show.
			ssNext -= gameTime.ElapsedGameTime;
			if (ssNext < TimeSpan.Zero)
				switchScreenshot(true);
			#endregion
		}
		/// <summary>
		/// Steps SsIx with wrap-around: with 3 screenshots, back from 0 gives 2 and forward from 2
		/// gives 0; with none it stays -1.
		/// </summary>
		private void switchScreenshot(bool forward)
		{
			ssNext = ScreenshotTime;
			if (Ads[SelectedIndex].GetScreenCount() > 0)
			{
				if (forward)
					SsIx = (SsIx + 1) % Ads[SelectedIndex].GetScreenCount();
				else
					SsIx = (SsIx > 0) ? SsIx - 1 : Ads[SelectedIndex].GetScreenCount() - 1;
			}
			else SsIx = -1;
		}
		#endregion

		#region Draw
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			// Closed draws nothing and skips Begin, so End is never left unmatched.
			if (DisplayState == DisplayState.Closed) return;
			Spb.Begin();

			switch (DisplayState)
			{
				case DisplayState.Main:
					DrawBackground();
					DrawAdList();
					DrawBanner();
					break;
				case DisplayState.Detail:
					DrawBackground();
					DrawBanner();
					DrawAdFull();
					break;
				case DisplayState.Screenshots:
					DrawBackground();
					DrawScreenshot();
					break;
				default:
					throw new Exception("Unknown DisplayState: " + DisplayState);
			}

			Spb.End();
		}
		
		#region Util
		protected override void LoadContent()
		{
			base.LoadContent();
			
			// A second call, such as from the framework after the constructor's, keeps the
			// existing batch and textures.
			if (Spb != null) return;
			Spb = new SpriteBatch(Game.GraphicsDevice);
			Pixel = new Texture2D(Game.GraphicsDevice, 1, 1);
			Pixel.SetData(new Color[] {Color.White});
			AButtonTex = Game.Content.Load<Texture2D>("button-A");
			
			ApplyColors();
		}
		
		private SpriteBatch Spb;
		private Texture2D Pixel, ButtonGradient;
		private static readonly TimeSpan ScreenshotTime = TimeSpan.FromMilliseconds(2500);

		/// <summary>
		/// Horizontal margin by screen width: 7% at 1280 or wider (89.6 at 1280), 4% from 480 up
		/// (32 at 800), else 5 pixels.
		/// </summary>
		private float BorderWidth
		{
			get
			{
				if (ScreenSize.X >= 1280)
					return ScreenSize.X * .07f;
				else if (ScreenSize.X >= 480)
					return ScreenSize.X * .04f;
				else return 5;
			}
		}
		#endregion
		#region Draw Background
		private void DrawBackground()
		{
			Spb.Draw(Pixel, new Rectangle(0, 0, ScreenSize.X, ScreenSize.Y), Background);
		}
		#endregion
		#region Draw Banner
		private void DrawBanner()
		{
			if (BannerHeight > 0 && Banner != null)
				Spb.Draw(Banner, new Rectangle(0, 0, ScreenSize.X, BannerHeight), Color.White);
		}
		#endregion
		#region Draw List
		private void DrawAdList()
		{
			Vector2 rollingPos = Position;
			
			for (int i = 0; i < Ads.Length; i++)
			{
				// Stops once the running Y passes the screen bottom; later buttons would be off
				// screen.
				if (rollingPos.Y >= ScreenSize.Y) break;
				
				if (i == SelectedIndex) DrawAdSel(i, ref rollingPos);
				else DrawAdDesel(i, ref rollingPos);
				
				rollingPos.Y += ButtonSpacing;
			}
		}
		private void DrawAdDesel(int ix, ref Vector2 pos)
		{
			// Each button starts ButtonSpacing below pos and leaves pos at its bottom, so the
			// caller's added spacing stacks with this one.
			Rectangle bounds = new Rectangle((int) pos.X, (int) pos.Y + ButtonSpacing, (int)(ScreenSize.X - BorderWidth*2), (int) AdHeights[ix]);
			pos.Y = bounds.Bottom;
			DrawButtonBase(bounds, Ads[ix]);
		}
		private void DrawAdSel(int ix, ref Vector2 pos)
		{
			Rectangle bounds = new Rectangle((int) pos.X, (int) pos.Y + ButtonSpacing, (int)(ScreenSize.X - BorderWidth*2), (int) AdHeights[ix]);
			pos.Y = bounds.Bottom;
			
			DrawButtonBase(bounds, Ads[ix]);
			
			//Selector ring
			int x = bounds.X + SelectorSize/2 + SelectorSize%2,
			    y = bounds.Y + bounds.Height/2 - SelectorSize/2;
			// Square selector vertically centred in the button, just inside its left edge.
			DrawBorderedRect(new Rectangle(x, y, SelectorSize, SelectorSize), Pixel, Selector, SelectorBorder, ButtonBorderWidth);
			//Short description
			int axisAlign = (int)(SelectorSize*4 + (ButtonSelectHeight-ButtonBorderWidth*4)*Ads[ix].BoxAspect + ButtonBorderWidth);
			int titleHeight = (int) (Font.MeasureString(Ads[ix].Title).Y * FontScaleTitle + ButtonBorderWidth*2);
			// Text starts past the selector and the box drawn at selected height: with size 25,
			// height 180, border 3 and aspect 0.75, 100+126+3 = 229 pixels in, and below the
			// scaled title.
			Rectangle txtBounds = new Rectangle(bounds.X + axisAlign,
			                                    bounds.Y + titleHeight,
			                                    bounds.Width - axisAlign - ButtonBorderWidth,
			                                    bounds.Height - titleHeight - ButtonBorderWidth);
			TextBox.DrawTextBox(Spb, Font, Ads[ix].ShortDescription, txtBounds, ShortOptions);
		}
		private void DrawAdFull()
		{
			UnAd ad = Ads[SelectedIndex];
			int offset = Banner == null ? 0 : BannerHeight;
			// Height follows the animated AdHeights but never exceeds the space under the banner.
			Rectangle bounds = new Rectangle((int)BorderWidth, offset+ButtonSpacing, ScreenSize.X - (int) (BorderWidth*2), (int) Math.Min(ScreenSize.Y-offset-ButtonSpacing*2, AdHeights[SelectedIndex]));
			DrawButtonBase(bounds, ad);
			
			// Long text starts below the box and title row; its height shrinks by the same amount
			// and is floored at zero while the button is still short.
			Rectangle txtBounds = new Rectangle(bounds.X, bounds.Y + ButtonHeight+28, bounds.Width, bounds.Height);
			txtBounds.Height = Math.Max(0, txtBounds.Height-ButtonHeight-30);
			// The left DetailTextWidthPct of the width holds the long description, inset by border
			// widths.
			Rectangle txtLeftSide = new Rectangle(txtBounds.X, txtBounds.Y, (int) (txtBounds.Width * DetailTextWidthPct), txtBounds.Height);
			Rectangle txtUsable = txtLeftSide;
			txtUsable.X += (int) (ButtonBorderWidth * 2.5);
			txtUsable.Width -= (int) (ButtonBorderWidth * 4);
			TextBox.DrawTextBox(Spb, Font, ad.LongDescription, txtUsable, LongOptions);
			
			if (SsIx >= 0)
			{
				// The rest, less 1.5 borders, holds the screenshot: width 1101 at 55% gives 605
				// left and 491 right, height capped at 491*9/16 = 276.
				txtLeftSide.X += txtLeftSide.Width;
				txtLeftSide.Width = (int) (ButtonBorderWidth*-1.5 + txtBounds.Width - txtLeftSide.Width);
				int ssMax = Math.Min(txtLeftSide.Height, (int) (txtLeftSide.Width * ScreenshotAspect));
				txtLeftSide.Height = ssMax;
				Spb.Draw(ad.GetScreen(SsIx), txtLeftSide, Color.White);
				
				//Screenshot Affordance
				Vector2 pos = new Vector2(txtLeftSide.X + 70, txtLeftSide.Bottom + 4 + 16);
				// The "View Fullscreen" prompt appears only when the height matches the last
				// frame's, i.e. once the grow animation has settled.
				if (bounds.Height == aBtnHack)
				{
					Vector2 aBtnOrigin = new Vector2(AButtonTex.Width, AButtonTex.Height) * .5f;
					const int ssAffordHeight = 32; const string ssAffordMsg = "View Fullscreen";
					// Scales the A-button icon so its width becomes 32 pixels, drawn centred on
					// pos.
					float aBtnScale = ssAffordHeight / (float) AButtonTex.Width;
					Spb.Draw(AButtonTex, pos, null, Color.White, 0, aBtnOrigin, aBtnScale, SpriteEffects.None, 0);
					Spb.DrawString(Font, ssAffordMsg, pos + Vector2.UnitX * (ssAffordHeight + 13), LongText, 0, Vector2.UnitY * Font.LineSpacing / 2, 1, SpriteEffects.None, 0);
				}
				aBtnHack = bounds.Height;
			}
		}
		
		private void DrawButtonBase(Rectangle bounds, UnAd ad)
		{
			// The 1x2 gradient is stretched over the bounds, shading from ButtonTop at the top to
			// ButtonBottom at the bottom.
			DrawBorderedRect(bounds, ButtonGradient, Color.White, ButtonBorder, ButtonBorderWidth);
			// Box art is ButtonHeight tall in Detail, otherwise the selected height less four
			// borders, and is capped by the button's own height so shrinking buttons still contain
			// it.
			int boxHeight = DisplayState == DisplayState.Detail ? ButtonHeight : ButtonSelectHeight - ButtonBorderWidth*4;
			int boxHeightActual = Math.Min(bounds.Height - ButtonBorderWidth*4, boxHeight);
			int boxWidth = (int) (boxHeightActual * ad.BoxAspect);
			bounds = new Rectangle(bounds.X + SelectorSize*2 + ButtonBorderWidth, bounds.Y + ButtonBorderWidth*2, boxWidth, boxHeightActual);
			Spb.Draw(ad.GetBox(), bounds, Color.White);
			
			// Title sits to the right of the box art at the box's top.
			Vector2 titlePos = new Vector2(bounds.X + boxWidth + SelectorSize*2, bounds.Y);
			Spb.DrawString(Font, ad.Title, titlePos, TitleText, 0, Vector2.Zero, FontScaleTitle, SpriteEffects.None, 0);
			// Keywords show only in Detail, one scaled title line lower, at 75% of the title
			// colour.
			if (DisplayState == DisplayState.Detail && ad.Keywords != null)
				Spb.DrawString(Font, ad.Keywords, titlePos + Vector2.UnitY*(Font.LineSpacing*FontScaleTitle), TitleText*.75f, 0, Vector2.Zero, FontScaleKeywords, SpriteEffects.None, 0);
		}
		
		/// <summary>
		/// Fills the rectangle, then draws four edges of the given width inside its bounds, so the
		/// outer size doesn't change.
		/// </summary>
		private void DrawBorderedRect(Rectangle bounds, Texture2D background, Color bgColor, Color borderColor, int width)
		{
			Spb.Draw(background, bounds, bgColor);
			Spb.Draw(Pixel, new Rectangle(bounds.X, bounds.Y, bounds.Width, width), borderColor);
			Spb.Draw(Pixel, new Rectangle(bounds.X, bounds.Y, width, bounds.Height), borderColor);
			Spb.Draw(Pixel, new Rectangle(bounds.X, bounds.Y + bounds.Height - width, bounds.Width, width), borderColor);
			Spb.Draw(Pixel, new Rectangle(bounds.X + bounds.Width - width, bounds.Y, width, bounds.Height), borderColor);
		}
		#endregion
		#region Draw Screenshot
		private void DrawScreenshot()
		{
			UnAd ad = Ads[SelectedIndex];
			// The screenshot is stretched over the whole ScreenSize regardless of its own aspect.
			Spb.Draw(ad.GetScreen(SsIx), new Rectangle(0, 0, ScreenSize.X, ScreenSize.Y), Color.White);

			int count = ad.GetScreenCount();
			// A counter such as "2 | 5" (1-based) appears only when there are at least two
			// screenshots.
			if (count < 2) return;
			string text = (SsIx+1) + " | " + count;

			Vector2 textOrigin = Font.MeasureString(text) / 2;
			Vector2 centerText = new Vector2(Spb.GraphicsDevice.Viewport.Width/2f, ScreenshotTextY);
			// Two shadow copies offset 1.3 pixels each way, then the highlight on top, outline the
			// text against any image.
			Spb.DrawString(Font, text, centerText + 1.3f*Vector2.One, ScreenshotTextShadow, 0, textOrigin, FontScaleScreenshot, SpriteEffects.None, 0);
			Spb.DrawString(Font, text, centerText - 1.3f*Vector2.One, ScreenshotTextShadow, 0, textOrigin, FontScaleScreenshot, SpriteEffects.None, 0);
			Spb.DrawString(Font, text, centerText, ScreenshotTextHighlight, 0, textOrigin, FontScaleScreenshot, SpriteEffects.None, 0);
		}
		#endregion
		#endregion
	}
}
