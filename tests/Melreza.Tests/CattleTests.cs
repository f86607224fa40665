using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Melreza.Core.Models;
using Melreza.Core.Models.SecurityCode;
using Melreza.Core.Service;
using Xunit;

namespace Melreza.Tests
{
    /// <summary>
    /// The cattle list and the animal file, the lots (pushed to the API stand-in and read back),
    /// and scanning a tag (QR or CODE_128) with the device stand-in's camera.
    /// </summary>
    public class CattleTests
    {
        [Fact]
        public void CattleListShowsTheHerdsAndOpensTheAnimalFileWithItsQrCode()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            // Bovins; the herd popup; sort by tag; search 4507; its QR code tab.
            var screen = harness.Run("tap 7", "tap 4", "back", "tap 10", "tap 6", "4507", "tap 3", "");

            Assert.Contains("[1] tab: BE10000001-0101 *", screen);
            Assert.Contains("[2] tab: BE10000001-0102", screen);
            Assert.Contains("[TroupeauInfo]", screen);
            Assert.Contains("9 Melreza", screen);
            Assert.Matches("row: BE51234509[^>]*row: BE51234501", Between(screen, "> tap 10", "> tap 6"));
            Assert.Contains("[General]", screen);
            Assert.Contains("BE51234501", Between(screen, "> 4507", "> tap 3"));
            Assert.Contains("GET /SecurityCode/BE51234507", harness.ApiOutput);
            Assert.Contains("image: StreamImageSource", Between(screen, "> tap 3", null));
        }

        [Fact]
        public void NewLotIsPushedWithItsAnimalsAndReadBackByTheNextSync()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            harness.Run(
                // Bovins, Lot tab, add a lot named Vaches
                "tap 7", "tap 3", "tap 5", "tap 4", "Vaches",
                // 4501 by search, 4502 from the list, 4503 by its barcode; save
                "tap 1", "4501", "tap 2", "tap 2", "tap 13", "tap 3", "scan BE51234503 CODE_128", "tap 14", "");

            Assert.Equal(new[] { "BE51234501", "BE51234502", "BE51234503" }, Animaux(harness.Get("jdupont", "vache123", "LotEntity"), "Vaches"));

