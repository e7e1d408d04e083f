using Xunit;

namespace TALLEMEX.Tests
{
    public class StartTests
    {
        // The device starts the app through MainActivity.OnCreate: with no saved token the first screen is the sign-in page.
        [Fact]
        public void StartsOnTheSignInPage()
        {
            using (var phone = Phone.Start(withServer: false))
            {
                Assert.IsType<_TALLEMEX.View.LoginPage>(phone.Page);
                Assert.Contains(phone.Items, i => i.Kind == "entry");
                Assert.Contains(phone.Items, i => i.Kind == "password");
                Assert.Contains(phone.Items, i => i.Kind == "button" && i.CanTap);
            }
        }
    }
}
