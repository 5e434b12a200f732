using Xunit;

public class SmokeTests
{
    [Fact]
    public void StartShowsMainMenu()
    {
        using (Session session = new Session())
        {
            session.Run("wait 9");
            Assert.True(session.Shows("Main/Top/Buttons/Play"));
        }
    }
}
