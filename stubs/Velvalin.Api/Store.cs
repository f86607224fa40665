// Stands in for the app's web API server: the registry's data and rules, kept in memory and seeded
// at start from seed.json beside this file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Melreza.Core.Models;
using Melreza.Core.Models.ComplementaryStaticData;
using Melreza.Core.Models.Deal;
using Melreza.Core.Models.Notification.Response;
using Melreza.Core.Models.NotificationCenterEntity;
using Melreza.Core.Models.SecurityCode;
using Melreza.Core.Models.SystemMessage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;

namespace Velvalin.Api
{
    /// <summary>
    /// A user of the app: the account the server sends back at login, and its password.
    /// </summary>
    public class Compte
    {
        public UserEntity User { get; set; }
        public string MotDePasse { get; set; }
        public string Operateur => User.Numero_Operateur;
    }

    /// <summary>
    /// An operator of the directory that the searches look into (dealers, slaughterhouses, and the
    /// users themselves).
    /// </summary>
    public class Operateur
    {
        public string NumeroOperateur { get; set; }
        public string Nom { get; set; }
        public Enumerator.UserType Type { get; set; }
        public List<EtablissementEntity> Etablissements { get; set; } = new List<EtablissementEntity>();
    }

    /// <summary>
    /// One replacement-tag order, as the retag check reads them back.
    /// </summary>
    public class CommandeRetag
    {
        public string Boucle { get; set; }
        public string Type { get; set; }
        public DateTime Date { get; set; }
        public string Operateur { get; set; }
    }

    /// <summary>
    /// One insemination of a cow, as the sire check at birth reads them back.
    /// </summary>
    public class Insemination
    {
        public string Mere { get; set; }
        public DateTime Date { get; set; }
        public string Taureau { get; set; }
    }

    /// <summary>
    /// A declaration (birth, exit, retag) accepted under an operation number, with its processing
    /// state.
    /// </summary>
    public class Operation
    {
        public string Operateur { get; set; }
        public string Xml { get; set; }
        public CeriseXmlStatusEntity Etat { get; set; }
    }

    /// <summary>
    /// A pending password challenge: the code mailed to the user and when it stops being valid.
    /// </summary>
    public class Defi
    {
        public string Code { get; set; }
        public DateTime Expire { get; set; }
        public bool Valide { get; set; }
    }

    /// <summary>
    /// The outcome of a pushed declaration: an operation number, or an error code with its detail.
    /// </summary>
    public class Verdict
    {
        public string Message { get; set; }
        public string Description { get; set; }
        public bool Accepte { get; set; }
    }

    /// <summary>
    /// In-memory registry. Every public member takes the lock, so the app's parallel pushes see a
    /// consistent store.
    /// </summary>
    public class Store
    {
        public readonly object Verrou = new object();

        private readonly Dictionary<string, Compte> _comptes = new Dictionary<string, Compte>();
        private readonly Dictionary<string, string> _jetons = new Dictionary<string, string>();
        private readonly List<Operateur> _annuaire = new List<Operateur>();
        private readonly List<TroupeauEntity> _troupeaux = new List<TroupeauEntity>();
        private readonly List<MelrezaEntity> _bovins = new List<MelrezaEntity>();
        private readonly Dictionary<string, DateTime> _sorties = new Dictionary<string, DateTime>();
        private readonly HashSet<string> _achatsRecents = new HashSet<string>();
        private readonly List<Insemination> _inseminations = new List<Insemination>();
        private readonly List<CommandeRetag> _commandesRetag = new List<CommandeRetag>();
        private readonly Dictionary<string, Operation> _operations = new Dictionary<string, Operation>();
        private readonly Dictionary<Guid, string> _declarationsTraitees = new Dictionary<Guid, string>();
        private readonly List<ATAccount> _comptesFacturation = new List<ATAccount>();
        private readonly List<DisinfectantEntity> _desinfectants = new List<DisinfectantEntity>();
        private readonly List<MedicamentEntity> _medicaments = new List<MedicamentEntity>();
        private readonly List<NotificationEntity> _avis = new List<NotificationEntity>();
        private readonly Dictionary<string, NotificationResponseEntity> _reponsesAvis = new Dictionary<string, NotificationResponseEntity>();
        private readonly List<SystemMessageEntity> _messagesSysteme = new List<SystemMessageEntity>();
        private readonly HashSet<string> _messagesAcquittes = new HashSet<string>();
        private readonly Dictionary<Guid, (LotEntity Lot, List<string> Boucles)> _lots = new Dictionary<Guid, (LotEntity, List<string>)>();
        private readonly Dictionary<Guid, FavoriEntity> _favoris = new Dictionary<Guid, FavoriEntity>();
        private readonly Dictionary<Guid, VehiculeEntity> _vehicules = new Dictionary<Guid, VehiculeEntity>();
        private readonly Dictionary<Guid, DealEntity> _affaires = new Dictionary<Guid, DealEntity>();
        private readonly Dictionary<string, Defi> _defis = new Dictionary<string, Defi>();
        private ComplementaryStaticDataEntity _donneesStatiques;
        private int _prochaineOperation;

        #region Chargement

