using System;
using System.Linq;
using System.Text.RegularExpressions;
using SyneRex.CoreShared.Common.Enum;
using Xunit;

namespace Melreza.Tests
{
    /// <summary>
    /// Declaring an exit: home tile → SelectTypeSortie → SelectProvenance → Sortie (date, buyer
    /// found at the API stand-in, animals) → ICAInfo → SortieInfoComplementaire → Summary, saved as
    /// pending and sent from the home page, which the stand-in answers with an operation number or
    /// an error code.
    /// </summary>
    public class ExitTests
    {
        // From the home page: the exit tile, then the herd BE10000001-0101 after the exit type.
        private const string Sorties = "tap 5";
        private const string Normale = "tap 2";
        private const string Abattoir = "tap 4";
        private const string Negociant = "tap 5";
        private const string Troupeau = "tap 2";

        [Fact]
        public void NormalExitGoesOutAsAMovementAndComesBackWithItsOperationNumber()
        {
            using var harness = new Harness();
            var screen = Exit(harness, Sorties, Normale, Troupeau, "tap 1", "",
                // BE51234501 by its tag, the buyer found by name and kept as a favourite
                "tap 3", "4501", "tap 2", "tap 1", "type 4 Weber", "tap 8", "y",
                // Suivant, the complementary screen with the sale reason, the summary
                "tap 8", "tap 6", "1", "tap 8", "tap 8", "wait:Numéro d'opération");

            using var database = harness.Database();
            var id = database.ExecuteScalar<string>("SELECT Id FROM MovementNotification WHERE NOTP_CDE = 'MMDPR' AND ANCO_CDE = 'ALIVE'");
            var numero = database.ExecuteScalar<string>("SELECT REF_NBR FROM MovementNotification");
            Assert.Matches("^[0-9]+$", numero);
            Assert.Equal((int)Enumerator.NotificationStatus.Sent, database.ExecuteScalar<int>("SELECT NotificationStatus FROM MovementNotification"));
            Assert.Equal("BE10000002", database.ExecuteScalar<string>("SELECT CDE FROM Party WHERE NotificationId = ? AND NPTP_CDE = 'DLR'", id));
            Assert.Contains($"operation {numero} (BE10000001): MovementNotification MMDPR BE10000001-0101", harness.ApiOutput);
            Assert.Contains("GET /MelrezaEntity/BE51234501/1/CheckPassportVersionAtThisTime/BE10000001-0101/", harness.ApiOutput);
            Assert.Contains("POST /FavoriEntity", harness.ApiOutput);
            // The animal has left the herd list.
            Assert.Equal(id, database.ExecuteScalar<string>("SELECT Sortie FROM MelrezaEntity WHERE Id = 'BE51234501'"));
            Assert.Contains("Martin Weber BE10000002", screen);
            Assert.Contains("Motif de la vente | Engraissement", screen);
        }

        [Fact]
        public void SlaughterhouseExitGoesOutAsAFoodChainNotificationWithItsTreatment()
        {
            using var harness = new Harness();
            // Three days ahead opens the ICA switch.
            var screen = Exit(harness, Sorties, Abattoir, Troupeau, "tap 1", Jour(3), "tap 3",
                "tap 5", "4503", "tap 5", "4505", "tap 4", "tap 1", "type 4 Ciney", "tap 8", "n", "tap 13",
                // ICAInfo: both animals, a medicine found at the stand-in, the dates and the wait
                "tap 5", "tap 8", "amox", "tap 9", Jour(-10), "tap 10", Jour(-5), "tap 11", "28", "tap 12",
                // the complementary screen, the summary; each treated animal goes out on its own
                "tap 15", "tap 10", "wait:Numéro d'opération:: 700002");

            using var database = harness.Database();
            var id = database.ExecuteScalar<string>("SELECT Id FROM FoodChainNotification");
            var numero = database.ExecuteScalar<string>("SELECT REF_NBR FROM FoodChainNotification");
            Assert.Matches("^[0-9]+$", numero);
            Assert.Equal((int)Enumerator.NotificationStatus.Sent, database.ExecuteScalar<int>("SELECT NotificationStatus FROM FoodChainNotification"));
            Assert.Equal(101, database.ExecuteScalar<int>("SELECT MEDC_ID FROM Treatment WHERE NotificationId = ?", id));
            // The treatment of both animals is kept with each of the two notifications.
            Assert.Equal(2, database.ExecuteScalar<int>("SELECT count(DISTINCT NotificationId) FROM Treatment"));
            Assert.Contains("GET /SearchMedicament/amox", harness.ApiOutput);
            // The slaughterhouse buyer is checked at the stand-in as one.
            Assert.Contains("GET /SearchParOperateur/BE30000001/Qualiviande/Abattoir", harness.ApiOutput);
            Assert.Contains($"operation {numero} (BE10000001): FoodChainNotification FCI BE10000001-0101", harness.ApiOutput);
            Assert.Contains("[ICAInfo]", screen);
            Assert.Contains("Sortie vers l'abattoir", screen);
        }

