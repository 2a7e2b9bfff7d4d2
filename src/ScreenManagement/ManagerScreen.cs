/*
 * Runs a complete ScreenManager as a single screen inside another manager. LoadContent initializes
 * the inner manager and UnloadContent disposes it, so the inner manager is only usable between
 * those two calls. Update and Draw pass each frame to the inner manager first and then run the
 * base screen behaviour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace ScreenManagement
{
    /// <summary>
    /// Wraps a standard ScreenManager up into
    /// a GameScreen. Used for multiple
    /// ScreenManagers in one game.
    /// </summary>
    public class ManagerScreen : GameScreen
    {
        public readonly ScreenManager ScreenManager;

        public ManagerScreen(Game game)
        {
            ScreenManager = new ScreenManager(game);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The inner manager updates every frame whatever otherScreenHasFocus and
            // coveredByOtherScreen say; those flags reach only the base screen.
            ScreenManager.Update(gameTime);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.Draw(gameTime);

            base.Draw(gameTime);
        }

        public override void LoadContent()
        {
            ScreenManager.Initialize();
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            ScreenManager.Dispose();
            base.UnloadContent();
        }
    }
}
