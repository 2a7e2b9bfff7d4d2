/*
 * Chains screens: the constructor starts the exit of one screen at once, and each Update then
 * waits until that screen's state reaches Hidden, adds the next screen (if any) for the same
 * controlling player and exits itself.
 */
using Microsoft.Xna.Framework;

namespace ScreenManagement
{
    class WaitForTransitionScreen : GameScreen
    {
        private readonly GameScreen Exiting;
        private readonly GameScreen Adding;

        public WaitForTransitionScreen(GameScreen screenToExit, GameScreen screenToAddNext)
        {
            if ((Exiting = screenToExit) != null) Exiting.ExitScreen();
            Adding = screenToAddNext;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, 
                                                       bool coveredByOtherScreen)
        {
            if (Exiting.ScreenState == ScreenState.Hidden)
            {
                if (Adding != null) Owner.AddScreen(Adding, ControllingPlayer);
                ExitScreen();
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
