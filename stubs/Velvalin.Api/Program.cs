// Stands in for the app's web API server (the registry the app logs in to, syncs from and sends its
// declarations to). It serves, on this machine, the paths the app's ApiClient builds, in the XML
// (and, for sale intentions, JSON) shapes the app parses, from the in-memory Store.
// Start: dotnet run --project stubs/Velvalin.Api -- --urls http://127.0.0.1:5042
// Settings: Seed (path of the seed file, default seed.json beside the project or the program),
// OutDir (where helpdesk mails and uploaded databases go, default <temp>/velvalin-api).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Melreza.Core.Models;
using Melreza.Core.Models.ComplementaryStaticData;
using Melreza.Core.Models.Deal;
using Melreza.Core.Models.Notification.Response;
using Melreza.Core.Models.NotificationCenterEntity;
using Melreza.Core.Models.SecurityCode;
using Melreza.Core.Models.SystemMessage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Velvalin.Api;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var cheminSeed = app.Configuration["Seed"];
if (string.IsNullOrEmpty(cheminSeed))
{
    cheminSeed = Path.Combine(app.Environment.ContentRootPath, "seed.json");
    if (!File.Exists(cheminSeed))
    {
        cheminSeed = Path.Combine(AppContext.BaseDirectory, "seed.json");
    }
}
var store = Store.Charger(cheminSeed);
var dossierSortie = app.Configuration["OutDir"];
if (string.IsNullOrEmpty(dossierSortie))
{
    dossierSortie = Path.Combine(Path.GetTempPath(), "velvalin-api");
}
Console.WriteLine($"seed: {cheminSeed}; mails and databases go to {dossierSortie}");

