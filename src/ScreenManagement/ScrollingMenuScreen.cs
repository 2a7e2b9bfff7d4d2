/*
 * A menu screen with hold-to-repeat selection and eased scrolling. HandleInput counts down
 * per-direction hold counters and moves SelectedIndex when a counter reaches zero.
 * UpdateMenuEntryLocations computes a target Y for every entry around the selected one, and moves
 * each entry a fixed fraction toward its target per call. The first layout snaps straight to the
 * targets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ScreenManagement {
    /// <summary>
    /// Natural scrolling makes us special. Right.
    /// </summary>
    public class ScrollingMenuScreen : MenuScreen {
        /// <summary>
        /// Each layout pass closes one twelfth of the gap between an entry's current Y and its
        /// target.
        /// </summary>
        private const float MenuScrollSpeed = 1f / 12; // *Against* screen madness ;-)

        /// <summary>
        /// While true, entries are placed directly at their targets instead of easing from their
        /// default positions.
        /// </summary>
        bool firstUpdate = true;

        /// <summary>
        /// Frames remaining before a held direction moves the selection. The counters are shared by
        /// all players this screen listens to.
        /// </summary>
        int upHold = 1, downHold = 1;

        /// <summary>
        /// A new press restarts the countdown at InitialHold, and each automatic step restarts it
        /// at SubsequentHold. With the defaults, holding down gives one step after about 75 calls,
        /// then one every 10.
        /// </summary>
        protected int InitialHold = 75, SubsequentHold = 10;

        public ScrollingMenuScreen(string title): base(title) {
            BottomMargin = 100;
        }

        public float BottomMargin { get; set; }

        public override void HandleInput(InputState input) {
            base.HandleInput(input);

            // Every pad and keyboard index is checked when ControllingPlayer is null; otherwise
            // only the controlling player's is.
            for (var i = (int)PlayerIndex.One; i <= (int)PlayerIndex.Four; i++) {
                if (ControllingPlayer != null && ControllingPlayer.Value != (PlayerIndex)i) {
                    continue;
                }

                if (input.IsMenuDown((PlayerIndex)i)) {
                    // If the key is also held in this same call, the check below immediately
                    // lowers this to 74.
                    downHold = InitialHold;
                }

                if (input.IsMenuUp((PlayerIndex)i)) {
                    upHold = InitialHold;
                }

                if (input.CurrentGamePadStates[i].IsButtonDown(Buttons.LeftThumbstickDown)
                    || input.CurrentGamePadStates[i].IsButtonDown(Buttons.DPadDown)
                    || input.CurrentKeyboardStates[i].IsKeyDown(Keys.Down)) {
                    downHold--;
                }

                if (input.CurrentGamePadStates[i].IsButtonDown(Buttons.LeftThumbstickUp)
                    || input.CurrentGamePadStates[i].IsButtonDown(Buttons.DPadUp)
                    || input.CurrentKeyboardStates[i].IsKeyDown(Keys.Up)) {
                    upHold--;
                }

                // At the ends of the list the counter is not reset and keeps falling below zero.
                // The selection just does not move.
                if (upHold <= 0 && SelectedIndex > 0) {
                    upHold = SubsequentHold;
                    SelectedIndex = SelectedIndex - 1;
                }

                if (downHold <= 0 && SelectedIndex < MenuEntries.Count - 1) {
                    downHold = SubsequentHold;
                    SelectedIndex = SelectedIndex + 1;
                }
            }
        }

        /// <summary>
        /// Updates the locations of the menu entries.
        /// </summary>
        protected override void UpdateMenuEntryLocations() {
            // Make lots of assumptions that basically any menu would have.
            var viewport = Owner.GraphicsDevice.Viewport;
            var viewWidth = viewport.Width;
            var viewHeight = Owner.GraphicsDevice.Viewport.Height;

            // With fewer than two entries, a single entry is centred at TitleHeight. This also
            // avoids the division by Count - 1 further down.
            if(MenuEntries.Count < 2) {
                if(MenuEntries.Count == 1) {
                    MenuEntries[0].Position = new Vector2((viewWidth - MenuEntries[0].GetWidth(this)) / 2, TitleHeight);
                }
                return;
            }

            // Sum the height of all entries
            var totalHeight = viewHeight - TitleHeight - BottomMargin - MenuEntries[MenuEntries.Count - 1].GetHeight(this);
            float sumHeight = 0;
            int j;

            // Adds the heights of the entries before the last one, stopping once the sum reaches
            // the available space. The sum can overshoot by one entry's height.
            for (j = 0;j < MenuEntries.Count - 1 && sumHeight < totalHeight; sumHeight += MenuEntries[j].GetHeight(this), j++) {
                
            }

            // A short menu spreads only over its own height rather than the full available space.
            if (totalHeight > sumHeight) {
                totalHeight = sumHeight;
            }

            float ypos;
            // Places the selected entry proportionally through the range. For example, with
            // totalHeight 400, 5 entries and SelectedIndex 2, the offset is 400 * 2 / 4 = 200.
            var selectedOffset = totalHeight * SelectedIndex / (MenuEntries.Count - 1);
            // locate center
            ypos = selectedOffset + TitleHeight;

            // Entries above the selection are stacked upward from the selected entry's top, each
            // by its own height.
            for (j = SelectedIndex - 1; j >= 0; j--) {
                MenuEntry menuEntry = MenuEntries[j];
                var posX = (viewWidth - menuEntry.GetWidth(this)) / 2;
                ypos -= menuEntry.GetHeight(this);

                var menuDist = ypos - menuEntry.Position.Y;
                menuEntry.Position = new Vector2(posX, firstUpdate? ypos : menuEntry.Position.Y + (menuDist * MenuScrollSpeed));
            }

            // Include selected index
            ypos = selectedOffset + TitleHeight;
            // The selected entry and those below it are stacked downward, each starting after the
            // previous entry's height.
            for (j = SelectedIndex; j < MenuEntries.Count; ypos += MenuEntries[j].GetHeight(this), j++) {
                MenuEntry menuEntry = MenuEntries[j];
                var posX = (viewWidth - menuEntry.GetWidth(this)) / 2;

                var menuDist = ypos - menuEntry.Position.Y;
                menuEntry.Position = new Vector2(posX, firstUpdate ? ypos : menuEntry.Position.Y + (menuDist * MenuScrollSpeed));
            }

            firstUpdate = false;
        }
    }
}
