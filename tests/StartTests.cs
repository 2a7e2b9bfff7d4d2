/*
 * Inside the test game, goes back to the title and checks that an active title screen is on top in
 * trial mode, with font slot 5 loaded, at least four items and an ad component.
 */
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using ScreenManagement;
using Xunit;

namespace ShadowShapes.Tests
{
    public class StartTests
    {
        [Fact]
        public void GameStartsToTheTitleScreenInTrial()
        {
            GameHost.Do(() =>
            {
                GameHost.BackToTitle();
                Assert.IsType<TitleScreen>(GameHost.Top);
                Assert.Equal(ScreenState.Active, GameHost.Top.ScreenState);
                Assert.True(Guide.IsTrialMode);
                Assert.NotNull(DrawHelper.Fonts[5]);
                Assert.True(Items.ItemCount >= 4);
                Assert.NotNull(Game1.AdComp);
            });
        }
    }
}