        /// <summary>
        /// Reads seed.json. Dates of calving, orders and inseminations are given in days before
        /// today, so the seed keeps the same meaning whatever day the server starts.
        /// </summary>
        public static Store Charger(string chemin)
        {
            var store = new Store();
            var seed = JObject.Parse(File.ReadAllText(chemin));
            var reglages = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
            var serialiseur = JsonSerializer.Create(reglages);
            var aujourdhui = DateTime.Today;

            store._prochaineOperation = (int?)seed["ProchaineOperation"] ?? 700001;

            foreach (JObject u in seed["Utilisateurs"] ?? new JArray())
            {
                var user = new UserEntity
                {
                    Username = (string)u["Username"],
                    Login = (string)u["Username"],
                    Numero_Operateur = (string)u["Numero_Operateur"],
                    Name = (string)u["Name"],
                    Forname = (string)u["Forname"],
                    Email = (string)u["Email"],
                    Langue = (string)u["Langue"],
                    UserType = LireTypes((string)u["UserType"]),
                    AndroidCurrentVersion = (string)u["AndroidCurrentVersion"],
                    AndroidUpdateDescription = (string)u["AndroidUpdateDescription"],
                    IOScurrentVersion = (string)u["IOScurrentVersion"],
                    IOSUpdateDescription = (string)u["IOSUpdateDescription"],
                    FirstRun = (bool?)u["FirstRun"] ?? false,
                    IsSyncActivated = (bool?)u["IsSyncActivated"] ?? false,
                    WantsComplementaryScreen = (bool?)u["WantsComplementaryScreen"] ?? false,
                    Affiliation = (string)u["Affiliation"],
                };
                store._comptes[user.Username.ToLowerInvariant()] = new Compte { User = user, MotDePasse = (string)u["Password"] };
                store._annuaire.Add(new Operateur { NumeroOperateur = user.Numero_Operateur, Nom = (user.Forname + " " + user.Name).Trim(), Type = LireTypes((string)u["AnnuaireType"] ?? "FARM") });
            }

            foreach (JObject o in seed["Operateurs"] ?? new JArray())
            {
                var operateur = new Operateur
                {
                    NumeroOperateur = (string)o["NumeroOperateur"],
                    Nom = (string)o["Nom"],
                    Type = LireTypes((string)o["UserType"]),
                };
                foreach (JObject e in o["Etablissements"] ?? new JArray())
                {
                    var etablissement = e.ToObject<EtablissementEntity>(serialiseur);
                    etablissement.Numero_Operateur = operateur.NumeroOperateur;
                    operateur.Etablissements.Add(etablissement);
                }
                store._annuaire.Add(operateur);
            }

            foreach (JObject t in seed["Troupeaux"] ?? new JArray())
            {
                var troupeau = t.ToObject<TroupeauEntity>(serialiseur);
                troupeau.BoucleList = troupeau.BoucleList ?? new List<BoucleEntity>();
                foreach (var boucle in troupeau.BoucleList)
                {
                    boucle.NumeroTroupeau = troupeau.Id;
                }
                store._troupeaux.Add(troupeau);
            }

            foreach (JObject b in seed["Bovins"] ?? new JArray())
            {
                var bovin = b.ToObject<MelrezaEntity>(serialiseur);
                if (b["VelageIlYaJours"] != null)
                {
                    bovin.DerniereDateDeVelage = aujourdhui.AddDays(-(int)b["VelageIlYaJours"]);
                }
                if (b["Status"] == null)
                {
                    bovin.Status = StatutParDefaut();
                }
                bovin.Status.Id = bovin.Id;
                bovin.Owned = true;
                store._bovins.Add(bovin);
            }

            foreach (var boucle in seed["AchatsRecents"] ?? new JArray())
            {
                store._achatsRecents.Add((string)boucle);
            }

            foreach (JObject i in seed["Inseminations"] ?? new JArray())
            {
                store._inseminations.Add(new Insemination { Mere = (string)i["Mere"], Taureau = (string)i["Taureau"], Date = aujourdhui.AddDays(-(int)i["IlYaJours"]) });
            }

            foreach (JObject c in seed["CommandesRetag"] ?? new JArray())
            {
                store._commandesRetag.Add(new CommandeRetag { Boucle = (string)c["Boucle"], Type = (string)c["Type"], Operateur = (string)c["Operateur"], Date = aujourdhui.AddDays(-(int)c["IlYaJours"]) });
            }

            store._donneesStatiques = seed["DonneesStatiques"].ToObject<ComplementaryStaticDataEntity>(serialiseur);
            store._comptesFacturation.AddRange(seed["ComptesFacturation"]?.ToObject<List<ATAccount>>(serialiseur) ?? new List<ATAccount>());
            store._desinfectants.AddRange(seed["Desinfectants"]?.ToObject<List<DisinfectantEntity>>(serialiseur) ?? new List<DisinfectantEntity>());
            store._medicaments.AddRange(seed["Medicaments"]?.ToObject<List<MedicamentEntity>>(serialiseur) ?? new List<MedicamentEntity>());
            store._messagesSysteme.AddRange(seed["MessagesSysteme"]?.ToObject<List<SystemMessageEntity>>(serialiseur) ?? new List<SystemMessageEntity>());

            foreach (JObject a in seed["Avis"] ?? new JArray())
            {
                var types = (string)a["UserTypeConcerned"];
                a.Remove("UserTypeConcerned");
                var avis = a.ToObject<NotificationEntity>(serialiseur);
                avis.UserTypeConcerned = LireTypes(types);
                avis.SentOn = aujourdhui.AddDays(-((int?)a["EnvoyeIlYaJours"] ?? 0));
                foreach (var paragraphe in avis.ParagraphList ?? new List<NotificationParagraphEntity>())
                {
                    paragraphe.NotificationId = avis.Id;
                    foreach (var morceau in paragraphe.SpanList ?? new List<NotificationSpanEntity>())
                    {
                        morceau.ParagraphId = paragraphe.Id;
                    }
                }
                store._avis.Add(avis);
            }

            foreach (JObject l in seed["Lots"] ?? new JArray())
            {
                var lot = new LotEntity { Id = (Guid)l["Id"], Nom = (string)l["Nom"], Numero_Operateur = (string)l["Numero_Operateur"] };
                store._lots[lot.Id] = (lot, l["Animaux"]?.ToObject<List<string>>() ?? new List<string>());
            }

            foreach (JObject f in seed["Favoris"] ?? new JArray())
            {
                var numero = (string)f["NumeroOperateur"];
                var favori = store.FavoriDe(store._annuaire.First(o => o.NumeroOperateur == numero));
                favori.Id = (Guid)f["Id"];
                favori.User_Numero_Operateur = (string)f["User_Numero_Operateur"];
                favori.Nom = (string)f["Nom"] ?? favori.Nom;
                store._favoris[favori.Id] = favori;
            }

            foreach (var affaire in seed["Affaires"]?.ToObject<List<DealEntity>>(serialiseur) ?? new List<DealEntity>())
            {
                store._affaires[affaire.Id] = affaire;
            }

            return store;
        }

