using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autofac;
using Melreza.Core.BU;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.NotificationCenterEntity;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Xunit;

namespace Melreza.Tests
{
    /// <summary>
    /// The operation centre (a deal from the API stand-in listed, summarised and swiped), the
    /// notification centre and the server's system message.
    /// </summary>
    public class OperationCentreTests
    {
        private const string DealId = "3b7c1f0e-5a2d-4c1b-8e3f-444444444444";

        [Fact]
        public void ScannedDealIsListedSummarisedAndPushedWhenSwiped()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            // Scanner and the deal's QR code; Opérations, Plus, Vente; the card's summary and
            // back; the card swiped left and its action. The empty lines let the pages reload
            // their lists as they appear.
            var screen = harness.Run("tap 11", $"scan DealEntity|{DealId} QR_CODE", "tap 8", "", "tap 8", "tap 2",
                "tap 2", "back", "", "swipe 2 left", "tap 2");

            Assert.Contains("(tap) 01-juin-2030 | Lambert (marchand)", screen);
            Assert.Matches(@"== \[Summary\] ==[^=]*690001[^=]*Lambert \(marchand\) BE20000001[^=]*980 €", screen);
            Assert.Contains($"sale intention {DealId}: BE10000001 sent {Enumerator.DealState.Concrétisée}", harness.ApiOutput);
            using (var database = harness.Database())
            {
                Assert.Equal((int)Enumerator.TransmitState.SYNCHRONIZED, database.ExecuteScalar<int>("SELECT TransmitState FROM DealEntity WHERE Id = ?", DealId));
                database.Execute("UPDATE DealEntity SET TransmitState = ? WHERE Id = ?", (int)Enumerator.TransmitState.DELETED, DealId);
            }

            // A deal deleted here goes out with the manual sync and leaves the phone.
            harness.Run("menu", "tap 3", "wait:Synchronisation terminée");

            Assert.Contains($"sale intention {DealId}: BE10000001 deleted", harness.ApiOutput);
            using (var database = harness.Database())
            {
                Assert.Equal(0, database.ExecuteScalar<int>("SELECT count(*) FROM DealEntity WHERE Id = ?", DealId));
            }
        }

        [Fact]
        public void NoticeReadInItsDetailIsPushedWhenTheCentreCloses()
        {
            using var harness = new Harness();
            // The bell, "more" on the first notice, Fermer, then the arrow that closes the centre;
            // another language rebuilds the home page, whose bell then opens one centre.
            var screen = harness.Login("mweber", "kuh456", "tap 2", "tap 4", "tap 3", "tap 2",
                "menu", "tap 2", "wait:Mon Profil", "tap 3", "wait:-- choice -- Langue", "2", "back", "wait:Préférences enregistrées", "tap 2", "back");

            Assert.Contains("[2] (tap) 2", screen);
            Assert.Contains("[1] (tap) Bienvenue / Willkommen | Campagne IBR\n", screen.Replace("\r", ""));
            Assert.Contains("[2] Bienvenue dans l'application mobile. Bonne utilisation !", screen);
            Assert.Contains("[2] (tap) 1", screen);
            var avis = harness.Get("mweber", "kuh456", "NotificationEntity").Descendants("NotificationEntity")
                .ToDictionary(a => a.Element("Title").Value, a => a.Element("NotificationResponseEntity")?.Element("IsRead")?.Value);
            Assert.Equal("true", avis["Bienvenue / Willkommen"]);
            Assert.Null(avis["Campagne IBR"]);
            var rebuilt = screen.Substring(screen.IndexOf("Préférences enregistrées"));
            Assert.StartsWith("== [HomePageBase]", rebuilt.Substring(rebuilt.LastIndexOf("\n== ") + 1));
        }

        [Fact]
        public void SystemMessageClosedComesBackAndApprovedDoesNot()
        {
            using var harness = new Harness();
            var closed = harness.Run("type 1 mweber", "type 2 kuh456", "tap 3", "tap 6", "n");
            var approved = harness.Run("y");
            var after = harness.Run("");

            Assert.Contains("Conditions d'utilisation", closed);
            Assert.Contains("Conditions d'utilisation", approved);
            Assert.DoesNotContain("Conditions d'utilisation", after);
            Assert.Contains("[HomePageBase]", after);
            var output = harness.ApiOutput;
            Assert.True(output.IndexOf("BE10000002 answered ''") >= 0 && output.IndexOf("BE10000002 answered ''") < output.IndexOf("BE10000002 answered 'YES'"), output);
        }

        /// <summary>
        /// The notice filter of the notification centre: a notice for another user, another
        /// version or other user types is left out; blank, the username, the build version,
        /// All and a shared type pass.
        /// </summary>
        [Fact]
        public async Task NoticeFilterKeepsWhatIsMeantForThisUserTypeAndVersion()
        {
            var notices = new List<NotificationEntity>
            {
                Notice("blank"),
                Notice("mine", user: "jdupont"),
                Notice("other user", user: "mweber"),
                Notice("this version", version: "1.0.100"),
                Notice("other version", version: "9.9.9"),
                Notice("shared type", type: Enumerator.UserType.FARM | Enumerator.UserType.VET),
                Notice("other type", type: Enumerator.UserType.DEALR),
                Notice("all types", type: Enumerator.UserType.All),
            };
            var builder = new ContainerBuilder();
            builder.RegisterInstance(Fake.Of<IBuildNumberProvider>(("GetBuildVersion", a => "1.0.100")));
            AppContainer.Container = builder.Build();
            var manager = new NotificationManager(
                Fake.Of<INotificationRepository>(("GetAllAsync", a => Task.FromResult<IEnumerable<NotificationEntity>>(notices))),
                Fake.Of<INotificationResponseManager>(("GetByNotificationId", a => Task.FromResult(new NotificationResponseEntity()))),
                Fake.Of<INotificationParagraphRepository>(("GetAllAsync", a => Task.FromResult(Enumerable.Empty<NotificationParagraphEntity>()))),
                Fake.Of<INotificationSpanRepository>(("GetAllAsync", a => Task.FromResult(Enumerable.Empty<NotificationSpanEntity>()))),
                Fake.Of<IUserManager>(("GetUser", a => Task.FromResult(new UserEntity { Username = "jdupont", UserType = Enumerator.UserType.FARM | Enumerator.UserType.OPERATOR }))));

            var shown = (await manager.GetAll()).Select(n => n.Title).ToList();

            Assert.Equal(new[] { "blank", "mine", "this version", "shared type", "all types" }, shown);
        }

