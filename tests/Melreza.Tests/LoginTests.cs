using Xunit;

namespace Melreza.Tests
{
    /// <summary>
    /// Logging in against the API stand-in, with the first sync behind it.
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public void LoginSyncsAndOpensTheHomePage()
        {
            using var harness = new Harness();
            var screen = harness.Login("jdupont", "vache123");

            Assert.Contains("Synchronisation terminée", screen);
            Assert.Contains("[HomePageBase]", screen);
            using var database = harness.Database();
            Assert.True(database.ExecuteScalar<int>("SELECT count(*) FROM MelrezaEntity") > 0);
            // Exactly one row may be flagged as current user, so the login marks jdupont without
            // leaving a second current user behind.
            Assert.Equal(1, database.ExecuteScalar<int>("SELECT count(*) FROM UserEntity WHERE IsCurrentUser = 'CurrentUser'"));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using var harness = new Harness();
            // Field 1 takes the username, field 2 the password, and tap 6 presses the login
            // button, as in the offline logout test.
            var screen = harness.Run("type 1 jdupont", "type 2 nope", "tap 6", "");

            Assert.Contains("Mot de passe incorrect.", screen);
            Assert.DoesNotContain("[HomePageBase]", screen);
        }
    }
}
