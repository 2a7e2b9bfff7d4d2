/*
 * Builds one entry per RoundLengths value, showing the placeholder text for lengths Records has
 * not unlocked. On selection it either explains why the choice is blocked or starts a match with
 * the stored players and the chosen round count.
 */
using System;
using Microsoft.Xna.Framework;
using ScreenManagement;
using ShadowShapes;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace ShadowShapes.Menus
{
    class RoundsMenuScreen : MScreen
    {
        public const int MaxRoundLengths = 6;
        public static int[] RoundLengths = new int[] { 3, 5, 10, 15, 20, 30 };
        private static readonly string LockedRounds = "? Rounds";

        private readonly bool[] Humans;
        private readonly int Cpus;

        public RoundsMenuScreen(bool[] humans, int cpus)
            : base("Game Length")
        {
            // RoundLengths is public and mutable, so its size is checked against MaxRoundLengths,
            // which Records also uses to size its table.
            if (RoundLengths.Length != MaxRoundLengths)
                throw new InvalidOperationException();
             
            for (int i = 0; i < RoundLengths.Length; i++)
            {
                if (Records.UnlockedRoundIndex(i))
                    MenuEntries.Add(new MEntry(RoundLengths[i] + " Rounds"));
                else
                    MenuEntries.Add(new MEntry(LockedRounds));
            }
            this.Humans = humans;
            this.Cpus = cpus;
        }

        protected override void UpdateMenuEntryLocations()
        {
            base.UpdateMenuEntryLocations();

            // The lift accumulates: the first entry rises 8 pixels, the second 16, the sixth 48,
            // tightening the spacing.
            Vector2 lift = Vector2.Zero;
            foreach (var me in MenuEntries)
                me.Position -= (lift += Vector2.UnitY * 8);
        }

        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Locked entries are recognised by their placeholder text. In trial mode only index 0,
            // the 3 round game, gets through.
            if (MenuEntries[entryIndex].Text == LockedRounds)
                this.Owner.AddScreen(new MBoxScreen("Keep playing more to unlock these longer games!"), null);
            else if (entryIndex > 0 && Guide.IsTrialMode)
                this.Owner.AddScreen(new MBoxScreen("Sorry, you can only play 3 Round matches in the Trial. " +
                    "When you get the full game these longer matches end with an exciting Lightning Round, so don't delay - upgrade today!", Utils.SoloCupRed), null);
            else
            {
                int rounds = RoundLengths[entryIndex];
                // Humans needs at least four flags. The cut-in is added after the countdown so it
                // sits above it, and it gets one update right away, before it is first drawn.
                this.Owner.AddScreen(new CountdownScreen(
                            new GameData(Humans[0], Humans[1], Humans[2], Humans[3], Cpus, rounds)), null);

                CutInScreen cis = new CutInScreen(true, "Get Ready!");
                this.Owner.AddScreen(cis, null);
                cis.Update(Utils.GTZero, false, false);

                MediaPlayer.Stop();
                // This menu exits first, then the base raises the entry's Selected event.
                this.ExitScreen();
                base.OnSelectEntry(entryIndex, playerIndex);
            }
        }
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            base.OnCancel(playerIndex);
        }
    }
}
