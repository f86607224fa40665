/*
 * Drives the account and menu flows end to end through a Harness with scripted input lines. Each
 * run is checked against up to three records: the screen text that Run and Login return, the
 * request log in ApiOutput, and the app's SQLite file opened with Database. Several tests cut that
 * text at a marker with IndexOf or LastIndexOf before asserting, so the order in which screens and
 * requests appear matters. Each test creates its own Harness and disposes it at the end.
 * ServerUser logs in over HTTP to read back what the server keeps for a user.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Melreza.Tests
{
    /// <summary>
    /// The account and menu jobs: auto-login and log out, forgotten password, logging in again
    /// after a 401, manual sync, profile and settings, the helpdesk mail and the tutorial.
    /// </summary>
    public class AccountTests
    {
        [Fact]
        public void SavedPasswordLogsInAtStartUntilLoggedOut()
        {
            using var harness = new Harness();
            harness.Login("mweber", "kuh456");

            // No credentials are typed in this second run: it waits for the home page and then
            // logs out through menu item 6, confirming the prompt.
            var restart = harness.Run("wait:[HomePageBase]", "menu", "tap 6", "wait:déconnecter?", "y", "wait:[LoginPage]");
            var afterLogout = harness.Run();

            // Only the screen before the logout prompt is checked, because the logout itself ends
            // on the login page. A login page earlier than that would mean the saved password was
            // not used.
            Assert.DoesNotContain("[LoginPage]", restart.Substring(0, restart.IndexOf("déconnecter?")));
            var api = harness.ApiOutput;
            // One login comes from Login and one is made on its own at the restart. The herd fetch
            // has to come after the later one.
            Assert.Equal(2, Regex.Matches(api, "POST /login -> 200").Count);
            Assert.Contains("GET /TroupeauEntity", api.Substring(api.LastIndexOf("POST /login")));
            Assert.Contains("[LoginPage]", afterLogout);
            Assert.DoesNotContain("[HomePageBase]", afterLogout);
            using var database = harness.Database();
            // No user is left marked current, which is why the third run opens on the login page.
            Assert.Equal(0, database.ExecuteScalar<int>("SELECT count(*) FROM UserEntity WHERE IsCurrentUser = 'CurrentUser'"));
        }

        [Fact]
        public void ForgottenPasswordIsChangedWithTheMailedCodeNotAWrongOne()
        {
            using var harness = new Harness();
            // First attempt: the made-up code ABCDEF is entered, and the run ends after the
            // not-valid message.
            var wrongCode = harness.Run("type 1 mweber", "tap 5", "wait:J'ai déjà un code", "tap 5", "wait:Un lien pour", "tap 4",
                "wait:Code de validation", "type 3 ABCDEF", "tap 4", "wait:pas valide", "");
            // The mailed code appears in the API log as six digits after the user name. The second
            // run types it in.
            var code = Regex.Match(harness.ApiOutput, @"mweber: (\d{6})").Groups[1].Value;

            // With the real code, a new password is set twice. The user then logs in with it and
            // accepts the terms until the sync finishes.
            var screen = harness.Run("type 1 mweber", "tap 5", "wait:J'ai déjà un code", "tap 4", "wait:Code de validation", $"type 3 {code}", "tap 4",
                "wait:Nouveau mot de passe", "type 3 foin2026", "type 5 foin2026", "tap 6", "wait:Mot de passe changé", "tap 4",
                "type 2 foin2026", "tap 6", "wait:Conditions d'utilisation", "y", "wait:Synchronisation terminée");

            // The wrong code was sent in the path of the check request.
            Assert.Contains("checkCodeValidation/mweber/ABCDEF", harness.ApiOutput);
            Assert.Contains("Votre code de vérification", wrongCode);
            Assert.DoesNotContain("Nouveau mot de passe", wrongCode);
            Assert.Contains("Mot de passe changé avec succès", screen);
            Assert.Contains("[HomePageBase]", screen);
        }

        [Fact]
        public void RefusedTokenAsksToLogInAgainThenTheManualSyncPushes()
        {
            using var harness = new Harness();
            // The first array logs in and syncs. The following lines open the manual sync (menu
            // item 3), meet PopUpLogin, type the password again and run the sync once more.
            var screen = harness.RunRestartingApi(
                new[] { "type 1 mweber", "type 2 kuh456", "tap 6", "wait:Conditions d'utilisation", "y", "wait:Synchronisation terminée", "wait:[HomePageBase]" },
                "menu", "tap 3", "wait:[PopUpLogin]", "type 4 kuh456", "tap 6", "wait:Veuillez patienter", "menu", "tap 3");

            var api = harness.ApiOutput;
            Assert.Contains("POST /LotEntity -> 401", api);
            // The accepted lot push must come after a successful login that itself follows the
            // refused push. Example: 401 at 100, login 200 at 150 and lot 200 at 200 give
            // IndexOf(login, 100) = 150, and 200 > 150.
            Assert.True(api.IndexOf("POST /LotEntity -> 200") > api.IndexOf("POST /login -> 200", api.IndexOf("POST /LotEntity -> 401")));
            Assert.Contains("POST /FavoriEntity -> 200", api);
            // Only the text after the popup counts, so the completion message from the first login
            // cannot satisfy this check.
            Assert.Contains("Synchronisation terminée", screen.Substring(screen.IndexOf("[PopUpLogin]")));
            Assert.DoesNotContain("error:", screen);
        }

        [Fact]
        public void RefusedTokenCancelledLogsOutOntoTheLoginPage()
        {
            using var harness = new Harness();
            // Same login as before but with tap 3 before submitting. At the popup, tap 5 cancels.
            var screen = harness.RunRestartingApi(
                new[] { "type 1 mweber", "type 2 kuh456", "tap 3", "tap 6", "wait:Conditions d'utilisation", "y", "wait:Synchronisation terminée", "wait:[HomePageBase]" },
                "menu", "tap 3", "wait:[PopUpLogin]", "tap 5");
            // The stand-in has stopped too: a user still logged in would open on the home page.
            var restart = harness.Run();

            // LastIndexOf finds the last screen header and +1 skips its newline, so the text
            // starts with "== ".
            Assert.StartsWith("== [LoginPage]", screen.Substring(screen.LastIndexOf("\n== ") + 1));
            Assert.Contains("[LoginPage]", restart);
            Assert.DoesNotContain("[HomePageBase]", restart);
        }

        [Fact]
        public void TutorialAfterTheFirstLoginIsSteppedThroughAndCleared()
        {
            using var harness = new Harness();
            // jdupont's first login offers the tutorial. The taps open it and step through it to
            // the end.
            var screen = harness.Login("jdupont", "vache123", "wait:Démarrez le tutoriel", "tap 3", "tap 1",
                "tap 2", "tap 2", "tap 2", "tap 2", "tap 2", "tap 2");

            Assert.StartsWith("== [HomePageBase]", screen.Substring(screen.LastIndexOf("\n== ") + 1));
            using var database = harness.Database();
            // The first-run flag is cleared in both places: 0 locally, and "false" in what a fresh
            // login returns from the server.
            Assert.Equal(0, database.ExecuteScalar<int>("SELECT FirstRun FROM UserEntity WHERE Username = 'jdupont'"));
            Assert.Equal("false", ServerUser(harness, "jdupont", "vache123").Element("FirstRun").Value);
        }

        [Fact]
        public void ProfileShowsTheUserAndSettingsAreKeptAndPushed()
        {
            using var harness = new Harness();
            // Opens the profile, then the settings from it. It picks language choice 2, taps item
            // 2, and goes back to save.
            var screen = harness.Login("mweber", "kuh456", "menu", "tap 2", "wait:Mon Profil", "tap 3", "wait:-- choice -- Langue", "2",
                "tap 2", "back", "wait:Préférences enregistrées", "menu", "tap 2");

            var profile = screen.Substring(screen.IndexOf("Mon Profil"));
            Assert.Contains("Numéro opérateur BE10000002 mweber", profile);
            Assert.Contains("Langue deutsche", profile);
            // [\s\S]* spans the line breaks between the herd code and its count. [1-9] requires a
            // count that does not start with zero.
            Assert.Matches(@"BE10000002-0101[\s\S]*Nombre d'animaux: [1-9]", profile);
            // Another language re-creates the menu page: the settings close onto a new home page, not the profile.
            var saved = screen.Substring(screen.IndexOf("Préférences enregistrées"));
            // IndexOf finds the first header after the saved message, and +1 skips its newline.
            Assert.StartsWith("== [HomePageBase]", saved.Substring(saved.IndexOf("\n== ") + 1));
            Assert.Contains("Langue nederlands", saved);
            using var database = harness.Database();
            Assert.Equal("NL", database.ExecuteScalar<string>("SELECT PreferedLangue FROM UserEntity WHERE Username = 'mweber'"));
            Assert.Equal(1, database.ExecuteScalar<int>("SELECT WantsComplementaryScreen FROM UserEntity WHERE Username = 'mweber'"));
            // A fresh login returns the user as the server now holds it, showing that the settings
            // were pushed.
            var server = ServerUser(harness, "mweber", "kuh456");
            Assert.Equal("NL", server.Element("PreferedLangue").Value);
            Assert.Equal("true", server.Element("WantsComplementaryScreen").Value);
        }

        [Fact]
        public void HelpdeskMailNeedsATextGoesWithTheDatabaseAndFailsWithoutServer()
        {
            using var harness = new Harness();
            // A first send without text gets the empty-message warning. A text is then typed and
            // sent.
            var screen = harness.Login("mweber", "kuh456", "menu", "tap 5", "wait:[Contact]", "tap 4", "tap 6", "wait:Le message est vide", "",
                "type 2 La synchro bloque", "tap 7", "wait:Message envoyé");

            Assert.Contains("Message envoyé", screen.Substring(screen.IndexOf("Le message est vide")));
            Assert.Contains("helpdesk mail from mweber (Melreza): La synchro bloque", harness.ApiOutput);
            // The mail goes with a copy of the database named after the operator and the user.
            Assert.NotEmpty(Directory.GetFiles(harness.OutDir, "BE10000002_mweber_*.db"));
            Assert.Single(Directory.GetFiles(harness.OutDir, "mail-*.xml"));

            // The server goes away: the phone still opens on its home page, the mail fails.
            harness.Dispose();
            var offline = harness.Run("wait:[HomePageBase]", "menu", "tap 5", "wait:[Contact]", "type 2 Encore", "tap 7",
                "wait:Erreur de connexion", "", "wait:pas pu être envoyé", "");

            Assert.DoesNotContain("error:", offline);
            Assert.Contains("Le mail de la commande na pas pu être envoyé.", offline);
            // Still a single mail file: the failed send added none.
            Assert.Single(Directory.GetFiles(harness.OutDir, "mail-*.xml"));
        }

        /// <summary>
        /// The user the API stand-in gives at login, with what the app pushed to it.
        /// </summary>
        private static XElement ServerUser(Harness harness, string user, string password)
        {
            // Blocks on .Result because this helper is synchronous. The login body is XML, and the
            // first UserEntity in the reply is returned.
            using var client = new HttpClient();
            var login = client.PostAsync(harness.Url + "login", new StringContent($"<LoginEntity><Identifiant>{user}</Identifiant><Password>{password}</Password></LoginEntity>", Encoding.UTF8, "application/xml")).Result;
            return XDocument.Parse(login.Content.ReadAsStringAsync().Result).Descendants("UserEntity").First();
        }
    }
}
