/*
 * Tests the birth declaration in two ways. The Fact tests drive the app through Harness with
 * scripts joined from the shared step arrays, then check the screen, the API log, the database and
 * the herd the server returns. The Theory skips the screens: it builds an
 * AnimalNotificationManager over a temporary SQLite file, registers fakes in
 * AppContainer.Container and UserDialogs.Instance, and points the API URL at a local Serveur. It
 * then pushes one stored birth and checks what state each reply leaves. Lines joins step arrays
 * into one script, and Row receives the columns of a joined query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using Melreza.Core.BU;
using Melreza.Core.DAL.Repositories;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.ViewModels;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Config;
using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using SyneRex.CoreShared.Service;
using Xunit;
using Fake = Melreza.Tests.OperationCentreTests.Fake;

namespace Melreza.Tests
{
    /// <summary>
    /// Declaring a birth: home tile → BirthDeclaration → BirthDeclarationDetail →
    /// ComplementaryData → FatherInformation → Summary, saved as pending and sent from the home
    /// page, which the API stand-in answers with an operation number or an error code.
    /// </summary>
    public class BirthTests
    {
        // From the home page: the birth tile, then normal / abortion / still-born, then the herd
        // BE10000001-0101 (the first of jdupont's two).
        private const string Naissances = "tap 3";
        /// <summary>
        /// A bare line rather than a tap: it answers the herd choice with the first entry.
        /// </summary>
        private const string Troupeau = "1";

        // BirthDeclarationDetail of a normal birth: the first tag of the stock, today, a meat
        // breed, blue pied, a sex, then the mother's tag.
        private static readonly string[] Detail = { "tap 3", "tap 2", "tap 5", "", "tap 6", "2", "tap 7", "4", "tap 8", "2", "tap 9" };

        // Suivant; the herd-book "no" of the complementary screen and its Suivant; the father
        // page's Suivant (unknown father, or the insemination found); the summary's Suivant.
        private static readonly string[] Normal = { "tap 13", "tap 4", "tap 28", "tap 7", "tap 8" };

        [Fact]
        public void BirthDeclaredOfflineWaitsInTheStoreThenGoesOutWithItsOperationNumber()
        {
            using var harness = new Harness();
            // Login leaves jdupont signed in, so the next run starts on the home page.
            harness.Login("jdupont", "vache123");
            // Offline, the summary reminds to connect; the operations-waiting centre lists it.
            var waiting = harness.Run(Lines(new[] { "offline", Naissances, "tap 2", Troupeau }, Detail, new[] { "4501" }, Normal, new[] { "", "tap 1" }));

            // Before any push the row is pending and only created. The mother typed as 4501 is
            // stored as BE51234501, on the calf BE51234511.
            using (var database = harness.Database())
            {
                Assert.Equal((int)Enumerator.TransmitState.WAITING_FOR_SYNC, database.ExecuteScalar<int>("SELECT TransmitState FROM AnimalNotification"));
                Assert.Equal((int)Enumerator.NotificationStatus.Created, database.ExecuteScalar<int>("SELECT NotificationStatus FROM AnimalNotification"));
                Assert.Equal("BE51234501", database.ExecuteScalar<string>("SELECT ANML_REF_NBR_MHR FROM Animal WHERE REF_NBR = 'BE51234511'"));
                // A single calf, so the animal count is 1.
                Assert.Equal(1, database.ExecuteScalar<int>("SELECT ANM_CNT FROM AnimalNotification"));
            }
            Assert.Contains("N'oubliez pas de vous connecter", waiting);
            Assert.Contains("Naissances (1)", waiting);
            // Nothing was posted while offline.
            Assert.DoesNotContain("POST /AnimalNotification", harness.ApiOutput);

            // Started again online, the home page sends it.
            var sent = harness.Run("wait:Numéro d'opération");

            // The second run, without offline, pushes from the home page and stores the server's
            // number in REF_NBR.
            using (var database = harness.Database())
            {
                var numero = database.ExecuteScalar<string>("SELECT REF_NBR FROM AnimalNotification");
                // Digits only: the stored value is the operation number, no longer
                // GetSanitraceIdFromLocalDb.
                Assert.Matches("^[0-9]+$", numero);
                Assert.Contains($"Numéro d'opération:: {numero}", sent);
                Assert.Contains($"operation {numero} (BE10000001): naissance BE10000001-0101", harness.ApiOutput);
                Assert.Equal((int)Enumerator.NotificationStatus.Sent, database.ExecuteScalar<int>("SELECT NotificationStatus FROM AnimalNotification"));
                Assert.Equal((int)Enumerator.TransmitState.ALREADY_SYNCED, database.ExecuteScalar<int>("SELECT TransmitState FROM AnimalNotification"));
            }
            // The calf stands in the herd at the stand-in.
            Assert.Contains(harness.Get("jdupont", "vache123", "MelrezaEntity/BE10000001-0101").Descendants("NumeroBoucle"), e => e.Value == "BE51234511");
        }

        [Fact]
        public void MotherCalvedTooRecentlyIsRefusedHereAndAMotherOfAnotherHerdAtTheStandIn()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            // BE51234502 calved 100 days ago; BE51234521 stands in the other herd.
            var screen = harness.Run(Lines(new[] { Naissances, "tap 2", Troupeau }, Detail, new[] { "4502", "tap 13", "", "tap 9", "4521" }, Normal, new[] { "wait:👎", "" }));

            // 4502 is refused in the app before saving. The mother is then retyped as 4521, which
            // passes the app and is refused by the server.
            Assert.Contains("en raison d’un véla trop récent", screen);
            Assert.Contains("La mère n'est pas présente dans le troupeau à la date sélectionnée", screen);
            using var database = harness.Database();
            var id = database.ExecuteScalar<string>("SELECT Id FROM AnimalNotification");
            Assert.Equal((int)Enumerator.NotificationStatus.Error, database.ExecuteScalar<int>("SELECT NotificationStatus FROM AnimalNotification"));
            Assert.Equal((int)Enumerator.TransmitState.ALREADY_SYNCED, database.ExecuteScalar<int>("SELECT TransmitState FROM AnimalNotification"));
            // After the server's refusal the row is synced with status Error, and REF_NBR keeps
            // its first value.
            Assert.Equal("GetSanitraceIdFromLocalDb", database.ExecuteScalar<string>("SELECT REF_NBR FROM AnimalNotification"));
            // The server's code is stored as a MessageSanitrace row tied to the notification by
            // NotificationId.
            Assert.Equal("MotherWasNotPartOfThisHeard", database.ExecuteScalar<string>("SELECT Code FROM MessageSanitrace WHERE NotificationId = ?", id));
            Assert.Contains("BE51234521 / BE10000001-0101", database.ExecuteScalar<string>("SELECT Description FROM MessageSanitrace WHERE NotificationId = ?", id));
            // Exactly one push: the refused 4502 never reached the server.
            Assert.Single(harness.ApiOutput.Split('\n'), l => l.StartsWith("POST /AnimalNotification"));
            Assert.DoesNotContain("naissance BE10000001-0101", harness.ApiOutput);
        }

        [Fact]
        public void AbortionAndStillBirthGoOutWithTheirOwnFields()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            // The dates are typed as yyyy-MM-dd, and the summary shows them as dd-MMM-yyyy (see
            // the assert below).
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            var yesterday = DateTime.Today.AddDays(-1);
            var screen = harness.Run(
                // Abortion: no tag, sex or coat; today, "4 to 6 months", a meat breed, BE51234503;
                // the complementary screen, the father page, the summary.
                Naissances, "tap 3", Troupeau, "tap 2", "", "tap 3", "3", "tap 4", "2", "tap 5", "4503", "tap 9",
                "tap 4", "tap 10", "tap 7", "tap 8", "wait:Numéro d'opération",
                // Still-born: the tag found by its number, born yesterday and dead today, BE51234505
                // (inseminated); the complementary screen, the father page, the summary.
                Naissances, "tap 4", Troupeau, "tap 4", "4512", "tap 5", yesterday.ToString("yyyy-MM-dd"), "tap 6", today,
                "tap 7", "1", "tap 8", "1", "tap 9", "1", "tap 10", "4505", "tap 14",
                "tap 4", "tap 13", "tap 8", "tap 8", "wait:Numéro d'opération:: 700002");

            Assert.Contains("| Mère | BE51234503 | Type racial à viande", screen);
            Assert.Contains($"| Date de naissance | {yesterday:dd-MMM-yyyy} | Date de décès | {DateTime.Today:dd-MMM-yyyy} | Mère | BE51234505 |", screen);
            Assert.Contains("| Insemination | Ardent du Bois BE91000001", screen);
            using var database = harness.Database();
            // Each animal is joined to its notification. Ordering by operation number puts the
            // abortion (700001) before the still birth (700002).
            var envoyes = database.Query<Row>("SELECT a.ANCO_CDE, a.REF_NBR AS Boucle, a.AgeAvorton, a.DTH_DTE, n.REF_NBR AS Numero, n.NotificationStatus FROM Animal a JOIN AnimalNotification n ON n.Id = a.NotificationId ORDER BY n.REF_NBR");
            // The first row is the abortion and the second the still birth, each with its own
            // code.
            Assert.Equal(new[] { "DDNOT", "DDMKD" }, envoyes.Select(r => r.ANCO_CDE));
            // The abortion has no tag, so its REF_NBR is null.
            Assert.Equal(new[] { null, "BE51234512" }, envoyes.Select(r => r.Boucle));
            Assert.Equal("4 à 6 mois", envoyes[0].AgeAvorton);
            // DTH_DTE is read as a long, and new DateTime(long) turns it back into ticks for
            // today's date.
            Assert.Equal(DateTime.Today, new DateTime(envoyes[1].DTH_DTE));
            Assert.All(envoyes, r => Assert.Equal((int)Enumerator.NotificationStatus.Sent, r.NotificationStatus));
            Assert.Equal(new[] { "700001", "700002" }, envoyes.Select(r => r.Numero));
        }

        [Fact]
        public void TwinsAreDeclaredInTurnAndGoOutTogether()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            // The shared Detail steps describe the first calf. The arrays after it choose the
            // mother and a multiple birth, then describe the twin.
            var screen = harness.Run(Lines(new[] { Naissances, "tap 2", Troupeau }, Detail,
                // BE51234509 (no insemination: unknown father), multiple birth; the complementary
                // screen and the father page lead back to the birth type.
                new[] { "4509", "tap 11", "tap 13", "tap 4", "tap 28", "tap 7" },
                // The twin: its tag by number, today, a coat and a sex; the mother is the first's.
                new[] { "tap 2", "tap 4", "4512", "tap 5", "", "tap 7", "4", "tap 8", "1", "tap 13", "tap 4", "tap 28", "tap 8", "tap 10", "wait:Numéro d'opération:: 700002" }));

            // The multiple birth brings a second-calf page and a summary of both calves.
            Assert.Contains("Seconde veau", screen);
            Assert.Contains("Résumé naissance multiple", screen);
            using var database = harness.Database();
            Assert.Equal(new[] { "700001", "700002" }, database.QueryScalars<string>("SELECT REF_NBR FROM AnimalNotification ORDER BY REF_NBR"));
            // Each notification counts both calves, so two rows give [2, 2].
            Assert.Equal(new[] { 2, 2 }, database.QueryScalars<int>("SELECT ANM_CNT FROM AnimalNotification"));
            // MLT_BTH_FLG is used as a boolean in WHERE. Both calves are flagged and share the
            // mother 4509.
            Assert.Equal(new[] { "BE51234509", "BE51234509" }, database.QueryScalars<string>("SELECT ANML_REF_NBR_MHR FROM Animal WHERE MLT_BTH_FLG ORDER BY REF_NBR"));
            // BE51234509 has no insemination, so both fathers are stored as unknown.
            Assert.Equal(new[] { (int)Enumerator.MelrezaOriginPere.PereInconnu, (int)Enumerator.MelrezaOriginPere.PereInconnu }, database.QueryScalars<int>("SELECT OriginePere FROM ComplementaryDataEntity"));
        }

        /// <summary>
        /// The replies to a pushed birth (§3.5): no reply or a refused call leave it pending; an
        /// empty message too; an error code marks it in error with its message stored; an
        /// operation number marks it sent under that number; any other message, in error.
        /// </summary>
        [Theory]
        [InlineData(500, null, false, Enumerator.TransmitState.WAITING_FOR_SYNC, Enumerator.NotificationStatus.Created, "GetSanitraceIdFromLocalDb", null)]
        [InlineData(200, "<Success>false</Success><Message>700123</Message>", false, Enumerator.TransmitState.WAITING_FOR_SYNC, Enumerator.NotificationStatus.Created, "GetSanitraceIdFromLocalDb", null)]
        [InlineData(200, "<Success>true</Success><Message></Message>", true, Enumerator.TransmitState.WAITING_FOR_SYNC, Enumerator.NotificationStatus.Created, "GetSanitraceIdFromLocalDb", null)]
        [InlineData(200, "<Success>true</Success><Message>MotherAlreadyNakedNineOrSirMonthAgo</Message><object><MessageSanitrace><Code>MotherAlreadyNakedNineOrSirMonthAgo</Code><Description>BE51234502: 2026-09-04</Description></MessageSanitrace></object>", true, Enumerator.TransmitState.ALREADY_SYNCED, Enumerator.NotificationStatus.Error, "GetSanitraceIdFromLocalDb", "MotherAlreadyNakedNineOrSirMonthAgo")]
        [InlineData(200, "<Success>true</Success><Message>700123</Message>", true, Enumerator.TransmitState.ALREADY_SYNCED, Enumerator.NotificationStatus.Sent, "700123", null)]
        [InlineData(200, "<Success>true</Success><Message>BOOM</Message>", true, Enumerator.TransmitState.ALREADY_SYNCED, Enumerator.NotificationStatus.Error, "GetSanitraceIdFromLocalDb", null)]
        public async Task ReplyToAPushedBirthDecidesItsState(int statut, string reponse, bool resultat, Enumerator.TransmitState etat, Enumerator.NotificationStatus statutNotification, string numero, string code)
        {
            // Each case gets its own temporary folder, so the databases of different cases never
            // meet.
            var dossier = Directory.CreateTempSubdirectory("melreza-birth-").FullName;
            var dialogues = new List<string>();
            // A null reply leaves the body empty; any other reply is wrapped in ResponseEntity.
            using var serveur = new Serveur(statut, reponse == null ? null : $"<ResponseEntity>{reponse}</ResponseEntity>");
            var connexion = new SQLite.SQLiteAsyncConnection(Path.Combine(dossier, "bovindb.db3"));
            // Every repository gets this one connection through GetAsyncConnection. That is what
            // lets the test read back what the manager wrote.
            var sqlite = Fake.Of<ISqLite>(("GetAsyncConnection", a => connexion));
            var user = new UserEntity { Username = "jdupont", Numero_Operateur = "BE10000001", IsCurrentUser = "CurrentUser" };
            var userManager = Fake.Of<IUserManager>(("GetUser", a => Task.FromResult(user)), ("AddOperation", a => Task.FromResult(true)));
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new LoadingInfo());
            builder.RegisterInstance(userManager);
            builder.RegisterInstance(Fake.Of<IAppCenterEventHandlerService>(("PostExceptionAsync", a => Task.CompletedTask), ("TrackEvent", a => Task.CompletedTask)));
            // Property getters are named by their accessor method, such as get_BaseApiUrl. The
            // main URL and the fallback both point to Serveur.
            builder.RegisterInstance(Fake.Of<IVelvalinConfiguration>(("get_BaseApiUrl", a => serveur.Url), ("get_BaseApiUrlFallback", a => serveur.Url), ("get_Application", a => "Melreza")));
            builder.RegisterInstance(Fake.Of<IAccountStoreService>(("GetToken", a => Task.FromResult("jeton"))));
            builder.RegisterInstance(Fake.Of<IDataBaseInfoManager>(("Get", a => Task.FromResult<DataBaseInfoEntity>(null))));
            builder.RegisterInstance(Fake.Of<IBuildNumberProvider>(("GetBuildVersion", a => "1.0.100")));
            // Built before the manager exists, so anything it resolves through
            // AppContainer.Container finds these fakes.
            AppContainer.Container = builder.Build();
            // The client header names the platform, as the device's Forms does.
            Xamarin.Forms.Device.PlatformServices = Fake.Of<Xamarin.Forms.Internals.IPlatformServices>(("get_RuntimePlatform", a => Xamarin.Forms.Device.Android));
            // Collects the dialog texts: an alert's first argument, or a toast's Message whether
            // it comes as a ToastConfig or a plain string. The checks at the end search this list.
            UserDialogs.Instance = Fake.Of<IUserDialogs>(
                ("AlertAsync", a => { dialogues.Add((string)a[0]); return Task.CompletedTask; }),
                ("Toast", a => { dialogues.Add(a[0] is ToastConfig toast ? toast.Message : (string)a[0]); return null; }));
            // The manager gets the same fake user manager as the container, and every repository
            // is built over the same ISqLite.
            var manager = new AnimalNotificationManager(new AnimalNotificationRepository(sqlite), new PartyRepository(sqlite), new FacilityRepository(sqlite),
                new AnimalRepository(sqlite), new MessageSanitraceRepository(sqlite), userManager, new MelrezaRepository(sqlite),
                new ComplementaryDataRepository(sqlite), new BoucleRepository(sqlite), new CeriseXmlStatusRepository(sqlite));
            // AnimalList[0] is set without adding first, so a new notification already holds one
            // animal.
            var naissance = new AnimalNotification { TypeNaissance = Enumerator.TypeNaissance.NaissanceNormale };
            naissance.FacilityList.Add(new Facility { Id = Guid.NewGuid(), NFTP_CDE = "DST", CDE = "BE10000001", SNUN_CDE = "BE10000001-0101" });
            naissance.AnimalList[0].REF_NBR = "BE51234511";
            naissance.AnimalList[0].ANML_REF_NBR_MHR = "BE51234502";
            await manager.InsertOrUpdateAll(new[] { naissance });

            // Example from the fifth row: a 200 with Success true and Message 700123 must return
            // true, leave ALREADY_SYNCED and Sent, and store 700123. The second row has the same
            // number but Success false, so it returns false and stays pending.
            Assert.Equal(resultat, await manager.Push());

            // Read back through the manager rather than kept in memory, so the stored state is
            // what gets checked.
            var apres = (await manager.GetAll()).Single();
            Assert.Equal(etat, apres.TransmitState);
            Assert.Equal(statutNotification, apres.NotificationStatus);
            Assert.Equal(numero, apres.REF_NBR);
            Assert.Equal(code, apres.MessageList.SingleOrDefault()?.Code);
            // In every case, even the 500, the pushed body carries the notification's Id as its
            // external reference.
            Assert.Contains($"<EXT_REF_NBR>{naissance.Id}</EXT_REF_NBR>", serveur.Corps);
            // Only the error-code case: its description is both stored and shown.
            if (code != null)
            {
                Assert.Contains("BE51234502: 2026-09-04", apres.MessageList.Single().Description);
                Assert.Contains(dialogues, d => d.Contains("BE51234502: 2026-09-04"));
            }
            // Only the sent case: the operation number is shown in a dialog.
            if (numero != "GetSanitraceIdFromLocalDb")
            {
                Assert.Contains(dialogues, d => d.Contains(numero));
            }
            // Closes the connection to the file in the temporary folder once the case is done.
            await connexion.CloseAsync();
        }

        /// <summary>
        /// Keeps the order of the arrays and of the steps within each one.
        /// </summary>
        private static string[] Lines(params string[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        /// <summary>
        /// Property names match the query's column aliases, which is how Query fills them.
        /// </summary>
        public class Row
        {
            public string ANCO_CDE { get; set; }
            public string Boucle { get; set; }
            public string AgeAvorton { get; set; }
            public long DTH_DTE { get; set; }
            public string Numero { get; set; }
            public int NotificationStatus { get; set; }
        }

        /// <summary>
        /// Answers POST /AnimalNotification with the status and body given, and keeps the body it
        /// was sent.
        /// </summary>
        private sealed class Serveur : IDisposable
        {
            private readonly HttpListener _ecoute = new HttpListener();

            /// <summary>
            /// Port 0 lets the system pick a free port. The TcpListener stops at once so that the
            /// HttpListener can take the same URL.
            /// </summary>
            public Serveur(int statut, string reponse)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
                listener.Stop();
                _ecoute.Prefixes.Add(Url);
                _ecoute.Start();
                // Serves requests one at a time until Dispose stops the listener.
                _ = Task.Run(async () =>
                {
                    while (_ecoute.IsListening)
                    {
                        HttpListenerContext contexte;
                        // Once the listener stops, GetContextAsync throws and the loop ends.
                        try { contexte = await _ecoute.GetContextAsync(); }
                        catch (Exception) { return; }
                        using (var lecteur = new StreamReader(contexte.Request.InputStream))
                        {
                            var corps = await lecteur.ReadToEndAsync();
                            if (contexte.Request.HttpMethod == "POST" && contexte.Request.Url.AbsolutePath == "/AnimalNotification")
                            {
                                // Appended, so bodies from more than one push all stay visible.
                                Corps += corps;
                                contexte.Response.StatusCode = statut;
                                var octets = Encoding.UTF8.GetBytes(reponse ?? "");
                                await contexte.Response.OutputStream.WriteAsync(octets, 0, octets.Length);
                            }
                            else
                            {
                                // Any other path or method gets 404, and its body is not kept.
                                contexte.Response.StatusCode = 404;
                            }
                        }
                        // Closing the response is what sends it, even for the 404.
                        contexte.Response.Close();
                    }
                });
            }

            public string Url { get; }

            public string Corps { get; private set; } = "";

            public void Dispose()
            {
                // Stop ends the loop by making the pending GetContextAsync fail.
                _ecoute.Stop();
                _ecoute.Close();
            }
        }
    }
}
