/*
 * Checks that the app, after a wait command, reaches the home state and shows it on screen.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesHome()
    {
        using (var app = new App())
        {
            app.Run("wait 2");
            Assert.Equal(LRCommon.LR_STATES.HOME, LRCommon.LR_CURRENT_STATE);
            string show = app.Show();
            // The surrounding newlines and indent require Home on a line of its own, not within
            // longer text.
            Assert.Contains("\n    Home\n", show);
            Assert.Contains("MessageLabel  text=\"Home\" alpha=1", show);
        }
    }
}
