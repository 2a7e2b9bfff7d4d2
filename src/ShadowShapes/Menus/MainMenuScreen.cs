/*
 * The top-level menu. Its entries depend on trial mode; in trial, the upsell entry takes the More
 * Games slot. Update swaps the upsell for More Games once the game leaves trial mode. ProcMenuItem
 * maps an entry's text to the screen or service call it opens, and ExtrasMenu uses it too, so both
 * menus share one dispatch table keyed by exact strings.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using ScreenManagement;
using ShadowShapes;

namespace ShadowShapes.Menus
{
    class MainMenuScreen : MScreen
    {


        readonly static string TrialMsg = "Thanks for checking out our free Trial! You will only have access to 3-Round matches and a limited set of items. Get more items and game play, plus the final Lightning Round, by upgrading to the Full game. Do it today!";
        readonly static string LiveErrMsg = "Sorry, this action couldn't be done on your Controller. Please make sure you are signed in to Xbox LIVE, then try again.";

        readonly static string UpsellStr = "Unlock Full Game";

        /// <summary>
        /// Kept as fields so Update can find and swap these exact entry objects later.
        /// </summary>
        MEntry MoreGamesMain = new MEntry("More Games");
        MEntry UpsellItem = new MEntry(UpsellStr);

        public static readonly string 

            FriendShareItem = "Share with Friends",
            FriendShareText = "Have you tried " + TitleScreen.Title +
            "!? It's my favorite new Indie game. All you have to do is guess what item's shadow is being cast upon a curtain, but trying to do it faster than everyone else is a challenge! Check it out on the Indie marketplace";
        
        public MainMenuScreen()
            : base(TitleScreen.Title)
        {
            
            MenuEntries.Add(new MEntry("Play"));
            MenuEntries.Add(new MEntry("Extras"));
            MenuEntries.Add(new MEntry("Options"));

            if (!Guide.IsTrialMode)
                MenuEntries.Add(MoreGamesMain);
            else
                MenuEntries.Add(UpsellItem);

            MenuEntries.Add(new MEntry("Exit to Dashboard"));

            MenuFont = DrawHelper.Fonts[5];
            TitleHeight = 240f;

        }


        /// <summary>
        /// After base layout, each entry is lifted by a growing amount: -15, -30, -45 and so on.
        /// This tightens the spacing by 15 pixels and raises the whole block.
        /// </summary>
        protected override void UpdateMenuEntryLocations()
        {

            base.UpdateMenuEntryLocations();

            Vector2 increase = Vector2.UnitY * -15f;

            for (int i = 0, f = (int)increase.Y; i < MenuEntries.Count; i++, f += (int)increase.Y)
                MenuEntries[i].Position += new Vector2(0, f);

        }

        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {

            string str = MenuEntries[entryIndex].Text;

            ProcMenuItem(str, this, playerIndex);

            base.OnSelectEntry(entryIndex, playerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Zeroed before the base handling so the screen gets no timed fade-out when cancelled.
            TransitionOffTime = TimeSpan.Zero;

            base.OnCancel(playerIndex);

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // Clearing UpsellItem makes this block run once. The Contains checks keep it from
            // removing a missing entry or adding More Games twice.
            if (UpsellItem != null && Guide.IsTrialMode == false)
            {// Remove upsell
                
                if (MenuEntries.Contains(UpsellItem))
                    MenuEntries.Remove(UpsellItem);

                UpsellItem = null;

                // Add more games
                if(!MenuEntries.Contains(MoreGamesMain))
                    MenuEntries.Add(MoreGamesMain);

            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// The match is on exact text, so renaming an entry without updating this chain sends it to
        /// the placeholder branch at the end.
        /// </summary>
        public static void ProcMenuItem(string cmd, MenuScreen menu, PlayerIndex playerIndex)
        {
            if (cmd == "Play")
            {
                menu.Owner.AddScreen(new PlayerSelectScreen(), null);
                // In trial, the message box is added after the player select screen, so it appears
                // on top of it.
                if(Guide.IsTrialMode)
                    menu.Owner.AddScreen(new MBoxScreen(TrialMsg), null);
            }
            else if (cmd == "Options")
            {
                menu.Owner.AddScreen(new OptionsMenu(), null);
            }
            else if (cmd == "Extras")
            {
                menu.Owner.AddScreen(new ExtrasMenu(), null);
            }
            else if (cmd == "Exit to Dashboard")
            {
                try { menu.Owner.Game.Exit(); }
                catch { }
            }
            else if (cmd == FriendShareItem)
            {
                try
                {
                    // These Guide calls throw when no suitable profile is signed in. The catch
                    // turns that into the sign-in message.
                    Guide.ShowComposeMessage(playerIndex, FriendShareText, null);
                }
                catch
                {
                    menu.Owner.AddScreen(new MBoxScreen(LiveErrMsg), null);
                }
            }else if(cmd == UpsellStr)
            {
                try
                {
                    Guide.ShowMarketplace(playerIndex);
                }
                catch
                {
                    menu.Owner.AddScreen(new MBoxScreen(LiveErrMsg), null);
                }
            }
            else if (cmd == "More Games")
            {
                // Unlike the other branches, this one passes the selecting player as the
                // controller of the new screen.
                menu.Owner.AddScreen(new JalraBex.AdViewScreen(playerIndex, Game1.AdComp), playerIndex);
            }
            else if (cmd == "How to Play")
            {
                menu.Owner.AddScreen(new TutorialScreen(), null);
            }
            else if (cmd == "Game Records")
            {
                menu.Owner.AddScreen(new GamesPlayedScreen(), null);
            }
			else if (cmd == "Item Records")
			{
				menu.Owner.AddScreen(new ItemRecordScreen(), null);
			}
            else if (cmd == "Credits")
            {
                menu.Owner.AddScreen(new CreditScreen(), null);
            }
            else
            {
                menu.Owner.AddScreen(new MBoxScreen("Not Implemented Placeholder"), null);
            }
        }
    }
}
