// Stand-in for the Xamarin.Essentials package: SecureStorage, kept in a JSON file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keeps each key's value in securestorage.json in the user's LocalApplicationData folder
    /// (~/.local/share, or $XDG_DATA_HOME, on Linux), created when missing. The file is read and
    /// written whole on each call; the values are stored as given, not encrypted.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly object _verrou = new object();

        private static string CheminFichier => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "securestorage.json");

        /// <summary>
        /// A key that was never set gives null.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            lock (_verrou)
            {
                Lire().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (_verrou)
            {
                var valeurs = Lire();
                valeurs[key] = value;
                File.WriteAllText(CheminFichier, JsonConvert.SerializeObject(valeurs, Formatting.Indented));
            }
            return Task.CompletedTask;
        }

        private static Dictionary<string, string> Lire()
        {
            if (!File.Exists(CheminFichier))
            {
                return new Dictionary<string, string>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(CheminFichier)) ?? new Dictionary<string, string>();
        }
    }
}
