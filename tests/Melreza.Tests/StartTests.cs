/*
 * Two xUnit tests drive a Harness that runs the app and returns its screen text; the second logs
 * in to fill the local store, lowers its stored version, runs again and checks the store was
 * rebuilt.
 */
using Xunit;

namespace Melreza.Tests
{
    /// <summary>
    /// The app's start on a phone: the login screen, and the schema check of the local store.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FreshPhoneOpensOnTheLoginScreenWithoutError()
        {
            using var harness = new Harness();
            var screen = harness.Run();

            Assert.Contains("== [LoginPage] ==", screen);
            Assert.DoesNotContain("error:", screen);
        }

        [Fact]
        public void StoreOfAnOlderSchemaIsClearedAtStart()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            using (var database = harness.Database())
            {
                // Login must have written rows here, or the table's later absence would prove
                // nothing.
                Assert.True(database.ExecuteScalar<int>("SELECT count(*) FROM MelrezaEntity") > 0);
                database.Execute("UPDATE DataBaseInfoEntity SET Version = 92");
            }

            harness.Run();

            using (var database = harness.Database())
            {
                // sqlite_master lists the store's tables, so a count of 0 means start dropped the
                // table entirely, and the version then reads 100.
                Assert.Equal(0, database.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE name = 'MelrezaEntity'"));
                Assert.Equal(100, database.ExecuteScalar<int>("SELECT Version FROM DataBaseInfoEntity"));
            }
        }
    }
}
