/*
 * Menu for music volume, sound volume and difficulty, with the values kept in TitleScreen statics.
 * Right or left triggers, shoulders or arrow keys step the highlighted entry, and select steps it
 * forward. Update rewrites each label every frame with the current value. Backing out calls
 * TitleScreen.SaveSettings before the base cancel, and the difficulty entry stays a placeholder
 * until Records.HardUnlocked is true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ScreenManagement;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ShadowShapes.Menus
{
    /// <summary>
    /// A menu screen that lets the user set options
    /// The value are used by screens throughout the game
    /// </summary>
    class OptionsMenu : MScreen
    {
        private static readonly string[] MenuItems = new[] { "Music Volume", "Sound Volume", "Difficulty" }; // entries of menu
        private const float SoundDelta = 0.1f; // rate at which volume adjusts

        private SoundEffect sample;

        public OptionsMenu() : base("Options")
        {
            this.MenuEntries.Add(new MEntry(MenuItems[0])); // add menu items
            this.MenuEntries.Add(new MEntry(MenuItems[1]));

            // The third entry's label is chosen here, but Update overwrites it with the live value
            // once Hard is unlocked.
            if(Records.HardUnlocked)
                this.MenuEntries.Add(new MEntry(MenuItems[2]));
            else
                this.MenuEntries.Add(new MEntry("? ? ? ? ?"));
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex pInd;

            // Forward inputs are checked first, so pressing forward and back in the same frame
            // steps only forward, and at most one step happens per frame.
            if(input.IsNewButtonPress(Buttons.RightTrigger, ControllingPlayer, out pInd) || input.IsNewButtonPress(Buttons.RightShoulder, ControllingPlayer, out pInd) || input.IsNewKeyPress(Keys.Right, ControllingPlayer, out pInd))
                this.advanceEntry(true);
            else if(input.IsNewButtonPress(Buttons.LeftTrigger, ControllingPlayer, out pInd) || input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer, out pInd) || input.IsNewKeyPress(Keys.Left, ControllingPlayer, out pInd))
                this.advanceEntry(false);

            base.HandleInput(input);
        }

        public override void LoadContent()
        {
            sample = Owner.Game.Content.Load<SoundEffect>("sfx/cash");
            base.LoadContent();
        }

        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Select behaves like a forward step before the base handling runs.
            this.advanceEntry(true);
            base.OnSelectEntry(entryIndex, playerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // This cancel path is where this class saves the settings.
            TitleScreen.SaveSettings();
            base.OnCancel(playerIndex);
        }

        // updates entries to show how option values are set
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            for(int i = 0; i < MenuEntries.Count; i++)
            {
                // While Hard is locked, index 2 is skipped, so the placeholder text stays.
                if(i == 2 && !Records.HardUnlocked)
                    continue;

                MenuEntries[i].Text = MenuItems[i] + this.getStrValue(i);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        private string getStrValue(int i)
        {
            if(i < 2)
            {
                float val = i == 0 ? TitleScreen.UserMusicSetting : TitleScreen.UserSoundSetting;

                // The 100.01 factor stops values stored slightly low from truncating a point
                // short: 0.7f * 100.01 = 70.007, which gives 70 rather than 69.
                return ": " + ((int)(val * 100.01f));
            }
            else if(i == 2)
                return TitleScreen.DifficultySetting != 0 ? ": Hard" : ": Easy";
            else
                throw new ArgumentOutOfRangeException("i");
        }

        private void advanceEntry(bool isForward)
        {
            if(SelectedIndex == 0)
            {
                // Steps by 0.1. Going below 0 wraps to 1, and going past 1.05 wraps to 0; the 0.05
                // margin tolerates accumulated float error at 1.0. Rounding to two decimals keeps the
                // tenth step down from 1 at 0 rather than just below it.
                float val = (TitleScreen.UserMusicSetting += SoundDelta * (isForward ? 1 : -1));
                
                TitleScreen.UserMusicSetting = (float)Math.Round(val < 0 ? 1 : TitleScreen.UserMusicSetting > 1.05f ? 0 : TitleScreen.UserMusicSetting, 2);

                // The media player's volume changes only when the game has control of it.
                if(MediaPlayer.GameHasControl)
                    MediaPlayer.Volume = TitleScreen.UserMusicSetting;
            }
            else if(SelectedIndex == 1)
            {
                float val = (TitleScreen.UserSoundSetting += SoundDelta * (isForward ? 1 : -1));
                
                // Uses the same wrap and rounding as the music setting.
                TitleScreen.UserSoundSetting = (float)Math.Round(val < 0 ? 1 : TitleScreen.UserSoundSetting > 1.05f ? 0 : TitleScreen.UserSoundSetting, 2);

                // Plays a preview at the new volume, so at 0 the preview is silent.
                sample.Play(1f * TitleScreen.UserSoundSetting, 0, 0);
            }
            else if(SelectedIndex == 2)
            {
                if(Records.HardUnlocked)
                    TitleScreen.DifficultySetting = TitleScreen.DifficultySetting != 0 ? 0 : 1;
                else
                    this.Owner.AddScreen(new MBoxScreen("This option will be unlocked if you play a few games."), null);
            }
        }
    }
}
