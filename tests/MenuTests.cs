/*
 * Walks the menus through the running game with simulated pad presses and checks what each choice
 * leads to. It covers title to main menu, moving and wrapping the selection, the trial upsell
 * entry against the bought entries, and options for volume and difficulty. It also covers saving
 * the options and reading them back through a new title screen, the extras screens, item records,
 * and the ads component browsed with a VirtualPad. Message-box wrapping and the exit paths are
 * checked as well. Static records and settings are reset where a test changed them, since every
 * test shares one game.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using ShadowShapes.Menus;
using Xunit;
using static ShadowShapes.Tests.GameHost;

namespace ShadowShapes.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TitleOpensTheMainMenuOnceItsIntroEnds()
        {
            Do(() =>
            {
                MainMenu();
                // After the first select, the records hold one entry per item in the game.
                Assert.Equal(Items.GetAllItems().Count, Records.ItemsEncountered.Count);
                Press(Buttons.B);
                Assert.IsType<TitleScreen>(Top);
                // Records load only on the first select; a second load would throw.
                Press(Buttons.Start);
                Assert.IsType<MainMenuScreen>(Top);
            });
        }

        [Fact]
        public void MainMenuMovesWrapsAndPulsesThePad()
        {
            Do(() =>
            {
                var menu = MainMenu();
                Assert.Equal(new[] { "Play", "Extras", "Options", "Unlock Full Game", "Exit to Dashboard" }, Entries(menu));
                Press(Buttons.DPadDown);
                // DPadDown moves from Play to Extras.
                Assert.Equal(1, Selected(menu));
                Press(Buttons.DPadUp);
                Press(Buttons.LeftThumbstickUp);
                // DPadUp returns to Play at index 0, and the thumbstick then wraps up to the last
                // of the five entries.
                Assert.Equal(4, Selected(menu));
                Press(PlayerIndex.Two, Buttons.B);
                // B from any pad works, and it rumbles that pad.
                Assert.True(Pulsing(PlayerIndex.Two));
                Assert.IsType<TitleScreen>(Top);
            });
        }

        [Fact]
        public void BuyingDuringPlaySwapsTheUpsellForMoreGames()
        {
            Do(() =>
            {
                var menu = MainMenu();
                Bought(() =>
                {
                    // A short step lets the open menu rebuild its entries. The upsell entry goes
                    // and More Games is added at the end.
                    Step(0.1);
                    Assert.Equal(new[] { "Play", "Extras", "Options", "Exit to Dashboard", "More Games" }, Entries(menu));
                });
            });
        }

        [Fact]
        public void OptionsStepWrapSaveAndLoadBack()
        {
            Do(() =>
            {
                ResetRecords();
                MainMenu();
                Choose("Options");
                var options = Assert.IsType<OptionsMenu>(Top);
                // The volumes are set off the 0.1 grid, then picked through the menu.
                TitleScreen.UserMusicSetting = 0.9f;
                TitleScreen.UserSoundSetting = 0.1f;
                Press(Buttons.A);
                Step(0.1);
                // A on the music entry raises 0.9 to full, shown as 100.
                Assert.Equal("Music Volume: 100", Entries(options)[0]);
                Press(Buttons.RightTrigger);
                // A step up from full wraps to 0, and the step down after it wraps back to 1.
                Assert.Equal(0f, TitleScreen.UserMusicSetting);
                Press(Buttons.LeftShoulder);
                Assert.Equal(1f, TitleScreen.UserMusicSetting, 3);
                // Ten steps down from full reach silence; the next wraps to full again.
                for (int i = 0; i < 10; i++)
                    Press(Buttons.LeftTrigger);
                Assert.Equal(0f, TitleScreen.UserMusicSetting);
                Press(Buttons.LeftTrigger);
                // DPadDown moves to the sound entry. From 0.1 one step down gives 0 and the next
                // wraps to 1.
                Press(Buttons.DPadDown);
                Press(Buttons.LeftTrigger);
                Press(Buttons.LeftTrigger);
                Assert.Equal(1f, TitleScreen.UserSoundSetting);
                // One step up from full wraps sound to 0, and the label shows 0.
                Press(Buttons.RightShoulder);
                Step(0.1);
                Assert.Equal("Sound Volume: 0", Entries(options)[1]);

                // Locked until three games: a message, and the setting stays.
                Press(Buttons.DPadDown);
                Press(Buttons.A);
                // The difficulty entry stays hidden as "? ? ? ? ?" because the records were reset.
                Assert.Equal("? ? ? ? ?", Entries(options)[2]);
                Assert.IsType<MBoxScreen>(Top);
                Press(Buttons.A);
                Step(1);
                Assert.Same(options, Top);

                // B leaves the options menu, after which the next title start finds the values
                // left here.
                Press(Buttons.B);
                Step(0.5);
                Assert.IsType<MainMenuScreen>(Top);

                // The next start reads the file back; a bad file gives the defaults.
                TitleScreen.UserMusicSetting = TitleScreen.UserSoundSetting = 0.5f;
                // Music at 1 and sound at 0 are read back from the file, replacing the 0.5 set in
                // memory.
                StartTitle();
                Assert.Equal(1f, TitleScreen.UserMusicSetting, 3);
                Assert.Equal(0f, TitleScreen.UserSoundSetting);
                // A one-byte set.dat cannot be read as settings, so the next start falls back to
                // music 0.4 and sound 0.8.
                using (var iso = Utils.GetIso())
                using (var file = iso.OpenFile("set.dat", FileMode.Create))
                    file.WriteByte(7);
                StartTitle();
                Assert.Equal(0.4f, TitleScreen.UserMusicSetting);
                Assert.Equal(0.8f, TitleScreen.UserSoundSetting);
            });
        }

        /// <summary>
        /// Adding a TitleScreen is enough to load the settings; removing it at once leaves the
        /// stack as it was.
        /// </summary>
        static void StartTitle()
        {
            var title = new TitleScreen();
            Manager.AddScreen(title);
            Manager.RemoveScreen(title);
        }

        [Fact]
        public void DifficultyFlipsOnceThreeGamesArePlayed()
        {
            Do(() =>
            {
                ResetRecords();
                // Three recorded games unlock the difficulty entry.
                for (int i = 0; i < 3; i++)
                    Records.AddGamePlayed(3);
                try
                {
                    MainMenu();
                    Choose("Options");
                    var options = Top;
                    Step(0.1);
                    // Picking the entry flips difficulty to hard and relabels it. A second A flips
                    // it back to easy.
                    Choose("Difficulty: Easy");
                    Step(0.1);
                    Assert.Equal(1, TitleScreen.DifficultySetting);
                    Assert.Equal("Difficulty: Hard", Entries(options)[2]);
                    Press(Buttons.A);
                    Assert.Equal(0, TitleScreen.DifficultySetting);
                }
                finally { ResetRecords(); TitleScreen.DifficultySetting = 0; }
            });
        }

        static ExtrasMenu Extras()
        {
            MainMenu();
            Choose("Extras");
            return Assert.IsType<ExtrasMenu>(Top);
        }

        [Fact]
        public void ExtrasShowTheLiveMessageTutorialAndGameRecords()
        {
            Do(() =>
            {
                var extras = Extras();
                Assert.Equal(new[] { "Share with Friends", "How to Play", "Game Records", "Item Records", "More Games" }, Entries(extras));
                Choose("Share with Friends");
                // Share with Friends answers with a message box, and B closes it.
                Assert.IsType<MBoxScreen>(Top);
                Press(Buttons.B);
                Step(1);
                Assert.Same(extras, Top);

                Choose("How to Play");
                Assert.IsType<TutorialScreen>(Top);
                Press(Buttons.A);
                // A closes the tutorial straight back to the extras menu.
                Assert.Same(extras, Top);

                Choose("Game Records");
                Assert.IsType<GamesPlayedScreen>(Top);
                Press(Buttons.B);
                Assert.Same(extras, Top);
            });
        }

        [Fact]
        public void ItemRecordsHideWhatIsUnseenOrOutsideTheTrial()
        {
            Do(() =>
            {
                Extras();
                ResetRecords();
                // Dice and Pyramid are marked seen after the reset, so they are the only named
                // entries.
                Records.ItemsEncountered["Dice"] = 1;
                Records.ItemsEncountered["Pyramid"] = 2;
                Choose("Item Records");
                var records = Assert.IsType<ItemRecordScreen>(Top);
                var entries = Entries(records);
                Assert.Contains("Dice", entries);
                Assert.Contains("Pyramid", entries);
                // Each item outside the trial reads "? Not in trial ?". Each unseen trial item
                // reads "? ? ? ?". For example, 20 trial items leave 18 of those, since the two
                // seen items are named.
                Assert.Equal(Items.GetAllItems().Count(n => !Items.GetItem(n).InTrial), entries.Count(e => e == "? Not in trial ?"));
                Assert.Equal(Items.GetAllItems().Count(n => Items.GetItem(n).InTrial) - 2, entries.Count(e => e == "? ? ? ?"));
                // The seen item's silhouette is drawn when it is selected.
                while (Entries(records)[Selected(records)] != "Dice")
                    Press(Buttons.DPadDown);
                // Stepping draws a frame with Dice selected.
                Step(1);
                Press(Buttons.B);
                Assert.IsType<ExtrasMenu>(Top);
                ResetRecords();
            });
        }

        [Fact]
        public void CreditsReplaceMoreGamesWhenBought()
        {
            Do(() => Bought(() =>
            {
                var extras = Extras();
                // Once bought, the last extras entry is Credits, not More Games.
                Assert.Equal("Credits", Entries(extras).Last());
                Choose("Credits");
                Assert.IsType<CreditScreen>(Top);
                Press(Buttons.A);
                Assert.Same(extras, Top);
            }));
        }

        [Fact]
        public void MoreGamesBrowsesTheAdsAndHandsTheMenuBack()
        {
            Do(() =>
            {
                using (var pad = new VirtualPad())
                {
                    var extras = Extras();
                    Choose("More Games");
                    var ads = Game1.AdComp;
                    int closed = 0;
                    // Counts OnClose calls so the test can check that closing the ads raises the
                    // event once.
                    System.EventHandler onClose = (sender, e) => closed++;
                    ads.OnClose += onClose;
                    // The ads component joins the game's components during this step.
                    Step(0.5);
                    Assert.Contains(ads, GameHost.Game.Components);
                    VirtualPad.Frames(2);
                    pad.Tap(VirtualPad.DPadUp);
                    // DPadUp from the first ad wraps to index 5, and DPadDown wraps back to 0.
                    Assert.Equal(5, ads.SelectedIndex);
                    pad.Tap(VirtualPad.DPadDown);
                    Assert.Equal(0, ads.SelectedIndex);
                    // A opens the details, a second A opens the screenshots, and right moves to
                    // another screenshot.
                    pad.Tap(VirtualPad.A);
                    Assert.Equal(JalraBex.DisplayState.Detail, ads.DisplayState);
                    pad.Tap(VirtualPad.A);
                    Assert.Equal(JalraBex.DisplayState.Screenshots, ads.DisplayState);
                    int shot = Field<int>(ads, "SsIx");
                    pad.Tap(VirtualPad.DPadRight);
                    Assert.NotEqual(shot, Field<int>(ads, "SsIx"));
                    // B goes back one level at a time: screenshots to details, then details to the
                    // list.
                    pad.Tap(VirtualPad.B);
                    Assert.Equal(JalraBex.DisplayState.Detail, ads.DisplayState);
                    pad.Tap(VirtualPad.B);
                    Assert.Equal(JalraBex.DisplayState.Main, ads.DisplayState);

                    // An ad without screenshots keeps its details open on A.
                    var screens = typeof(JalraBex.UnAd).GetField("Screens", Hidden);
                    // Gives ad 1 an empty screenshot array, so A on its details has no screenshots
                    // to open.
                    screens.SetValue(ads.Ads[1], new Microsoft.Xna.Framework.Graphics.Texture2D[0]);
                    pad.Tap(VirtualPad.DPadDown);
                    pad.Tap(VirtualPad.A);
                    pad.Tap(VirtualPad.A);
                    Assert.Equal(JalraBex.DisplayState.Detail, ads.DisplayState);
                    screens.SetValue(ads.Ads[1], null);
                    pad.Tap(VirtualPad.B);

                    // B on the list closes the ads, removes the component and raises OnClose once.
                    pad.Tap(VirtualPad.B);
                    Assert.DoesNotContain(ads, GameHost.Game.Components);
                    Assert.Equal(1, closed);
                    // Unhooks the counter so that later tests do not increment it.
                    ads.OnClose -= onClose;
                    Step(0.5);
                    Assert.Same(extras, Top);
                    Press(Buttons.DPadUp);
                    // The extras menu gets input back with More Games still selected, so DPadUp
                    // reaches index 3.
                    Assert.Equal(3, Selected(extras));
                }
            });
        }

        [Fact]
        public void MessageBoxWrapsAWordWiderThanTheBoxKeepingEveryLetter()
        {
            Do(() =>
            {
                // One 120-letter word with no spaces cannot break at a space, yet it must still be
                // split.
                string word = new string('W', 120);
                var box = new MessageBoxScreen(word);
                Manager.AddScreen(box);
                string wrapped = Field<string>(box, "ModMessage");
                Manager.RemoveScreen(box);
                Assert.True(wrapped.Split('\n').Length > 2);
                // Removing the line breaks gives the word back, so no letter was dropped or added.
                Assert.Equal(word, wrapped.Replace("\n", ""));
            });
        }

        [Fact]
        public void UnlockShowsTheLiveMessageAndStaysInTrial()
        {
            Do(() =>
            {
                MainMenu();
                Choose("Unlock Full Game");
                Assert.IsType<MBoxScreen>(Top);
                // Choosing Unlock Full Game leaves the game in trial.
                Assert.True(Guide.IsTrialMode);
            });
        }

        [Fact]
        public void ExitToDashboardAndBackOnPadOneEndTheGame()
        {
            Do(() =>
            {
                // Discards any exit taken earlier, so the checks below see only the exits from
                // this test.
                VirtualPad.TakeExit();
                MainMenu();
                Choose("Exit to Dashboard");
                Frame();
                Assert.True(VirtualPad.TakeExit());

                BackToTitle();
                Frame();
                // Returning to the title by itself does not end the game.
                Assert.False(VirtualPad.TakeExit());
                using (var pad = new VirtualPad())
                {
                    // Holding Back for two frames on the title ends the game.
                    pad.Set(VirtualPad.Back, true);
                    VirtualPad.Frames(2);
                    pad.Set(VirtualPad.Back, false);
                }
                Assert.True(VirtualPad.TakeExit());
            });
        }
    }
}