// One line per request, then the bearer check: only the login and the password challenge (the
// app calls them with nobody logged in) go through without a valid token.
app.Use(async (contexte, suivant) =>
{
    var chemin = contexte.Request.Path.Value ?? "";
    try
    {
        if (!chemin.Equals("/login", StringComparison.OrdinalIgnoreCase)
            && !chemin.StartsWith("/Challenge/Password/", StringComparison.OrdinalIgnoreCase))
        {
            var entete = contexte.Request.Headers.Authorization.ToString();
            var compte = entete.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? store.Session(entete.Substring(7).Trim()) : null;
            if (compte == null)
            {
                contexte.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            contexte.Items["compte"] = compte;
        }
        await suivant();
    }
    finally
    {
        Console.WriteLine($"{contexte.Request.Method} {chemin} -> {contexte.Response.StatusCode}");
    }
});

Compte Moi(HttpContext contexte) => (Compte)contexte.Items["compte"];

async Task<string> Corps(HttpRequest requete)
{
    using (var lecteur = new StreamReader(requete.Body, Encoding.UTF8))
    {
        return await lecteur.ReadToEndAsync();
    }
}

IResult Liste<T>(IEnumerable<T> objets, bool succes = true, string message = null)
{
    return Enveloppe.Xml(Enveloppe.Reponse(succes, message, objets));
}

IResult Un<T>(T objet, string messageSiAbsent = "NOT FOUND") where T : class
{
    return objet == null ? Liste(new List<T>(), false, messageSiAbsent) : Liste(new List<T> { objet });
}

IResult Texte(bool succes, string message)
{
    return Liste(new List<string>(), succes, message);
}

IResult Sortie(bool succes, string message = "")
{
    return Enveloppe.Xml(new BaseSyncOuput { Success = succes, Message = message });
}

IResult Json<T>(T donnees, string erreur = null)
{
    var reponse = new StandardJsonResponse<T>
    {
        Data = donnees,
        Errors = erreur == null ? null : new List<Error> { new Error { Code = erreur, Title = erreur } },
    };
    // Success written out as well, whether the app's class computes it or reads it.
    var json = Newtonsoft.Json.Linq.JObject.FromObject(reponse);
    json["Success"] = erreur == null;
    return Results.Content(json.ToString(Newtonsoft.Json.Formatting.None), "application/json", Encoding.UTF8);
}

IResult Declaration(Verdict verdict)
{
    // An accepted declaration: its operation number in Message. A refusal: the error code in
    // Message and the detail in the first MessageSanitrace, as the app's notification managers read
    // them.
    var messages = verdict.Accepte ? new List<MessageSanitrace>() : new List<MessageSanitrace> { new MessageSanitrace { Code = verdict.Message, Description = verdict.Description } };
    return Liste(messages, true, verdict.Message);
}

#region Compte

app.MapPost("/login", async (HttpRequest requete) =>
{
    var login = Enveloppe.Lire<LoginEntity>(await Corps(requete), nameof(LoginEntity));
    var (compte, erreur) = store.Connecter(login?.Identifiant, login?.Password);
    return compte == null ? Texte(false, erreur) : Liste(new List<UserEntity> { compte.User }, true, "OK");
});

app.MapGet("/IsMyTokenLidget/QuestionMark", () => Texte(true, "OK"));

app.MapPost("/UserEntity", async (HttpContext contexte) =>
{
    var entree = Enveloppe.Lire<BaseSyncInput<UserEntity, Guid>>(await Corps(contexte.Request), "BaseSyncInput");
    return Sortie(store.EnregistrerPreferences(Moi(contexte), entree?.ToUpdate?.FirstOrDefault()));
});

app.MapGet("/Challenge/Password/Request/checkCodeValidation/{id}/{code}", (string id, string code) => Texte(true, store.VerifierCode(id, code)));

app.MapGet("/Challenge/Password/Request/{id}/{application}", (string id, string application) =>
{
    var envoye = store.DemanderCode(id, application);
    return Texte(envoye, envoye ? "MAILSENT" : "INVALID USERNAME");
});

app.MapPost("/Challenge/Password/MobileChangePassword", async (HttpRequest requete) =>
{
    var demande = Enveloppe.Lire<NewPasswordRequestEntity>(await Corps(requete), nameof(NewPasswordRequestEntity));
    var verdict = store.ChangerMotDePasse(demande?.Identifiant, demande?.CodeValidation, demande?.Password);
    return Liste(new List<NewPasswordRequestEntity>(), verdict == "CODEOK", verdict);
});

app.MapPost("/MailToHelpdesk", async (HttpContext contexte) =>
{
    var xml = await Corps(contexte.Request);
    var mail = XDocument.Parse(xml).Root;
    Directory.CreateDirectory(dossierSortie);
    var fichier = Path.Combine(dossierSortie, $"mail-{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Moi(contexte).Operateur}.xml");
    await File.WriteAllTextAsync(fichier, xml);
    Console.WriteLine($"helpdesk mail from {Moi(contexte).User.Username} ({mail?.Element("AppMobileConcerned")?.Value}): {mail?.Element("Message")?.Value} -> {fichier}");
    return Texte(true, "MAILSENT");
});

app.MapPost("/debugtools/uploaddatabase", async (HttpContext contexte) =>
{
    var formulaire = await contexte.Request.ReadFormAsync();
    var base_ = formulaire.Files.GetFile("image");
    if (base_ == null)
    {
        return Texte(false, "NO FILE");
    }
    var nom = string.Concat(Path.GetFileName(base_.FileName).Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == ':' ? '-' : c));
    Directory.CreateDirectory(dossierSortie);
    var fichier = Path.Combine(dossierSortie, nom);
    using (var flux = File.Create(fichier))
    {
        await base_.CopyToAsync(flux);
    }
    Console.WriteLine($"database uploaded by {Moi(contexte).User.Username}: {fichier} ({base_.Length} bytes)");
    return Texte(true, "OK");
});

#endregion

#region Données de référence

app.MapGet("/accounting/{operateur}", (HttpContext contexte, string operateur) =>
    operateur == Moi(contexte).Operateur ? Liste(store.Facturation(Moi(contexte))) : Liste(new List<ATAccount>(), false, "NOT YOUR ACCOUNTS"));

app.MapGet("/DisinfectantEntity", () => Liste(store.Desinfectants()));

app.MapGet("/ComplementaryStaticDataEntity", () => Liste(new List<ComplementaryStaticDataEntity> { store.DonneesStatiques() }));

app.MapGet("/SearchMedicament/{requete}", (string requete) => Liste(store.Medicaments(requete)));

app.MapGet("/NotificationEntity", (HttpContext contexte) => Liste(store.Avis(Moi(contexte))));

app.MapPost("/NotificationResponseEntity", async (HttpContext contexte) =>
{
    var entree = Enveloppe.Lire<BaseSyncInput<NotificationResponseEntity, Guid>>(await Corps(contexte.Request), "BaseSyncInput");
    return Sortie(entree != null && store.EnregistrerReponsesAvis(Moi(contexte), entree.ToUpdate));
});

// The system message goes through the common API in JSON (SystemMessageManager).
app.MapGet("/SystemMessageEntity", (HttpContext contexte) => Json(store.MessageSysteme(Moi(contexte))));

