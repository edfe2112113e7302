/*
 * Checks that a first start shows the loading page, then the sign-in page with its user name field
 * and login button.
 */
namespace SOLDETRO.Tests;

public class StartTests
{
    [Fact]
    public void FirstStartShowsLoadingThenSignInPage()
    {
        using var device = Phone.Start(out string screen);
        Assert.Contains("=== LoadingPage ===", screen);
        int signIn = screen.IndexOf("=== LoginPage ===");
        Assert.True(signIn > screen.IndexOf("LoadingPage"), screen);
        Assert.Contains("UserNameEntry [", screen);
        Assert.Contains("btn_login (", screen);
    }
}
