using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ScreenManagement;
using Microsoft.Xna.Framework.Graphics;

namespace ScreenManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Entries are laid out, updated and drawn in list order, and the list index is the
        /// selection index.
        /// </summary>
        private List<MenuEntry> menuEntries = new List<MenuEntry>();
        private int selectedEntry = 0;
        protected string menuTitle;
        public SpriteFont MenuFont;
        protected Color TitleColor = new Color(192, 192, 192);

        #endregion

        #region Properties
        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected List<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }
        /// <summary>
        /// The setter wraps any value into 0..Count-1, so stepping past either end moves to the
        /// other end. When the list is empty it stays 0.
        /// </summary>
        protected int SelectedIndex
        {
            get { return selectedEntry; }
            set 
            { 
                selectedEntry = value;
                if (menuEntries.Count <= 0)
                    selectedEntry = 0;
                else if (selectedEntry >= menuEntries.Count)
                    selectedEntry %= menuEntries.Count;
                else if (selectedEntry < 0)
                    //Deal with negative numbers correctly...
                    selectedEntry += menuEntries.Count * (1 + Math.Abs((selectedEntry + 1) / menuEntries.Count));
            }
        }
        public float TitleHeight { get; set; }
        
        #endregion

        #region Constructor

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;
            // Derived constructors run after this one and may replace these defaults.
            TitleHeight = 175f;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input Virtual Methods
        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Up and down are both checked, so both can apply in one call. The setter wraps
                // the result.
                SelectedIndex--;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                SelectedIndex++;
            }

            PlayerIndex playerIndex;
            // Select takes precedence over cancel when both are pressed in the same call.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // No bounds check here, so entryIndex must be a valid entry.
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        } 
        #endregion
        #region Draw Virtual Methods
        /// <summary>
        /// Updates the locations of the menu entries. This can be overridden
        /// by derived classes to change the menu appearance.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            // The squared position makes the slide ease out toward the end of the transition.
            float progress = (float)Math.Pow(TransitionPosition, 2);
            Vector2 position = new Vector2(0f, TitleHeight);

            // update each menu entry's location in turn
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // The X position is reset for every entry, because only Y accumulates down the
                // list.
                position.X = this.Owner.GraphicsDevice.Viewport.Width / 2;
                {
                    //menu items are centered by default, but 
                    if (!menuEntry.CenterScaleOrigin)
                        position.X -= menuEntry.GetWidth(this) / 2;
                }

                // Entries slide in from the left by up to 256 px. In any other state they slide
                // right by up to 512 px, which is 0 px once the transition position is 0.
                if (this.ScreenState == ScreenState.TransitionOn)
                    position.X -= progress * 256;
                else
                    position.X += progress * 512;

                // set the entry's position
                menuEntry.Position = position;
                // Entries stack downward from TitleHeight, each one advancing by its own height.
                position.Y += menuEntry.GetHeight(this);
            }
        }
        #endregion
        #region Update
        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // No entry shows as selected while the screen lacks focus.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
            // Positions are recomputed after the entries update, on every frame.
            UpdateMenuEntryLocations();
        }
        #endregion
        #region Draw
        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Owner.SpriteBatch;

            spriteBatch.Begin();

                // Draw each menu entry in turn.
                for (int i = 0; i < menuEntries.Count; i++)
                {
                    MenuEntry menuEntry = menuEntries[i];

                    bool isSelected = IsActive && (i == selectedEntry);

                    menuEntry.Draw(this, isSelected, gameTime);
                }

            // The title is drawn after the entries, inside the same Begin/End, so it sits on top
            // of them.
            DrawMenuTitle(gameTime);

            spriteBatch.End();
        }

        /// <summary>
        /// Draws the menu title
        /// </summary>
        protected virtual void DrawMenuTitle(GameTime gt)
        {
            GraphicsDevice graphics = Owner.GraphicsDevice;
            SpriteBatch sb = Owner.SpriteBatch;
            SpriteFont font = (MenuFont == null) ? Owner.Font : MenuFont;

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            // Draw the menu title centered in the screen
            Vector2 titlePosition = new Vector2(graphics.Viewport.Width / 2, TitleHeight / 2);
            // Half the measured size is used as the origin, which centers the text on
            // titlePosition.
            Vector2 titleOrigin = font.MeasureString(menuTitle) * new Vector2(.5f, .5f);
            Color titleColor = TitleColor * TransitionAlpha;
            float titleScale = 1.25f;


            // The title rises by up to 100 px at full transition.
            titlePosition.Y -= transitionOffset * 100;
            sb.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                          titleOrigin, titleScale, SpriteEffects.None, 0);
        }
        #endregion
    }
}