        [Fact]
        public void SentBirthAndExitAreListedWithTheirProcessingStateAndOpenTheirSummary()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            var screen = harness.Run(
                // A normal birth of BE51234509's calf (BirthTests), then a normal exit of
                // BE51234501 to Weber (ExitTests), each sent from the home page.
                "tap 3", "tap 2", "1", "tap 3", "tap 2", "tap 5", "", "tap 6", "2", "tap 7", "4", "tap 8", "2", "tap 9", "4509",
                "tap 13", "tap 4", "tap 28", "tap 7", "tap 8", "wait:Numéro d'opération:: 700001",
                "tap 5", "tap 2", "tap 2", "tap 1", "", "tap 3", "4501", "tap 2", "tap 1", "type 4 Weber", "tap 8", "y",
                "tap 8", "tap 6", "1", "tap 8", "tap 8", "wait:Numéro d'opération:: 700002",
                // Opérations and the Sorties tab fetch the states; Naissance shows its state (the
                // tabs move one down), the birth's summary and back; Sorties, the exit's summary.
                "tap 8", "tap 6", "tap 5", "tap 5", "back", "tap 7", "tap 5");

            Assert.Contains("GET /CeriseXmlStatusEntity/700001/", harness.ApiOutput);
            Assert.Contains("GET /CeriseXmlStatusEntity/700002/", harness.ApiOutput);
            Assert.Matches(@"Opérations 700001 / Opération Sanitel S700001\s+\[4\] Approuvé par Sanitrace", screen);
            Assert.Matches(@"Opérations 700002 / Opération Sanitel S700002\s+\[4\] Approuvé par Sanitrace", screen);
            Assert.Matches(@"== \[Summary\] ==[^=]*Résumé naissance[^=]*BE10000001-0101[^=]*BE5123 \| 4511 \|[^=]*Mère \| BE51234509", screen);
            Assert.Matches(@"== \[Summary\] ==[^=]*Sortie vers un autre éleveur[^=]*700002[^=]*Martin Weber BE10000002", screen);
            // Opened from the history, the sent birth's summary has no "Suivant" to send it again.
            var births = Regex.Matches(screen.Substring(screen.IndexOf("> tap 8", screen.IndexOf("700002"))), @"== \[Summary\] ==[^=]*Résumé naissance[^=]*");
            Assert.NotEmpty(births);
            Assert.All(births, summary => Assert.DoesNotContain("Suivant", summary.Value));
        }

        [Fact]
        public void TransportTabAndPurchaseViewListTheDealsWhereIAmTransporterOrBuyer()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            // Both deals' QR codes scanned; Opérations, Transport, its card's summary and back;
            // Plus, Achat, its card's summary.
            var screen = harness.Run("tap 11", "scan DealEntity|3b7c1f0e-5a2d-4c1b-8e3f-666666666666 QR_CODE",
                "tap 11", "scan DealEntity|3b7c1f0e-5a2d-4c1b-8e3f-555555555555 QR_CODE",
                "tap 8", "tap 6", "tap 2", "back", "tap 8", "wait:PlusMenuPopup", "tap 3", "tap 2");

            var transport = Regex.Match(screen, "> tap 6\n(.*?)> tap 2", RegexOptions.Singleline).Groups[1].Value;
            Assert.Contains("(tap) 01-août-2030 | Martin Weber", transport);
            Assert.DoesNotContain("690002", transport);
            Assert.Matches(@"== \[Summary\] ==[^=]*690003[^=]*Martin Weber BE10000002[^=]*Lambert \(marchand\) BE20000001[^=]*870 €", screen);
            var achat = screen.Substring(screen.LastIndexOf("> tap 3"));
            Assert.Contains("(tap) 01-juillet-2030 | Lambert (marchand)", achat);
            Assert.DoesNotContain("690003", achat);
            Assert.Matches(@"== \[Summary\] ==[^=]*690002[^=]*Lambert \(marchand\) BE20000001[^=]*Jean Dupont BE10000001[^=]*1210 €", achat);
        }

        private static NotificationEntity Notice(string title, string user = "", string version = "", Enumerator.UserType type = 0)
        {
            return new NotificationEntity { Title = title, UserConcerned = user, VersionConcerned = version, UserTypeConcerned = type };
        }

        /// <summary>
        /// An interface answered by name for the members a test names; any other member throws.
        /// </summary>
        public class Fake : DispatchProxy
        {
            private Dictionary<string, Func<object[], object>> _answers;

            public static T Of<T>(params (string Member, Func<object[], object> Answer)[] answers)
            {
                var fake = Create<T, Fake>();
                ((Fake)(object)fake)._answers = answers.ToDictionary(a => a.Member, a => a.Answer);
                return fake;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                return _answers.TryGetValue(method.Name, out var answer) ? answer(args) : throw new NotSupportedException(method.Name);
            }
        }
    }
}
