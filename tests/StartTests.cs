/*
 * Drives a fresh Play session through scripted commands and checks its state dump: the logo
 * sequence reaches TITLE after 3.1 seconds, and one move into the open direction scores a point.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void LogoScreensThenTitle()
    {
        using (var p = new Play())
        {
            p.Do("wait 1");
            Assert.Contains("LogoBG0", p.State());
            p.Do("wait 1.5");
            Assert.Contains("state LOGO", p.State());
            p.Do("wait 0.6");
            Assert.Contains("state TITLE", p.State());
        }
    }

    [Fact]
    public void MoveIntoTheOpenWayScoresOne()
    {
        using (var p = new Play())
        {
            p.ToGame().Do("key up", "wait 0.3");
            Assert.Equal(1, p.record.score);
            Assert.Equal("NormalFloor0", p.game.centerObj.name);
            Assert.Contains("Score=\"1\"", p.State());
        }
    }
}
