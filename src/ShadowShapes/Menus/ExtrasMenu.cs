/*
 * The Extras submenu. Its final entry depends on trial mode, and every choice is dispatched by its
 * text through MainMenuScreen.ProcMenuItem, so entry texts must match the strings that method
 * compares.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using ScreenManagement;

namespace ShadowShapes.Menus
{
    class ExtrasMenu : MScreen
    {

        public ExtrasMenu()
            : base("Extras")
        {
            MenuEntries.Add(new MEntry(MainMenuScreen.FriendShareItem));

            MenuEntries.Add(new MEntry("How to Play"));

            MenuEntries.Add(new MEntry("Game Records"));
			MenuEntries.Add(new MEntry("Item Records"));


			if (Guide.IsTrialMode)
				MenuEntries.Add(new MEntry("More Games"));
			else
				MenuEntries.Add(new MEntry("Credits"));
        }

        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            MainMenuScreen.ProcMenuItem(MenuEntries[entryIndex].Text, this, playerIndex);
            base.OnSelectEntry(entryIndex, playerIndex);
        }

    }
}