        [Fact]
        public void RefusedExitGivesItsAnimalBackToTheHerd()
        {
            using var harness = new Harness();
            // BE51234508 is immobilised: the slaughterhouse exit takes it (scanned), the stand-in
            // refuses it.
            var screen = Exit(harness, Sorties, Abattoir, Troupeau, "tap 1", "",
                "tap 2", "tap 1", "type 4 Ciney", "tap 8", "n", "tap 4", "scan BE51234508 CODE_128",
                "tap 8", "tap 8", "tap 8", "wait:👎", "");

            using var database = harness.Database();
            var id = database.ExecuteScalar<string>("SELECT Id FROM FoodChainNotification");
            Assert.Equal((int)Enumerator.NotificationStatus.Error, database.ExecuteScalar<int>("SELECT NotificationStatus FROM FoodChainNotification"));
            Assert.Equal("StatusImmobilized", database.ExecuteScalar<string>("SELECT Code FROM MessageSanitrace WHERE NotificationId = ?", id));
            Assert.Equal(Guid.Empty.ToString(), database.ExecuteScalar<string>("SELECT Sortie FROM MelrezaEntity WHERE Id = 'BE51234508'"));
            Assert.DoesNotContain("FoodChainNotification FCI", harness.ApiOutput);
            Assert.Contains("Animal immobilisé", screen);
        }

        [Fact]
        public void DealerExitRefusesAnImmobilisedAnimalAnEmptyBuyerAndABuyerWhoIsNoDealer()
        {
            using var harness = new Harness();
            var screen = Exit(harness, Sorties, Negociant, Troupeau, "tap 1", "",
                // BE51234508 is immobilised at the stand-in, BE51234505 is not
                "tap 3", "4508", "", "tap 3", "4505",
                // no buyer
                "tap 8", "",
                // a collector who is no dealer, then a dealer
                "tap 2", "tap 1", "type 4 Hansen", "tap 8", "n", "tap 8", "",
                "tap 2", "tap 1", "type 4 Collard", "tap 8", "n", "tap 8");

            Assert.Contains("GET /StatusEntity/BE51234508/MelrezaImmobilized/BE10000001-0101/", harness.ApiOutput);
            Assert.Contains("Animal immobilisé", screen);
            Assert.DoesNotContain("BE5123 | 4508", screen);
            Assert.Equal(2, Regex.Matches(screen, "Acheteur est invalide").Count);
            Assert.Contains("GET /SearchParOperateur/BE20000003/Marchand/Marchand", harness.ApiOutput);
            Assert.Contains("GET /SearchParOperateur/BE20000002/Marchand/Marchand", harness.ApiOutput);
            Assert.Contains("[SortieInfoComplementaire]", screen);
        }

        /// <summary>
        /// Logs jdupont in (the first run ends on the tutorial), then starts the app again, which
        /// logs him back in on the home page, and goes on with the lines.
        /// </summary>
        private static string Exit(Harness harness, params string[] lines)
        {
            harness.Login("jdupont", "vache123");
            return harness.Run(lines);
        }

        /// <summary>
        /// A day from today as the date dialog takes it.
        /// </summary>
        private static string Jour(int jours)
        {
            return DateTime.Today.AddDays(jours).ToString("yyyy-MM-dd");
        }
    }
}
