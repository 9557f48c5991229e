using Bunit;
using Xunit;

namespace Gardanor.Mobile.Tests;

public class SmokeTest : AppTest
{
    [Fact]
    public void Anasayfa()
    {
        var cut = Render<Gardanor.Mobile.Pages.AnaSayfa>();
        cut.WaitForAssertion(() => Assert.Contains("Nakliye", cut.Markup), TimeSpan.FromSeconds(5));
    }
}
