/*
 * A menu that chooses how many computer players join the humans already picked, then hands the
 * human flags and that count to the rounds menu.
 */
using Microsoft.Xna.Framework;
using ScreenManagement;
namespace ShadowShapes.Menus
{
    class ComSelectMenuScreen : MScreen
    {

        public readonly int HumanCount;
        readonly bool[] Humans;

        /// <summary>
        /// Only a PlayerSelectScreen or a ComSelectMenuScreen is expected. Any other screen makes
        /// the cast yield null, and the count call then throws.
        /// </summary>
        public static void StartRoundSelect(GameScreen screen, bool[] humans)
        {

            screen.ExitScreen();

            int comCount = screen is PlayerSelectScreen ? 0 : (screen as ComSelectMenuScreen).GetComCount();

            screen.Owner.AddScreen(new RoundsMenuScreen(humans, comCount), null);

        }

        int GetComCount()
        {
            // Entries start at max(humans, 2) total players. With one human, entry 0 already means
            // 1 COM, hence +1. With 2 humans, the entries are Only, +1 and +2, so index 1 gives 1
            // COM.
            return HumanCount > 1 ? SelectedIndex : SelectedIndex + 1;
        }

        public ComSelectMenuScreen(bool[] players)
            : base("Select COMs")
        {

            Humans = players;

            int joined = 0;

            foreach (bool isHuman in players)
                if (isHuman)
                    joined++;

            // Four humans leave no seat for a COM; callers must go straight to StartRoundSelect.
            if (joined >= 4)
                throw new System.ArgumentException("Max player limit reached, call StartRoundSelect instead.");

            // One entry per total player count up to 4, with labels pluralised by count.
            for (int i = System.Math.Max(joined, 2); i <= 4; i++)
                MenuEntries.Add(new MEntry(joined + " Player" + (joined!=1?"s":"")+(i != joined ? " + " + (i - joined) + (i != joined+1 ? " COMs" : " COM") : " Only")) );

            HumanCount = joined;
        }


        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            StartRoundSelect(this, Humans);
            base.OnSelectEntry(entryIndex, playerIndex);
        }


    }
}
