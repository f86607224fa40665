/*
 * Supplies the app's configuration: base addresses for two APIs, each with a fallback, a change
 * version for the database on each platform, an application name, and affiliation codes. Each
 * address property returns the MELREZA_API_URL environment variable when it is set, and otherwise
 * a fixed instance field. That variable is read once, when the static field is initialised. The
 * static code properties feed AffiliationColor, which picks a Theme colour by comparing two of
 * them.
 */
using SyneRex.CoreShared.Config;
using Melreza.Core.Common.Scheme;
using Xamarin.Forms;

namespace Melreza.Core.Config
{
    public class MelrezaConfiguration : IVelvalinConfiguration
    {
        #region Api

        private string melreza_local = "http://10.0.2.2:5042/";
        private string melreza_test = "https://melreza-api-test.example/";
        private string melreza_DC = "https://melreza-api-0.example/";
        private string melreza_Ciney = "https://melreza-api-1.example/";

        private string mobileAPI_local = "http://10.0.2.2:5000/";
        private string mobileAPI_test = "https://mobile-api-test.example/";
        private string mobileAPI_DC = "https://mobile-api-0.example/";
        private string mobileAPI_Ciney = "https://mobile-api-1.example/";

        /// <summary>
        /// When set, this address replaces the four addresses below (primary and fallback of both
        /// APIs), e.g. to point the app at a local stand-in.
        /// </summary>
        private static readonly string apiUrl_override = System.Environment.GetEnvironmentVariable("MELREZA_API_URL");

        public string BaseApiUrl
        {
            get 
            {
                // The null-coalescing operator replaces the DC address only when the variable
                // exists, meaning it is non-null.
                return apiUrl_override ?? this.melreza_DC;
            }
        }

        public string BaseApiUrlFallback
        {
            get
            {
                // When the override is set, this returns the same address as BaseApiUrl, so the
                // primary and the fallback no longer differ.
                return apiUrl_override ?? melreza_Ciney;
            }
        }

        public string CommonApiUrl
        {
            get 
            {
                return apiUrl_override ?? this.mobileAPI_DC;
            }
        }

        public string CommonApiUrlFallback
        {
            get
            {
                return apiUrl_override ?? this.mobileAPI_Ciney;
            }
        }

        #endregion

        #region DataBase

        public int DatabaseiOSChangeVersion
        {
            get
            {
                // Both platforms return 93 here, but through separate properties, so either value
                // can change without the other.
                return 93;
            }
        }

        public int DatabaseAndroidChangeVersion
        {
            get
            {
                return 93;
            }
        }

        #endregion

        #region Application

        public string Application
        {
            get
            {
                return "melreza.example";
            }
        }

        #endregion

        public static string RALVATEC_CODE
        {
            get
            {
                return "Dierengezondheidszorg Vlaanderen";
            }
        }

        public static string VELVALIN_CODE
        {
            get
            {
                return "VELVALIN";
            }
        }

        /// <summary>
        /// Has the same value as VELVALIN_CODE, but it is a separate property and can diverge.
        /// </summary>
        public static string Affiliation_CODE
        {
            get
            {
                return "VELVALIN";
            }
        }

        /// <summary>
        /// Colour of the affiliation's theme: the Ralvatec blue, otherwise the Velvalin green.
        /// </summary>
        public static Color AffiliationColor
        {
            get
            {
                // Affiliation_CODE is "VELVALIN", which differs from RALVATEC_CODE, so this yields
                // Theme.Green. The == comparison is ordinal and case-sensitive.
                return Affiliation_CODE == RALVATEC_CODE ? Theme.RALVATECBlue : Theme.Green;
            }
        }
    }
}
