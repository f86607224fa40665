using System;
using SyneRex.CoreShared.Common.Enum;
using Xunit;

namespace Melreza.Tests
{
    /// <summary>
    /// The phone in airplane mode ("offline" on the screen, MELREZA_OFFLINE=1 from the start):
    /// the retag checks on the local herd, an order kept until the network is back, the start with
    /// the saved password, and the login form without one.
    /// </summary>
    public class OfflineTests
    {
        [Fact]
        public void OrderTakenOfflineKeepsThe14DayRuleWaitsAndIsSentWhenOnline()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");

            // Sanicommande, "lost tag", one tag; the herd list: BE51234501 and BE51234504 (a tag
            // ordered 5 days ago), Ok, the refusal, Suivant, confirm, the alert.
            var screen = harness.Run("wait:[HomePageBase]", "offline", "tap 10", "tap 2", "tap 9", "tap 6", "tap 2", "tap 5", "tap 12", "", "tap 10", "tap 15", "");
            Assert.Contains("Sélection date de nettoyage N° BE51234504", screen);
            Assert.Contains("Aucune connexion internet, la sauvegarde ne fonctionne pas.", screen);
            Assert.DoesNotContain("CheckLastretagCommand", harness.ApiOutput);
            Assert.DoesNotContain("retag type", harness.ApiOutput);
            using (var database = harness.Database())
            {
                Assert.Equal((int)Enumerator.TransmitState.PENDING, database.ExecuteScalar<int>("SELECT TransmitState FROM RetagEntity"));
            }

            // Started offline: the saved password logs in without the server, the order is announced.
            var mark = harness.ApiOutput.Length;
            screen = RunOffline(harness, "wait:notifications", "");
            Assert.Contains("Vous avez des notifications qui n'ont pas pu être envoyées.", screen);
            Assert.Contains("[HomePageBase]", screen);
            Assert.DoesNotContain("POST /login", harness.ApiOutput.Substring(mark));

            // Online again: the home page sends it.
            harness.Run("wait:Votre commande", "");
            Assert.Contains("retag type 1, facturation 41001: BE51234501", harness.ApiOutput);
        }

        [Fact]
        public void OfflineLoginNeedsThePasswordThatLogoutDeleted()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");

            var screen = harness.Run("wait:[HomePageBase]", "offline", "menu", "tap 6", "y", "wait:[LoginPage]",
                "type 1 jdupont", "type 2 vache123", "tap 6", "");

            var after = screen.Substring(screen.LastIndexOf("> tap 6"));
            Assert.Contains("Connectez vous à internet avant de commencer la procédure", after);
            Assert.DoesNotContain("[HomePageBase]", after);
        }

        /// <summary>
        /// Runs the host with the phone in airplane mode from its start.
        /// </summary>
        private static string RunOffline(Harness harness, params string[] lines)
        {
            Environment.SetEnvironmentVariable("MELREZA_OFFLINE", "1");
            try
            {
                return harness.Run(lines);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MELREZA_OFFLINE", null);
            }
        }
    }
}
