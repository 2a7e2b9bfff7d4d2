/*
 * Plays whole matches through the running game on its own thread, by way of GameHost. Each test
 * opens the main menu and then walks player select, COM select and the rounds menu with simulated
 * pad presses. It then steps game time through the countdown and reveal screens, checking scores,
 * rumble, cut-ins and the records kept. Private fields such as GD, CDT, Selected and Cpus are read
 * by reflection. Records, settings and difficulty are static for the whole run, so tests reset
 * them at the end or in finally blocks. StartMatch must start from the main menu, because it
 * begins with Choose("Play") on whatever screen is on top.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using ShadowShapes.Menus;
using Xunit;
using static ShadowShapes.Tests.GameHost;

namespace ShadowShapes.Tests
{
    public class MatchTests
    {
        /// <summary>
        /// Removes the record file from isolated storage so that later FileExists checks see only
        /// what the current test wrote. A missing file is skipped.
        /// </summary>
        static void DeleteRecords()
        {
            using (var iso = Utils.GetIso())
                if (iso.FileExists(Records.RecordFile))
                    iso.DeleteFile(Records.RecordFile);
        }

        /// <summary>
        /// From the main menu through player select, COM select and game length to the first round.
        /// </summary>
        static void StartMatch(PlayerIndex[] pads, string coms, string length)
        {
            // Expects the main menu on top; every caller opens it first with MainMenu() or returns
            // to it with B.
            Choose("Play");
            // In trial mode, Play first shows a message box, which A dismisses. Inside Bought the
            // game is not in trial, so no box appears and this step is skipped.
            if (Guide.IsTrialMode)
            {
                Assert.IsType<MBoxScreen>(Top);
                Press(Buttons.A);
            }
            WaitFor<PlayerSelectScreen>();
            // Each listed pad presses A once to join. The first pad then presses A a second time
            // to confirm the seats.
            foreach (var pad in pads)
                Press(pad, Buttons.A);
            Press(pads[0], Buttons.A);
            // A null COM choice stops on the screen after player select, so the test can inspect
            // that screen itself.
            if (coms == null)
                return;
            // With four pads joined there is no COM select to wait for, as
            // ComSelectOffersWhatTheSeatsLeave checks. Callers pass null here in that case.
            if (pads.Length < 4)
                WaitFor<ComSelectMenuScreen>();
            Choose(coms);
            // A null length leaves the rounds menu on top for the caller.
            if (length == null)
                return;
            WaitFor<RoundsMenuScreen>();
            Choose(length);
        }

        /// <summary>
        /// Waits for the round's countdown, takes its GameData from the private GD field, and steps
        /// 5.1 s of game time. The caller can then press answers at once.
        /// </summary>
        static GameData Round(out CountdownScreen round)
        {
            round = WaitFor<CountdownScreen>();
            var data = Field<GameData>(round, "GD");
            // The countdown from 3 ends before anyone may answer.
            Step(5.1);
            return data;
        }

        /// <summary>
        /// The reveal draws the item in the middle of the screen, frame after frame.
        /// </summary>
        static void AssertItemDrawn()
        {
            var device = GameHost.Game.GraphicsDevice;
            // One Color per back-buffer pixel. GetBackBufferData needs an array of exactly this
            // size.
            var pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
            // Drawing twice checks that the item shows on every frame and not only on the first
            // draw after the reveal opens.
            for (int i = 0; i < 2; i++)
            {
                device.Clear(Color.Gray);
                Top.Draw(DrawHelper.GTime);
                device.GetBackBufferData(pixels);
                // The index is the middle row's start plus half a row. For example, a 1280×720
                // buffer gives 921600/2 + 640 = 461440, which is row 360, column 640.
                Assert.NotEqual(Color.Gray, pixels[pixels.Length / 2 + device.PresentationParameters.BackBufferWidth / 2]);
            }
        }

        [Fact]
        public void TrialMatchOfThreeRoundsWithTwoPadsAndOneCom()
        {
            Do(() =>
            {
                // Opening the main menu loads the records, so resetting them afterwards clears
                // whatever was loaded before this match.
                DeleteRecords();
                MainMenu();
                ResetRecords();
                // Pads One and Three join as the two humans. Pad One is slot 0 and pad Three is
                // slot 1 in Scores, PlayerScores and PlayerGuesses.
                StartMatch(new[] { PlayerIndex.One, PlayerIndex.Three }, "2 Players + 1 COM", "3 Rounds");
                for (int r = 0; r < 3; r++)
                {
                    var data = Round(out var round);
                    Assert.Equal(r, data.RoundIndex);
                    // The first two rounds of a three-round game score from 1000; the last round
                    // scores from 2000.
                    Assert.Equal(r == 2 ? 2000 : 1000, Field<CountdownTimer>(round, "CDT").BaseScore);
                    int before0 = data.Scores[0], before1 = data.Scores[1];
                    var right = data.CurrentRound.CorrectButton;
                    // Takes the next of the four answer indices. For example, a correct index of 3
                    // gives (3+1)%4 = 0, so the button always differs from the right one.
                    var wrong = GameData.GetButtonByIndex((data.CurrentRound.CorrectIndex + 1) % 4);
                    Press(PlayerIndex.One, right);
                    // A correct answer rumbles the answering pad at once.
                    Assert.True(Pulsing(PlayerIndex.One));
                    Press(PlayerIndex.Three, wrong);
                    // A second answer in the same round does not count.
                    Press(PlayerIndex.Three, right);
                    // Slot 1 still holds the first, wrong answer from pad Three.
                    Assert.Equal(wrong, data.CurrentRound.PlayerGuesses[1]);
                    WaitFor<RevealScreen>();
                    Assert.True(data.CurrentRound.PlayerScores[0] > 0);
                    Assert.Equal(before0 + data.CurrentRound.PlayerScores[0], data.Scores[0]);
                    // Pad Three's total equals its earlier total minus half its round score, using
                    // integer division. For example, a stored round score of 301 takes 150 off.
                    Assert.Equal(before1 - data.CurrentRound.PlayerScores[1] / 2, data.Scores[1]);
                    Assert.True(Records.ItemsEncountered[data.CurrentRound.Item.Name] > 1);
                    // Only the first round checks the drawing, since each check reads back the
                    // whole back buffer.
                    if (r == 0)
                        AssertItemDrawn();
                    // The reveal rumbles the pads of the humans who answered.
                    Step(1.5);
                    // Pad Three rumbles at the reveal even though it answered wrong.
                    Assert.True(Pulsing(PlayerIndex.Three));
                    // After the last round no A is pressed here; the A after the loop moves on to
                    // the game-over screen.
                    if (r < 2)
                    {
                        Press(Buttons.A);
                        // Between the second and the final round a cut-in screen is stacked.
                        if (r == 1)
                            Assert.Contains(Manager.GetScreens(), s => s is CutInScreen);
                    }
                }
                Press(Buttons.A);
                WaitFor<GameoverScreen>();
                // The finished trial match is counted in memory.
                Assert.Equal(1, Records.GetGamesPlayed(0, true));
                Press(Buttons.A);
                Assert.IsType<MainMenuScreen>(Top);
                // Nothing is written to disk after a trial match. The bought match below finds the
                // file from its second reveal on.
                using (var iso = Utils.GetIso())
                    Assert.False(iso.FileExists(Records.RecordFile));
                // Clears the counts this match added, since Records is static and shared with
                // later tests.
                ResetRecords();
            });
        }

        [Fact]
        public void PlayerSelectJoinsLeavesAndNamesThePads()
        {
            Do(() =>
            {
                using (new VirtualPad())
                {
                    MainMenu();
                    Choose("Play");
                    // Choosing Play in trial shows the message box, and B dismisses it just as A
                    // does.
                    Assert.IsType<MBoxScreen>(Top);
                    Press(Buttons.B);
                    var select = WaitFor<PlayerSelectScreen>();
                    // ControllerNames has four slots in pad order; only pad One reads as
                    // connected.
                    Assert.Equal(new[] { "One", "Disconnected", "Disconnected", "Disconnected" }, Field<string[]>(select, "ControllerNames"));
                    Press(PlayerIndex.Two, Buttons.A);
                    Press(PlayerIndex.Two, Buttons.B);
                    // A joins pad Two and B from that same pad takes it out again, so no seat is
                    // left.
                    Assert.Equal(new[] { false, false, false, false }, Field<bool[]>(select, "Selected"));
                    Press(PlayerIndex.Two, Buttons.A);
                    Press(PlayerIndex.Four, Buttons.A);
                    // Selected is indexed by pad, so pads Two and Four fill slots 1 and 3.
                    Assert.Equal(new[] { false, true, false, true }, Field<bool[]>(select, "Selected"));
                    // B from a pad that has not joined backs out.
                    Press(PlayerIndex.One, Buttons.B);
                    WaitFor<MainMenuScreen>();
                }
            });
        }

        [Fact]
        public void ComSelectOffersWhatTheSeatsLeave()
        {
            Do(() =>
            {
                MainMenu();
                StartMatch(new[] { PlayerIndex.One }, null, null);
                // A single human is offered one to three COMs.
                Assert.Equal(new[] { "1 Player + 1 COM", "1 Player + 2 COMs", "1 Player + 3 COMs" }, Entries(WaitFor<ComSelectMenuScreen>()));
                Choose("1 Player + 3 COMs");
                // The chosen count reaches the rounds menu as its private Cpus field; B there goes
                // back to the main menu.
                Assert.Equal(3, Field<int>(WaitFor<RoundsMenuScreen>(), "Cpus"));
                Press(Buttons.B);
                WaitFor<MainMenuScreen>();

                // Two humans are also offered a match with no COM, which sets Cpus to 0.
                StartMatch(new[] { PlayerIndex.Two, PlayerIndex.Three }, "2 Players Only", null);
                Assert.Equal(0, Field<int>(WaitFor<RoundsMenuScreen>(), "Cpus"));
                Press(Buttons.B);
                WaitFor<MainMenuScreen>();

                // Four players leave no seat for a COM.
                StartMatch(new[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four }, null, null);
                // With every seat taken, the game goes straight to the rounds menu and all four
                // Humans flags are set.
                Assert.DoesNotContain(Manager.GetScreens(), screen => screen is ComSelectMenuScreen);
                Assert.Equal(new[] { true, true, true, true }, Field<bool[]>(WaitFor<RoundsMenuScreen>(), "Humans"));
            });
        }

        [Fact]
        public void LongerGamesUnlockWithPlayAndNeedTheFullGame()
        {
            Do(() =>
            {
                MainMenu();
                // With no games on record, the last three lengths show as locked "? Rounds".
                ResetRecords();
                StartMatch(new[] { PlayerIndex.One }, "1 Player + 1 COM", null);
                var lengths = WaitFor<RoundsMenuScreen>();
                Assert.Equal(new[] { "3 Rounds", "5 Rounds", "10 Rounds", "? Rounds", "? Rounds", "? Rounds" }, Entries(lengths));
                Choose("10 Rounds");
                // In trial, 10 Rounds gives a message box in Utils.SoloCupRed text instead of
                // starting. A dismisses it and returns to the rounds menu.
                Assert.Equal(Utils.SoloCupRed, Assert.IsType<MBoxScreen>(Top).TextColor);
                Press(Buttons.A);
                WaitFor<RoundsMenuScreen>();
                Choose("? Rounds");
                Assert.IsType<MBoxScreen>(Top);
                Press(Buttons.A);
                WaitFor<RoundsMenuScreen>();
                // B on the rounds menu goes back to the main menu, which the next StartMatch
                // expects.
                Press(Buttons.B);

                // Three recorded 10-round games unlock 15 Rounds in the fourth slot; the last two
                // stay locked.
                for (int i = 0; i < 3; i++)
                    Records.AddGamePlayed(10);
                StartMatch(new[] { PlayerIndex.One }, "1 Player + 1 COM", null);
                Assert.Equal(new[] { "3 Rounds", "5 Rounds", "10 Rounds", "15 Rounds", "? Rounds", "? Rounds" }, Entries(WaitFor<RoundsMenuScreen>()));
                // Undoes the three added games for later tests.
                ResetRecords();
            });
        }

        [Fact]
        public void BoughtFiveRoundsEndWithLightningRoundsAndAreRecorded()
        {
            // Runs the whole match with the game bought and restores the records in finally, even
            // when an assert fails.
            Do(() => Bought(() =>
            {
                try
                {
                    DeleteRecords();
                    MainMenu();
                    ResetRecords();
                    // Only pad Two joins, so the human is slot 0 and the single COM fills the
                    // other seat.
                    StartMatch(new[] { PlayerIndex.Two }, "1 Player + 1 COM", "5 Rounds");
                    string cutIn = null;
                    // Seven rounds are played: indices 0 to 3 are normal and 4 to 6 are lightning,
                    // as the first assert checks.
                    for (int r = 0; r < 7; r++)
                    {
                        var data = Round(out var round);
                        Assert.Equal(r >= 4, data.IsLightningRound);
                        // cutIn holds the cut-in text seen after the previous round. It is
                        // "point2x" before round index 2, "lightning" before index 4, and null
                        // otherwise, starting with null before the first round.
                        Assert.Equal(r == 2 ? "point2x" : r == 4 ? "lightning" : null, cutIn);
                        var timer = Field<CountdownTimer>(round, "CDT");
                        if (data.IsLightningRound)
                        {
                            // The first answer closes the round for everyone and rushes its timer.
                            var elapsed = timer.Elapsed;
                            Press(PlayerIndex.Two, data.CurrentRound.CorrectButton);
                            // The jump is checked only when the human scored, since the COM may
                            // have answered first and already closed the round.
                            if (data.CurrentRound.PlayerScores[0] > 0)
                                Assert.True(timer.Elapsed - elapsed > System.TimeSpan.FromSeconds(1));
                        }
                        else
                            Press(PlayerIndex.Two, data.CurrentRound.CorrectButton);
                        WaitFor<RevealScreen>();
                        using (var iso = Utils.GetIso())
                            Assert.Equal(r > 0, iso.FileExists(Records.RecordFile));
                        // The last round ends the loop with its reveal open; the A after the loop
                        // leads to game over.
                        if (r == 6)
                            break;
                        // A normal round's reveal needs A to go on.
                        if (!data.IsLightningRound)
                            Press(Buttons.A);
                        // A lightning round's reveal goes on by itself.
                        while (Top is RevealScreen)
                            Step(0.1, false);
                        var cut = Top as CutInScreen;
                        // Keeps the cut-in text, if a cut-in is on top, for the check at the start
                        // of the next round.
                        cutIn = cut == null ? null : Field<string>(cut, "Str");
                    }
                    Press(Buttons.A);
                    WaitFor<GameoverScreen>();
                    Press(Buttons.A);
                    WaitFor<MainMenuScreen>();

                    // The next start reads the records back.
                    var seen = Records.GetItemsEncountered();
                    // At least seven encountered items are counted, one round having shown an item
                    // each time.
                    Assert.True(seen >= 7);
                    Assert.Equal(1, Records.GetGamesPlayed(1, true));
                    // Clears everything in memory and loads again from the file; the same counts
                    // must come back.
                    Restart();
                    Assert.Equal(1, Records.GetGamesPlayed(1, true));
                    Assert.Equal(seen, Records.GetItemsEncountered());

                    // A file of another version is ignored.
                    using (var iso = Utils.GetIso())
                    using (var writer = new BinaryWriter(iso.OpenFile(Records.RecordFile, FileMode.Create)))
                    {
                        // Overwrites the record file with a short run of integers that the game
                        // does not accept, so loading leaves all counts at zero.
                        writer.Write(2);
                        for (int i = 0; i < 12; i++)
                            writer.Write(1);
                        writer.Write(0);
                    }
                    Restart();
                    Assert.Equal(0, Records.TotalGames);
                    Assert.Equal(0, Records.GetItemsEncountered());
                }
                finally { ResetRecords(); }
            }));
        }

        /// <summary>
        /// A new start: nothing in memory, a new title screen, and its select.
        /// </summary>
        static void Restart()
        {
            // Zeroing the counts and then emptying the dictionary leaves memory with nothing, so
            // anything found afterwards came from the file.
            ResetRecords();
            Records.ItemsEncountered.Clear();
            var title = new TitleScreen();
            Manager.AddScreen(title);
            // A only works once the intro is over. Its first select on a new title screen is when
            // records load.
            Step(TitleScreen.IntroSecs + 1);
            Press(Buttons.A);
            // The menu opened by A is removed before the title, leaving the stack as it was
            // before.
            Manager.RemoveScreen(Top);
            Manager.RemoveScreen(title);
        }

        [Fact]
        public void PauseContinuesTeachesAndQuitsToTheMainMenu()
        {
            Do(() =>
            {
                MainMenu();
                StartMatch(new[] { PlayerIndex.One }, "1 Player + 1 COM", "3 Rounds");
                var data = Round(out var round);
                // Start pauses the round, and Continue brings back the same countdown screen
                // instance.
                Press(Buttons.Start);
                Choose("Continue");
                Assert.Same(round, WaitFor<CountdownScreen>());

                // A pad that comes loose pauses too.
                var input = Input(PlayerIndex.One);
                // The previous state of pad One is connected while the current one is a default,
                // unconnected GamePadState, which the countdown treats as a loose pad.
                input.CurrentGamePadStates[0] = new GamePadState();
                round.HandleInput(input);
                Step(0.1);
                var pause = WaitFor<PauseMenu>();
                // The pad's A opens How to Play and reaches no screen beneath the menu.
                using (var pad = new VirtualPad())
                {
                    while (Entries(pause)[Selected(pause)] != "How to Play")
                        Press(Buttons.DPadDown);
                    // The selection is moved with handed-in presses; A then goes through the
                    // game's real input path after two frames.
                    VirtualPad.Frames(2);
                    pad.Tap(VirtualPad.A);
                }
                Assert.IsType<TutorialScreen>(Top);
                // No answer was recorded for pad One, so the A stopped at the pause menu and did
                // not reach the countdown.
                Assert.Equal(default(Buttons), data.CurrentRound.PlayerGuesses[0]);
                Press(Buttons.B);
                WaitFor<PauseMenu>();
                Choose("Continue");

                // With nobody answering, the round runs out on its own and the reveal opens.
                WaitFor<RevealScreen>();
                Press(Buttons.Start);
                Assert.IsType<PauseMenu>(Top);
                Choose("Quit");
                WaitFor<MainMenuScreen>();
                // Quit removes the reveal and the pause menu, not just the top screen.
                Assert.DoesNotContain(Manager.GetScreens(), screen => screen is RevealScreen || screen is PauseMenu);
                // The title's private static theme song is playing again.
                Assert.Same(typeof(TitleScreen).GetField("themeSong", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null),
                    Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong);
            });
        }

        [Fact]
        public void TiedWinnersShareTheWinAndTheThirdGameUnlocksHard()
        {
            Do(() =>
            {
                MainMenu();
                ResetRecords();
                // Two earlier 3-round games make this match the third. Finishing it sets
                // HardUnlocked.
                Records.AddGamePlayed(3);
                Records.AddGamePlayed(3);
                // Two humans only, with nobody answering, so the scores stay equal.
                StartMatch(new[] { PlayerIndex.One, PlayerIndex.Two }, "2 Players Only", "3 Rounds");
                for (int r = 0; r < 3; r++)
                {
                    Round(out var round);
                    // A timer that lands exactly on its end resolves the round too.
                    if (r == 0)
                    {
                        var timer = Field<CountdownTimer>(round, "CDT");
                        // Elapsed is set exactly equal to TotalDuration rather than past it.
                        timer.Elapsed = timer.TotalDuration;
                    }
                    WaitFor<RevealScreen>();
                    Press(Buttons.A);
                }
                var over = WaitFor<GameoverScreen>();
                // Both tied humans, slots 0 and 1, are in the winner set.
                Assert.Equal(new[] { 0, 1 }, Field<int[]>(over, "WinSet"));
                Assert.True(Records.HardUnlocked);
                Press(Buttons.A);
                // After game over, A first shows a message box; only a second A returns to the
                // main menu.
                Assert.IsType<MBoxScreen>(Top);
                Press(Buttons.A);
                WaitFor<MainMenuScreen>();
                ResetRecords();
            });
        }

        [Fact]
        public void HardComsAnswerSoonerAndMoreOftenRight()
        {
            Do(() =>
            {
                MainMenu();
                StartMatch(new[] { PlayerIndex.One }, "1 Player + 3 COMs", "3 Rounds");
                var round = WaitFor<CountdownScreen>();
                // Both are private odds methods called by reflection. Selection gets 3 and
                // correctness gets 1, and both are compared at the same argument for easy and
                // hard.
                var selection = typeof(CountdownScreen).GetMethod("getAiSelectionOdds", Hidden);
                var correctness = typeof(CountdownScreen).GetMethod("getAiCorrectnessOdds", Hidden);
                try
                {
                    float easySooner = (float)selection.Invoke(round, new object[] { 3 }), easyRight = (float)correctness.Invoke(round, new object[] { 1 });
                    // DifficultySetting is static; 1 is hard, and the finally block puts it back
                    // to 0 for the other tests.
                    TitleScreen.DifficultySetting = 1;
                    Assert.True((float)selection.Invoke(round, new object[] { 3 }) > easySooner);
                    Assert.True((float)correctness.Invoke(round, new object[] { 1 }) > easyRight);
                }
                finally { TitleScreen.DifficultySetting = 0; }
            });
        }
    }
}
