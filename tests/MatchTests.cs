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
            Choose("Play");
            if (Guide.IsTrialMode)
            {
                Assert.IsType<MBoxScreen>(Top);
                Press(Buttons.A);
            }
            WaitFor<PlayerSelectScreen>();
            foreach (var pad in pads)
                Press(pad, Buttons.A);
            Press(pads[0], Buttons.A);
            WaitFor<ComSelectMenuScreen>();
            Choose(coms);
            WaitFor<RoundsMenuScreen>();
            Choose(length);
        }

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
            var pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
            for (int i = 0; i < 2; i++)
            {
                device.Clear(Color.Gray);
                Top.Draw(DrawHelper.GTime);
                device.GetBackBufferData(pixels);
                Assert.NotEqual(Color.Gray, pixels[pixels.Length / 2 + device.PresentationParameters.BackBufferWidth / 2]);
            }
        }

        [Fact]
        public void TrialMatchOfThreeRoundsWithTwoPadsAndOneCom()
        {
            Do(() =>
            {
                DeleteRecords();
                MainMenu();
                ResetRecords();
                StartMatch(new[] { PlayerIndex.One, PlayerIndex.Three }, "2 Players + 1 COM", "3 Rounds");
                for (int r = 0; r < 3; r++)
                {
                    var data = Round(out var round);
                    Assert.Equal(r, data.RoundIndex);
                    Assert.Equal(r == 2 ? 2000 : 1000, Field<CountdownTimer>(round, "CDT").BaseScore);
                    int before0 = data.Scores[0], before1 = data.Scores[1];
                    var right = data.CurrentRound.CorrectButton;
                    var wrong = GameData.GetButtonByIndex((data.CurrentRound.CorrectIndex + 1) % 4);
                    Press(PlayerIndex.One, right);
                    Assert.True(Pulsing(PlayerIndex.One));
                    Press(PlayerIndex.Three, wrong);
                    // A second answer in the same round does not count.
                    Press(PlayerIndex.Three, right);
                    Assert.Equal(wrong, data.CurrentRound.PlayerGuesses[1]);
                    WaitFor<RevealScreen>();
                    Assert.True(data.CurrentRound.PlayerScores[0] > 0);
                    Assert.Equal(before0 + data.CurrentRound.PlayerScores[0], data.Scores[0]);
                    Assert.Equal(before1 - data.CurrentRound.PlayerScores[1] / 2, data.Scores[1]);
                    Assert.True(Records.ItemsEncountered[data.CurrentRound.Item.Name] > 1);
                    if (r == 0)
                        AssertItemDrawn();
                    if (r < 2)
                    {
                        Press(Buttons.A);
                        if (r == 1)
                            Assert.Contains(Manager.GetScreens(), s => s is CutInScreen);
                    }
                }
                Press(Buttons.A);
                var over = WaitFor<GameoverScreen>();
                Assert.Equal(1, Records.GetGamesPlayed(0, true));
                Press(Buttons.A);
                Assert.IsType<MainMenuScreen>(Top);
                using (var iso = Utils.GetIso())
                    Assert.False(iso.FileExists(Records.RecordFile));
                ResetRecords();
            });
        }
    }
}