            // Another phone (the system message already answered): the first sync brings the lot
            // down with its animals.
            Directory.Delete(harness.Home, true);
            Directory.CreateDirectory(harness.Home);
            harness.Run("type 1 jdupont", "type 2 vache123", "tap 3", "tap 6", "wait:Synchronisation terminée");
            using var database = harness.Database();
            Assert.Equal(3, database.ExecuteScalar<int>("SELECT count(*) FROM MelrezaEntity WHERE Lot = (SELECT Id FROM LotEntity WHERE Nom = 'Vaches')"));
        }

        [Fact]
        public void EditedLotIsPushedAndADeletedLotReleasesItsAnimals()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            // Génisses (4504, 4507): edit, take 4504 out, add 4505 by search, save.
            harness.Run("tap 7", "tap 3", "tap 4", "tap 9", "tap 7", "y", "tap 1", "4505", "tap 11", "");

            Assert.Equal(new[] { "BE51234505", "BE51234507" }, Animaux(harness.Get("jdupont", "vache123", "LotEntity"), "Génisses"));

            harness.Run("tap 7", "tap 3", "tap 4", "tap 8", "1", "");

            Assert.DoesNotContain(harness.Get("jdupont", "vache123", "LotEntity").Descendants("LotEntity"), l => (string)l.Element("Nom") == "Génisses");
            using var database = harness.Database();
            Assert.Equal(0, database.ExecuteScalar<int>("SELECT count(*) FROM LotEntity"));
            Assert.Equal(0, database.ExecuteScalar<int>("SELECT count(*) FROM MelrezaEntity WHERE Lot <> ?", Guid.Empty));
        }

        [Fact]
        public void ScannedTagsOpenTheScannerMenuTheirFileAndAQuarantineLot()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            var screen = harness.Run(
                // Scanner: an own animal's barcode with its herd part, one of another operator's
                // herd with the same herd part, then the QR code of another herd's animal
                "tap 11", "scan BE51234507    3110000001 CODE_128", "scan BE71234501    3110000001 CODE_128", "scan |BE61234503|2022-04-01|R|MAL|MEAT|BE61234501|1|F|I|BE10000002-0101|", "n",
                // the second one's file and status, then a quarantine lot of both
                "tap 6", "tap 2", "back", "tap 8", "", "");

            Assert.Contains("GET /MelrezaEntity/GetOne/BE51234507/10000001", harness.ApiOutput);
            Assert.Contains("GET /MelrezaEntity/GetOne/BE71234501/10000001", harness.ApiOutput);
            Assert.Contains("[ScannerMenu]", screen);
            Assert.Contains("GET /MelrezaEntity/GetOne/BE61234503", harness.ApiOutput);
            Assert.Contains("GET /StatusEntity/MelrezaEntity/BE61234503", harness.ApiOutput);
            Assert.Contains("Ajouté", screen);
            using var database = harness.Database();
            Assert.Equal(new[] { "BE51234507", "BE61234503" }, database.QueryScalars<string>("SELECT Id FROM MelrezaEntity WHERE Lot = (SELECT Id FROM LotEntity WHERE IsQuarantine = 1) ORDER BY Id"));
        }

        [Fact]
        public void UnreadableCodesOpenNoFile()
        {
            using var harness = new Harness();
            harness.Login("jdupont", "vache123");
            // The herd's scanner: a QR code of no known form, then a barcode of no country.
            var screen = harness.Run("tap 7", "tap 7", "scan garbage QR_CODE", "scan 0000 CODE_128", "");

            Assert.DoesNotContain("the scanner is not reading", screen);
            Assert.Contains("Pas d'animal dans le troupeau.", screen);
            Assert.DoesNotContain("[General]", screen);
        }

        /// <summary>
        /// The three forms an animal's QR code comes in; the second is the one the animal file's QR
        /// tab draws.
        /// </summary>
        public static IEnumerable<object[]> AnimalQrCodes => new[]
        {
            new object[] { "https://passport.example/a?sc=1A2B3C&am=BE051234507&bc=XX10000001&dt=20250101&g=FEM&rt=MXD&rc=R&mm=BE51234501&bd=20230630&su=0101" },
            new object[] { new QRSanitelEntity { SecurityCode = "1A2B3C", AnimalMarking = "BE51234507", Barcode = "BE51234507    3110000001", Generated = "20250101120000", Gender = "FEM", RaceType = "MXD", Race = "", Mother = "BE51234501", Birth = "20230630", SnunSufix = "0101" }.ToQueryString() },
            new object[] { "|BE51234507|2023-06-30|R|FEM|MXD|BE51234501|1|F|I|BE10000001-0101|" },
        };

        [Theory]
        [MemberData(nameof(AnimalQrCodes))]
        public void AnimalQrCodeIsRead(string qr)
        {
            var melreza = new MelrezaEntity(qr);

            Assert.Equal("BE51234507", melreza.Id);
            Assert.Equal("BE10000001-0101", melreza.NumeroDeTroupeau);
            Assert.Equal(new DateTime(2023, 6, 30), melreza.DateNaissance);
            Assert.Equal("BE51234501", melreza.NumeroBoucleMere);
            Assert.Equal("FEM", melreza.Sexe);
        }

        [Theory]
        [InlineData("")]
        [InlineData("garbage")]
        [InlineData("https://passport.example/a?sc=1A2B3C&am=BE051234507&bc=XX10000001&su=0101")]
        [InlineData("sc=1A2B3C&am=BE51234507&bc=BE51234507%20%20%20%203110000001")]
        [InlineData("|BE51234507|30/06/2023|R|FEM|MXD|BE51234501|1|F|I|BE10000001-0101|")]
        public void OtherQrCodeIsRefused(string qr)
        {
            Assert.ThrowsAny<Exception>(() => new MelrezaEntity(qr));
        }

        [Theory]
        [InlineData("BE51234507", "BE51234507", null)]
        [InlineData("056051234507", "BE51234507", null)]
        [InlineData("BE0051234507", "BE51234507", null)]
        [InlineData("BE51234507    3110000001", "BE51234507", "10000001")]
        [InlineData("https://passport.example/a?sc=1A2B3C&am=BE051234507", "BE51234507", null)]
        public void BarcodeIsDecodedIntoTagAndHerd(string barcode, string tag, string herd)
        {
            new BarcodeBoucleDecoderService().Decode(barcode, out var boucle, out var troupeau);

            Assert.Equal(tag, boucle);
            Assert.Equal(herd, troupeau);
        }

        /// <summary>
        /// The tags of a lot the API stand-in holds, in order.
        /// </summary>
        private static string[] Animaux(XDocument lots, string nom)
        {
            return lots.Descendants("LotEntity").Where(l => (string)l.Element("Nom") == nom)
                .SelectMany(l => l.Descendants("NumeroBoucle")).Select(e => e.Value).OrderBy(b => b).ToArray();
        }

        /// <summary>
        /// The screen from one echoed input line to the next given one (or the end).
        /// </summary>
        private static string Between(string screen, string from, string to)
        {
            var start = screen.IndexOf(from, StringComparison.Ordinal);
            Assert.True(start >= 0, from);
            var end = to == null ? -1 : screen.IndexOf(to, start, StringComparison.Ordinal);
            return end < 0 ? screen.Substring(start) : screen.Substring(start, end - start);
        }
    }
}