        /// <summary>
        /// Reads UserType names as the app's enum names them, separated by spaces or commas. A name
        /// the app's enum lacks is reported on the console and left out.
        /// </summary>
        public static Enumerator.UserType LireTypes(string noms)
        {
            Enumerator.UserType resultat = 0;
            foreach (var nom in (noms ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (Enum.TryParse(nom, false, out Enumerator.UserType valeur))
                {
                    resultat |= valeur;
                }
                else
                {
                    Console.WriteLine($"seed: the app's UserType has no member named '{nom}'");
                }
            }
            return resultat;
        }

        private static StatusEntity StatutParDefaut()
        {
            return new StatusEntity
            {
                BVD = "F", BVDString = "Indemne", IBR = "F", IBRString = "Indemne", IBRA = "F", IBRAString = "Indemne",
                Status = "F", BlockingStatus = "N", AnimalStatus = "ACT", ImmobilityStatus = "",
            };
        }

        #endregion

        #region Comptes et jetons

        /// <summary>
        /// Checks the password; on success issues a new random token for the account.
        /// </summary>
        public (Compte Compte, string Erreur) Connecter(string identifiant, string motDePasse)
        {
            lock (Verrou)
            {
                if (identifiant == null || !_comptes.TryGetValue(identifiant.ToLowerInvariant(), out var compte))
                {
                    return (null, "INVALID USERNAME");
                }
                if (compte.MotDePasse != motDePasse)
                {
                    return (null, "INVALID PASSWORD");
                }
                var jeton = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                _jetons[jeton] = identifiant.ToLowerInvariant();
                compte.User.Token = jeton;
                return (compte, null);
            }
        }

        public Compte Session(string jeton)
        {
            lock (Verrou)
            {
                return jeton != null && _jetons.TryGetValue(jeton, out var nom) ? _comptes[nom] : null;
            }
        }

        /// <summary>
        /// Keeps the settings the app pushes for its own user; identity, type and versions stay the
        /// server's.
        /// </summary>
        public bool EnregistrerPreferences(Compte compte, UserEntity recu)
        {
            lock (Verrou)
            {
                if (recu == null || (recu.Numero_Operateur != null && recu.Numero_Operateur != compte.Operateur))
                {
                    return false;
                }
                var user = compte.User;
                user.PreferedLangue = recu.PreferedLangue;
                user.PreferedEmail = recu.PreferedEmail;
                user.HasSubscribeToMailAlertNettoyage = recu.HasSubscribeToMailAlertNettoyage;
                user.IsSyncActivated = recu.IsSyncActivated;
                user.WantsComplementaryScreen = recu.WantsComplementaryScreen;
                user.ReSync = recu.ReSync;
                user.FirstRun = recu.FirstRun;
                user.ShowProgressBar = recu.ShowProgressBar;
                user.DefaultTransporter = recu.DefaultTransporter;
                user.LicencePlate = recu.LicencePlate;
                user.OperationCounter = recu.OperationCounter;
                user.LastFullSync = recu.LastFullSync;
                user.LastConnectionRequest = recu.LastConnectionRequest;
                return true;
            }
        }

        /// <summary>
        /// Starts a password challenge: a six-digit code valid for 15 minutes, "mailed" to the
        /// console. False for an unknown user.
        /// </summary>
        public bool DemanderCode(string identifiant, string application)
        {
            lock (Verrou)
            {
                if (identifiant == null || !_comptes.TryGetValue(identifiant.ToLowerInvariant(), out var compte))
                {
                    return false;
                }
                var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                _defis[identifiant.ToLowerInvariant()] = new Defi { Code = code, Expire = DateTime.Now.AddMinutes(15) };
                Console.WriteLine("----- mail -----");
                Console.WriteLine($"To: {compte.User.Email}");
                Console.WriteLine($"Subject: {application} - code de validation / Bestätigungscode");
                Console.WriteLine($"Bonjour {compte.User.Forname} {compte.User.Name},");
                Console.WriteLine($"Votre code pour changer le mot de passe de {compte.User.Username}: {code} (valable 15 minutes).");
                Console.WriteLine("----------------");
                return true;
            }
        }

        /// <summary>
        /// CODEOK, NOREQUEST, TIMEEXPIRE or CODENOTVALIDE, as the app's challenge popup reads them.
        /// </summary>
        public string VerifierCode(string identifiant, string code)
        {
            lock (Verrou)
            {
                if (identifiant == null || !_defis.TryGetValue(identifiant.ToLowerInvariant(), out var defi))
                {
                    return "NOREQUEST";
                }
                if (defi.Expire < DateTime.Now)
                {
                    return "TIMEEXPIRE";
                }
                if (defi.Code != code)
                {
                    return "CODENOTVALIDE";
                }
                defi.Valide = true;
                return "CODEOK";
            }
        }

        public string ChangerMotDePasse(string identifiant, string code, string motDePasse)
        {
            lock (Verrou)
            {
                var verdict = VerifierCode(identifiant, code);
                if (verdict != "CODEOK")
                {
                    return verdict;
                }
                if (string.IsNullOrEmpty(motDePasse))
                {
                    return "ERROR";
                }
                _comptes[identifiant.ToLowerInvariant()].MotDePasse = motDePasse;
                _defis.Remove(identifiant.ToLowerInvariant());
                Console.WriteLine($"password of {identifiant} changed");
                return "CODEOK";
            }
        }

        #endregion

        #region Troupeaux et bovins

        private bool EstALui(Compte compte, string troupeau)
        {
            return _troupeaux.Any(t => t.Id == troupeau && t.NumeroOperateur == compte.Operateur);
        }

        private bool EstSorti(MelrezaEntity bovin, DateTime? aLaDate = null)
        {
            if (!_sorties.TryGetValue(bovin.Id, out var date))
            {
                return false;
            }
            return aLaDate == null || date.Date <= aLaDate.Value.Date;
        }

        private int Vivants(string troupeau)
        {
            return _bovins.Count(b => b.NumeroDeTroupeau == troupeau && !EstSorti(b));
        }

        /// <summary>
        /// A herd as sent: its free ear tags only to its holder, its live animal count.
        /// </summary>
        private TroupeauEntity VueTroupeau(TroupeauEntity troupeau, bool avecBoucles)
        {
            var vue = Enveloppe.Copier(troupeau);
            vue.AnimalCount = Vivants(troupeau.Id);
            vue.ListBoucle = avecBoucles ? string.Join(",", troupeau.BoucleList.Select(b => b.Id)) : null;
            vue.BoucleList = avecBoucles ? vue.BoucleList : new List<BoucleEntity>();
            return vue;
        }

        /// <summary>
        /// An animal as sent to one operator: owned when it stands in one of his herds, with the
        /// retag state read from the order record.
        /// </summary>
        private MelrezaEntity VueBovin(MelrezaEntity bovin, Compte compte)
        {
            var vue = Enveloppe.Copier(bovin);
            vue.Owned = compte != null && EstALui(compte, bovin.NumeroDeTroupeau) && !EstSorti(bovin);
            var commandes = _commandesRetag.Where(c => c.Boucle == bovin.Id).ToList();
            if (commandes.Any())
            {
                vue.LastRetag = commandes.Max(c => c.Date);
                vue.IsDoubleRetagInProgress = commandes.Any(c => c.Type == "2" && c.Date > DateTime.Today.AddDays(-14));
            }
            return vue;
        }

        public List<TroupeauEntity> MesTroupeaux(Compte compte)
        {
            lock (Verrou)
            {
                return _troupeaux.Where(t => t.NumeroOperateur == compte.Operateur).Select(t => VueTroupeau(t, true)).ToList();
            }
        }

        public List<TroupeauEntity> TroupeauxDe(string operateur)
        {
            lock (Verrou)
            {
                return _troupeaux.Where(t => t.NumeroOperateur == operateur).Select(t => VueTroupeau(t, false)).ToList();
            }
        }

        public List<ProductionUnitEntity> UnitesDeProduction(Compte compte)
        {
            lock (Verrou)
            {
                return _troupeaux.Where(t => t.NumeroOperateur == compte.Operateur)
                    .Select(t => new ProductionUnitEntity { Id = t.Id, Operator = t.NumeroOperateur, Facility = t.Facility }).ToList();
            }
        }

        /// <summary>
        /// The live animals of one of the caller's herds; null when the herd is not his.
        /// </summary>
        public List<MelrezaEntity> BovinsDuTroupeau(Compte compte, string troupeau)
        {
            lock (Verrou)
            {
                if (!EstALui(compte, troupeau))
                {
                    return null;
                }
                return _bovins.Where(b => b.NumeroDeTroupeau == troupeau && !EstSorti(b)).Select(b => VueBovin(b, compte)).ToList();
            }
        }

        /// <summary>
        /// The animal, in the herd when one is given: its full id, or the herd number a tag's
        /// barcode carries (no "BE", no suffix), which stands for the herds that share it.
        /// </summary>
        public MelrezaEntity UnBovin(Compte compte, string boucle, string troupeau = null)
        {
            lock (Verrou)
            {
                var bovin = _bovins.FirstOrDefault(b => b.Id == boucle && (troupeau == null || b.NumeroDeTroupeau == troupeau || b.NumeroDeTroupeau.StartsWith("BE" + troupeau + "-")));
                return bovin == null ? null : VueBovin(bovin, compte);
            }
        }

        /// <summary>
        /// The animal when it stood in the herd at that date: born by then, not yet gone (unless
        /// the dead are counted, for a mother's check).
        /// </summary>
        public MelrezaEntity ALaDateDansLeTroupeau(Compte compte, string boucle, string troupeau, DateTime date, bool avecMorts)
        {
            lock (Verrou)
            {
                var bovin = _bovins.FirstOrDefault(b => b.Id == boucle && b.NumeroDeTroupeau == troupeau);
                if (bovin == null || bovin.DateNaissance.Date > date.Date)
                {
                    return null;
                }
                if (!avecMorts && EstSorti(bovin, date))
                {
                    return null;
                }
                return VueBovin(bovin, compte);
            }
        }

        public DateTime? DernierVelage(string boucle)
        {
            lock (Verrou)
            {
                var bovin = _bovins.FirstOrDefault(b => b.Id == boucle);
                return bovin == null || bovin.DerniereDateDeVelage == default(DateTime) ? (DateTime?)null : bovin.DerniereDateDeVelage;
            }
        }

        public bool EstUnBovinConnu(string boucle)
        {
            lock (Verrou)
            {
                return _bovins.Any(b => b.Id == boucle);
            }
        }

        public MelrezaEntity AchatRecent(Compte compte, string boucle)
        {
            lock (Verrou)
            {
                var bovin = _bovins.FirstOrDefault(b => b.Id == boucle);
                return bovin != null && _achatsRecents.Contains(boucle) ? VueBovin(bovin, compte) : null;
            }
        }

        /// <summary>
        /// Sires by id or by name: males only.
        /// </summary>
        public List<MelrezaEntity> Taureaux(Compte compte, string id, string nom)
        {
            lock (Verrou)
            {
                return _bovins.Where(b => b.Sexe == "MAL")
                    .Where(b => id != null ? b.Id == id : !string.IsNullOrWhiteSpace(nom) && (b.Nom ?? "").IndexOf(nom, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Select(b => VueBovin(b, compte)).ToList();
            }
        }

        /// <summary>
        /// The sires of the inseminations of this cow from 300 to 260 days before the birth.
        /// </summary>
        public List<MelrezaEntity> Inseminations(Compte compte, string mere, DateTime naissance)
        {
            lock (Verrou)
            {
                return _inseminations
                    .Where(i => i.Mere == mere && i.Date >= naissance.AddDays(-300) && i.Date <= naissance.AddDays(-260))
                    .Select(i => _bovins.FirstOrDefault(b => b.Id == i.Taureau))
                    .Where(b => b != null)
                    .Select(b => VueBovin(b, compte)).ToList();
            }
        }

        /// <summary>
        /// The passport version now in force, when the animal stands in that herd.
        /// </summary>
        public int? VersionPasseport(string boucle, string troupeau)
        {
            lock (Verrou)
            {
                var bovin = _bovins.FirstOrDefault(b => b.Id == boucle && b.NumeroDeTroupeau == troupeau && !EstSorti(b));
                return bovin?.NumeroVersionPasseport;
            }
        }

        /// <summary>
        /// The security code printed on the passport: derived from the tag and passport version.
        /// </summary>
        public AnimalExport CodeSecurite(string boucle)
        {
            lock (Verrou)
            {
                var bovin = _bovins.FirstOrDefault(b => b.Id == boucle);
                if (bovin == null)
                {
                    return null;
                }
                var empreinte = SHA256.HashData(Encoding.UTF8.GetBytes(bovin.Id + "/" + bovin.NumeroVersionPasseport));
                return new AnimalExport
                {
                    SecurityCode = Convert.ToHexString(empreinte, 0, 3),
                    VersionNumber = bovin.NumeroVersionPasseport.ToString(),
                    ActualStatus = bovin.Status?.AnimalStatus,
                };
            }
        }

        public StatusEntity Statut(string boucle)
        {
            lock (Verrou)
            {
                var bovin = _bovins.FirstOrDefault(b => b.Id == boucle);
                return bovin == null ? null : Enveloppe.Copier(bovin.Status);
            }
        }

        private static bool EstImmobilise(MelrezaEntity bovin)
        {
            return bovin.Status?.ImmobilityStatus == "IMMTR";
        }

        public bool Immobilise(string boucle)
        {
            lock (Verrou)
            {
                var bovin = _bovins.FirstOrDefault(b => b.Id == boucle);
                return bovin != null && EstImmobilise(bovin);
            }
        }

        #endregion

        #region Déclarations

        private string NouvelleOperation(Compte compte, Guid notification, string xml, string resume)
        {
            var numero = (_prochaineOperation++).ToString();
            _operations[numero] = new Operation
            {
                Operateur = compte.Operateur,
                Xml = xml,
                Etat = new CeriseXmlStatusEntity
                {
                    Id = numero,
                    SanitelId = "S" + numero,
                    NotificationId = notification,
                    Status = Enumerator.CeriseXmlStatus.Accepted,
                    Summary = resume,
                    SentDate = DateTime.Now,
                    ErrorCount = 0,
                },
            };
            _declarationsTraitees[notification] = numero;
            Console.WriteLine($"operation {numero} ({compte.Operateur}): {resume}");
            return numero;
        }

        private static string Texte(XElement e, string nom) => e?.Element(nom)?.Value;

        private static DateTime Date(XElement e, string nom)
        {
            var texte = Texte(e, nom);
            return string.IsNullOrEmpty(texte) ? default(DateTime) : DateTime.Parse(texte, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        private static string Lieu(XElement notification, string type)
        {
            return notification.Element("FacilityList")?.Elements("Facility").FirstOrDefault(f => Texte(f, "NFTP_CDE") == type)?.Element("SNUN_CDE")?.Value;
        }

        private static Verdict Refus(string code, string description) => new Verdict { Message = code, Description = description };

        /// <summary>
        /// A birth: the mother must stand in the herd at the birth date, and her previous calving
        /// must be 270 days back (180 for twins; a calving the same day is the twin's). The calf
        /// joins the herd and its tag leaves the free stock.
        /// </summary>
        public Verdict DeclarerNaissance(Compte compte, string xml)
        {
            lock (Verrou)
            {
                var notification = XDocument.Parse(xml).Root?.Element("ToUpdate")?.Elements().FirstOrDefault();
                if (notification == null)
                {
                    return Refus("EMPTY", "");
                }
                var id = Guid.Parse(Texte(notification, "Id"));
                if (_declarationsTraitees.TryGetValue(id, out var deja))
                {
                    return new Verdict { Message = deja, Accepte = true };
                }
                var troupeau = Lieu(notification, "DST");
                if (!EstALui(compte, troupeau))
                {
                    return Refus("UnknownHerd", $"{troupeau}");
                }
                var jumeaux = Texte(notification, "TypeNaissance") == "Jumeaux";
                var animaux = notification.Element("AnimalList")?.Elements("Animal").ToList() ?? new List<XElement>();
                foreach (var animal in animaux)
                {
                    var naissance = Date(animal, "BTH_DTE");
                    var boucleMere = Texte(animal, "ANML_REF_NBR_MHR");
                    var mere = _bovins.FirstOrDefault(b => b.Id == boucleMere && b.NumeroDeTroupeau == troupeau);
                    if (mere == null || mere.DateNaissance.Date > naissance.Date || EstSorti(mere, naissance.AddDays(-1)))
                    {
                        return Refus("MotherWasNotPartOfThisHeard", $"{boucleMere} / {troupeau} / {naissance:yyyy-MM-dd}");
                    }
                    jumeaux |= Texte(animal, "MLT_BTH_FLG") == "true";
                    var dernier = mere.DerniereDateDeVelage.Date;
                    if (dernier != default(DateTime) && dernier != naissance.Date && dernier > naissance.Date.AddDays(jumeaux ? -180 : -270))
                    {
                        return Refus("MotherAlreadyNakedNineOrSirMonthAgo", $"{boucleMere}: {dernier:yyyy-MM-dd}");
                    }
                }

                var numero = NouvelleOperation(compte, id, xml, $"naissance {troupeau}");
                foreach (var animal in animaux)
                {
                    var naissance = Date(animal, "BTH_DTE");
                    var mere = _bovins.First(b => b.Id == Texte(animal, "ANML_REF_NBR_MHR") && b.NumeroDeTroupeau == troupeau);
                    if (mere.DerniereDateDeVelage < naissance.Date)
                    {
                        mere.DerniereDateDeVelage = naissance.Date;
                    }
                    var boucle = Texte(animal, "REF_NBR");
                    if (string.IsNullOrWhiteSpace(boucle) || _bovins.Any(b => b.Id == boucle))
                    {
                        continue;
                    }
                    var veau = new MelrezaEntity
                    {
                        Id = boucle,
                        DateNaissance = naissance.Date,
                        Sexe = Texte(animal, "GNDR_CDE"),
                        Robe = Texte(animal, "HRTP_CDE"),
                        TypeRacial = Texte(animal, "ANRT_CDE"),
                        NumeroBoucleMere = mere.Id,
                        NumeroBoucleMereGenetique = Texte(animal, "ANML_REF_NBR_MHR_GTC"),
                        NumeroDeTroupeau = troupeau,
                        NumeroVersionPasseport = 1,
                        Status = StatutParDefaut(),
                    };
                    veau.Status.Id = boucle;
                    var deces = Date(animal, "DTH_DTE");
                    if (deces != default(DateTime))
                    {
                        veau.DateDeces = deces;
                        veau.Status.AnimalStatus = "DEAD";
                        _sorties[boucle] = deces;
                    }
                    _bovins.Add(veau);
                    _troupeaux.First(t => t.Id == troupeau).BoucleList.RemoveAll(b => b.Id == boucle);
                }
                return new Verdict { Message = numero, Accepte = true };
            }
        }

        /// <summary>
        /// An exit (movement or food chain): every animal must stand in the source herd, and none
        /// may be immobilised unless it died. The animals leave the herd; a death marks them dead.
        /// </summary>
        public Verdict DeclarerSortie(Compte compte, string xml)
        {
            lock (Verrou)
            {
                var notification = XDocument.Parse(xml).Root?.Element("ToUpdate")?.Elements().FirstOrDefault();
                if (notification == null)
                {
                    return Refus("EMPTY", "");
                }
                var id = Guid.Parse(Texte(notification, "Id"));
                if (_declarationsTraitees.TryGetValue(id, out var deja))
                {
                    return new Verdict { Message = deja, Accepte = true };
                }
                var source = Lieu(notification, "SRC");
                var destination = Lieu(notification, "DST");
                var date = Date(notification, "OCR_DTE");
                var deces = Texte(notification, "NOTP_CDE") == "MMDPD";
                if (!EstALui(compte, source))
                {
                    return Refus("UnknownHerd", $"{source}");
                }
                var boucles = notification.Element("AnimalList")?.Elements("Animal").Select(a => Texte(a, "REF_NBR")).ToList() ?? new List<string>();
                var bovins = new List<MelrezaEntity>();
                foreach (var boucle in boucles)
                {
                    var bovin = _bovins.FirstOrDefault(b => b.Id == boucle && b.NumeroDeTroupeau == source && !EstSorti(b));
                    if (bovin == null)
                    {
                        return Refus("MelrezaNotInHerd", $"{boucle} / {source}");
                    }
                    if (!deces && EstImmobilise(bovin))
                    {
                        return Refus("StatusImmobilized", $"{boucle}");
                    }
                    bovins.Add(bovin);
                }

                var numero = NouvelleOperation(compte, id, xml, $"{notification.Name.LocalName} {Texte(notification, "NOTP_CDE")} {source} -> {destination}");
                foreach (var bovin in bovins)
                {
                    if (!deces && destination != null && _troupeaux.Any(t => t.Id == destination))
                    {
                        bovin.NumeroDeTroupeau = destination;
                        continue;
                    }
                    _sorties[bovin.Id] = date;
                    bovin.Sortie = id;
                    if (deces)
                    {
                        bovin.DateDeces = date;
                        bovin.Status.AnimalStatus = "DEAD";
                    }
                }
                return new Verdict { Message = numero, Accepte = true };
            }
        }

        /// <summary>
        /// The operation's processing state, for its declarant only and when the notification id
        /// matches.
        /// </summary>
        public CeriseXmlStatusEntity Etat(Compte compte, string numero, string notification)
        {
            lock (Verrou)
            {
                if (!_operations.TryGetValue(numero ?? "", out var operation) || operation.Operateur != compte.Operateur)
                {
                    return null;
                }
                if (Guid.TryParse(notification, out var guid) && guid != operation.Etat.NotificationId)
                {
                    return null;
                }
                return Enveloppe.Copier(operation.Etat);
            }
        }

        /// <summary>
        /// The last birth given by the mother, from the declarations and the seed: MinValue for
        /// none.
        /// </summary>
        public DateTime DerniereNaissance(string mere)
        {
            return DernierVelage(mere) ?? DateTime.MinValue;
        }

        #endregion

        #region Retag

        /// <summary>
        /// Replacement-tag check from the record of orders: an order in the last 14 days blocks
        /// (LASTRETAG14DAY); within the year, an earlier order of both tags gives LASTRETAG2BOUCLE
        /// and of one tag LASTRETAG1BOUCLE (further orders go through the web application).
        /// </summary>
        public (string Code, string Message) VerifierRetag(Compte compte, string boucle)
        {
            lock (Verrou)
            {
                var bovin = _bovins.FirstOrDefault(b => b.Id == boucle && !EstSorti(b));
                if (bovin == null || !EstALui(compte, bovin.NumeroDeTroupeau))
                {
                    return ("UNKNOWNBOUCLE", $"Boucle inconnue dans vos troupeaux: {boucle}");
                }
                var commandes = _commandesRetag.Where(c => c.Boucle == boucle).OrderByDescending(c => c.Date).ToList();
                if (commandes.Any(c => c.Date > DateTime.Now.AddDays(-14)))
                {
                    return ("LASTRETAG14DAY", $"Commande de remplacement du {commandes[0].Date:dd/MM/yyyy}");
                }
                var annee = commandes.Where(c => c.Date > DateTime.Now.AddYears(-1)).ToList();
                if (annee.Any(c => c.Type == "2"))
                {
                    return ("LASTRETAG2BOUCLE", "Les deux boucles ont déjà été remplacées");
                }
                if (annee.Any())
                {
                    return ("LASTRETAG1BOUCLE", "Une boucle a déjà été remplacée");
                }
                return (null, null);
            }
        }

        /// <summary>
        /// A replacement-tag order: the billing account must be one of the caller's, the herd his,
        /// and every tag must pass the retag check. Answers the order number, or null and why.
        /// </summary>
        public (string Numero, string Erreur) CommanderRetag(Compte compte, string xml)
        {
            var retag = XDocument.Parse(xml).Root;
            var id = Guid.Parse(Texte(retag, "Id"));
            var boucles = retag.Element("Boucle")?.Elements("RetagBoucle").Select(b => Texte(b, "NumeroBoucle")).ToList() ?? new List<string>();
            lock (Verrou)
            {
                if (_declarationsTraitees.TryGetValue(id, out var deja))
                {
                    return (deja, null);
                }
                if (!int.TryParse(Texte(retag, "CoordoneFacturation"), out var facturation)
                    || !_comptesFacturation.Any(a => a.Id == facturation && a.OperatorNumber == compte.Operateur))
                {
                    return (null, "Aucun compte de facturation valable pour cet opérateur");
                }
                if (!EstALui(compte, Texte(retag, "NumeroTroupeau")))
                {
                    return (null, "Troupeau inconnu: " + Texte(retag, "NumeroTroupeau"));
                }
                if (!boucles.Any())
                {
                    return (null, "Aucune boucle");
                }
                foreach (var boucle in boucles)
                {
                    var (code, message) = VerifierRetag(compte, boucle);
                    if (code != null)
                    {
                        return (null, $"{code}: {boucle} {message}");
                    }
                }
                var type = Texte(retag, "type_retag");
                var numero = NouvelleOperation(compte, id, xml, $"retag type {type}, facturation {facturation}: {string.Join(",", boucles)}");
                foreach (var boucle in boucles)
                {
                    _commandesRetag.Add(new CommandeRetag { Boucle = boucle, Type = type, Date = DateTime.Now, Operateur = compte.Operateur });
                }
                return (numero, null);
            }
        }

        #endregion

        #region Données de référence

        public ComplementaryStaticDataEntity DonneesStatiques()
        {
            lock (Verrou)
            {
                return _donneesStatiques;
            }
        }

        public List<ATAccount> Facturation(Compte compte)
        {
            lock (Verrou)
            {
                return _comptesFacturation.Where(a => a.OperatorNumber == compte.Operateur).ToList();
            }
        }

        public List<DisinfectantEntity> Desinfectants()
        {
            lock (Verrou)
            {
                return _desinfectants.ToList();
            }
        }

        public List<MedicamentEntity> Medicaments(string requete)
        {
            lock (Verrou)
            {
                return _medicaments.Where(m => (m.Nom ?? "").IndexOf(requete ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            }
        }

        #endregion

        #region Annuaire et favoris

        private static Guid GuidStable(string texte)
        {
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(texte)));
        }

        private FavoriEntity FavoriDe(Operateur operateur)
        {
            return new FavoriEntity
            {
                Id = GuidStable(operateur.NumeroOperateur),
                Nom = operateur.Nom,
                NumeroOperateur = operateur.NumeroOperateur,
                UserType = operateur.Type,
                IsActive = true,
                TroupeauList = _troupeaux.Where(t => t.NumeroOperateur == operateur.NumeroOperateur).Select(t => VueTroupeau(t, false)).ToList(),
                EtablissementList = operateur.Etablissements.ToList(),
            };
        }

        /// <summary>
        /// Keeps the operators that have one of the asked types (HasFlag, as the app tests them; a
        /// composite of single-bit types such as IMPORTANT asks for any of its members). A type the
        /// app's enum cannot read, or none, does not filter.
        /// </summary>
        private static bool DuType(Operateur operateur, string type, string type2)
        {
            var demandes = new List<Enumerator.UserType>();
            foreach (var t in new[] { type, type2 })
            {
                if (!string.IsNullOrEmpty(t) && Enum.TryParse(t, out Enumerator.UserType valeur) && valeur != 0)
                {
                    demandes.Add(valeur);
                }
            }
            const int bitsSimples = (1 << 24) - 1;
            return !demandes.Any() || demandes.Any(d => operateur.Type.HasFlag(d)
                || (((int)d & ~bitsSimples) == 0 && ((int)operateur.Type & (int)d) != 0));
        }

        public List<FavoriEntity> ParOperateur(string numero, string type, string type2)
        {
            lock (Verrou)
            {
                return _annuaire.Where(o => string.Equals(o.NumeroOperateur, numero, StringComparison.OrdinalIgnoreCase) && DuType(o, type, type2)).Select(FavoriDe).ToList();
            }
        }

        public List<FavoriEntity> ParNom(string nom, string type, string type2)
        {
            lock (Verrou)
            {
                return _annuaire.Where(o => (o.Nom ?? "").IndexOf(nom ?? "", StringComparison.OrdinalIgnoreCase) >= 0 && DuType(o, type, type2)).Select(FavoriDe).ToList();
            }
        }

        /// <summary>
        /// The holders of the herds whose number starts with the query (a trailing "%" is the app's
        /// wildcard).
        /// </summary>
        public List<FavoriEntity> ParTroupeau(string requete)
        {
            lock (Verrou)
            {
                var debut = (requete ?? "").TrimEnd('%');
                var operateurs = _troupeaux.Where(t => t.Id.StartsWith(debut, StringComparison.OrdinalIgnoreCase)).Select(t => t.NumeroOperateur).Distinct();
                return _annuaire.Where(o => operateurs.Contains(o.NumeroOperateur)).Select(FavoriDe).ToList();
            }
        }

        public List<EtablissementEntity> Etablissements(string numero)
        {
            lock (Verrou)
            {
                return _annuaire.Where(o => o.NumeroOperateur == numero).SelectMany(o => o.Etablissements).ToList();
            }
        }

        public List<FavoriEntity> Favoris(Compte compte)
        {
            lock (Verrou)
            {
                return _favoris.Values.Where(f => f.User_Numero_Operateur == compte.Operateur).ToList();
            }
        }

        public bool EnregistrerFavoris(Compte compte, List<FavoriEntity> aJour, List<Guid> aSupprimer)
        {
            lock (Verrou)
            {
                foreach (var favori in aJour ?? new List<FavoriEntity>())
                {
                    favori.User_Numero_Operateur = compte.Operateur;
                    foreach (var autre in _favoris.Values.Where(f => f.User_Numero_Operateur == compte.Operateur && f.NumeroOperateur == favori.NumeroOperateur && f.Id != favori.Id).ToList())
                    {
                        _favoris.Remove(autre.Id);
                    }
                    _favoris[favori.Id] = favori;
                }
                foreach (var id in aSupprimer ?? new List<Guid>())
                {
                    if (_favoris.TryGetValue(id, out var favori) && favori.User_Numero_Operateur == compte.Operateur)
                    {
                        _favoris.Remove(id);
                    }
                }
                return true;
            }
        }

        #endregion

        #region Lots, véhicules, sorties

        public List<LotEntity> Lots(Compte compte)
        {
            lock (Verrou)
            {
                return _lots.Values.Where(l => l.Lot.Numero_Operateur == compte.Operateur).Select(l =>
                {
                    var lot = Enveloppe.Copier(l.Lot);
                    lot.MelrezaList = l.Boucles.Select(b => _bovins.FirstOrDefault(x => x.Id == b)).Where(b => b != null && !EstSorti(b)).Select(b => VueBovin(b, compte)).ToList();
                    return lot;
                }).ToList();
            }
        }

        /// <summary>
        /// Stores the pushed lots. A lot sent without its animal list keeps the animals it had.
        /// </summary>
        public bool EnregistrerLots(Compte compte, List<LotEntity> aJour, List<Guid> aSupprimer)
        {
            lock (Verrou)
            {
                foreach (var lot in aJour ?? new List<LotEntity>())
                {
                    if (_lots.TryGetValue(lot.Id, out var existant) && existant.Lot.Numero_Operateur != compte.Operateur)
                    {
                        return false;
                    }
                    var boucles = lot.MelrezaList?.Select(m => m.Id).ToList() ?? (existant.Boucles ?? new List<string>());
                    lot.Numero_Operateur = compte.Operateur;
                    lot.MelrezaList = null;
                    _lots[lot.Id] = (lot, boucles);
                }
                foreach (var id in aSupprimer ?? new List<Guid>())
                {
                    if (_lots.TryGetValue(id, out var lot) && lot.Lot.Numero_Operateur == compte.Operateur)
                    {
                        _lots.Remove(id);
                    }
                }
                return true;
            }
        }

        public bool EnregistrerVehicules(Compte compte, List<VehiculeEntity> aJour, List<Guid> aSupprimer)
        {
            lock (Verrou)
            {
                foreach (var vehicule in aJour ?? new List<VehiculeEntity>())
                {
                    vehicule.User_NumeroOperateur = compte.Operateur;
                    _vehicules[vehicule.Id] = vehicule;
                }
                foreach (var id in aSupprimer ?? new List<Guid>())
                {
                    _vehicules.Remove(id);
                }
                return true;
            }
        }

        #endregion

        #region Avis et messages

        /// <summary>
        /// Every notice, each with the caller's answer when he gave one; the app filters by type,
        /// user and version itself.
        /// </summary>
        public List<NotificationEntity> Avis(Compte compte)
        {
            lock (Verrou)
            {
                return _avis.Select(a =>
                {
                    var avis = Enveloppe.Copier(a);
                    _reponsesAvis.TryGetValue(a.Id + "/" + compte.User.Username, out var reponse);
                    avis.NotificationResponseEntity = reponse;
                    return avis;
                }).ToList();
            }
        }

        public bool EnregistrerReponsesAvis(Compte compte, List<NotificationResponseEntity> reponses)
        {
            lock (Verrou)
            {
                foreach (var reponse in reponses ?? new List<NotificationResponseEntity>())
                {
                    reponse.UserIdentifiant = compte.User.Username;
                    _reponsesAvis[reponse.NotificationId + "/" + compte.User.Username] = reponse;
                }
                return true;
            }
        }

        /// <summary>
        /// The first system message the operator has not yet closed with an answer.
        /// </summary>
        public SystemMessageEntity MessageSysteme(Compte compte)
        {
            lock (Verrou)
            {
                return _messagesSysteme.FirstOrDefault(m => !_messagesAcquittes.Contains(m.id + "/" + compte.Operateur));
            }
        }

        /// <summary>
        /// "YES" (approved) or "NOTNEEDED" closes the message for the operator; an empty answer
        /// (declined) leaves it to be shown again.
        /// </summary>
        public bool AcquitterMessage(Compte compte, string id, string reponse)
        {
            lock (Verrou)
            {
                if (!_messagesSysteme.Any(m => m.id == id))
                {
                    return false;
                }
                Console.WriteLine($"system message {id}: {compte.Operateur} answered '{reponse}'");
                if (!string.IsNullOrEmpty(reponse))
                {
                    _messagesAcquittes.Add(id + "/" + compte.Operateur);
                }
                return true;
            }
        }

        #endregion

        #region Affaires

        private bool EstConnu(string numero)
        {
            return !string.IsNullOrEmpty(numero) && _annuaire.Any(o => o.NumeroOperateur == numero);
        }

        public List<DealEntity> Affaires(Compte compte, Guid? id = null)
        {
            lock (Verrou)
            {
                var moi = compte.Operateur;
                return _affaires.Values.Where(d => id == null ? (d.SellerId == moi || d.BuyerId == moi || d.TransporterId == moi || d.Party_buyer == moi || d.Party_seller == moi) : d.Id == id.Value).ToList();
            }
        }

        /// <summary>
        /// A sale intention: both parties must be known operators (else DEALER_UNKNOWN), a named
        /// transporter must be a user of the app (else TRANSPORTER_UNKNOWN); otherwise it gets an
        /// operation number and is CONFIRMED.
        /// </summary>
        public DealEntity EnregistrerAffaire(Compte compte, DealEntity affaire)
        {
            lock (Verrou)
            {
                Console.WriteLine($"sale intention {affaire.Id}: {compte.Operateur} sent {affaire.DealState}");
                var vendeur = affaire.SellerId ?? affaire.Party_seller;
                var acheteur = affaire.BuyerId ?? affaire.Party_buyer;
                affaire.AuthorId = affaire.AuthorId ?? compte.Operateur;
                if (!EstConnu(vendeur) || !EstConnu(acheteur))
                {
                    affaire.DealState = Etat<Enumerator.DealState>("DEALER_UNKNOWN");
                }
                else if (!string.IsNullOrEmpty(affaire.TransporterId) && !_comptes.Values.Any(c => c.Operateur == affaire.TransporterId))
                {
                    affaire.DealState = Etat<Enumerator.DealState>("TRANSPORTER_UNKNOWN");
                }
                else
                {
                    if (_affaires.TryGetValue(affaire.Id, out var existante) && existante.Operation_id != null)
                    {
                        affaire.Operation_id = existante.Operation_id;
                    }
                    else
                    {
                        affaire.Operation_id = NouvelleOperation(compte, affaire.Id, JsonConvert.SerializeObject(affaire), $"intention de vente {vendeur} -> {acheteur}");
                    }
                    affaire.DealState = Etat<Enumerator.DealState>("CONFIRMED");
                }
                _affaires[affaire.Id] = affaire;
                return affaire;
            }
        }

        /// <summary>
        /// The sale intentions that the user takes part in are deleted; true when one was.
        /// </summary>
        public bool SupprimerAffaires(Compte compte, List<Guid> ids)
        {
            lock (Verrou)
            {
                var siennes = Affaires(compte).Where(d => ids.Contains(d.Id)).ToList();
                foreach (var affaire in siennes)
                {
                    Console.WriteLine($"sale intention {affaire.Id}: {compte.Operateur} deleted");
                    _affaires.Remove(affaire.Id);
                }
                return siennes.Any();
            }
        }

        /// <summary>
        /// A member of the app's enum read by its name, so the stand-in follows the enum the app
        /// defines.
        /// </summary>
        private static T Etat<T>(string nom) where T : struct
        {
            return (T)Enum.Parse(typeof(T), nom);
        }

        #endregion
    }
}
