/*
 * Checks the first frames of the run's one game: the splash shows, then gives way to press start
 * over the menu background world, and press start stays up with no input.
 */
using Nucleus.Screens;
using Xunit;

namespace Tests
{
    public class LaunchTests
    {
        [Fact]
        public void TheGameShowsTheSplashThenPressStartOverTheMenuWorld()
        {
            Play.Frame();
            Assert.NotNull(Play.Screen<SplashScreen>());

            Play.Until(() => Play.Screen<PressStartScreen>() != null && Play.Screen<PressStartScreen>().IsLoaded);
            Assert.Null(Play.Screen<SplashScreen>());
            Assert.True(Play.Screen<MenuBackgroundScreen>().Visible);
            for (var i = 0; i < 10; i++)
                Play.Frame();
            Assert.NotNull(Play.Screen<PressStartScreen>());
        }
    }
}
