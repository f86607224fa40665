/*
 * Drives the app through the harness as jdupont to add, rename and delete a favourite contact, and
 * to search contacts with several, one or no results. Each test logs in, runs input lines, then
 * checks the echoed screen, the API request log (ApiOutput) and the favourites the API holds
 * (Get). Favori reads that XML; Between cuts the screen into the parts after each input line.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Melreza.Tests
{
    /// <summary>
    /// Favourite contacts: added through PopupUser's search at the API stand-in, renamed and
    /// deleted on FavoriDetails, each change pushed to the stand-in.
    /// </summary>
    public class FavoriTests
    {
        [Fact]
        public void FavouriteAddedRenamedAndDeletedShowsTheSameAtTheStandIn()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");

            // Favoris tile, add, "exploitant, producteur", searched by herd, chosen and saved.
            harness.Run("tap 12", "tap 2", "1", "type 4 BE10000002-0101", "wait:Martin Weber", "tap 8", "y", "wait:Favori ajouté");
            Assert.Contains("GET /SearchParTroupeau/BE10000002-0101", harness.ApiOutput);
            var favori = Favori(harness, "BE10000002");
            Assert.Equal("Martin Weber", favori.Element("Nom").Value);
            Assert.Contains(favori.Descendants("Numero_Troupeau"), t => t.Value == "BE10000002-0101");

            // Its details: renamed, then saved.
            var screen = harness.Run("tap 12", "tap 12", "tap 7", "Weber Martin (Eupen)", "tap 9", "");
            Assert.Equal("Weber Martin (Eupen)", Favori(harness, "BE10000002").Element("Nom").Value);
            // Only the screen after the last save echo is searched, because earlier screens still
            // show the old name.
            Assert.Contains("[10] Weber Martin (Eupen)", screen.Substring(screen.LastIndexOf("> tap 9")));

            // Deleted.
            screen = harness.Run("tap 12", "tap 12", "tap 8", "");
            Assert.Null(Favori(harness, "BE10000002"));
            // Only the part after the last delete echo is checked, since earlier output still
            // holds Weber.
            Assert.DoesNotContain("Weber", screen.Substring(screen.LastIndexOf("> tap 8")));
        }

        [Fact]
        public void SearchShowsSeveralOneOrNothingFound()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");

            var screen = harness.Run("tap 12", "tap 2", "1",
                "type 4 Lejeune", "wait:Lejeune et fils",
                "type 4 BE10000002", "wait:Martin Weber",
                "type 4 Zzzzz", "wait:Aide");

            var several = Between(screen, "> type 4 Lejeune", "> type 4 BE10000002");
            Assert.Contains("Ferme Lejeune", several);
            Assert.Contains("Lejeune et fils", several);
            var one = Between(screen, "> type 4 BE10000002", "> type 4 Zzzzz");
            Assert.Contains("Martin Weber", one);
            Assert.DoesNotContain("Lejeune", one);
            var none = Between(screen, "> type 4 Zzzzz", "> quit");
            Assert.DoesNotContain("button:", none);
            Assert.Contains("Aide", none);
            // A name is searched with SearchParNom, while the operator number BE10000002 is
            // searched with SearchParOperateur.
            Assert.Contains("GET /SearchParNom/Lejeune/FARM/FARM", harness.ApiOutput);
            Assert.Contains("GET /SearchParOperateur/BE10000002/FARM/FARM", harness.ApiOutput);
        }

        /// <summary>
        /// jdupont's favourite for the operator as the stand-in holds it, or null.
        /// </summary>
        private static XElement Favori(Harness harness, string numeroOperateur)
        {
            // Returns null when no FavoriEntity has that NumeroOperateur, which the deletion check
            // relies on.
            return harness.Get("jdupont", "vache123", "FavoriEntity").Descendants("FavoriEntity")
                .FirstOrDefault(f => (string)f.Element("NumeroOperateur") == numeroOperateur);
        }

        private static string Between(string text, string start, string end)
        {
            var from = text.IndexOf(start);
            // The end marker is searched only after the start marker. If either marker is missing,
            // IndexOf gives -1 and Substring throws, which fails the test. For example, a missing
            // end makes the length -1 - from, which is negative.
            return text.Substring(from, text.IndexOf(end, from + start.Length) - from);
        }
    }
}
