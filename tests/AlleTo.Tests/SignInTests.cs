/*
 * Signs in against the shared server and checks that the login reply, the counts on the home page
 * and the uid in its globalConfig agree. A wrong password must give r=1 with a message and an
 * empty uid. Saved cookies must bring the session back after a settings reload.
 */
using System.Net;
using Xunit;

namespace AlleTo.Tests
{
    [Collection("server")]
    public class SignInTests
    {
        [Fact]
        public void SignInGivesTheUserAndTheHomePageKnowsThem()
        {
            LogOnResult result = Radio.SignIn("listener@example.com", "radio123");

            Assert.Equal(0, result.r);
            Assert.Equal("小听众", result.user_info.name);
            Assert.Equal(Radio.Count("liked"), result.user_info.play_record.liked);
            Assert.Equal(Radio.Count("banned"), result.user_info.play_record.banned);
            Assert.Equal("1000001", Radio.Uid());
        }

        [Fact]
        public void WrongPasswordIsRefusedWithAMessage()
        {
            LogOnResult result = Radio.SignIn("listener@example.com", "wrong");

            Assert.Equal(1, result.r);
            Assert.False(string.IsNullOrEmpty(result.err_msg));
            Assert.Equal("", Radio.Uid());
        }

        [Fact]
        public void SavedSignInSurvivesARestartAndSignOutDropsIt()
        {
            Radio.SignIn("listener@example.com", "radio123");
            ConnectionBase.SaveCookies();
            Properties.Settings.Default.Reload();
            // Reload drops any settings not yet saved, so the session here can come only from the
            // cookies that SaveCookies wrote.
            ConnectionBase.cc = ConnectionBase.LoadCookies();
            Assert.Equal("1000001", Radio.Uid());

            // Saving an empty container over the old cookies signs the user out.
            ConnectionBase.cc = new CookieContainer(1000, 1000, 100000);
            ConnectionBase.SaveCookies();
            Properties.Settings.Default.Reload();
            ConnectionBase.cc = ConnectionBase.LoadCookies();
            Assert.Equal("", Radio.Uid());
        }
    }
}
