using System.Linq;
using System.Text.RegularExpressions;
using SyneRex.CoreShared.Common.Enum;
using Xunit;

namespace Melreza.Tests
{
    /// <summary>
    /// Ordering replacement ear tags: home tile → SaniMenu → RetagPage → RetagStepTwo →
    /// RetagStepThreeConfirmation, sent to the API stand-in, which checks each tag against its
    /// record of orders and the billing account against the operator's.
    /// </summary>
    public class RetagTests
    {
        // From the home page: Sanicommande, "lost tag", then one tag (9) or both (10).
        private static readonly string[] OneTag = { "tap 10", "tap 2", "tap 9" };
        private static readonly string[] TwoTags = { "tap 10", "tap 2", "tap 10" };

        [Fact]
        public void OrderGoesOutWithItsBillingAccountAndTheSameAnimalIsRefusedWithin14Days()
        {
            using var harness = new Harness();
            var screen = Order(harness, Lines(OneTag,
                // herd list: BE51234501, Ok, Suivant, confirm, the order number's alert
                "tap 6", "tap 2", "tap 12", "tap 10", "tap 15", "",
                // the same animal again
                "tap 10", "tap 2", "tap 9", "tap 6", "tap 2", "tap 12", ""));

            using var database = harness.Database();
            var numero = database.ExecuteScalar<string>("SELECT NotificationId FROM RetagEntity");
            Assert.Matches("^[0-9]+$", numero);
            Assert.Contains($"Votre commande {numero} a bien été envoyée", screen);
            Assert.Contains($"operation {numero} (BE10000001): retag type 1, facturation 41001: BE51234501", harness.ApiOutput);
            Assert.Equal((int)Enumerator.TransmitState.CONFIRMED, database.ExecuteScalar<int>("SELECT TransmitState FROM RetagEntity"));
            // The order carries the facility of the herd left selected, the first one.
            Assert.Equal("BE10000001-0101", database.ExecuteScalar<string>("SELECT Facility FROM RetagEntity WHERE NumeroTroupeau = ?", "BE10000001-0101"));

            Assert.Contains("Sélection date de nettoyage N° BE51234501", screen);
            Assert.Single(Regex.Matches(harness.ApiOutput, "retag type"));
            Assert.Equal(1, database.ExecuteScalar<int>("SELECT count(*) FROM RetagEntity"));
        }

        [Fact]
        public void UserWithoutBillingAccountIsStopped()
        {
            using var harness = new Harness();
            // The billing-account picker has no choice: its question is left with an empty line.
            var screen = harness.Login("mweber", "kuh456", "tap 10", "tap 2", "tap 7", "", "tap 9", "");

            Assert.Contains("[RetagPage]", screen);
            Assert.Contains("Choisir une adresse de facturation pour pouvoir continuer", screen);
            Assert.DoesNotContain("[RetagStepTwo]", screen);
        }

        [Fact]
        public void UserWithoutOperatorRoleIsStopped()
        {
            using var harness = new Harness();
            var screen = harness.Login("plambert", "negoce789", "tap 10", "tap 2", "tap 9", "");

            Assert.Contains("Nr Velvalin 42001", screen);
            Assert.Contains("Vous n'avez pas le rôle suffisant pour commander", screen);
            Assert.DoesNotContain("[RetagStepTwo]", screen);
        }

        [Fact]
        public void BothTagsSkipAnimalsRetaggedThisYearAndNeedTheConditions()
        {
            using var harness = new Harness();
            var screen = Order(harness, Lines(TwoTags,
                // herd list: BE51234502, BE51234505 (both tags 90 days ago), BE51234503 (one tag
                // 200 days ago), Ok and the two refusals
                "tap 6", "tap 3", "tap 6", "tap 4", "tap 12", "", "",
                // Suivant, confirm without the conditions, then accept them and confirm
                "tap 10", "tap 16", "", "tap 15", "tap 4", "tap 16", ""));

            Assert.Contains("Boucle 1 ou 2 endommagées, utiliser l’application web N° BE51234505", screen);
            Assert.Contains("Boucle endommagée, utiliser l’application web N° BE51234503", screen);
            Assert.Contains("Vos boucles n’ont pas été commandées car les conditions ne sont pas acceptées.", screen);
            Assert.Contains("retag type 2, facturation 41001: BE51234502", harness.ApiOutput);
            Assert.Single(Regex.Matches(harness.ApiOutput, "retag type"));
            using var database = harness.Database();
            Assert.True(database.ExecuteScalar<bool>("SELECT ConditionTwoBoucleAccepted FROM RetagEntity"));
        }

        [Fact]
        public void TagTypedInTheSearchIsCheckedBeforeItIsListed()
        {
            using var harness = new Harness();
            // BE51234504 had a tag ordered 5 days ago; BE51234506 none.
            var screen = Order(harness, Lines(OneTag,
                "tap 5", "type 2 4504", "tap 5", "", "type 2 4506", "tap 5"));

            Assert.Contains("Sélection date de nettoyage N° BE51234504", screen);
            Assert.DoesNotContain("row: BE51234504", screen);
            Assert.Contains("row: BE51234506", screen);
        }

        /// <summary>
        /// Logs jdupont in (the first run ends on the tutorial), then starts the app again, which
        /// logs him back in on the home page, and goes on with the lines.
        /// </summary>
        private static string Order(Harness harness, string[] lines)
        {
            harness.Login("jdupont", "vache123");
            return harness.Run(lines);
        }

        private static string[] Lines(string[] start, params string[] then)
        {
            return start.Concat(then).ToArray();
        }
    }
}