app.MapPost("/SystemMessageUserEntity", async (HttpContext contexte) =>
{
    var lu = JsonConvert.DeserializeObject<SystemMessageUserEntity>(await Corps(contexte.Request));
    var fait = lu != null && store.AcquitterMessage(Moi(contexte), lu.systemmessage_id, lu.approuved);
    return Json(lu, fait ? null : "UNKNOWN MESSAGE");
});

#endregion

#region Troupeaux et bovins

app.MapGet("/TroupeauEntity", (HttpContext contexte) => Liste(store.MesTroupeaux(Moi(contexte))));

app.MapGet("/TroupeauEntity/{operateur}", (string operateur) => Liste(store.TroupeauxDe(operateur)));

app.MapGet("/ProductionUnitEntity", (HttpContext contexte) => Liste(store.UnitesDeProduction(Moi(contexte))));

// Every MelrezaEntity path is read here segment by segment: the passport check can carry an empty
// version ("MelrezaEntity/BE1//CheckPassport…"), which route templates do not match.
app.MapGet("/MelrezaEntity/{**reste}", (HttpContext contexte) =>
{
    var moi = Moi(contexte);
    var s = (contexte.Request.Path.Value ?? "").Substring("/MelrezaEntity/".Length).Split('/');
    DateTime Jour(string texte) => DateTime.ParseExact(texte, new[] { "yyyy-MM-dd", "yyyy-M-d" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);

    if (s.Length == 1)
    {
        var bovins = store.BovinsDuTroupeau(moi, s[0]);
        return bovins == null ? Liste(new List<MelrezaEntity>(), false, "NOT YOUR HERD") : Liste(bovins);
    }
    if (s[0] == "GetOne")
    {
        return Un(store.UnBovin(moi, s[1], s.Length > 2 && s[2] != "" ? s[2] : null));
    }
    if (s[0] == nameof(MelrezaEntity.DerniereDateDeVelage))
    {
        var velage = store.DernierVelage(s[1]);
        return Liste(new List<DateTime>(), velage != null, velage?.ToString("yyyy-MM-ddTHH:mm:ss") ?? "NO CALVING");
    }
    if (s[0] == "GetAlphaMale" && s.Length >= 2)
    {
        return Liste(s[1] == "ById" ? store.Taureaux(moi, s.ElementAtOrDefault(2), null) : store.Taureaux(moi, null, s.ElementAtOrDefault(2)));
    }
    if (s.Length == 5 && (s[1] == "WasItPartOfThisHerdWithDead" || s[1] == "WasItPartOfThisHerd") && s[3] == "AtThisTime")
    {
        return Un(store.ALaDateDansLeTroupeau(moi, s[0], s[2], Jour(s[4]), s[1] == "WasItPartOfThisHerdWithDead"), "NOT IN HERD");
    }
    if (s.Length == 2 && s[1] == "AchatRecent")
    {
        var achat = store.AchatRecent(moi, s[0]);
        return Liste(achat == null ? new List<MelrezaEntity>() : new List<MelrezaEntity> { achat });
    }
    if (s.Length == 3 && s[1] == "CheckForIa")
    {
        return Liste(store.Inseminations(moi, s[0], Jour(s[2])));
    }
    if (s.Length == 6 && s[2] == "CheckPassportVersionAtThisTime" && s[4] == "AtThisTime")
    {
        var version = store.VersionPasseport(s[0], s[3]);
        return Texte(version != null, version?.ToString() ?? "NOT IN HERD");
    }
    return Results.NotFound();
});

app.MapGet("/SecurityCode/{boucle}", (string boucle) => Un(store.CodeSecurite(boucle)));

app.MapGet("/StatusEntity/MelrezaEntity/{boucle}", (string boucle) => Un(store.Statut(boucle)));

app.MapGet("/StatusEntity/{boucle}/MelrezaImmobilized/{troupeau}/AtThisTime/{date}", (string boucle, string troupeau, string date) =>
{
    var statut = store.Statut(boucle);
    if (statut == null)
    {
        return Liste(new List<StatusEntity>(), false, "NOT FOUND");
    }
    return Liste(new List<StatusEntity> { statut }, true, store.Immobilise(boucle) ? "StatusImmobilized" : "StatusFree");
});

app.MapGet("/AnimalMotherGetLastNaissanceOperationFromCerise/{mere}", (string mere) =>
    store.EstUnBovinConnu(mere) ? Texte(true, store.DerniereNaissance(mere).ToString("yyyy-MM-dd")) : Texte(false, "NOT FOUND"));

#endregion

#region Lots, favoris, annuaire, sorties, véhicules

app.MapGet("/LotEntity", (HttpContext contexte) => Liste(store.Lots(Moi(contexte))));

app.MapPost("/LotEntity", async (HttpContext contexte) =>
{
    var entree = Enveloppe.Lire<BaseSyncInput<LotEntity, Guid>>(await Corps(contexte.Request), "BaseSyncInput");
    return Sortie(entree != null && store.EnregistrerLots(Moi(contexte), entree.ToUpdate, entree.ToDelete));
});

app.MapGet("/FavoriEntity", (HttpContext contexte) => Liste(store.Favoris(Moi(contexte))));

app.MapPost("/FavoriEntity", async (HttpContext contexte) =>
{
    var entree = Enveloppe.Lire<BaseSyncInput<FavoriEntity, Guid>>(await Corps(contexte.Request), "BaseSyncInput");
    return Sortie(entree != null && store.EnregistrerFavoris(Moi(contexte), entree.ToUpdate, entree.ToDelete));
});

app.MapPost("/VehiculeEntity", async (HttpContext contexte) =>
{
    var entree = Enveloppe.Lire<BaseSyncInput<VehiculeEntity, Guid>>(await Corps(contexte.Request), "BaseSyncInput");
    return Sortie(entree != null && store.EnregistrerVehicules(Moi(contexte), entree.ToUpdate, entree.ToDelete));
});

app.MapGet("/SearchParOperateur/{operateur}", (string operateur) => Liste(store.ParOperateur(operateur, null, null)));

app.MapGet("/SearchParOperateur/{operateur}/{type}/{type2}", (string operateur, string type, string type2) => Liste(store.ParOperateur(operateur, type, type2)));

app.MapGet("/SearchParNom/{nom}/{type}/{type2}", (string nom, string type, string type2) => Liste(store.ParNom(nom, type, type2)));

app.MapGet("/SearchParTroupeau/{requete}", (string requete) => Liste(store.ParTroupeau(requete)));

app.MapGet("/EtablissementEntity/{operateur}", (string operateur) => Liste(store.Etablissements(operateur)));

// Sales between users come only from the sale intentions below, which no reachable page creates:
// the list of exits by sale is empty. The app's PATCH of it goes out as this same GET.
app.MapGet("/SortieEntity", () => Liste(new List<SortieEntity>()));

#endregion

#region Déclarations

// Block bodies: an expression-bodied async handler would bind to RequestDelegate and drop its reply.
app.MapPost("/AnimalNotification", async (HttpContext contexte) =>
{
    return Declaration(store.DeclarerNaissance(Moi(contexte), await Corps(contexte.Request)));
});

app.MapPost("/MovementNotification", async (HttpContext contexte) =>
{
    return Declaration(store.DeclarerSortie(Moi(contexte), await Corps(contexte.Request)));
});

app.MapPost("/FoodChainNotification", async (HttpContext contexte) =>
{
    return Declaration(store.DeclarerSortie(Moi(contexte), await Corps(contexte.Request)));
});

app.MapGet("/CeriseXmlStatusEntity/{numero}/{notification}", (HttpContext contexte, string numero, string notification) =>
    Un(store.Etat(Moi(contexte), numero, notification), "UNKNOWN OPERATION"));

app.MapMethods("/CheckLastretagCommand/{boucle}", new[] { "GET", "POST" }, (HttpContext contexte, string boucle) =>
{
    var (code, message) = store.VerifierRetag(Moi(contexte), boucle);
    return Enveloppe.Xml(new CeriseResponseEntity<string>
    {
        Id = Enveloppe.NumeroDeReponse().ToString(),
        Success = code == null,
        ErrorCode = code,
        Message = message ?? "OK",
        Date = DateTime.Now,
        Status = code == null ? "OK" : "KO",
        ObjectList = new List<string>(),
    }, "CeriseResponseEntity");
});

app.MapPost("/RetagEntity", async (HttpContext contexte) =>
{
    var (numero, erreur) = store.CommanderRetag(Moi(contexte), await Corps(contexte.Request));
    return numero == null
        ? Liste(new List<ResponseOperationIdEntity>(), false, erreur)
        : Liste(new List<ResponseOperationIdEntity> { new ResponseOperationIdEntity { Id = numero } }, true, numero);
});

#endregion

#region Intentions de vente (JSON)

app.MapGet("/IntentionVente", (HttpContext contexte) => Json(store.Affaires(Moi(contexte))));

app.MapGet("/IntentionVente/{id}", (HttpContext contexte, Guid id) =>
{
    var affaires = store.Affaires(Moi(contexte), id);
    return affaires.Any() ? Json(affaires) : Json(affaires, "NOTFOUND");
});

app.MapPost("/IntentionVente", async (HttpContext contexte) =>
{
    var entree = JsonConvert.DeserializeObject<BaseSyncInput<DealEntity, Guid>>(await Corps(contexte.Request));
    var affaires = (entree?.ToUpdate ?? new List<DealEntity>()).Select(d => store.EnregistrerAffaire(Moi(contexte), d)).ToList();
    var supprimees = store.SupprimerAffaires(Moi(contexte), entree?.ToDelete ?? new List<Guid>());
    return affaires.Any() || supprimees ? Json(affaires) : Json(affaires, "EMPTY");
});

#endregion

app.Run();

/// <summary>
/// The XML the app reads and writes: XmlSerializer with an explicit root name, as the app's
/// XmlParser and BaseSyncInput.ToXML do it.
/// </summary>
public static class Enveloppe
{
    private static readonly ConcurrentDictionary<(Type, string), XmlSerializer> _serialiseurs = new ConcurrentDictionary<(Type, string), XmlSerializer>();
    private static int _numeroDeReponse;

    private static readonly XmlAttributeOverrides _sansSetterPublic = SansSetterPublic();

    /// <summary>
    /// One serializer per type and root: built with an XmlRootAttribute, the framework does not
    /// cache it.
    /// </summary>
    private static XmlSerializer Serialiseur(Type type, string racine)
    {
        return _serialiseurs.GetOrAdd((type, racine), cle => new XmlSerializer(cle.Item1, _sansSetterPublic, Type.EmptyTypes, new XmlRootAttribute { ElementName = cle.Item2, IsNullable = true }, null));
    }

    /// <summary>
    /// Leaves out the app's properties whose setter is not public (MelrezaEntity.DisplayBirthdayAndAge,
    /// ImageSex…): the XML the app's entities were written for has no such element, and on this
    /// runtime XmlSerializer refuses a type that has one.
    /// </summary>
    private static XmlAttributeOverrides SansSetterPublic()
    {
        var overrides = new XmlAttributeOverrides();
        foreach (var assembly in new[] { typeof(MelrezaEntity).Assembly, typeof(UserEntity).Assembly })
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types.Where(t => t.IsClass))
            {
                foreach (var propriete in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (propriete.GetMethod?.IsPublic == true && propriete.SetMethod != null && !propriete.SetMethod.IsPublic)
                    {
                        overrides.Add(type, propriete.Name, new XmlAttributes { XmlIgnore = true });
                    }
                }
            }
        }
        return overrides;
    }

    public static int NumeroDeReponse()
    {
        return System.Threading.Interlocked.Increment(ref _numeroDeReponse);
    }

    public static ResponseEntity<T> Reponse<T>(bool succes, string message, IEnumerable<T> objets)
    {
        return new ResponseEntity<T>
        {
            Id = NumeroDeReponse(),
            Success = succes,
            Message = message ?? "",
            Date = DateTime.Now,
            Status = succes ? "OK" : "KO",
            ObjectList = objets.ToList(),
        };
    }

    public static string Ecrire<T>(T objet, string racine)
    {
        using (var flux = new MemoryStream())
        {
            using (var ecrivain = XmlWriter.Create(flux, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                Serialiseur(typeof(T), racine).Serialize(ecrivain, objet);
            }
            return Encoding.UTF8.GetString(flux.ToArray());
        }
    }

    public static IResult Xml<T>(T objet, string racine = "ResponseEntity")
    {
        return Results.Content(Ecrire(objet, racine), "application/xml", Encoding.UTF8);
    }

    public static T Lire<T>(string xml, string racine) where T : class
    {
        try
        {
            using (var lecteur = new StringReader(xml))
            {
                return (T)Serialiseur(typeof(T), racine).Deserialize(lecteur);
            }
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>
    /// A copy made through the XML the app sees, so a view can be changed without touching the
    /// store.
    /// </summary>
    public static T Copier<T>(T objet) where T : class
    {
        return objet == null ? null : Lire<T>(Ecrire(objet, typeof(T).Name), typeof(T).Name);
    }
}

public partial class Program
{
}
