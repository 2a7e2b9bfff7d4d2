/*
 * Pause menu over a game screen: Continue closes it, Quit ends the game on the paused screen and
 * closes both, other entries go to the main menu's handler.
 */
using System;

namespace ShadowShapes
{
	class PauseMenu : MScreen
	{
		public PauseMenu(ScreenManagement.GameScreen screen) : base("Paused")
		{
			MenuEntries.Add(new MEntry("Continue"));
			MenuEntries.Add(new MEntry("How to Play"));
			MenuEntries.Add(new MEntry("Quit"));
			
			TransitionOnTime = Utils.ThirdSecond;
			TransitionOffTime = Utils.ThirdSecond;
			Screen = screen;
			// Sound is turned off only when pausing a CountdownScreen.
			playSound = Screen as CountdownScreen == null;
		}
		private readonly ScreenManagement.GameScreen Screen;
		
		#region Handle Input
		protected override void OnSelectEntry(int entryIndex, Microsoft.Xna.Framework.PlayerIndex playerIndex)
		{
			string item = MenuEntries[entryIndex].Text;
			
			if (item == "Continue") ExitScreen();
			else if (item == "Quit")
			{
				(Screen as RevealScreen)?.ExitGame();
				(Screen as CountdownScreen)?.ExitGame();
				Screen.ExitScreen();
				ExitScreen();
			}
			else Menus.MainMenuScreen.ProcMenuItem(item, this, playerIndex);
			
			base.OnSelectEntry(entryIndex, playerIndex);
		}
		#endregion
		
		#region Draw
		private bool sceneHack;
		public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
		{
			// The flag lets DrawScene draw the curtain once per Draw, for the call made here; any
			// further call in that frame returns early.
			sceneHack = true;
			DrawScene();
			base.Draw(gameTime);
		}
		protected override void DrawScene()
		{
			if (!sceneHack) return;
			sceneHack = false;
			Owner.SpriteBatch.Begin();
			// Curtain alpha falls from 1 at TransitionAlpha 0 to 0 at about 0.71; over a
			// CountdownScreen no curtain is drawn.
			float alpha = 1 - Math.Min(1, TransitionAlpha * 1.4f);
			if (Screen is CountdownScreen) alpha = 0;
			DrawHelper.DrawCurtain(Owner.SpriteBatch, alpha);
			Owner.SpriteBatch.End();
		}
		#endregion
	}
}
