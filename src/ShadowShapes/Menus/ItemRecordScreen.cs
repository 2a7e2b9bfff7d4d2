/*
 * Lets the player browse every item in a vertical ring-style menu, showing a 3D model of the
 * selected item and picked and seen totals. The constructor builds one entry per item and styles
 * it by how many times the item was encountered: faint placeholder, black name, or green name.
 * Each update eases the selected entry toward a fixed point and spreads the others above and below
 * it, wrapping around the list. Draw renders the lit model, or a large question mark when the item
 * can't be shown, and then the two totals.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

namespace ShadowShapes.Menus {
    internal class ItemRecordScreen : MScreen {
        /// <summary>
        /// Fraction of the remaining distance an entry moves per update; 0.05 closes 5% of the gap
        /// each time.
        /// </summary>
        private const float Speed = 0.05f;

        private readonly string ItemMsg, ItemMsg2;
        private float yoff = 360;

        public ItemRecordScreen() : base("") {
            foreach (string name in Items.GetAllItems()) {
                // Entries start as a faint placeholder above the screen and only show the item
                // name once it has been encountered.
                MEntry e = new MEntry("? ? ? ?");
                e.DeselectedColor = e.SelectedColor = Color.Black * 0.2f;
                e.Position = Vector2.UnitY * -150;
                if (Records.ItemsEncountered[name] > 0) {
                    e.Text = name;
                    e.DeselectedColor = e.SelectedColor = Color.Black;
                    if (Records.ItemsEncountered[name] > 1) {
                        // Entries encountered more than once are tinted mostly green instead of
                        // black.
                        e.DeselectedColor = e.SelectedColor = Color.Lerp(Color.White, Color.Green, 0.7f);
                    }
                } else if (Guide.IsTrialMode && !Items.GetItem(name).InTrial) {
                    e.Text = "? Not in trial ?";
                }
                MenuEntries.Add(e);
            }

            // The dictionary's size is the denominator for both totals.
            int total = Records.ItemsEncountered.Count;

            ItemMsg = ("Items Picked:\n" + Records.GetItemsGuessedCorrect() + " of " + total);

            ItemMsg2 = ("Items Seen:\n" + Records.GetItemsEncountered() + " of " + total);
        }

        protected override void UpdateMenuEntryLocations() {
            Vector2 realPos = new Vector2(360, 360);

            // The selected entry glides toward (360, 360) rather than jumping there.
            MenuEntries[SelectedIndex].Position += (realPos - MenuEntries[SelectedIndex].Position) * Speed;

            // Walks outward from the selection: a is the entry i steps before it and b the entry i
            // steps after, both wrapping. Adding Count before subtracting keeps the modulo
            // non-negative; with 5 entries and selection 0, i=1 gives a=4, b=1.
            for (int i = 1, end = MenuEntries.Count / 2; i <= end; i++) {
                int a = ((MenuEntries.Count + SelectedIndex) - i) % MenuEntries.Count, b = (SelectedIndex + i) % MenuEntries.Count;

                // Spacing uses the selected entry's height for every step, so all rows are evenly
                // spaced.
                Vector2 offset = Vector2.UnitY * i * MenuEntries[SelectedIndex].GetHeight(this);

                Vector2 k = realPos - offset - MenuEntries[a].Position;

                // A gap over 400 pixels is closed in one step, so an entry that wraps from one end
                // of the ring to the other snaps into place instead of sweeping across.
                if (Math.Abs(k.Y) > 400)
                    MenuEntries[a].Position += k;
                else
                    MenuEntries[a].Position += k * Speed;

                // With an even count, the last step reaches the entry opposite the selection from
                // both sides; it is placed once, above, and the loop stops.
                if (a == b)
                    break;

                if (a == b - 1)
                    return;

                k = realPos + offset - MenuEntries[b].Position;

                if (Math.Abs(k.Y) > 400) {
                    MenuEntries[b].Position += k;
                } else {
                    MenuEntries[b].Position += k * Speed;
                }
            }
        }

        public override void Draw(GameTime gameTime) {
            // Nothing of this screen's own content is drawn in the first half of the transition.
            if (TransitionAlpha > 0.5f) {
                bool unseen = false;

                // Looked up by the entry's shown text; placeholder or trial text that yields null
                // counts as unseen.
                Item selectedItem = Items.GetItem(MenuEntries[SelectedIndex].Text);
                if (selectedItem != null && Records.ItemsEncountered[selectedItem.Name] > 0) {

                    // SpriteBatch leaves its own render states behind, so depth, sampling and
                    // blending are set before drawing the 3D model.
                    Owner.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                    Owner.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                    Owner.GraphicsDevice.BlendState = BlendState.AlphaBlend;

                    Utils.EnableAmbience(selectedItem.Model, Vector3.One * 0.3f);
                    Utils.EnableLighting(selectedItem.Model);

                    // An item encountered exactly once overrides the 0.3 ambient with zero and
                    // calls the lighting helper with 0.
                    if (Records.ItemsEncountered[selectedItem.Name] == 1) {
                        Utils.EnableAmbience(selectedItem.Model, Vector3.Zero);
                        Utils.EnableLighting(selectedItem.Model, 0f);
                    }

                    // Rotates about Y by sin(total seconds) radians, so the model swings between
                    // about -57 and +57 degrees over a period of about 6.28 seconds.
                    selectedItem.Model.Draw(selectedItem.CreateWorld() * Matrix.CreateRotationY((float) Math.Sin(gameTime.TotalGameTime.TotalSeconds)), DrawHelper.LookAtZ, DrawHelper.Proj45);
                } else {
                    unseen = true;
                }

                SpriteFont font = DrawHelper.Fonts[3];

                Owner.SpriteBatch.Begin();

                // Unseen items show a large 86% black question mark centered in the viewport.
                if (unseen) {
                    Owner.SpriteBatch.DrawString(DrawHelper.Fonts[8],
                                                 "?",
                                                 Utils.GetCenter(Owner.GraphicsDevice.Viewport),
                                                 Color.Black * 0.86f,
                                                 0f,
                                                 Utils.GetCenter(DrawHelper.Fonts[8], "?"),
                                                 1f,
                                                 SpriteEffects.None,
                                                 0f);
                }

                // Both totals are centered on x = 1000, at y = 180 and y = 540.
                Owner.SpriteBatch.DrawString(font,
                                             ItemMsg,
                                             new Vector2(1000, 180),
                                             Color.White,
                                             0f,
                                             Utils.GetCenter(font, ItemMsg),
                                             1f,
                                             SpriteEffects.None,
                                             0f);
                Owner.SpriteBatch.DrawString(font,
                                             ItemMsg2,
                                             new Vector2(1000, 540),
                                             Color.White,
                                             0f,
                                             Utils.GetCenter(font, ItemMsg2),
                                             1f,
                                             SpriteEffects.None,
                                             0f);

                Owner.SpriteBatch.End();
            }

            base.Draw(gameTime);
        }
    }
}
